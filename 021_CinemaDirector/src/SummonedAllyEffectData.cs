/*
 * FX references for a summoned ally: the glow shown while it lasts and the death FX it leaves.
 */
using UnityEngine;
using BelmeZa;
public class SummonedAllyEffectData : StatusEffectData
	{	
		public RData m_GlowEffect;
		public RData m_DeathFX;
		
		public SummonedAllyEffectData()
		{
		}
	}
