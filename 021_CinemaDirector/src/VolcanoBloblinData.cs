/*
 * Breath tuning added to the firestarter data: attack cooldown and range, hit frequency, turning
 * speed, and the effects played.
 */
using UnityEngine;
using BelmeZa;

public class VolcanoBloblinData : FirestarterBloblinData
{
    public float m_FireBreathCooldown = 5f;
    public float m_FireBreathRange = 3f;
    public float m_FireBreathDuration = 10f;
    public float m_DragonBreathHitFrequency;
    public float m_FireBreathRotSpeed = 10f;

    public RData m_DragonBreathFire;
    public RData m_DragonBreathGlow;
    public RData m_DragonBreathMouthLight;
}
