/*
 * Tuning read by QuakeGPIEffect: tick interval, per-tick probability step, stun length, geyser FX
 * and an optional quake sound name.
 */
using UnityEngine;
using BelmeZa;
public class QuakeGPIEffectData : StatusEffectData
	{
		public float m_QuakeFallChanceInterval;
		public float m_IncreaseSpeed;
        public float m_StunDuration;
        public RData m_Geyser;
        public string m_QuakeSound;

        public QuakeGPIEffectData()
		{
		}
	}
