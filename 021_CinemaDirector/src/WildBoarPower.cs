/*
 * Wild boar power, a caster buff with visuals. ActivatePowerAura saves the shield and weapon
 * material colors, attaches an aura and sounds to the caster and waits one second. It then adds a
 * glow, picks and tints a weapon effect for the knight type, and adds a WildBoarEffect status
 * carrying the color-scaled multipliers. InitWeapon must run before SetWeaponFX, which reads the
 * chosen effect. When the power ends, StopGlow restores the saved colors and clears the fresnel
 * values, the status is ended and the loop sound is stopped.
 */
using System.Collections;
using BelmeZa;
using UnityEngine;
using UnityEngine.UI;

public class WildBoarPower : Power
{
    private WildBoarData mTypedPowerData;
    private EFX m_CurrentWeapFX;
    private ParticleSystem[] m_ParticleSystems;
    private AudioObject m_AudioObj;
    private WildBoarEffect m_WildBoarEffect;
    private Color m_InitialShielMatColor;
    private Color m_InitialWeaponMatColor;
    private PlayingFX m_WeaponFX;
    private PlayingFX m_Aura;

    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as WildBoarData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        StartCoroutine(ActivatePowerAura());
    }

    private IEnumerator ActivatePowerAura()
    {
        // These colors are saved before any glow is applied so StopGlow can restore them. The
        // saved shield color is later also written to the shield's second material.
        m_InitialShielMatColor = mCaster.KnightVisualRef.m_ShieldPart.GetComponent<SkinnedMeshRenderer>().materials[0].color;
        m_InitialWeaponMatColor = mCaster.KnightVisualRef.WeaponPart.GetComponent<SkinnedMeshRenderer>().materials[0].color;
        m_Aura = PlayPowerFX(mTypedPowerData.m_ActivationFX, Vector3.zero, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), false);
        // The aura is spawned at the origin and then parented with a zero local position, which
        // places it on the caster and makes it follow.
        m_Aura.SetParent(mCaster.transform);
        m_Aura.transform.localPosition = Vector3.zero;
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("Power_WildBoar", mCaster.transform);
        m_AudioObj = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("WildBoar_Loop_SFX", mCaster.transform, 1f, GetDuration());
        if (m_AudioObj != null)
            m_AudioObj.SetPlayingCompleteCallback(delegate (IAudioObject aAudioObject)
            {
                // Clearing the reference on completion keeps ManagePowerDone from stopping a sound
                // that already finished.
                m_AudioObj = null;
            });

        yield return new WaitForSeconds(1f);
        mCaster.AddGlowEffect(false, GetDuration(), Color.white, -1f, -1f);

        InitWeapon();
        SetWeaponFX();
        AddWildBoarEffect();
    }

    private void AddWildBoarEffect()
    {
        m_WildBoarEffect = mCaster.AddStatusEffect<WildBoarEffect>(mPowerData.PowerColor, true);
        WildBoarEffectData lData = new WildBoarEffectData();
        lData.m_StatusClass = typeof(WildBoarEffect);
        // Subtracting one second offsets the one-second wait before this call, so the status ends
        // with the aura. For a 10 second duration, the aura runs from 0 to 10 and the status from
        // 1 to 10.
        lData.m_Duration = GetDuration() - 1f;
        // Multipliers go through GetEffect for the power color, while the flat base damage is
        // passed unscaled.
        lData.m_AttackDamageMultiplier = GetEffect(mTypedPowerData.m_AttackDamageMultiplier);
        lData.m_FlatBaseDamage = mTypedPowerData.m_FlatBaseDamage;
        lData.m_SpeedMultiplier = GetEffect(mTypedPowerData.m_SpeedMultiplier);
        lData.m_CriticalDamageMultiplier = GetEffect(mTypedPowerData.m_CriticalDamageMultiplier);
        lData.m_Knight = mCaster;
        lData.m_LeftHitFX = mTypedPowerData.m_LeftHitFX;
        lData.m_RightHitFX = mTypedPowerData.m_RightHitFX;
        lData.m_LefttProjectiletFX = mTypedPowerData.m_LefttProjectiletFX;
        lData.m_RightProjectiletFX = mTypedPowerData.m_RightProjectiletFX;
        lData.m_PowerColor = mPowerData.PowerColor;
        lData.m_PowerElement = mPowerData.m_PowerElement;
        m_WildBoarEffect.Init(lData);
    }

    private void SetWeaponFX()
    {
        var lTransformPos = mCaster.GetWeaponBone().position;
        var lDuration = GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules;

        m_WeaponFX = PlayPowerFX(m_CurrentWeapFX, lTransformPos, Vector3.zero, lDuration, GetDuration(), mTypedPowerData.m_WantDissolveSpawnIn);
        // Parenting to the weapon bone and zeroing local position and rotation keeps the effect
        // aligned with the weapon as it moves.
        m_WeaponFX.transform.parent = mCaster.GetWeaponBone().transform;
        m_WeaponFX.transform.localPosition = Vector3.zero;
        m_WeaponFX.transform.localEulerAngles = Vector3.zero;

        m_WeaponFX.GetComponent<MeleeWeaponTrail>().enabled = true;
        SetWeaponFXColor();
    }

    private void InitWeapon()
    {
        // Knight types not listed leave m_CurrentWeapFX with its earlier value.
        switch (mCaster.GetKnightType())
        {
            case EKnightType.Clay:
                m_CurrentWeapFX = EFX.CLAY_YELLOW_WEAPON_GLOW;
                break;

            case EKnightType.Macy:
                m_CurrentWeapFX = EFX.MACY_YELLOW_WEAPON_GLOW;
                break;

            case EKnightType.Aaron:
                m_CurrentWeapFX = EFX.AARON_YELLOW_WEAPON_GLOW;
                break;

            case EKnightType.Lance:
                m_CurrentWeapFX = EFX.LANCE_YELLOW_WEAPON_GLOW;
                break;

            case EKnightType.Axl:
                m_CurrentWeapFX = EFX.AXL_YELLOW_WEAPON_GLOW;
                break;
        }
    }

    private void SetWeaponFXColor()
    {
        m_ParticleSystems = m_WeaponFX.GetComponentsInChildren<ParticleSystem>();
        Color[] lTempTabColor = m_WeaponFX.GetComponent<MeleeWeaponTrail>()._colors;

        // Every trail color, and below every child particle start color, is set to
        // m_WeaponFXColor, which is white unless configured.
        for (var i = 0; i < lTempTabColor.Length; i++)
        {
            lTempTabColor[i] = mTypedPowerData.m_WeaponFXColor;
        }

        m_WeaponFX.GetComponent<MeleeWeaponTrail>()._colors = lTempTabColor;

        for (var i = 0; i < m_ParticleSystems.Length; i++)
        {
            // MainModule is a handle to the particle system, so setting startColor on this local
            // copy changes the system itself.
            ParticleSystem.MainModule lTmpMainModule = m_ParticleSystems[i].main;
            lTmpMainModule.startColor = mTypedPowerData.m_WeaponFXColor;
        }
    }

    private void StopGlow()
    {
        Material lShielMat0 = mCaster.KnightVisualRef.m_ShieldPart.GetComponent<SkinnedMeshRenderer>().materials[0];
        Material lShielMat1 = mCaster.KnightVisualRef.m_ShieldPart.GetComponent<SkinnedMeshRenderer>().materials[1];
        Material lHelmetMat0 = mCaster.KnightVisualRef.m_HelmetPart.GetComponent<SkinnedMeshRenderer>().materials[0];
        Material lChestMat0 = mCaster.KnightVisualRef.ChestPart.GetComponent<SkinnedMeshRenderer>().materials[0];
        Material lBaseMat0 = mCaster.KnightVisualRef.m_BasePart.GetComponent<SkinnedMeshRenderer>().materials[0];
        Material lWeaponMat0 = mCaster.KnightVisualRef.WeaponPart.GetComponent<SkinnedMeshRenderer>().materials[0];

        Color lTempColor = m_InitialShielMatColor;
        // Alpha is forced to 1 so the restored shield is fully opaque, whatever alpha was saved.
        lTempColor.a = 1;
        lShielMat0.SetColor("_Color", lTempColor);
        lShielMat1.SetColor("_Color", lTempColor);
        lHelmetMat0.SetFloat("_PermaFresnel", 0);
        lChestMat0.SetFloat("_PermaFresnel", 0);
        lBaseMat0.SetFloat("_PermaFresnel", 0);
        lWeaponMat0.SetFloat("_PermaFresnel", 0);
        lWeaponMat0.SetColor("_GlowColor", m_InitialWeaponMatColor);
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Stopping coroutines first cancels an aura activation still waiting out its one second,
        // so no glow, weapon effect or status is added after the end.
        StopAllCoroutines();

        //In the case that a knight slowed a power, the caster could already be in ifn.
        if (mCaster != null)
        {
            StopGlow();
        }

        if (m_WildBoarEffect != null)
        {
            m_WildBoarEffect.EndEffect();
        }

        if (m_AudioObj != null)
        {
            m_AudioObj.Stop();
        }
    }
}
