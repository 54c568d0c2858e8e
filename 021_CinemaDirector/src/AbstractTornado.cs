using UnityEngine;
using BelmeZa;

public abstract class AbstractTornado : UnityBehaviour, IPoolableObject
{
}
