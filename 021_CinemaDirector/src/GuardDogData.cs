/*
 * Tuning for the guard dog power: how often and how far it checks for enemies, hit damage, bark
 * radius and timings, its FX, the fear it causes and its sound names.
 */
using UnityEngine;
using BelmeZa;

public class GuardDogData : PowerData
{
    public float m_DelayBetweenGuardCheck = 0.5f;

    public float m_GuardCheckRadius = 8.0f;
    public int m_FlatDamage;
    public float m_AttackPower;

    public float m_DogBarkEffectRadius = 12.0f;
    public float m_DogBarkDuration = 1.0f;
    public float m_DogBarkFadeoutDuration = 0.5f;

    public RData m_DogHouseFX;
    public RData m_DogBarkFX;

    public float m_FearDuration;
    public float m_FearFleeDistance;

    public string m_IdleLoop_SFX = "IdleLoop_SFX";
    public string m_GuardDog_SFX = "Power_GuardDog";
    public float m_BarkSFXDuration = 2.0f;
}
