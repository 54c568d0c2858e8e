/*
 * Turns the caster's next stretch of combat into a damage buff with comic-book hit effects. Cast
 * stores the typed data, picks a weapon glow for the knight type and asks the caster to cast,
 * passing UnleashPower as the callback. UnleashPower starts the sounds, the aura and weapon FX,
 * the loop-sound fade and the buff, and subscribes OnAttack to the caster's hits. Each hit plays
 * impact FX and a randomly chosen word FX with its sound, then knocks the enemy up;
 * OnBehaviourDone stuns it once the knock-up ends. ManagePowerDone stops the coroutines and the
 * loop sound and unhooks OnAttack, ending the buff early only when the power is canceled.
 */
using System.Collections;
using BelmeZa;
using UnityEngine;

/// <summary>
///  Handles Superhero Bodyslam power.
/// </summary>
public class SuperHeroBodyslamPower : Power
{
    /// <summary>
    /// Set in Cast from the generic power data and read by almost every later method, so Cast has
    /// to run before UnleashPower.
    /// </summary>
    private SuperHeroBodyslamData mTypedPowerData;

    // Audio
    private const string ACTIVATION_SFX = "ActivationSFX";
    private const string LOOP_SFX = "LoopSFX";
    private const string IMPACTBAM_SFX = "ImpactBAMSFX";
    private const string IMPACTSLAM_SFX = "ImpactSLAMSFX";
    private const string IMPACTPOW_SFX = "ImpactPOWSFX";
    /// <summary>
    /// Crowd-control id shared by OnAttack and OnBehaviourDone; both must use the same string for
    /// the stun to follow the knock-up.
    /// </summary>
    private const string KNOCK_UP_ID = "SuperHeroBodyslam_KnockedUp";
    /// <summary>
    /// Seconds before the end of the power's duration at which FadeAuraSFX starts lowering the loop
    /// volume.
    /// </summary>
    private const float SOUND_FADE_TIME_OFFSET = 1.5f;
    private const float IMPACT_DURATION = 1.0f;
    private const float SUPERHEROFX_YOFFSET = 1.0f;
    /// <summary>
    /// Bounds for the random word pick in OnAttack: flooring a value in [1, 3.99] yields 1, 2 or 3,
    /// so each of the three words gets roughly a third of the range.
    /// </summary>
    private const float MINIMUM = 1.0f;
    private const float MAXIMUM = 3.99f;

    // FX
    private PlayingFX m_AuraFX;
    private PlayingFX m_BamFX;
    /// <summary>
    /// Chosen per knight type by InitWeapon and read by SetWeaponFX.
    /// </summary>
    private EFX m_WeaponFX;
    private PlayingFX m_WeaponFXGO;

    private ParticleSystem[] m_ParticleSystems;
    private DamageDealtModifier m_AttackBuff;
    private AudioObject m_LoopSFX;
    private Vector3 m_SuperheroFXPos;

    public SuperHeroBodyslamPower()
    {
    }

    /// <see cref="Power.Cast"/>
    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as SuperHeroBodyslamData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
        // SetWeaponFX plays the glow chosen here; a knight type outside the switch leaves
        // m_WeaponFX unchanged.
        InitWeapon();
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(ACTIVATION_SFX, mCaster.transform, 1f, 0f);
        // Only the loop sound is kept, so that it can be faded and stopped; the activation sound
        // is not tracked.
        m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(LOOP_SFX, mCaster.transform, 1f, 0f);

        // We need to remove reference to LoopSFX if it is stopped but power not ended
        if (m_LoopSFX != null)
            m_LoopSFX.SetPlayingCompleteCallback((IAudioObject aAudioObject) =>
            {
                // Clearing the field makes FadeAuraSFX and ManagePowerDone skip a sound object
                // that has already finished.
                m_LoopSFX = null;
            });

        SpawnFX();
        SetWeaponFX();
        StartCoroutine(FadeAuraSFX());
        // AddBuff also subscribes OnAttack, so hit effects start only after the power is
        // unleashed.
        AddBuff();
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Stops FadeAuraSFX so that it no longer touches the loop sound, which is stopped below.
        StopAllCoroutines();

        // Stopping potential sound objects
        if (m_LoopSFX != null)
        {
            m_LoopSFX.Stop();
            m_LoopSFX = null;
        }

        if (mCaster != null)
        {
            mCaster.OnHitEnemy -= OnAttack;

            // A power that runs its full length leaves the buff to expire on the duration AddBuff
            // gave it; only a cancel ends it here.
            if (a_IsPowerCanceled && m_AttackBuff != null)
            {
                m_AttackBuff.EndEffect();
                m_AttackBuff = null;
            }
        }
    }

    private IEnumerator FadeAuraSFX()
    {
        // Example: a duration of 8 seconds starts the fade at 6.5 seconds.
        yield return new WaitForSeconds(GetDuration() - SOUND_FADE_TIME_OFFSET);

        while (m_LoopSFX != null && m_LoopSFX.volume > 0)
        {
            // Volume drops by the frame time, so from 1 it reaches 0 after about one second; the
            // loop also ends when the completion callback nulls m_LoopSFX.
            m_LoopSFX.volume = m_LoopSFX.volume - Time.deltaTime;
            yield return null;
        }
    }

    private void SpawnFX()
    {
        // The FX lifetime exceeds the power duration by m_WaitingTimeFadeParticules.
        float lDuration = GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules;
        m_AuraFX = PlayPowerFX(mTypedPowerData.m_AuraFX, mCaster.transform.position, Vector3.zero, lDuration, GetDuration(), false);
        // Parenting makes the aura follow the caster as it moves.
        m_AuraFX.gameObject.transform.SetParent(mCaster.transform);
    }

    private void SetWeaponFX()
    {
        Vector3 fxPosition = mCaster.GetWeaponBone().position;
        float lDuration = GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules;

        m_WeaponFXGO = PlayPowerFX(m_WeaponFX, fxPosition, Vector3.zero, lDuration, GetDuration(), mTypedPowerData.m_WantDissolveSpawnIn);
        // Parenting and then zeroing the local position and rotation snaps the glow onto the
        // weapon bone.
        m_WeaponFXGO.SetParent(mCaster.GetWeaponBone().transform);
        m_WeaponFXGO.transform.localPosition = Vector3.zero;
        m_WeaponFXGO.transform.localEulerAngles = Vector3.zero;

        // For Aaron the trail component is neither enabled here nor recolored in SetWeaponFXColor.
        if (mCaster.GetKnightType() != EKnightType.Aaron)
        {
            MeleeWeaponTrail lTrail = m_WeaponFXGO.GetComponent<MeleeWeaponTrail>();
            lTrail.enabled = true;
        }

        SetWeaponFXColor();
    }

    private void InitWeapon()
    {
        switch (mCaster.GetKnightType())
        {
            case EKnightType.Clay:
                m_WeaponFX = EFX.CLAY_YELLOW_WEAPON_GLOW;
                break;
            case EKnightType.Macy:
                m_WeaponFX = EFX.MACY_YELLOW_WEAPON_GLOW;
                break;
            case EKnightType.Aaron:
                m_WeaponFX = EFX.AARON_YELLOW_WEAPON_GLOW;
                break;
            case EKnightType.Lance:
                m_WeaponFX = EFX.LANCE_YELLOW_WEAPON_GLOW;
                break;
            case EKnightType.Axl:
                m_WeaponFX = EFX.AXL_YELLOW_WEAPON_GLOW;
                break;
        }
    }

    private void SetWeaponFXColor()
    {
        // GetComponentsInChildren includes the FX root as well as its descendants.
        m_ParticleSystems = m_WeaponFXGO.GetComponentsInChildren<ParticleSystem>();

        if (mCaster.GetKnightType() != EKnightType.Aaron)
        {
            MeleeWeaponTrail lTrail = m_WeaponFXGO.GetComponent<MeleeWeaponTrail>();
            //trailcolor
            Color[] lTrailColors = lTrail._colors;
            for (int i = 0; i < lTrailColors.Length; ++i)
            {
                // Every trail color slot gets the same color, which gives a single-colored trail.
                lTrailColors[i] = mTypedPowerData.m_WeaponFXColor;
            }
            lTrail._colors = lTrailColors;
        }

        //particlecolor
        for (int i = 0; i < m_ParticleSystems.Length; ++i)
        {
            ParticleSystem.MainModule lPsMain = m_ParticleSystems[i].main;
            // MainModule is a struct, but setting its properties writes straight through to the
            // particle system, so it does not need to be assigned back.
            lPsMain.startColor = mTypedPowerData.m_WeaponFXColor;
        }
    }

    private void AddBuff()
    {
        mCaster.OnHitEnemy += OnAttack;
        // The hit handler is subscribed even when the status effect could not be added, so the hit
        // effects still play without the damage buff.
        m_AttackBuff = mCaster.AddStatusEffect<DamageDealtModifier>(mPowerData.PowerColor, true);

        if (m_AttackBuff != null)
        {
            DamageDealtModifierEffectData lEffectData = new DamageDealtModifierEffectData();
            lEffectData.m_Caster = mCaster;
            lEffectData.m_Duration = GetDuration();
            lEffectData.m_FlatDamage = mTypedPowerData.m_FlatDamage;
            // The multiplier goes through GetEffect, as the stun duration does in OnBehaviourDone.
            lEffectData.DamageMultiplier = GetEffect(mTypedPowerData.m_DamageMultiplier);
            lEffectData.m_PowerColor = mPowerData.PowerColor;
            lEffectData.m_PowerElement = mPowerData.m_PowerElement;
            m_AttackBuff.Init(lEffectData);
        }
    }

    private void OnAttack(GameObject aHitableObject, HitData aDamage)
    {
        // Select which effect to play

        EnemyController lEnemyController = aHitableObject.GetComponent<EnemyController>();
        // A dead enemy gets no FX, knock-up or stun.
        if (lEnemyController.IsDead())
            return;

        Vector3 lImpactPos = lEnemyController.VisualReference.HitFXParent.position;
        PlayPowerFX(mTypedPowerData.m_ImpactFX, lImpactPos, Vector3.zero, IMPACT_DURATION, GetDuration(), mTypedPowerData.m_WantDissolveSpawnIn);

        // we want to play the fx above his head.
        m_SuperheroFXPos = lEnemyController.VisualReference.HitFXParent.position;
        // Lifts the word FX one unit above the enemy's hit point.
        m_SuperheroFXPos.y += SUPERHEROFX_YOFFSET;

        // Example: a roll of 2.7 floors to 2 and plays the SLAM FX and sound.
        float rand = Mathf.FloorToInt(Random.Range(MINIMUM, MAXIMUM));
        if (rand == 1.0f)
        {
            m_BamFX = PlayPowerFX(mTypedPowerData.m_BamFX, m_SuperheroFXPos, Vector3.zero, IMPACT_DURATION, GetDuration(), false);
            MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(IMPACTBAM_SFX, mCaster.transform, 1f, 0f);
        }
        else if (rand == 2.0f)
        {
            m_BamFX = PlayPowerFX(mTypedPowerData.m_SlamFX, m_SuperheroFXPos, Vector3.zero, IMPACT_DURATION, GetDuration(), false);
            MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(IMPACTSLAM_SFX, mCaster.transform, 1f, 0f);
        }
        else if (rand == 3.0f)
        {
            m_BamFX = PlayPowerFX(mTypedPowerData.m_PowFX, m_SuperheroFXPos, Vector3.zero, IMPACT_DURATION, GetDuration(), false);
            MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(IMPACTPOW_SFX, mCaster.transform, 1f, 0f);
        }

        // Knock up the enemy and update the effect after the knock up duration
        if (!lEnemyController.HasCrowdControl(KNOCK_UP_ID))
        {
            // Skipping enemies that already carry this knock-up keeps repeated hits from launching
            // them again or subscribing OnBehaviourDone twice.
            CrowdControlledInfo info = new CrowdControlledInfo(KNOCK_UP_ID, typeof(KnockedInAirBehavior), ECrowdControlPriority.KNOCKED_IN_AIR, mPowerData.PowerColor);
            lEnemyController.GetCrowdControlled(info);
            // An immune enemy still receives the crowd-control request but is not launched, and
            // without the subscription no stun follows.
            if (!lEnemyController.IsImmuneToColor(mPowerData.PowerColor))
            {
                lEnemyController.CrowdControlledBehaviorDone += OnBehaviourDone;
                lEnemyController.KnockBack(Vector3.up, mTypedPowerData.m_KnockUpY);
            }
        }

        // m_BamFX is set by this point, because the floored roll can only be 1, 2 or 3.
        m_BamFX.GetComponent<SuperHeroBodyslamBam>().Init(lEnemyController, mTypedPowerData);
    }

    private void OnBehaviourDone(CharacterController aEnemy, string aCcId)
    {
        // The end of any other crowd control on the same enemy is ignored and keeps the
        // subscription.
        if (aCcId == KNOCK_UP_ID)
        {
            aEnemy.CrowdControlledBehaviorDone -= OnBehaviourDone;
            // Unsubscribing first means each knock-up leads to exactly one stun.
            aEnemy.GoStun(GetEffect(mTypedPowerData.m_StunDuration), mPowerData.PowerColor);
        }
    }
}
