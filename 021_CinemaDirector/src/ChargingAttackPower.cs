/*
 * Implements a power that makes the caster's charged attack stronger and keeps it ready.
 * UnleashPower replaces the multiplier stored on the caster's KnightData, setting it to the
 * power's value or to 1 when ChallengeManager lists the power colour as immune. It saves the old
 * multiplier so ManagePowerDone can put it back. A coroutine keeps marking the charge attack as
 * ready in PowerActivationManager until the power ends. Effects include a swirl parented to the
 * caster and a tinted glow on the weapon bone.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

/// <summary>
/// Boosts charged attacks and keeps them ready
/// </summary>

[System.Serializable]
public class ChargingAttackPower : Power
{
    /// <summary>
    /// The knight's multiplier from before the power, written back by ManagePowerDone.
    /// </summary>
    private int m_BaseMultiplier;
    private ChargingAttackData mTypedPowerData;
    private PlayingFX mSwirlFX;
    private PlayingFX m_WeaponFXGO;
    private ParticleSystem[] m_ParticleSystems;
    private AudioObject m_PowerSound;
    /// <summary>
    /// The KnightData that was changed. It is kept so the restore happens on that same object.
    /// </summary>
    private KnightData m_CurrentKnightData;

    #region Cast Method

    /// <summary>
    /// Prepare for unleash the power
    /// </summary>
    public override void Cast()
    {
        mTypedPowerData = this.mPowerData.SpecificData as ChargingAttackData;

        // Prepare to casting animation
        this.mCaster.CastPower(this.mPowerData.PowerID, UnleashPower);
    }

    #endregion

    #region Unleash Method

    public override void UnleashPower()
    {
        base.UnleashPower();
        mCaster.HitColor = mPowerData.PowerColor;
        mCaster.m_PowerElement = mPowerData.m_PowerElement;
        m_CurrentKnightData = mCaster.GetKnightData();
        // The old multiplier is saved before either branch below overwrites it.
        m_BaseMultiplier = m_CurrentKnightData.ChargeAttackMultiplier;
        //To avoid the power to be trigger if there is been used in color reduction context
        if (!MonoSingleton<ChallengeManager>.Instance.IsColorInImmunityList(mPowerData.PowerColor))
        {
            m_CurrentKnightData.ChargeAttackMultiplier = mTypedPowerData.m_DamageMultiplier;
        }
        else
        {
            // An immune colour gets no hit colour and a neutral multiplier, so the power changes
            // nothing.
            mCaster.HitColor = EPowerColor.NONE;
            m_CurrentKnightData.ChargeAttackMultiplier = 1;
        }

        m_PowerSound = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("Power_ChargingAttack", mCaster.transform, 1.0f, GetDuration());

        if (m_PowerSound != null)
        {
            m_PowerSound.SetPlayingCompleteCallback(OnSoundStop);
        }


        mSwirlFX = PlayPowerFX(mTypedPowerData.m_SwirlFX, mCaster.transform.position, Vector3.forward);
        mSwirlFX.transform.SetParent(mCaster.transform);
        MonoSingleton<PowerActivationManager>.Instance.IsInstantChargingAttack = true;

        StartCoroutine(DoChargeAttackCD());
        SetWeaponFX();
        SetWeaponFXColor();
    }
    #endregion

    /// <summary>
    /// The charge attack is marked ready at once and then again after each cooldown. For example,
    /// with a cooldown of 3 it is set at 0, 3, 6 and so on seconds, until StopAllCoroutines runs in
    /// ManagePowerDone.
    /// </summary>
    private IEnumerator DoChargeAttackCD()
    {
        MonoSingleton<PowerActivationManager>.Instance.IsChargeAttackReady = true;
        while(true)
        {
            yield return new WaitForSeconds(mTypedPowerData.m_ChargeCooldown);
            MonoSingleton<PowerActivationManager>.Instance.IsChargeAttackReady = true;
        }
    }


    private void OnSoundStop(IAudioObject aAudioObject)
    {
        aAudioObject = null;
    }


    private void SetWeaponFX()
    {
        Vector3 weaponPosition = mCaster.GetWeaponBone().position;

        // The glow's maximum time is the duration plus the fade wait. For example, a duration of 8
        // and a fade of 1 give 9.
        m_WeaponFXGO = PlayPowerFX(GetWeaponFx(), weaponPosition, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
        m_WeaponFXGO.transform.parent = mCaster.GetWeaponBone().transform;
        m_WeaponFXGO.transform.localPosition = Vector3.zero;
        m_WeaponFXGO.transform.localEulerAngles = Vector3.zero;

        if (mCaster.GetKnightType() != EKnightType.Aaron)
            m_WeaponFXGO.GetComponent<MeleeWeaponTrail>().enabled = true;
    }

    /// <summary>
    /// Unlisted knight types fall back to Clay's glow.
    /// </summary>
    private EFX GetWeaponFx()
    {
        switch (mCaster.GetKnightType())
        {
            case EKnightType.Clay: return EFX.CLAY_YELLOW_WEAPON_GLOW; 
            case EKnightType.Macy: return EFX.MACY_YELLOW_WEAPON_GLOW;
            case EKnightType.Aaron: return EFX.AARON_YELLOW_WEAPON_GLOW;
            case EKnightType.Lance: return EFX.LANCE_YELLOW_WEAPON_GLOW;
            case EKnightType.Axl: return EFX.AXL_YELLOW_WEAPON_GLOW;
            default: return EFX.CLAY_YELLOW_WEAPON_GLOW;
        }
    }

    private void SetWeaponFXColor()
    {
        var body = m_WeaponFXGO.gameObject;
        m_ParticleSystems = body.GetComponentsInChildren<ParticleSystem>();

        // Aaron's effect gets no trail recolour, which matches SetWeaponFX skipping the trail for
        // Aaron.
        if (mCaster.GetKnightType() != EKnightType.Aaron)
        {
            MeleeWeaponTrail pMeleeWeaponTrail = body.GetComponent<MeleeWeaponTrail>();
            Color[] colors = pMeleeWeaponTrail._colors;

            for (int i = 0; i < colors.Length; ++i)
            {
                colors[i] = mTypedPowerData.m_WeaponFXColor;
            }

            pMeleeWeaponTrail._colors = colors;
        }

        for (int i = 0; i < m_ParticleSystems.Length; i++)
        {
            ParticleSystem.MainModule pMain = m_ParticleSystems[i].main;
            pMain.startColor = mTypedPowerData.m_WeaponFXColor;
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if (mCaster != null)
        {
            mCaster.m_PowerElement = null;
            mCaster.InstantChargingAttackFinished();
        }
        // This is null when UnleashPower never ran, so the default m_BaseMultiplier of 0 is never
        // written back.
        if (m_CurrentKnightData)
        {
            m_CurrentKnightData.ChargeAttackMultiplier = m_BaseMultiplier;
        }
        StopAllCoroutines();
    }
}
