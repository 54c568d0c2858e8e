/*
 * Empowers the active knight for the power's duration. Cast picks the weapon effect for the
 * caster's knight type. UnleashPower plays the activation and loop sounds, saves the caster's
 * damage range and raises it unless the power colour is immune. It then attaches the weapon, aura,
 * cast and tip effects and schedules the loop-sound fade. ManagePowerDone restores the saved range
 * and clears the element and melee hit data, so m_OldDamageRange links the two calls.
 */
using BelmeZa;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class MaxPowerPower : Power
{

    #region FIELDS

    private MaxPowerData mTypedPowerData;

    private const string ACTIVATION_SFX = "ActivationSFX";
    private const string LOOP_SFX = "LoopSFX";

    private const float SOUND_FADE_TIME_OFFSET = 1.5f;



    private RData m_WeaponFX;
    private PlayingFX m_WeaponFXGO;
    private ParticleSystem[] m_ParticleSystems;

    private PlayingFX m_AuraFX;
    private PlayingFX m_TipFX;
    private PlayingFX m_CastFX;

    private AudioObject m_LoopSFX;
    private int m_OldDamageRange;

    #endregion


    #region METHODS

    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as MaxPowerData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
        // This fills m_WeaponFX, which SetWeaponFX reads during UnleashPower.
        InitWeapon();
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        MonoSingleton<GameAudioManager>.Instance.Play2DSound(ACTIVATION_SFX, 1f, 0f);
        m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(LOOP_SFX, 1f, 0f);
        if (m_LoopSFX != null)
        {
            // Clearing the reference on completion stops the fade coroutine and ManagePowerDone
            // from touching a finished sound.
            m_LoopSFX.SetPlayingCompleteCallback((IAudioObject aAudioObject) =>
            {
                m_LoopSFX = null;
            });
        }

        // Saved before the immunity check, so ManagePowerDone restores the same value whether or
        // not the boost was applied.
        m_OldDamageRange = mCaster.DamageRange;

        if (!MonoSingleton<ChallengeManager>.Instance.IsColorInImmunityList(mPowerData.PowerColor))
        {
            // Allow element for the active knight
            mCaster.m_PowerElement = mPowerData.m_PowerElement;

            // Despite the names, this is the largest damage roll: Min + Range + 1. With Min 10,
            // Range 5, effect 0.5: max 16, boosted 24, new range 13.
            int lMaxHealth = mCaster.DamageRange + mCaster.MinDamage + 1;

            int lNewHealth = (int)(lMaxHealth * (GetEffect(mTypedPowerData.m_MaxDamageRatio) + 1));

            mCaster.DamageRange = lNewHealth - mCaster.MinDamage - 1;

            mCaster.MeleeHitData = null;
        }
        SetWeaponFX();
        SpawnFX();

        StartCoroutine(FadeAuraSFX());
    }

    private IEnumerator FadeAuraSFX()
    {
        // Fading starts 1.5 seconds before the duration ends. With a duration of 10, it starts at
        // 8.5.
        yield return new WaitForSeconds(GetDuration() - SOUND_FADE_TIME_OFFSET);

        while (m_LoopSFX != null && m_LoopSFX.volume > 0f)
        {
            // Volume drops by 1 per second, so a full-volume loop is silent about one second
            // later.
            m_LoopSFX.volume -= Time.deltaTime;
            yield return null;
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if (mCaster != null)
        {
            // The element is reset to null rather than to any earlier value.
            mCaster.m_PowerElement = null;
            mCaster.MeleeHitData = null;
            mCaster.DamageRange = m_OldDamageRange;
        }

        if (m_LoopSFX != null)
        {
            m_LoopSFX.Stop();
        }
    }

    private void InitWeapon()
    {
        // Knight types not listed leave m_WeaponFX unchanged.
        switch (mCaster.GetKnightType())
        {
            case EKnightType.Clay: m_WeaponFX = mTypedPowerData.m_ClayWeaponFX; break;
            case EKnightType.Macy: m_WeaponFX = mTypedPowerData.m_MacyWeaponFX; break;
            case EKnightType.Aaron: m_WeaponFX = mTypedPowerData.m_AaronWeaponFX; break;
            case EKnightType.Lance: m_WeaponFX = mTypedPowerData.m_LanceWeaponFX; break;
            case EKnightType.Axl: m_WeaponFX = mTypedPowerData.m_AxlWeaponFX; break;
        }
    }

    private void SetWeaponFX()
    {
        Vector3 lPos = mCaster.GetWeaponBone().position;
        float lLife = GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules;
        m_WeaponFXGO = PlayPowerFX(m_WeaponFX, lPos, Vector3.zero, lLife, GetDuration(), mTypedPowerData.m_WantDissolveSpawnIn);
        m_WeaponFXGO.SetParent(mCaster.GetWeaponBone().transform);
        // Zero local offsets snap the effect onto the weapon bone.
        m_WeaponFXGO.transform.localPosition = Vector3.zero;
        m_WeaponFXGO.transform.localEulerAngles = Vector3.zero;
        // Only non-Aaron weapon effects get a trail. SetWeaponFXColor and SpawnFX skip the trail
        // for Aaron in the same way.
        if (mCaster.GetKnightType() != EKnightType.Aaron)
        {
            m_WeaponFXGO.gameObject.GetComponent<MeleeWeaponTrail>().enabled = true;
        }
        SetWeaponFXColor();
    }

    private void SetWeaponFXColor()
    {
        m_ParticleSystems = m_WeaponFXGO.GetComponentsInChildren<ParticleSystem>();
        if (mCaster.GetKnightType() != EKnightType.Aaron)
        {
            MeleeWeaponTrail lTrail = m_WeaponFXGO.gameObject.GetComponent<MeleeWeaponTrail>();
            // Each trail colour is overwritten with the weapon colour, then the array is assigned
            // back to the trail.
            Color[] lColors = lTrail._colors;
            for (int i = 0; i < lColors.Length; ++i)
            {
                lColors[i] = mTypedPowerData.m_WeaponFXColor;
            }
            lTrail._colors = lColors;
        }
        for (int i = 0; i < m_ParticleSystems.Length; ++i)
        {
            // The main module is a struct, but its setters apply straight to the particle system.
            var lMain = m_ParticleSystems[i].main;
            lMain.startColor = mTypedPowerData.m_WeaponFXColor;
        }
    }

    private void SpawnFX()
    {
        float lLife = GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules;
        m_AuraFX = PlayPowerFX(mTypedPowerData.m_AuraFX, mCaster.transform.position, Vector3.zero, lLife, GetDuration(), mTypedPowerData.m_WantDissolveSpawnIn);
        // Parenting to the caster makes the aura follow the knight.
        m_AuraFX.transform.parent = mCaster.transform;

        m_CastFX = PlayPowerFX(mTypedPowerData.m_CastFX, mCaster.transform.position, Vector3.zero, lLife, GetDuration(), mTypedPowerData.m_WantDissolveSpawnIn);
        m_CastFX.transform.parent = mCaster.transform;

        if (mCaster.GetKnightType() != EKnightType.Aaron)
        {
            // The tip effect is placed at the trail's tip transform and parented to it, which
            // needs the trail that Aaron lacks.
            Transform lTipTransform = m_WeaponFXGO.gameObject.GetComponent<MeleeWeaponTrail>()._tip;
            m_TipFX = PlayPowerFX(mTypedPowerData.m_TipFX, lTipTransform.position, Vector3.zero, lLife, GetDuration(), mTypedPowerData.m_WantDissolveSpawnIn);
            m_TipFX.transform.parent = lTipTransform;
        }
    }

    #endregion

}
