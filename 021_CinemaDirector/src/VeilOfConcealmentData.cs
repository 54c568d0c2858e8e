/*
 * Inspector settings for the veil power, with its FX, ground-strike colours and a damage modifier
 * defaulting to 25.
 */
using System.Collections.Generic;
using BelmeZa;

public class VeilOfConcealmentData : PowerData
{
    public RData m_ConcealmentFX;
    public RData m_GenericGroundStrikeFX;
    public List<FXColor> m_GenericGroundStrikeColor;
    public RData m_DamageFX;
    public float m_DamageModifier = 25;
}
