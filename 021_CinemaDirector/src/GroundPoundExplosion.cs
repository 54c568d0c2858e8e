/*
 * Sits on the ground pound FX and applies its damage and stuns. Explode stores the hit data and
 * hit FX, starts WaitAndActivateCollider and resets the stunned list. After
 * m_ExplosionDamageDelay, the coroutine hits every enemy within m_ExplosionRadius and stuns the
 * targetable ones. UpdateStunedList lets GroundPoundPower remove enemies as they die. The power
 * ends when no enemy was stunned or when the last stunned enemy is removed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class GroundPoundExplosion : MonoBehaviour
{
    private HitData m_HitData;
    private List<CharacterController> m_StunedEnemies;
    private RData m_ReceiveHitRData;

    public void Explode(HitData aDamageHit, RData aReceiveHitRData)
    {
        m_HitData = aDamageHit;
        m_ReceiveHitRData = aReceiveHitRData;
        StartCoroutine("WaitAndActivateCollider");
        // The list is built after the coroutine starts. This still works because the coroutine
        // waits first and only touches the list after that wait.
        InitSturnedList();
    }

    private void InitSturnedList()
    {  
        if (m_StunedEnemies != null)
        {
            m_StunedEnemies.Clear();
        }
        m_StunedEnemies = new List<CharacterController>();
    }

    private IEnumerator WaitAndActivateCollider()
    {
        // Settings come from the global GROUND_POUND power data, not from the caller.
        GroundPoundData data = PowerUtil.GetPowerData(EPower.GROUND_POUND).SpecificData as GroundPoundData;
        yield return new WaitForSeconds(data.m_ExplosionDamageDelay);
        List<CharacterController> enemies = CombatEnemyUtil.GetEnemiesInRange(transform.position, data.m_ExplosionRadius);
        for( int i = 0; i < enemies.Count; i++ )
        {
            CharacterController enemy = enemies[i];
            if(enemy == null)
            {
                continue;
            }
            // The same HitData object is reused for every enemy, with its FX and pool name set
            // before each hit.
            m_HitData.HitFX = m_ReceiveHitRData;
            m_HitData.FxPoolName = "Power";
            enemy.ReceiveHit(m_HitData);
            if (enemy.IsTargetable() && enemy.IsTargetable())
            {
                m_StunedEnemies.Add(enemy);
                // The stun length uses only the first m_StunDuration entry, scaled by
                // PowerUtil.GetEffect for the power colour.
                enemy.GoStun(PowerUtil.GetEffect(data.m_StunDuration[0], data.GenericData.PowerColor), data.GenericData.PowerColor);
            }
        }

        // If no enemy was stunned, nothing will ever empty the list, so the power is ended right
        // away.
        if (m_StunedEnemies.Count == 0)
        {
            MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(data.GenericData.PowerID);
        }
    }

    /// <summary>
    /// Returns how many stunned enemies remain; zero means the power can end. An unknown enemy
    /// gives -1.
    /// </summary>
    public int UpdateStunedList(EnemyController aEnemy)
    {
        if (m_StunedEnemies.Contains(aEnemy))
        {
            // With three stunned enemies, removing one returns 2; GroundPoundPower ends the power
            // when the returned count reaches 0.
            m_StunedEnemies.Remove(aEnemy);
        }
        else
        {
            return -1;
        }
        return m_StunedEnemies.Count;
    }
}
