/*
 * Trigger volume carried by the AgentOfAwesome dash, which acts only while the caster's body
 * moves. Touching an arena limit reports true through OnArenaLimit, and leaving one reports false.
 * Touching an enemy plays an impact FX there and, if the enemy is targetable and not immune to the
 * power color, knocks it back and hits it. Init must run after every spawn, because entering the
 * pool clears the hit data and impact FX.
 */
using System;
using UnityEngine;
using BelmeZa;

public class DashOutTrigger : UnityBehaviour, IPoolableObject
{
    #region Fields
    // Constants
    private const int ARENA_LIMIT_LAYER_MASK = 1 << 20;
    /// <summary>
    /// These masks select layers 20 and 16 by bit. For example, an object on layer 16 gives 1
    /// &lt;&lt; 16 = 65536, which is nonzero when ANDed with this mask.
    /// </summary>
    private const int ENEMY_LAYER_MASK = 1 << 16;
    private const float IMPACT_FX_DURATION = 3f;
    // Delegates
    public Action<bool> OnArenaLimit;
    // Variables
    public RData m_ImpactFx;

    public Collider m_Collider;
    HitData m_HitData = null;
    private AgentOfAwesomeData m_PowerData;
    private Rigidbody m_CasterRigidbody;
    #endregion

    #region Mono
    protected void OnDestroy()
    {
        m_HitData = null;
        m_ImpactFx = null;
        base.OnDestroy();
    }
    #endregion

    #region Methods
    public void Init(HitData aData, RData aImpact, AgentOfAwesomeData aPowerData, Rigidbody aKnight)
    {
        m_PowerData = aPowerData;
        m_HitData = aData;
        m_ImpactFx = aImpact;
        m_Collider.enabled = false;
        m_CasterRigidbody = aKnight;
    }

    void OnTriggerEnter(Collider aCol)
    {
        // Contacts are ignored while the caster's body is at rest, so standing against a limit or
        // an enemy does nothing.
        if (m_CasterRigidbody.velocity != Vector3.zero)
        {
            if (((1 << aCol.gameObject.layer) & ARENA_LIMIT_LAYER_MASK) != 0)
            {
                if (OnArenaLimit != null)
                    OnArenaLimit(true);
            }
            else if (((1 << aCol.gameObject.layer) & ENEMY_LAYER_MASK) != 0)
            {
                EnemyController enemyController = aCol.gameObject.GetComponent<EnemyController>();

                if (enemyController == null)
                    return;

                // The impact FX plays for 3 s even on enemies that are immune or not targetable.
                MonoSingleton<FXManager>.Instance.PlayFX(m_ImpactFx,
                                                        enemyController.transform.position,
                                                        Vector3.zero,
                                                        IMPACT_FX_DURATION,
                                                        "Power");
                if (enemyController.IsImmuneToColor(m_PowerData.GenericData.PowerColor) == false && enemyController.IsTargetable())
                {
                    // The knock back points from the trigger's centre toward the enemy, with force
                    // m_KnockBackForce.
                    Vector3 direction = enemyController.transform.position - transform.position;
                    enemyController.KnockBack(direction, m_PowerData.m_KnockBackForce);
                    enemyController.ReceiveHit(m_HitData);
                }
            }
        }
    }

    void OnTriggerExit(Collider aCol)
    {
        if (((1 << aCol.gameObject.layer) & ARENA_LIMIT_LAYER_MASK) != 0)
        {
            if (OnArenaLimit != null)
                OnArenaLimit(false);
        }
    }
    #endregion

    #region IPoolableObject
    public void OnEnterPool()
    {
        m_HitData = null;
        m_ImpactFx = null;
    }

    public void OnExitPool()
    {
    }
    #endregion
}
