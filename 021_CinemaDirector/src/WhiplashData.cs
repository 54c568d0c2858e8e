/*
 * Whip and whiplash FX references plus a damage multiplier for the whiplash power.
 */
using UnityEngine;
using BelmeZa;


public class WhiplashData : PowerData
{

    public RData m_Whips;
    public RData m_WhiplashFX;
    public RData m_WhiplashOutcomFX;

    public float m_DamageMultiplier;
}
