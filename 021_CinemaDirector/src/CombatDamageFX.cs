using UnityEngine;
using BelmeZa;

public class CombatDamageFX : UIScreen
{
}
