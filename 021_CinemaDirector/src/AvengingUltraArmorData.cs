/*
 * Caster speed, damage-taken and shield-scale values read by AvengingUltraArmorPower.
 */
using UnityEngine;
using BelmeZa;

public class AvengingUltraArmorData : PowerData
{
	public float MoveSpeedMultiplier;
	public float ReceivedDamageModifier;
    public float SheildSizeMultiplier = 1.5f;
    public RData ShieldEffect;
}
