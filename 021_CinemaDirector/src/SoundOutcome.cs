/*
 * Buffs the caster for the outcome phase. An aura effect follows the caster and faces the camera,
 * and a looping sound plays. Four status effects raise move speed, critical chance and damage
 * dealt and lower damage taken. InitialisePhase applies all of this at once, and ActivateEffects
 * and CoroutineUpdate add nothing. ManagePhaseDone restores the music volume recorded at the start
 * and stops the loop, immediately on a cancel and with a fade plus a closing explosion otherwise.
 * It then ends every effect it still holds.
 */
using BelmeZa;
using UnityEngine;

public class SoundOutcome : ComboPowerOutcome
{
	private const float 			FADE_MUSIC_DURATION 			= 0.3f;
    private SoundOutcomeData        m_TypedData;

    private ChangeMoveSpeedEffect   m_ChangeMoveSpeedEffect;
    private CriticalModifierEffect  m_CriticalModifierEffect;
    private DamageDealtModifier     m_DamageEffect;
    private ReceivedDamageModifierEffect m_DefenseEffect;
    
    /// <summary>
    /// Null once the loop has finished or if it never started; the completion callback clears it.
    /// </summary>
    private AudioObject             m_LoopSfx;
	private float m_MusicVolume;

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);

        m_TypedData = aPhaseData as SoundOutcomeData;
        AddAuraFx();
        AddEffects();
    }

    private void AddAuraFx()
    {
        // The aura lasts for the remaining phase time, and SimpleFollow keeps it on the caster's
        // visual transform.
        PlayingFX fx = PlayComboFX(m_TypedData.m_AuraFx, m_Caster.VisualTransform.position, Vector3.zero, m_RemainingTime);
        fx.gameObject.GetComponent<SimpleFollow>().m_Target = m_Caster.VisualTransform;
        // Without a camera, the look-at target is left unchanged.
        if (MonoSingleton<CombatManager>.Instance.GetCamera != null)
            fx.gameObject.GetComponent<SimpleLookat>().target = MonoSingleton<CombatManager>.Instance.GetCamera.gameObject;

		m_MusicVolume = MonoSingleton<OptionsManager>.Instance.Options.MusicVolume;
		m_LoopSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_LoopSfx);
		if(m_LoopSfx != null)
		{
			// Clearing the field on completion keeps ManagePhaseDone from stopping a sound that
			// has already ended.
			m_LoopSfx.SetPlayingCompleteCallback(
				(BelmeZa.IAudioObject aAudioObject) => 
				{ 
					m_LoopSfx = null;
				}
			);
		}
    }
    
    protected override void CoroutineUpdate()
    {
        base.CoroutineUpdate();
        
    }

    /// <summary>
    /// The speed effect uses the remaining phase time as its duration, while the damage and defense
    /// effects use the data's m_Duration.
    /// </summary>
    private void AddEffects()
    {
        AddSpeedEffect();
        AddCriticalModifierEffect();
        AddDamageEffect();
        AddDefenseEffect();
    }

    private void AddSpeedEffect()
    {
        // An existing speed effect cast by this same caster is ended before a new one is added.
        m_ChangeMoveSpeedEffect = m_Caster.GetComponent<ChangeMoveSpeedEffect>();
        if (m_ChangeMoveSpeedEffect != null && m_ChangeMoveSpeedEffect.Caster == m_Caster)
            m_ChangeMoveSpeedEffect.EndEffect();

        m_ChangeMoveSpeedEffect = m_Caster.AddStatusEffect<ChangeMoveSpeedEffect>(m_PowerData.PowerColor, false);
        if (m_ChangeMoveSpeedEffect != null)
        {
            ChangeMoveSpeedEffectData data = new ChangeMoveSpeedEffectData();
            data.m_Caster = m_Caster;
            // The multiplier comes from the ratio and the power colour through
            // PowerUtil.GetEffect.
            data.SpeedMultiplier = PowerUtil.GetEffect(m_TypedData.m_SpeedEffectRatio, m_PowerData.PowerColor);
            data.m_Duration = m_RemainingTime;
            data.m_StatusClass = typeof(ChangeMoveSpeedEffect);
            data.m_PowerColor = m_PowerData.PowerColor;
            data.m_PowerElement = m_PowerData.m_PowerElement;
            m_ChangeMoveSpeedEffect.Init(data);
        }
    }

    private void AddCriticalModifierEffect()
    {
        m_CriticalModifierEffect = m_Caster.AddStatusEffect<CriticalModifierEffect>(m_PowerData.PowerColor, true);
        if (m_CriticalModifierEffect != null && m_CriticalModifierEffect.Caster == m_Caster.gameObject)
            m_CriticalModifierEffect.EndEffect();

        if (m_CriticalModifierEffect != null)
        {
            CriticalModifierEffectData data = new CriticalModifierEffectData();
            data.CriticalChanceBonus = PowerUtil.GetEffect(m_TypedData.m_CriticalEffectRatio, m_PowerData.PowerColor);
            data.m_Duration = m_RemainingTime;
            data.m_StatusClass = typeof(CriticalModifierEffect);
            data.m_Caster = m_Caster;
            data.m_PowerColor = m_PowerData.PowerColor;
            data.m_PowerElement = m_PowerData.m_PowerElement;
            m_CriticalModifierEffect.Init(data);
        }
    }

    private void AddDamageEffect()
    {
        m_DamageEffect = m_Caster.GetComponent<DamageDealtModifier>();
        if (m_DamageEffect != null && m_DamageEffect.Caster == m_Caster.gameObject)
            m_DamageEffect.EndEffect();

        m_DamageEffect = m_Caster.AddStatusEffect<DamageDealtModifier>(m_PowerData.PowerColor, true);
        if (m_DamageEffect != null)
        {
            DamageDealtModifierEffectData data = new DamageDealtModifierEffectData();
            data.m_Caster = m_Caster;
            data.m_Duration = m_TypedData.m_Duration;
            data.DamageMultiplier = PowerUtil.GetEffect(m_TypedData.m_AttackEffectRatio, m_PowerData.PowerColor);
            data.m_StatusClass = typeof(DamageDealtModifier);
            data.m_PowerColor = m_PowerData.PowerColor;
            data.m_PowerElement = m_PowerData.m_PowerElement;
            m_DamageEffect.Init(data);
        }
    }

    private void AddDefenseEffect()
    {
        m_DefenseEffect = m_Caster.GetComponent<ReceivedDamageModifierEffect>();
        if (m_DefenseEffect != null && m_DefenseEffect.Caster == m_Caster.gameObject)
            m_DefenseEffect.EndEffect();

        m_DefenseEffect = m_Caster.AddStatusEffect<ReceivedDamageModifierEffect>(m_PowerData.PowerColor, true);
        if (m_DefenseEffect != null)
        {
            ReceivedDamageModifierEffectData data = new ReceivedDamageModifierEffectData();
            data.m_Caster = m_Caster;
            // Uses GetNegatifEffect with a default ratio of -0.1, unlike the other three effects.
            data.DamageReduction = PowerUtil.GetNegatifEffect(m_TypedData.m_DefenseEffectRatio, m_PowerData.PowerColor);
            data.m_Duration = m_TypedData.m_Duration;
            data.m_StatusClass = typeof(ReceivedDamageModifierEffect);
            data.m_PowerColor = m_PowerData.PowerColor;
            data.m_PowerElement = m_PowerData.m_PowerElement;
            m_DefenseEffect.Init(data);
        }
    }

    /// <summary>
    /// The effects are applied in InitialisePhase through AddEffects, so nothing happens here.
    /// </summary>
    public override void ActivateEffects()
    {
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
		// The music volume is restored on both a cancel and a normal end.
		MonoSingleton<OptionsManager>.Instance.UpdateMusicVolume(m_MusicVolume, true);
		if (aIsPhaseCanceled)
		{
			if(m_LoopSfx != null)
			{
				m_LoopSfx.Stop();
			}
		} 
        else 
        {
            if(m_LoopSfx != null)
            {
                // A normal end fades the loop over m_LoopSfxFadeOut seconds (0.5 by default) and
                // plays the explosion at the caster.
                m_LoopSfx.Stop(m_TypedData.m_LoopSfxFadeOut);
            }
            PlayComboFX(m_TypedData.m_ExplosionFx, m_Caster.VisualTransform.position, Vector3.zero, m_TypedData.m_ExplosionFxDuration);
        }

        // Each effect is ended and its field cleared, so a repeat call skips it.
        if (m_ChangeMoveSpeedEffect != null)
        {
            m_ChangeMoveSpeedEffect.EndEffect();
            m_ChangeMoveSpeedEffect = null;
        }

        if (m_CriticalModifierEffect != null)
        {
            m_CriticalModifierEffect.EndEffect();
            m_CriticalModifierEffect = null;
        }

        if (m_DamageEffect != null)
        {
            m_DamageEffect.EndEffect();
            m_DamageEffect = null;
        }

        if (m_DefenseEffect != null)
        {
            m_DefenseEffect.EndEffect();
            m_DefenseEffect = null;
        }
    }
}
