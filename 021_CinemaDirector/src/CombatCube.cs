using UnityEngine;
using BelmeZa;

public class CombatCube : MonoBehaviour
{
}
