/*
 * Serializable settings for one enemy attack: the state to enter, its cooldown, its reach and
 * whether the target has to be in range.
 */
using UnityEngine;

[System.Serializable]
public class EnemyAttack
{
    public int m_AttackState;
    public float m_CooldownDuration;
    public float m_MaxDistance;
    public bool m_AttackOnlyIfInRange;

    [HideInInspector]
    public float m_CurrentCooldown;

    public EnemyAttack(float aCooldownDuration, float aMaxDistance, bool aAttackOnlyIfInRange, int aAttackState)
    {
        m_CooldownDuration = aCooldownDuration;
        m_MaxDistance = aMaxDistance;
        m_AttackOnlyIfInRange = aAttackOnlyIfInRange;
        m_AttackState = aAttackState;
        // The runtime cooldown starts at the full duration and is hidden from the inspector.
        m_CurrentCooldown = m_CooldownDuration;
    }
}
