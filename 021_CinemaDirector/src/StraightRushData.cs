using UnityEngine;
using BelmeZa;

/// <summary>
/// Data StraightRush does not change trought the fight or attack
/// </summary>
[System.Serializable]
public class StraightRushData
{
    /// <summary>
    /// All StraightRushData values are set in data and are not changed during the fight.
    /// </summary>
    public float m_Cooldown;

    public float m_AngularSpeed;

    /// <summary>
    /// Time that the boss has before starting his rush on visual telegraph
    /// </summary>
    public float m_TimeBeforeRushing;

    /// <summary>
    /// Speed added on the entity speed, but not multiplied
    /// </summary>
    public float m_SpeedMultiplierAdded;
}
