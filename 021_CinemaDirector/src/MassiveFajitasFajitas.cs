/*
 * Drives one falling fajitas. It eases toward a ground point, then plays a landing sound and
 * starts taunting nearby non-boss enemies every frame. It reacts only to its first contact. A
 * knight contact heals the caster, and an enemy contact is reported through OnHitEnemy. Either way
 * the owner is asked through OnCreatePuddle to turn it into a puddle, and every taunt it applied
 * is released. Init must run to start the fall. Entering the pool stops the fall, unhooks the
 * collision and clears taunts.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MassiveFajitasFajitas : MonoBehaviour, IPoolableObject
{

    private const float ARRIVAL_TRESHOLD = .1f;
    private const string TAUNT_ID = "FajitasTaunt";
    private const string KNIGHT_EAT_SFX = "FasjitasKnightEst_SFX";
    private const string HIT_GROUND_SFX = "FajitasHitGround_SFX";

    public System.Action<MassiveFajitasFajitas> OnCreatePuddle;
    public System.Action<GameObject, Vector3> OnHitEnemy;

    public CollisionSampler m_Sampler;

    private bool m_CanUpdate = false;
    private MassiveFajitasData m_Data;
    private PlayingFX m_Fx;
    private PlayingFX m_GlowFX;
    private Vector3 m_FallTo;

    private List<CharacterController> m_Enemies;

    public PlayingFX FX
    {
        get
        {
            return m_Fx;
        }
    }
    public PlayingFX GlowFX
    {
        get
        {
            return m_GlowFX;
        }
    }

    public void Init(MassiveFajitasData aData, PlayingFX a_Fx, PlayingFX aGlowFX, Vector3 aPosToFall)
    {
        m_Data = aData;
        m_Fx = a_Fx;
        m_GlowFX = aGlowFX;
        m_FallTo = aPosToFall;
        StartCoroutine("Fall");

    }

    private IEnumerator Fall()
    {
        // The fall ends once the object is within 0.1 units of the target.
        while (Vector3.Distance(transform.position, m_FallTo) >= ARRIVAL_TRESHOLD)
        {
            // Each frame covers a fraction deltaTime*m_FallSpeed of the remaining distance. With
            // deltaTime 0.02 and speed 5, that is 10% per frame, so the object slows as it nears
            // the ground.
            transform.position = Vector3.LerpUnclamped(transform.position, m_FallTo, Time.deltaTime * m_Data.m_FallSpeed);
            yield return null;
        }
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(HIT_GROUND_SFX, transform, 1f, 0f);
        m_CanUpdate = true;
        // Collisions are hooked only after landing, so contacts during the fall are ignored.
        m_Sampler.OnCollisionStart += OnEnterCollision;

    }

    void Update() {
        if (!m_CanUpdate) {
            return;
        }
        // The list is re-queried every frame and kept in the field, so ClearTauntedEnemies
        // releases the enemies from the latest query.
        m_Enemies = CombatEnemyUtil.GetEnemiesInRangeExceptBoss(transform.position, m_Data.m_TauntRange);
        EnemyController lKnight;
        for (int i = 0; i < m_Enemies.Count; i++)
        {
            lKnight = m_Enemies[i] as EnemyController;
            if (lKnight != null && lKnight.IsTargetable() && !lKnight.IsImmuneToCrowdControl)
            {
                // The taunt is re-applied every frame to each targetable enemy in range that is
                // not immune to crowd control. It receives the arrival threshold, the power's
                // remaining time and this transform as arguments.
                m_Enemies[i].GetCrowdControlled(new CrowdControlledInfo(TAUNT_ID, typeof(TauntBehaviour), ECrowdControlPriority.MAGNETIZED, m_Data.GenericData.PowerColor, new object[] { ARRIVAL_TRESHOLD, MonoSingleton<PowerActivationManager>.Instance.RemainingTime, transform }));
            }    
        }
        
        
        
    }

    private void OnEnterCollision(GameObject aOther)
    {

        // Unhooking before any other step means only the first contact is ever handled.
        m_Sampler.OnCollisionStart -= OnEnterCollision;

        if (aOther.layer == LayerConstants.KNIGHT)
        {
            MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(KNIGHT_EAT_SFX, aOther.transform, 1f, 0f);

            m_Data.m_Caster.DirectHeal(PowerUtil.GetEffect(m_Data.m_HealAmoutPercent, m_Data.GenericData.PowerColor));
        }
        else if (aOther.layer == LayerConstants.ENEMY)
        {
            if (OnHitEnemy != null)
            {
                Vector3 lPos = transform.position;
                // The reported hit point is raised 0.8 units above the fajitas for the hit effect
                // and sound.
                lPos.y += 0.8f;
                OnHitEnemy(aOther, lPos);
            }
        }

        // A puddle is requested for a contact on any layer, not only knights or enemies.
        if (OnCreatePuddle != null) {
            OnCreatePuddle(this);
        }

        ClearTauntedEnemies();

    }

    /// <summary>
    /// Releases the taunt only on entries still targetable, then nulls the list so a second call
    /// does nothing.
    /// </summary>
    private void ClearTauntedEnemies() {
        if (m_Enemies != null)
        {
            for (int i = 0; i < m_Enemies.Count; i++)
            {
                if (m_Enemies[i] != null && m_Enemies[i].IsTargetable())
                {
                    m_Enemies[i].ReleaseCrowdControl(TAUNT_ID);
                }
            }
            m_Enemies.Clear();
        }
        m_Enemies = null;
    }
    #region IPoolableObject Implementation

    /// <summary>
    /// Resets the pooled instance so a reused fajitas waits for a new Init before it taunts or
    /// collides.
    /// </summary>
    public void OnEnterPool()
    {
        m_CanUpdate = false;
        StopAllCoroutines();
        if (m_Sampler != null)
        {
            m_Sampler.OnCollisionStart -= OnEnterCollision;
        }
        ClearTauntedEnemies();
    }

    public void OnExitPool()
    {

    }
    #endregion
}
