/*
 * Gives the caster a timed recharge bonus, shown by an hourglass effect and sounds. Cast hands
 * UnleashPower to the caster as a callback. UnleashPower plays the activation sound, starts a
 * delayed aura sound, attaches the hourglass and adds a RechargeBonusEffect for the power
 * duration. ManagePowerDone stops the aura sound and ends the effect.
 */
using System.Collections;
using UnityEngine;
using BelmeZa;

public class EndOfTimePower : Power
{
    private const string ACTIVATION_SOUND   = "EndOfTime_Activate";
    private const string AURA_SOUND         = "EndOfTime_SFX";

    private EndOfTimeData m_TypedPowerData;
    private AudioObject m_AudioObj;
    private RechargeBonusEffect m_RechargeBonusEffect;

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as EndOfTimeData;
        mCaster.CastPower( mPowerData.PowerID, new System.Action( UnleashPower ) );
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(ACTIVATION_SOUND, mCaster.transform);
        // Started by name so ManagePowerDone can stop it with the same string; the string must
        // match the method name.
        StartCoroutine("WaitAndPlayAuraSound");
        PlayPowerFX( m_TypedPowerData.m_HourGlassFX, mCaster.transform.position, Vector3.zero, GetDuration() ).SetParent( mCaster.transform );
        ApplyBonusRechargeEffect();
    }

    private void ApplyBonusRechargeEffect()
    {
        m_RechargeBonusEffect = mCaster.AddStatusEffect<RechargeBonusEffect>( mPowerData.PowerColor, true );
        // The modifier is m_RechargeMultiplier, 3 by default, passed through the power's
        // GetEffect; the effect lasts for GetDuration.
        RechargeBonusEffectData statusData = new RechargeBonusEffectData
        {
            m_Caster = mCaster,
            m_Duration = GetDuration(),
            m_RechargeModifier = GetEffect( m_TypedPowerData.m_RechargeMultiplier ),
            m_StatusClass = typeof( RechargeBonusEffect ),
            m_PowerColor = mPowerData.PowerColor,
            m_PowerElement = mPowerData.m_PowerElement
        };
        m_RechargeBonusEffect.Init( statusData );
    }

    private IEnumerator WaitAndPlayAuraSound()
    {
        yield return new WaitForSeconds(1);
        m_AudioObj = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(AURA_SOUND, mCaster.transform);
        if (m_AudioObj)
        {
            // Clears the reference once the sound finishes, so ManagePowerDone does not stop a
            // finished sound.
            m_AudioObj.SetPlayingCompleteCallback(delegate (IAudioObject aAudioObject) { m_AudioObj = null; });
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopCoroutine("WaitAndPlayAuraSound");
        if (m_AudioObj)
        {
            // A cancel stops the aura at once; a normal end fades it over one second.
            m_AudioObj.Stop(a_IsPowerCanceled ? 0 : 1f);
            m_AudioObj = null;
        }
        if(m_RechargeBonusEffect != null)
        {
            m_RechargeBonusEffect.EndEffect();
            m_RechargeBonusEffect = null;
        }
    }
}
