/*
 * Lets the caster survive one knockout during the power: their damage is boosted, and if they go
 * down they are revived, flattened and regrown in place, and then the power ends. UnleashPower
 * plays sound and FX, subscribes OnKnightGoKo, adds a death lock under LOCK_NAME, adds the damage
 * modifier and blocks the next knight from spawning. OnKnightGoKo removes the glow FX, revives the
 * caster with invulnerability and no input, and runs DespawnKnight. DespawnKnight chains
 * RespawnKnight, which restores input and forces the power done. ManagePowerDone undoes the
 * subscription, lock, modifier and spawn block, and stops the sound.
 */
using System.Collections;

using BelmeZa;

using UnityEngine;

public class PhoenixBlazePower : Power
{
    const float SPAWN_FX_LIFETIME = 5f;
    const float SPAWN_FX_FADE_TIME = 2f;

    const float PHOENIX_FX_LIFETIME = 3f;
    const float PHOENIX_FADE_TIME = 1f;

    const string LOCK_NAME = "PhoenixBlazeLock";

    PhoenixBlazeData mTypedPowerData;

    PlayingFX mWeaponGlowFX;
    PlayingFX mActivationFX;

    DamageDealtModifier m_DmgModEffect;

    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as PhoenixBlazeData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        MonoSingleton<AudioManager>.Instance.PlaySound(Constants.AudioNames.POWER_PHOENIXBLAZE, mCaster.transform);

        // Paired with the death lock added below; the handler unsubscribes itself, so only the
        // first locked knockout is handled.
        mCaster.OnLockedKoNotification += OnKnightGoKo;

        // With a duration of 10 and a fade wait of 2, both FX get a lifetime of 12 and receive the
        // duration of 10 as their last argument.
        float lDuration = GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules;

        mActivationFX = PlayPowerFX(mTypedPowerData.m_FXActivate, mCaster.transform.position, mCaster.transform.forward, lDuration, GetDuration());
        // Parented to the root bone so the activation FX moves with the caster.
        mActivationFX.transform.parent = mCaster.GetRootBone();

        mCaster.AddDeathLock(LOCK_NAME);

        // Only Aaron and Axl have their own glow; Clay, Macy, Lance and any other type use Clay's.
        switch (mCaster.GetKnightType())
        {
            case EKnightType.Clay:
                mWeaponGlowFX = PlayPowerFX(mTypedPowerData.m_FXClaySwordGlow, mCaster.GetWeaponBone().position, mCaster.GetWeaponBone().up, lDuration, GetDuration());
                break;
            case EKnightType.Aaron:
                mWeaponGlowFX = PlayPowerFX(mTypedPowerData.m_FXAaronSwordGlow, mCaster.GetWeaponBone().position, mCaster.GetWeaponBone().up, lDuration, GetDuration());
                break;
            case EKnightType.Axl:
                mWeaponGlowFX = PlayPowerFX(mTypedPowerData.m_FXAxlSwordGlow, mCaster.GetWeaponBone().position, mCaster.GetWeaponBone().up, lDuration, GetDuration());
                break;
            case EKnightType.Macy:
                mWeaponGlowFX = PlayPowerFX(mTypedPowerData.m_FXClaySwordGlow, mCaster.GetWeaponBone().position, mCaster.GetWeaponBone().up, lDuration, GetDuration());
                break;
            case EKnightType.Lance:
                mWeaponGlowFX = PlayPowerFX(mTypedPowerData.m_FXClaySwordGlow, mCaster.GetWeaponBone().position, mCaster.GetWeaponBone().up, lDuration, GetDuration());
                break;
            default:
                mWeaponGlowFX = PlayPowerFX(mTypedPowerData.m_FXClaySwordGlow, mCaster.GetWeaponBone().position, mCaster.GetWeaponBone().up, lDuration, GetDuration());
                break;
        }

        mWeaponGlowFX.transform.parent = mCaster.GetWeaponBone();
        // Zeroing the local rotation after parenting makes the glow take the weapon bone's
        // orientation.
        mWeaponGlowFX.transform.localRotation = Quaternion.Euler(Vector3.zero);

        m_DmgModEffect = mCaster.AddStatusEffect<DamageDealtModifier>(mPowerData.PowerColor, true);

        // If AddStatusEffect returns null, no modifier is set up; ManagePowerDone checks the same
        // field before ending it.
        if (m_DmgModEffect != null)
        {
            DamageDealtModifierEffectData data = new DamageDealtModifierEffectData();
            data.DamageMultiplier = mTypedPowerData.m_DamageBoost;
            data.m_FlatDamage = mTypedPowerData.m_FlatBaseDmg;
            data.m_Duration = GetDuration();
            data.m_PowerColor = mPowerData.PowerColor;
            data.m_PowerElement = mPowerData.m_PowerElement;
            m_DmgModEffect.Init(data);
        }

        // Stays false until ManagePowerDone sets it back.
        MonoSingleton<CombatManager>.Instance.CanSpawnNextKnight = false;
    }

    void OnKnightGoKo(KnightController aKnightController)
    {
        mCaster.OnLockedKoNotification -= OnKnightGoKo;

        PlayPowerFX(mTypedPowerData.m_FXRevive, mCaster.transform.position, Vector3.zero, 3.0f, PHOENIX_FADE_TIME);

        if (mWeaponGlowFX != null)
        {
            mWeaponGlowFX.AddToPool();
            mWeaponGlowFX = null;
        }

        if (mActivationFX != null)
        {
            mActivationFX.AddToPool();
            mActivationFX = null;
        }

        // Health comes back through GetEffect applied to m_ResurectHealthPerc, 0.3 by default, and
        // invulnerability lasts m_GlowDuration.
        mCaster.Resurect(GetEffect(mTypedPowerData.m_ResurectHealthPerc));
        mCaster.SetInvulnerable(mTypedPowerData.m_GlowDuration);

        // Input stays off until RespawnKnight has regrown the knight.
        mCaster.IsListeningInput = false;

        StartCoroutine(DespawnKnight());
    }

    IEnumerator DespawnKnight()
    {
        Transform lKnightTransform = mCaster.gameObject.transform;
        // The switch FX and impact FX are recoloured only when they carry an FXStartColor;
        // RespawnKnight plays the same pair.
        FXStartColor lStarter = MonoSingleton<FXManager>.Instance.PlayFX(mCaster.GetKnightData().m_SwitchKnightFX, mCaster.transform.position, Vector3.zero, 5.0f, FXManager.COMBAT_SPECIFIC_POOL_GROUP_NAME, SPAWN_FX_FADE_TIME, false, false).GetComponent<FXStartColor>();
        if (lStarter != null)
        {
            lStarter.SetColor(mTypedPowerData.m_InFxColorArray);
        }
        lStarter = MonoSingleton<FXManager>.Instance.PlayFX(mCaster.GetKnightData().m_SwitchKnightImpactFX, mCaster.transform.position, Vector3.zero, 5.0f, FXManager.COMBAT_SPECIFIC_POOL_GROUP_NAME, SPAWN_FX_FADE_TIME, false, false).GetComponent<FXStartColor>();
        if (lStarter != null)
        {
            lStarter.SetColor(mTypedPowerData.m_InImpactFxColorArray);
        }

        // Only X and Z shrink, so the knight flattens. At a shrink speed of 3.333 and 60 frames
        // per second, each frame removes about 0.056, so the shrink takes about 18 frames, or 0.3
        // seconds.
        float lNewScale = 1;
        while (lNewScale > 0)
        {
            lKnightTransform.localScale = new Vector3(lNewScale, 1, lNewScale);
            lNewScale -= Time.deltaTime * mTypedPowerData.m_ShrinkSpeed;
            yield return null;
        }

        // Started once the scale has dropped to zero or below.
        StartCoroutine(RespawnKnight());
    }

    IEnumerator RespawnKnight()
    {
        Transform lKnightTransform = mCaster.gameObject.transform;
        FXStartColor lStarter = MonoSingleton<FXManager>.Instance.PlayFX(mCaster.GetKnightData().m_SwitchKnightFX, mCaster.transform.position, Vector3.zero, 5.0f, FXManager.COMBAT_SPECIFIC_POOL_GROUP_NAME, SPAWN_FX_FADE_TIME, false, false).GetComponent<FXStartColor>();
        if (lStarter != null)
        {
            lStarter.SetColor(mTypedPowerData.m_InFxColorArray);
        }
        lStarter = MonoSingleton<FXManager>.Instance.PlayFX(mCaster.GetKnightData().m_SwitchKnightImpactFX, mCaster.transform.position, Vector3.zero, 5.0f, FXManager.COMBAT_SPECIFIC_POOL_GROUP_NAME, SPAWN_FX_FADE_TIME, false, false).GetComponent<FXStartColor>();
        if (lStarter != null)
        {
            lStarter.SetColor(mTypedPowerData.m_InImpactFxColorArray);
        }

        // Regrowth mirrors the shrink, rising from zero at the same speed until the scale reaches
        // 1.
        float lNewScale = 0;
        while (lNewScale < 1)
        {
            lKnightTransform.localScale = new Vector3(lNewScale, 1, lNewScale);
            lNewScale += Time.deltaTime * mTypedPowerData.m_ShrinkSpeed;
            yield return null;
        }
        mCaster.IsListeningInput = true;

        // Ends the power through the EPower constant rather than the data's PowerID.
        MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(EPower.PHOENIX_BLAZE);
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // The KO handler and death lock are also removed here, which covers a power that ends
        // without a knockout.
        if (mCaster != null)
        {
            mCaster.OnLockedKoNotification -= OnKnightGoKo;
            mCaster.RemoveDeathLock(LOCK_NAME);
        }

        if (m_DmgModEffect != null)
        {
            m_DmgModEffect.EndEffect();
            m_DmgModEffect = null;
        }

        // Unconditionally re-enables the next knight spawn; StopSound is given 2 for the power
        // sound.
        MonoSingleton<CombatManager>.Instance.CanSpawnNextKnight = true;
        MonoSingleton<AudioManager>.Instance.StopSound(Constants.AudioNames.POWER_PHOENIXBLAZE, 2f);
    }
}
