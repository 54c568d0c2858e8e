/*
 * Deals the anvil's landing hit. InitShockwave, called by AnvilOfTroublePower after
 * m_AnvilFallDelay, builds a MIN-strength hit from m_FlatBaseDamage and m_ShockwaveAPModifier,
 * then at once hits every EnemyController within m_ExplosionRadius of this object. The explosion
 * that follows uses the same radius and base damage.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnvilOfTroubleShockwave : MonoBehaviour 
{
    public GameObject m_AnvilGO;

    EnemyController m_Enemy;
    Vector3 m_ExplosionPos;
    KnightController m_Caster;
    HitData m_HitData;
    AnvilOfTroubleData m_PowerData;

    //--------------------------------------------------------------------------

    public void InitShockwave(Vector3 a_Position, AnvilOfTroubleData a_PowerData, KnightController a_Caster)
    {
        m_PowerData = a_PowerData;
        m_ExplosionPos = a_Position;
        m_Caster = a_Caster;

        m_HitData = new HitData(m_PowerData.m_FlatBaseDamage, m_Caster, m_PowerData.GenericData.m_PowerElement)
        {
            AttackPowerPercent = m_PowerData.m_ShockwaveAPModifier,
            PowerColor = m_PowerData.GenericData.PowerColor,
            HitStrength = EHitStrength.MIN,
        };

        DamageEnemiesShockwave();
    }

    //--------------------------------------------------------------------------

    void DamageEnemiesShockwave()
    {
        List<CharacterController> enemies = CombatEnemyUtil.GetEnemiesInRange(transform.position, m_PowerData.m_ExplosionRadius);
        for (int i = enemies.Count - 1; i >= 0; --i)
        {
            // m_Enemy is set here and read by ShockwaveHit, so the two must run in this order;
            // characters without an EnemyController are skipped.
            m_Enemy = enemies[i].GetComponent<EnemyController>();

            if (m_Enemy != null)
            {
                Vector3 dir = (m_Enemy.transform.position - m_ExplosionPos);
                dir.y = 0;
                dir.Normalize();
                ShockwaveHit(dir);
            }
        }
    }

    //--------------------------------------------------------------------------

    void ShockwaveHit(Vector3 a_Dir)
    {
        m_Enemy.ReceiveHit(m_HitData);
    }
}
