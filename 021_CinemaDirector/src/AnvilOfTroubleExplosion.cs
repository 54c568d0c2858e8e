/*
 * Deals the anvil's final blow. InitExplosion, called by AnvilOfTroublePower once the hammer delay
 * ends, builds a STRONG hit from m_FlatBaseDamage and m_ExplosionAPModifier, then at once hits
 * every EnemyController within m_ExplosionRadius of this object. The m_Enemy field carries the
 * current enemy from DamageEnemiesExplosion to ExplosionHit.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnvilOfTroubleExplosion : MonoBehaviour
{
    public GameObject m_HammerGO;

    EnemyController m_Enemy;
    Vector3 m_ExplosionPos;
    KnightController m_Caster;
    HitData m_HitData;
    AnvilOfTroubleData m_PowerData;

    //--------------------------------------------------------------------------

    public void InitExplosion(Vector3 a_Position, AnvilOfTroubleData a_PowerData, KnightController a_Caster)
    {
        m_PowerData = a_PowerData;
        m_ExplosionPos = a_Position;
        m_Caster = a_Caster;

        m_HitData = new HitData(m_PowerData.m_FlatBaseDamage, m_Caster, m_PowerData.GenericData.m_PowerElement)
        {
            AttackPowerPercent = m_PowerData.m_ExplosionAPModifier,
            PowerColor = m_PowerData.GenericData.PowerColor,
            HitStrength = EHitStrength.STRONG,
        };

        DamageEnemiesExplosion();
    }

    //--------------------------------------------------------------------------

    void DamageEnemiesExplosion()
    {
        List<CharacterController> enemies = CombatEnemyUtil.GetEnemiesInRange(transform.position, m_PowerData.m_ExplosionRadius);
        // The search is centred on this object's transform; AnvilOfTroublePower passes that same
        // strike FX position as a_Position. Characters without an EnemyController are skipped.
        for (int i = enemies.Count - 1; i >= 0; --i)
        {
            m_Enemy = enemies[i].GetComponent<EnemyController>();

            if (m_Enemy != null)
            {
                Vector3 dir = (m_Enemy.transform.position - m_ExplosionPos);
                dir.y = 0;
                dir.Normalize();
                ExplosionHit(dir);
            }
        }
    }

    //--------------------------------------------------------------------------

    void ExplosionHit(Vector3 a_Dir)
    {
        m_Enemy.ReceiveHit(m_HitData);
    }
}
