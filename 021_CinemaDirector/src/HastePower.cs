/*
 * Speeds up the caster for the power's duration by adding a movement-speed buff and a recharge
 * buff. It also swaps the weapon trail to a haste material and plays a magic sound loop.
 * UnleashPower remembers the trail's original material before AddWeaponFX replaces it.
 * ManagePowerDone puts that material back, hides the trail, and stops the loop if it is still
 * playing.
 */
using UnityEngine;
using BelmeZa;

public class HasteData : PowerData
{
    public Material m_WeaponMaterial;
    /// <summary>
    /// Both multipliers pass through GetEffect before being written into the buff data.
    /// </summary>
    public float MoveSpeedMultiplier = 2.0f;
    public float PowerChargeRateMultiplier = 0.25f;

    public string m_MagicLoopSfxLinkage = "MagicLoop_SFX";
}

public class HastePower: Power
{
    private HasteData m_TypedPowerData;
    
    private Material m_OriginalMat;
    private GameObject m_WeaponTrail;
    private AudioObject m_MagicLoopSfx;
    
    public override void Cast ()
    {
        m_TypedPowerData = mPowerData.SpecificData as HasteData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }
    
    public override void UnleashPower ()
    {
        base.UnleashPower ();

        // The trail can be absent; every later use checks for null.
        m_WeaponTrail = mCaster.KnightVisualRef.m_WeaponTrail;

        if(m_WeaponTrail != null)
        {
            // Saved so ManagePowerDone can restore the trail's own material.
            m_OriginalMat = m_WeaponTrail.GetComponent<MeleeWeaponTrail>().TrailMaterial;
        }


        m_MagicLoopSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_MagicLoopSfxLinkage, 1, 0);
        if(m_MagicLoopSfx != null)
        {
            // Clears the field when the loop ends on its own, so ManagePowerDone does not try to
            // stop a finished sound.
            m_MagicLoopSfx.SetPlayingCompleteCallback((IAudioObject aAudioObject) => { m_MagicLoopSfx = null;  });
        }

        MonoSingleton<AudioManager>.Instance.PlaySound("Power_Haste");

        AddWeaponFX();
        ApplySpeedBuff();
        ApplyRechargeBuff();

    }

    private void ApplyRechargeBuff()
    {
        // AddStatusEffect can return null, in which case no recharge buff is set up.
        RechargeBonusEffect effect = mCaster.AddStatusEffect<RechargeBonusEffect>(mPowerData.PowerColor, true);
        if (effect != null)
        {
            RechargeBonusEffectData dataBuff = new RechargeBonusEffectData();
            dataBuff.m_RechargeModifier = GetEffect(m_TypedPowerData.PowerChargeRateMultiplier);
            // Both buffs take GetDuration, so they share the power's duration.
            dataBuff.m_Duration = GetDuration();
            dataBuff.m_StatusClass = typeof(RechargeBonusEffect);
            dataBuff.m_PowerColor = mPowerData.PowerColor;
            dataBuff.m_PowerElement = mPowerData.m_PowerElement;
            effect.Init(dataBuff);
        }

    }

    private void ApplySpeedBuff()
    {
        HasteEffect effect = mCaster.AddStatusEffect<HasteEffect>(mPowerData.PowerColor, true);
        if (effect != null)
        {

            HasteEffectData dataBuff = new HasteEffectData();
            dataBuff.m_Duration = GetDuration();
            dataBuff.m_SpeedMultiplier = GetEffect(m_TypedPowerData.MoveSpeedMultiplier);
            dataBuff.m_Target = mCaster;
            dataBuff.m_PowerColor = mPowerData.PowerColor;
            dataBuff.m_PowerElement = mPowerData.m_PowerElement;

            effect.Init(dataBuff);
        }
    }

    private void AddWeaponFX()
    {
        if (m_WeaponTrail != null)
        {
            MeleeWeaponTrail trail = m_WeaponTrail.GetComponent<MeleeWeaponTrail>();
            trail.TrailMaterial = m_TypedPowerData.m_WeaponMaterial;
            trail.gameObject.SetActive(true);
        }

    }


	protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if( m_MagicLoopSfx != null )
        {
            m_MagicLoopSfx.Stop();
            m_MagicLoopSfx = null;
        }
        if (m_WeaponTrail != null)
        {
            MeleeWeaponTrail trail = m_WeaponTrail.GetComponent<MeleeWeaponTrail>();
            // Restores the saved material before hiding the trail again.
            trail.TrailMaterial = m_OriginalMat;
            trail.gameObject.SetActive(false);
        }
    }
}
