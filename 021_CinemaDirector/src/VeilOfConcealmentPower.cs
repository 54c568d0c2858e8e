/*
 * Makes the caster invisible for a timed window in which enemies are confused and the caster's
 * next hit is boosted. UnleashPower starts a looping sound and two caster-parented FX, plays the
 * in sequence, and splits GetDuration into in, invisible and out parts. InvisDuration waits out
 * the in part, then confuses enemies, applies the damage buff and confuses enemies from new waves.
 * The first hit or the timer then calls PlayerVisible, which plays the out sequence and forces the
 * power done shortly after.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

public class VeilOfConcealmentPower : Power
{
    #region private variables

    private PlayingFX m_InvisibilityFXGO;
    private PlayingFX m_GenericGroundStrikeFXGO;
    private PlayingFX m_DamageFXGO;
    private AudioObject m_LoopingSFX;

    private VeilOfConcealmentSequence m_VeilOfConcealmentSequence;

    private VeilOfConcealmentData mTypedPowerData;
    private DamageDealtModifier m_BonusDamage;

    /// <summary>
    /// Set once the buff has been ended by a hit, by the timer or by ManagePowerDone, so later
    /// paths do not end it again.
    /// </summary>
    private bool m_IsAttackFinished;

    private float m_InSequenceDuration;
    private float m_OutSequenceDuration;
    private float m_InvisDuration;

    private const string LOOPING_SOUND = "Power_VeilOfConcealment";
    private const string STRIKE_SOUND = "VeilOfConcealment_Impact";

    #endregion private variables

    #region Power methods

    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as VeilOfConcealmentData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_LoopingSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(LOOPING_SOUND, mCaster.transform);
        // The completion callback clears the field, so later Stop calls skip a sound that has
        // already finished.
        if (m_LoopingSFX != null)
            m_LoopingSFX.SetPlayingCompleteCallback(x => m_LoopingSFX = null);

        // Instantiate Invis FX
        m_InvisibilityFXGO = PlayPowerFX(mTypedPowerData.m_ConcealmentFX, mCaster.transform.position, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration());

        // Instantiate Generic Ground Strike
        m_GenericGroundStrikeFXGO = PlayPowerFX(mTypedPowerData.m_GenericGroundStrikeFX, mCaster.transform.position, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration());

        //set color
        m_GenericGroundStrikeFXGO.GetComponent<FXStartColor>().SetColor(mTypedPowerData.m_GenericGroundStrikeColor);

        //Set parents
        m_InvisibilityFXGO.SetParent(mCaster.transform); //Params : Attach the FX to the player who casts it
        m_GenericGroundStrikeFXGO.SetParent(mCaster.transform);

        // Get VeilOfConcealmentSequence Component
        m_VeilOfConcealmentSequence = m_InvisibilityFXGO.GetComponent<VeilOfConcealmentSequence>();
        m_VeilOfConcealmentSequence.Init(mCaster); // Params = KnightController Caster

        //GetDuration
        m_InSequenceDuration = m_VeilOfConcealmentSequence.GetInSequenceDurationWithDelay();
        m_OutSequenceDuration = m_VeilOfConcealmentSequence.GetOutSequenceDurationWithDelay();
        // Time between the two sequences. For example, a 10 second power with a 1 s in and 1.5 s
        // out sequence leaves 7.5 seconds.
        m_InvisDuration = GetDuration() - m_InSequenceDuration - m_OutSequenceDuration;

        //stop DelayedForceDone in Case the AbilityController removes the VeilOfConcealment from the Ability Queu
        StopCoroutine(DelayedForcePowerDone());

        //starts strike duration
        StartCoroutine(InvisDuration());
    }

    private void ApplyDamageBuff()
    {
        // Listens for the caster's next hit, which ends the buff and the invisibility early.
        mCaster.OnHitEnemy += OnAttack;
        m_IsAttackFinished = false;

        m_BonusDamage = mCaster.AddStatusEffect<DamageDealtModifier>(mPowerData.PowerColor, false);
        if (m_BonusDamage != null)
        {
            DamageDealtModifierEffectData effectData = new DamageDealtModifierEffectData();
            // m_DamageModifier, which defaults to 25, is scaled through GetEffect before it
            // becomes the multiplier.
            effectData.DamageMultiplier = GetEffect(mTypedPowerData.m_DamageModifier);
            effectData.m_StatusClass = typeof(DamageDealtModifier);
            effectData.m_Caster = mCaster;
            effectData.m_PowerColor = mPowerData.PowerColor;
            effectData.m_PowerElement = mPowerData.m_PowerElement;
            m_BonusDamage.Init(effectData);
        }
    }

    private void OnAttack(GameObject a_HitableObject, HitData aDamage)
    {
        // The damage FX copies the hit object's rotation so it lines up with the target.
        m_DamageFXGO = PlayPowerFX(mTypedPowerData.m_DamageFX, a_HitableObject.transform.position, Vector3.zero, 1.5f, GetDuration());
        m_DamageFXGO.transform.eulerAngles = a_HitableObject.transform.eulerAngles;

        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(STRIKE_SOUND, a_HitableObject.transform);

        mCaster.OnHitEnemy -= OnAttack;
        m_BonusDamage.EndEffect();
        m_IsAttackFinished = true;

        List<CharacterController> enemies = CombatEnemyUtil.GetTargetableEnemyList();
        for (int i = 0; i < enemies.Count; i++)
        {
            CharacterController enemy = enemies[i];
            if (enemy != null)
            {
                // The ID must match the one used in ConfuseEnemies for the release to find the
                // crowd control.
                enemy.ReleaseCrowdControl("Confused");
            }
        }

        if (m_LoopingSFX != null)
            m_LoopingSFX.Stop();

        PlayerVisible();
    }

    private void OnWaveSpawnEnd(EWaveType aWaveType, int aWaveIndex)
    {
        // Enemies from a wave that spawns mid-power are confused only for the power's remaining
        // time minus the out sequence.
        ConfuseEnemies(MonoSingleton<PowerActivationManager>.Instance.RemainingTime - m_OutSequenceDuration);
    }

    #endregion Power methods

    #region coroutines

    private System.Collections.IEnumerator InvisDuration()
    {
        yield return new WaitForSeconds(m_InSequenceDuration);
        MonoSingleton<EnemySpawnManager>.Instance.OnWaveSpawnEnd += OnWaveSpawnEnd;
        ConfuseEnemies(m_InvisDuration);
        ApplyDamageBuff();


        // Using the example above, this waits 7.5 - 1.5 = 6 s, so the caster turns visible at 7 s.
        // DelayedForcePowerDone then fires at 7 + 1.5 + 0.1 = 8.6 s.
        yield return new WaitForSeconds(m_InvisDuration - m_OutSequenceDuration);

        // Timer End
        if (!m_IsAttackFinished)
        {
            m_BonusDamage.EndEffect();
            m_IsAttackFinished = true;
        }

        PlayerVisible();
    }

    /// <summary>
    /// Every currently targetable enemy gets the "Confused" crowd control with the duration and
    /// confused icon as arguments.
    /// </summary>
    private void ConfuseEnemies(float aDuration)
    {
        List<CharacterController> enemies = CombatEnemyUtil.GetTargetableEnemyList();
        for (int i = 0; i < enemies.Count; i++)
        {
            enemies[i].GetCrowdControlled(new CrowdControlledInfo("Confused", typeof(ConfusedBehaviour), ECrowdControlPriority.BLIND, mPowerData.PowerColor, new object[] { aDuration, EFX.CONFUSED_ICON }));
        }
    }

    private void PlayerVisible()
    {
        // The IsInstantiated check keeps unsubscribing from touching the manager when no instance
        // exists.
        if (MonoSingleton<EnemySpawnManager>.IsInstantiated)
            MonoSingleton<EnemySpawnManager>.Instance.OnWaveSpawnEnd -= OnWaveSpawnEnd;

        StopCoroutine(InvisDuration());
        m_VeilOfConcealmentSequence.PlayOutSequence();

        StartCoroutine(DelayedForcePowerDone());
    }

    private System.Collections.IEnumerator DelayedForcePowerDone()
    {
        // The extra 0.1 s lets the out sequence finish before the power is forced done.
        yield return new WaitForSeconds(m_OutSequenceDuration + 0.1f);
        MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
    }

    #endregion coroutines

    /// <summary>
    /// Unhooks the wave and hit handlers, stops the loop and every coroutine, and ends the buff
    /// only if no earlier path has done so.
    /// </summary>
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if (MonoSingleton<EnemySpawnManager>.IsInstantiated)
            MonoSingleton<EnemySpawnManager>.Instance.OnWaveSpawnEnd -= OnWaveSpawnEnd;

        if (mCaster != null)
        {
            mCaster.OnHitEnemy -= OnAttack;
        }

        if (m_LoopingSFX != null)
            m_LoopingSFX.Stop();

        StopAllCoroutines();

        if (!m_IsAttackFinished)
        {
            if (m_BonusDamage != null)
            {
                m_BonusDamage.EndEffect();
            }
            m_IsAttackFinished = true;
        }
    }
}
