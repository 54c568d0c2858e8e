/*
 * Cast stores the typed data and asks the caster to cast. UnleashPower starts a fresh
 * detected-enemy list, plays the appear sound, attaches activation FX to the caster and starts
 * ChainDelay. After m_ChainDelay, CreateChain spawns the beam, subscribes to its hitzone's events,
 * turns the caster toward the closest enemy and starts the hitzone. Each enemy detected for the
 * first time is hit once and, if it survives, slowed and made vulnerable. ManagePowerDone stops
 * everything, ends vulnerability effects, detaches from the hitzone and drops the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class ShadowSnailPower : Power
{
    private const string CONFUSED_ID = "Confused";

    private const string CHAIN_DELAY_ID = "ChainDelay";

    private ShadowSnailData mTypedPowerData;
    private PlayingFX m_ActivateFx;
    private PlayingFX m_BeamFx;
    private ShadowSnailHitzone m_Hitzone;

    /// <summary>
    /// These are the enemies already handled during this unleash, so that each one is hit at most
    /// once however many frames it is sampled.
    /// </summary>
    private List<EnemyController> m_DetectedEnemyList;

    public ShadowSnailPower()
    { }

    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as ShadowSnailData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_DetectedEnemyList = new List<EnemyController>();

        GameAudioManager.Instance.Play2DSound(mTypedPowerData.m_AppearSfxLinkage);

        m_ActivateFx = PlayPowerFX(mTypedPowerData.m_ActivateFx, mCaster.transform.position, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
        // Passing worldPositionStays = true keeps the FX where it was spawned while making it
        // follow the caster.
        m_ActivateFx.transform.SetParent(mCaster.transform, true);
        
        // The coroutine is stopped by name before it starts, so a repeated unleash restarts the
        // delay instead of creating two beams.
        StopCoroutine(CHAIN_DELAY_ID);
        StartCoroutine(CHAIN_DELAY_ID);
    }

    private IEnumerator ChainDelay()
    {
        float time = 0f;
        while (time < mTypedPowerData.m_ChainDelay)
        {
            time += Time.deltaTime;

            yield return 0;
        }

        CreateChain();
    }

    private void CreateChain()
    {
        //Create Chain hitzone
        m_BeamFx = PlayPowerFX(mTypedPowerData.m_TrailFx, mCaster.transform.position, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
        m_Hitzone = m_BeamFx.GetComponent<ShadowSnailHitzone>();
        // The handlers are subscribed for each chain and removed in OnDetectionEnd, so a pooled
        // hitzone does not keep calling into this power.
        m_Hitzone.m_CollisionSampler.OnCollisionStart += OnCollisionStart;
        m_Hitzone.OnDetectionEnd += OnDetectionEnd;

        CharacterController l_ClosestEnemy = CombatEnemyUtil.GetClosestEnemy(mCaster.transform.position);
        if (l_ClosestEnemy != null)
        {
            // If no enemy is found, the caster keeps its current facing.
            mCaster.transform.LookAt(l_ClosestEnemy.transform);
        }
        // The beam looks at a point one unit ahead of the caster, so it points wherever the caster
        // now faces, horizontal apart from the caster's tilt.
        m_BeamFx.transform.LookAt(mCaster.transform.position + mCaster.transform.forward);

        m_Hitzone.Init(mTypedPowerData);
    }

    private void OnCollisionStart(GameObject a_Collision)
    {
        EnemyController l_EnemyController = a_Collision.GetComponent<EnemyController>();
        // Hits on anything without an EnemyController, or on untargetable enemies, are ignored.
        if (l_EnemyController == null)
        {
            return;
        }
        if (!l_EnemyController.IsTargetable())
        {
            return;
        }
        // The Contains check runs before the hit, so an enemy that stays inside the beam across
        // frames is processed only once.
        if (!m_DetectedEnemyList.Contains(l_EnemyController))
        {
            m_DetectedEnemyList.Add(l_EnemyController);

            AddHit(l_EnemyController);

            // An enemy killed by the hit gets no slow and no vulnerability.
            if (l_EnemyController.IsDead())
            {
                return;
            }

            AddSlowEffect(l_EnemyController);
            AddVulnerabilityEffect(l_EnemyController);
        }
    }

    private void AddHit(EnemyController a_EnemyController)
    {
        HitData l_HitData = new HitData(mTypedPowerData.m_FlatDamage, mCaster, mPowerData.m_PowerElement);
        // The damage is m_FlatDamage plus the caster's attack power scaled by m_RatioDamage, both
        // carried in a new HitData for each enemy.
        l_HitData.AttackPowerPercent = mTypedPowerData.m_RatioDamage;
        l_HitData.PowerColor = mPowerData.PowerColor;
        a_EnemyController.ReceiveHit(l_HitData);
        GameAudioManager.Instance.Play3DSoundWithParent(mTypedPowerData.m_AppearSfxLinkage, mCaster.transform);

        PlayingFX l_Hit = PlayPowerFX(mTypedPowerData.m_ImpactFx, a_EnemyController.transform.position, Vector3.zero, mTypedPowerData.m_ImpactFxDuration);
        // The impact FX is parented to the enemy's HitFXParent, so it follows the enemy.
        l_Hit.SetParent(a_EnemyController.VisualReference.HitFXParent);
    }

    private void AddSlowEffect(EnemyController a_EnemyController)
    {
        ChangeGlobalSpeedEffect effectChangeSpeed = a_EnemyController.gameObject.GetComponent<ChangeGlobalSpeedEffect>();
        // If a speed effect from the same caster is already there, only its timer is reset.
        // Otherwise a new one is requested.
        if (effectChangeSpeed != null
            && effectChangeSpeed.Caster == mCaster)
        { // Same power has been put => reset the effect
            effectChangeSpeed.Reset();
            return;
        }

        // AddStatusEffect can return null, and then no slow is applied.
        effectChangeSpeed = a_EnemyController.AddStatusEffect<ChangeGlobalSpeedEffect>(mPowerData.PowerColor);
        if (effectChangeSpeed != null)
        {
            ChangeGlobalSpeedEffectData l_Data = new ChangeGlobalSpeedEffectData();
            // Unlike the vulnerability below, the slow strength is not scaled by power color.
            l_Data.m_SpeedMultiplier = mTypedPowerData.m_SlowEffectRatio;
            l_Data.m_Duration = mTypedPowerData.m_SlowEffectDuration;
            l_Data.m_Caster = mCaster;
            l_Data.m_PoolName = "Power";
            l_Data.m_StatusClass = typeof(ChangeGlobalSpeedEffect);
            l_Data.m_PowerColor = mPowerData.PowerColor;
            l_Data.m_PowerElement = mPowerData.m_PowerElement;
            effectChangeSpeed.Init(l_Data);
        }
    }

    private void AddVulnerabilityEffect(EnemyController a_EnemyController)
    {
        ReceivedDamageModifierEffect effectReceivedDamage = a_EnemyController.gameObject.GetComponent<ReceivedDamageModifierEffect>();
        // This follows the same reset-or-add rule as the slow, keyed on the effect's Caster.
        if (effectReceivedDamage != null
            && effectReceivedDamage.Caster == mCaster)
        { // Same power has been put => reset the effect
            effectReceivedDamage.Reset();
            return;
        }

        effectReceivedDamage = a_EnemyController.AddStatusEffect<ReceivedDamageModifierEffect>(mPowerData.PowerColor);
        if (effectReceivedDamage != null)
        {
            ReceivedDamageModifierEffectData l_Data = new ReceivedDamageModifierEffectData();
            // The positive ratio (0.15 by default) is scaled by power color through PowerUtil and
            // stored as DamageReduction.
            l_Data.DamageReduction = PowerUtil.GetEffect(mTypedPowerData.m_VulnerabilityEffectRatio, mPowerData.PowerColor);
            l_Data.m_Duration = mTypedPowerData.m_VulnerabilityEffectDuration;
            l_Data.PoolName = "Power";
            l_Data.m_StatusClass = typeof(ReceivedDamageModifierEffect);
            l_Data.VulnerabilityFX = mTypedPowerData.m_VulnerabilityFx;
            l_Data.m_PowerColor = mPowerData.PowerColor;
            l_Data.m_PowerElement = mPowerData.m_PowerElement;

            effectReceivedDamage.Init(l_Data);
        }
    }

    private void OnDetectionEnd()
    {
        // The null check makes a second call do nothing. The method runs from the hitzone's end
        // event and again from ManagePowerDone.
        if (m_Hitzone != null)
        {
            m_Hitzone.m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
            m_Hitzone.OnDetectionEnd -= OnDetectionEnd;

            m_Hitzone = null;
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // This stops a pending ChainDelay, so a chain is never created after the power ends.
        StopAllCoroutines();

        // Vulnerability effects are ended early on every living enemy, while slows are left to run
        // out their own duration.
        List<CharacterController> l_AliveEnemies = CombatEnemyUtil.GetAliveEnemyList();
        foreach (CharacterController l_Enemy in l_AliveEnemies)
        {
            ReceivedDamageModifierEffect l_ReceivedDamageEffect = l_Enemy.GetComponent<ReceivedDamageModifierEffect>();
            if (l_ReceivedDamageEffect != null)
            {
                l_ReceivedDamageEffect.EndEffect();
            }
        }

        if (m_Hitzone != null)
        {
            // The hitzone's coroutines are stopped first, so it cannot raise OnDetectionEnd after
            // the handlers are removed.
            m_Hitzone.StopAllCoroutines();

            OnDetectionEnd();
        }

        if (m_DetectedEnemyList != null)
        {
            m_DetectedEnemyList.Clear();
            // The list is set to null, and the next UnleashPower allocates a new one.
            m_DetectedEnemyList = null;
        }
    }
}
