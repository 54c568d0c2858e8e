/*
 * Buffs the caster for the power's duration. Cast reads GriffonOfGraciousnessData and passes
 * UnleashPower to the caster. UnleashPower starts an activation sound and a looping aura sound,
 * attaches three FX to the caster, and adds a move-speed effect and a received-damage effect that
 * each last GetDuration(). ManagePowerDone only stops the aura sound; the FX and effects run out
 * on their own lifetimes.
 */
using UnityEngine;
using BelmeZa;

public class GriffonOfGraciousnessPower : Power
{
    private GriffonOfGraciousnessData mTypedPowerData;
    private const string ACTIVATION_SFX = "ActivationSFX";
    private const string LOOP_SFX = "LoopSFX";
    private const float SOUND_FADE_TIME_OFFSET = 1.5f;
    private const float GRIFFON_DURATION = 3.0f;
    private PlayingFX m_GriffonFX;
    private PlayingFX m_RiseUpCastingFX;
    private PlayingFX m_AuraFX;
    private AudioObject m_AuraAudio;

    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as GriffonOfGraciousnessData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(ACTIVATION_SFX, mCaster.transform, 1.0f, 0f);
        // The last argument is GetDuration() minus SOUND_FADE_TIME_OFFSET, so a 10s power passes
        // 8.5.
        m_AuraAudio = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(LOOP_SFX, mCaster.transform, 1.0f, GetDuration() - SOUND_FADE_TIME_OFFSET);
        if (m_AuraAudio != null)
        {
            // Clearing the field when the sound finishes keeps ManagePowerDone from stopping an
            // object that has already completed.
            m_AuraAudio.SetPlayingCompleteCallback((aAudioObject) => { m_AuraAudio = null; });
        }

        SpawnFX();
        AddBuffs();
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if (m_AuraAudio != null)
        {
            m_AuraAudio.Stop();
            m_AuraAudio = null;
        }
    }

    private void SpawnFX()
    {
        // The aura and rise-up FX stay for the duration plus the particle fade time, while the
        // griffon FX lasts a fixed GRIFFON_DURATION.
        float powerFXDuration = GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules;
        m_AuraFX = PlayPowerFX(mTypedPowerData.m_AuraFX, mCaster.transform.position, Vector3.zero, powerFXDuration, GetDuration(), false);
        m_AuraFX.SetParent(mCaster.transform);

        m_RiseUpCastingFX = PlayPowerFX(mTypedPowerData.m_RiseUpCastingFX, mCaster.transform.position, Vector3.zero, powerFXDuration, GetDuration(), false);
        m_RiseUpCastingFX.SetParent(mCaster.transform);

        m_GriffonFX = PlayPowerFX(mTypedPowerData.m_GriffonFX, mCaster.transform.position, Vector3.zero, GRIFFON_DURATION, -1, false);
        m_GriffonFX.SetParent(mCaster.transform);
    }

    private void AddBuffs()
    {
        // AddStatusEffect can return null. Each buff is set up only if its effect was added, so
        // one buff can apply without the other.
        ChangeMoveSpeedEffect changeMoveSpeedEffect = mCaster.AddStatusEffect<ChangeMoveSpeedEffect>(mPowerData.PowerColor);
        if (changeMoveSpeedEffect != null)
        {
            ChangeMoveSpeedEffectData data = new ChangeMoveSpeedEffectData();
            data.m_Caster = mCaster;
            data.m_Duration = GetDuration();
            // The speed bonus goes in as it is; unlike the defense value, it is not passed through
            // PowerUtil.GetEffect.
            data.SpeedMultiplier = mTypedPowerData.m_SpeedBonus;
            data.m_PowerColor = mPowerData.PowerColor;
            data.m_PowerElement = mPowerData.m_PowerElement;
            changeMoveSpeedEffect.Init(data);
        }

        ReceivedDamageModifierEffect effect = mCaster.AddStatusEffect<ReceivedDamageModifierEffect>(mPowerData.PowerColor);
        if(effect != null)
        {
            ReceivedDamageModifierEffectData data = new ReceivedDamageModifierEffectData();
            data.m_Caster = mCaster;
            data.m_Duration = GetDuration();
            // The defense bonus is scaled by PowerUtil.GetEffect for the current power colour
            // before it becomes the DamageReduction.
            data.DamageReduction = PowerUtil.GetEffect(mTypedPowerData.m_DefenseBonus, mPowerData.PowerColor);
            data.m_PowerColor = mPowerData.PowerColor;
            data.m_PowerElement = mPowerData.m_PowerElement;
            effect.Init(data);
        }
    }
}
