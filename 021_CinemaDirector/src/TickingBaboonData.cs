/*
 * Tuning for the baboon power: FX assets, hit damage and attack power, explosion radius, and drop
 * and swing delays in seconds.
 */
using UnityEngine;
using BelmeZa;

public class TickingBaboonData : PowerData
{
    public RData m_BaboonFX = null;
    public RData m_BombFX = null;
    public RData m_ExplosionFX = null;

    public int m_FlatDamage = 50;
    public float m_AttackPower = 5.0f;
    public float m_ExplosionRange = 4.0f;
    public float m_DropDelay = 2.0f;
    public float m_SwingDelay = 2.0f;
}
