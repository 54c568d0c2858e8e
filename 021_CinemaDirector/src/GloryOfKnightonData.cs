/*
 * Holds FX references and colors, looping sound delays, and memory drop rate and chance modifiers
 * for the glory-of-Knighton power.
 */
using System.Collections.Generic;
using BelmeZa;

public class GloryOfKnightonData : PowerData
{
	public RData m_GloryofKnighton_Buff;
	public RData m_GloryofKnighton_Rise;
	public RData m_GerericRiseUpCasting;
	
	public List<FXColor> m_GenericRiseUpCastingColor;

    public float m_LoopingSfxSpawnInDelay = 2.0f;
    public float m_LoopingSfxSpawnOutDelay = 1.333f;
	
	public float m_MemoryDropRateModifier = 3.0f;
	public float m_MemoryChanceModifier = 0.33f;
}
