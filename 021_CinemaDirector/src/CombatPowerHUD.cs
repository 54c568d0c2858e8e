using UnityEngine;
using BelmeZa;

public class CombatPowerHUD : MonoBehaviour
{
}
