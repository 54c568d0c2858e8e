/*
 * Makes every targetable enemy take a wedgie. A boxer FX appears on each, and after m_BoxerDelay a
 * wedgie FX is placed overhead. Each eligible enemy's WedgieOfDoomBoxer later raises OnWedgieDone,
 * which lifts the enemy with a levitate crowd control. On landing, OnEnemyLanded applies a
 * confusion crowd control and a damage-over-time status built once in UnleashPower. The coroutine
 * polls once a second and forces the power done when every listed enemy is dead, or at once if
 * there were none. ManagePowerDone stops the coroutine, unhooks boxers and, on cancel, strips all
 * effects.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Collections;

using BelmeZa;
public class WedgieOfDoomPower : Power
{
    private const string APPEAR_SFX = "WedgieOfDoom_Appear";
    private const string ACTIVATE_SFX = "WedgieOfDoom_Activate";
    private const float WEDGIE_LIFETIM_OFFSET = 2f;
    private const float IMMUNE_ICON_DURATION = 1.5f;
    private const float DUST_DURATION = 1f;
    private const string PULL_ID = "WedgiePull";
    private const string FEAR_ID = "WedgieFear";

    /// <summary>
    /// Set in Cast and read by all later steps.
    /// </summary>
    private WedgieOfDoomData m_PowerData;

    private HitData m_HitData;
    /// <summary>
    /// Shared by every enemy's damage-over-time status, so one set of damage values applies to all.
    /// </summary>
    private DamageOverTimeData m_EffectData;

    private List<CharacterController> m_Enemies;
    private List<WedgieOfDoomBoxer> m_Boxers;

    /// <summary>
    /// Cached and reused by the polling loop instead of allocating a new wait each second.
    /// </summary>
    private WaitForSeconds m_WaitASecond = new WaitForSeconds(1);

    public override void Cast()
    {
        m_PowerData = mPowerData.SpecificData as WedgieOfDoomData;
        mCaster.CastPower(m_PowerData.GenericData.PowerID, () => { UnleashPower(); }, null);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(APPEAR_SFX, mCaster.transform);

        m_Boxers = new List<WedgieOfDoomBoxer>();

        m_HitData = new HitData(m_PowerData.m_FlatBaseDmg, mCaster, mPowerData.m_PowerElement);
        m_HitData.PowerColor = m_PowerData.GenericData.PowerColor;
        m_HitData.AttackPowerPercent = m_PowerData.m_AttackPower;

        m_EffectData = new DamageOverTimeData();
        m_EffectData.m_Duration = m_PowerData.m_EffectDuration;
        m_EffectData.m_HitData = m_HitData;
        m_EffectData.HitFrequency = m_PowerData.m_TickFrequency;
        m_EffectData.m_Caster = mCaster;
        m_EffectData.m_PowerColor = m_PowerData.GenericData.PowerColor;
        m_EffectData.m_StatusEffectFX = m_PowerData.m_HitFX;
        m_EffectData.m_PoolName = "Power";
        m_EffectData.m_StatusClass = typeof(DamageOverTimeEffect);
        m_EffectData.m_PowerElement = mPowerData.m_PowerElement;

        // The enemy list is fixed here; enemies that become targetable later are not included.
        m_Enemies = CombatEnemyUtil.GetTargetableEnemyList();

        for (int i = 0; i < m_Enemies.Count; i++)
        {
            // Each boxer FX lasts m_BoxerDelay and is parented to its enemy so it moves with it.
            PlayPowerFX(m_PowerData.m_BoxerFX, m_Enemies[i].transform.position, Vector3.zero, m_PowerData.m_BoxerDelay).transform.SetParent(m_Enemies[i].transform);
        }

        StartCoroutine("WaitAndMakeWedgie");
    }

    private IEnumerator WaitAndMakeWedgie()
    {
        yield return new WaitForSeconds(m_PowerData.m_BoxerDelay);
        if (m_Enemies != null && m_Enemies.Count > 0)
        {
            MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(ACTIVATE_SFX, mCaster.transform);

            for (int i = 0; i < m_Enemies.Count; i++)
            {
                // The wedgie FX lives for the wedgie delay plus 2 s, so it outlasts the boxer's
                // sequence. With the defaults it lives 4 s, while OnWedgieDone fires at 2 + 1 = 3
                // s.
                PlayingFX lWedgieFx = PlayPowerFX(m_PowerData.m_WedgieFX, m_Enemies[i].VisualReference.OverheadTransform.position, Vector3.zero, m_PowerData.m_WedgieDelay + WEDGIE_LIFETIM_OFFSET);
                EnemyData lEnemyData = m_Enemies[i].GetEnemyData();
                // Only an enemy that is both BIG and a boss gets the immune icon; a big non-boss
                // or a small boss still gets the wedgie.
                if (lEnemyData.m_EnemySize != EEnemySize.BIG || !lEnemyData.m_IsBoss)
                {
                    WedgieOfDoomBoxer lBoxer = lWedgieFx.GetComponentInChildren<WedgieOfDoomBoxer>();
                    lBoxer.Init(m_Enemies[i], m_PowerData.m_WedgieDelay);
                    lBoxer.OnWedgieDone += OnWedgieDone;
                    m_Boxers.Add(lBoxer);
                }
                else
                {
                    m_Enemies[i].AddIcon(EFX.IMMUNE_ICON, IMMUNE_ICON_DURATION);
                }
            }
            // The power stays active until every enemy in the list is dead, checked once per
            // second.
            int lRemainingEnemyCount = m_Enemies.Count;
            while (lRemainingEnemyCount > 0)
            {
                yield return m_WaitASecond;
                lRemainingEnemyCount = GetNumOfRemainingEnemies();
            }
            PowerActivationManager.Instance.ForcePowerDone(m_PowerData.GenericData.PowerID);
        }
        else
        {
            PowerActivationManager.Instance.ForcePowerDone(m_PowerData.GenericData.PowerID);
        }
    }

    private int GetNumOfRemainingEnemies()
    {
        int lResult = 0;
        for (int i = 0; i < m_Enemies.Count; i++)
        {
            if (!m_Enemies[i].IsDead())
            {
                lResult++;
            }
        }
        return lResult;
    }

    private void OnWedgieDone(WedgieOfDoomBoxer aBoxer, CharacterController aEnemy)
    {
        // Unhooked on the first call, so each boxer triggers the lift once.
        aBoxer.OnWedgieDone -= OnWedgieDone;

        aEnemy.GetCrowdControlled(
            new CrowdControlledInfo(
                PULL_ID,
                typeof(LevitateBahavior),
                ECrowdControlPriority.KNOCKED_IN_AIR,
                m_PowerData.GenericData.PowerColor,
                m_PowerData.m_LiftDuration,
                0f,
                m_PowerData.m_LiftHeight));
        // Subscribes to landing after the levitate crowd control is requested. If the enemy has no
        // LevitateBahavior component at that point, no landing callback is registered and no fear
        // or damage follows.
        SetLevitateEvent(true, aEnemy);
    }

    private void ApplyEffects(CharacterController aEnemy)
    {
        // Confusion lasts the effect duration after GetEffect adjusts it. The damage-over-time
        // status is initialised with the shared data built in UnleashPower.
        aEnemy.GetCrowdControlled(
            new CrowdControlledInfo(
                FEAR_ID,
                typeof(ConfusedBehaviour),
                ECrowdControlPriority.STUNNED,
                m_PowerData.GenericData.PowerColor,
                GetEffect(m_PowerData.m_EffectDuration),
                EFX.CONFUSED_ICON));
        DamageOverTimeEffect lStatus = aEnemy.AddStatusEffect<DamageOverTimeEffect>(m_PowerData.GenericData.PowerColor, false);
        if (lStatus != null)
        {
            lStatus.Init(m_EffectData);
        }
    }

    private void SetLevitateEvent(bool aTrigger, CharacterController aEnemy)
    {
        LevitateBahavior lLevitateBehavior = aEnemy.GetComponent<LevitateBahavior>();
        if (aTrigger)
        {
            if (lLevitateBehavior != null)
            {
                lLevitateBehavior.OnEnemyGrounded += OnEnemyLanded;
            }
        }
        else
        {
            if (lLevitateBehavior != null)
            {
                lLevitateBehavior.OnEnemyGrounded -= OnEnemyLanded;
            }
        }
    }

    private void OnEnemyLanded(CharacterController aEnemy, LevitateBahavior aBehavior)
    {
        // Unhooked before the enemy is checked, so the callback runs once per landing.
        aBehavior.OnEnemyGrounded -= OnEnemyLanded;
        // Enemies that are no longer targetable when they land get no dust, fear or damage.
        if (aEnemy != null && aEnemy.IsTargetable())
        {
            PlayPowerFX(m_PowerData.m_DustFX, aEnemy.transform.position, Vector3.zero, DUST_DURATION);
            ApplyEffects(aEnemy);
        }
    }
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopAllCoroutines();
        // Only a cancel strips the damage-over-time, both crowd controls and the landing hooks; a
        // normal finish leaves running effects to expire on their own.
        if (a_IsPowerCanceled && m_Enemies != null)
        {
            for (int i = 0; i < m_Enemies.Count; i++)
            {
                DamageOverTimeEffect lEffect = m_Enemies[i].GetComponent<DamageOverTimeEffect>();
                if (lEffect != null)
                {
                    lEffect.EndEffect();
                }
                m_Enemies[i].ReleaseCrowdControl(PULL_ID);
                m_Enemies[i].ReleaseCrowdControl(FEAR_ID);
                SetLevitateEvent(false, m_Enemies[i]);
            }
            m_Enemies.Clear();
            m_Enemies.Clear();
        }
        if (m_Boxers != null)
        {
            // Boxer hooks are removed in every case, so boxers still waiting cannot start a lift
            // after the power ends.
            for (int i = 0; i < m_Boxers.Count; i++)
            {
                m_Boxers[i].OnWedgieDone -= OnWedgieDone;
            }
            m_Boxers.Clear();
            m_Boxers = null;
        }
    }
}
