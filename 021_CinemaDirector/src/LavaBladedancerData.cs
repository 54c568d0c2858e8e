/*
 * Tuning values for the bladedancer: combo cooldown, rest time, trail effects, and arrays indexed
 * by the controller's speed level.
 */
using UnityEngine;
using BelmeZa;


public class LavaBladedancerData : EnemyData
{
    public float m_MeleeComboCooldownDuration;

    public float m_ExaustedDuration;

    public RData m_WeaponTrailOrange;

    public RData m_WeaponTrailPurple;

    public RData m_MoveTrail;

    /// <summary>
    /// Entries at the same index belong to the same speed level; the usable level count is the
    /// shorter of the duration and boost arrays.
    /// </summary>
    public RData[] m_AnticipationFX;
    public float[] m_AnticipationDuration;

    public float[] m_SpeedBoost;
}
