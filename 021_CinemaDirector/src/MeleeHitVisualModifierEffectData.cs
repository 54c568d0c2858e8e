/*
 * Holds the replacement weapon hit FX and its pool name for MeleeHitVisualModifier.
 */
using UnityEngine;
using BelmeZa;

public class MeleeHitVisualModifierEffectData : StatusEffectData
{
    public RData VisualFX;
    public string PoolName;
}
