using UnityEngine;
using BelmeZa;

public class BeastMasterVisualReference : EnemyVisualReference
{
}
