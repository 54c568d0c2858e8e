/*
 * Settings for ElectrocuteEffect: strike interval and range, bolt offset, sound, hit data and
 * effects.
 */
using UnityEngine;
using BelmeZa;

public class ElectrocuteEffectData : StatusEffectData
{
    public float m_HitDely;
    public float m_Distance;
    public float m_FXSpawnDistance;

    public string m_SFX;
    public HitData m_HitData;
    public RData m_ImpactFX;
    public RData m_LightningFX;
}
