/*
 * Holds the settings for the gramophone power: effect references, the wave radius, the beat
 * intervals and damage values.
 */
using BelmeZa;
using UnityEngine;

public class DropTheBeatData : PowerData
{
    public RData m_GramophoneFX = null;
    public RData m_GlowFX = null;
    public RData m_SoundWaveFX = null;
    public RData m_HitFX = null;
    public float m_WaveRange = 10f;
    /// <summary>
    /// Seconds to wait before each wave, in order. The last entry repeats once the array is used
    /// up, and the array needs at least one entry.
    /// </summary>
    public float[] m_BeatArray = null;
    public int m_FlatBaseDmg = 25;
    public float m_AttackPower = 1.25f;
    public float m_WavesCD = 1f;
    public float m_SpawnRange = 5f;
}
