/*
 * Runs the dragon outcome phase. Initialisation only stores the typed data. ActivateEffects starts
 * a fading-in loop sound and a coroutine that fades it out before the phase ends. It also adds an
 * aura on the overhead transform, a weapon glow chosen by knight type, a coloured casting effect
 * on the spine bone, and a damage-dealt modifier on the caster. ManagePhaseDone stops the
 * coroutine and the sound, and ends the modifier only when the phase is canceled.
 */
using System;
using System.Collections;
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;



public class DragonOutcome : ComboPowerOutcome
{
	private DragonOutcomeData m_TypedData;
	private AudioObject m_LoopSfx;
	private Coroutine m_ManageLoopSfx;
	private DamageDealtModifier m_DamageDealtModifier;

	public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);

		m_TypedData = aPhaseData as DragonOutcomeData;
	}

	private void AddDamageEffect()
	{
		// A caster that already carries a DamageDealtModifier has Reset called on it instead of
		// getting a second one. That existing modifier keeps its own data.
		m_DamageDealtModifier = m_Caster.GetComponent<DamageDealtModifier>();

		if (m_DamageDealtModifier != null)
		{
			m_DamageDealtModifier.Reset();
			return;
		}

		m_DamageDealtModifier = m_Caster.AddStatusEffect<DamageDealtModifier>(m_PowerData.PowerColor, true);

		if (m_DamageDealtModifier != null)
		{
			DamageDealtModifierEffectData l_Data = new DamageDealtModifierEffectData();
			l_Data.m_Caster				= m_Caster;
			l_Data.m_Duration			= m_TypedData.m_Duration;
			// The multiplier is computed by PowerUtil.GetEffect from m_DamagePercent and the power
			// color.
			l_Data.DamageMultiplier		= PowerUtil.GetEffect(m_TypedData.m_DamagePercent, m_PowerData.PowerColor);
			l_Data.m_StatusClass		= typeof(DamageDealtModifier);
			l_Data.m_PowerColor			= m_PowerData.PowerColor;
			l_Data.m_PowerElement		= m_PowerData.m_PowerElement;
			m_DamageDealtModifier.Init(l_Data);
		}
	}

	private void AddCastingFx()
	{
		PlayingFX l_CastingFx = PlayComboFX(m_TypedData.m_CastingFx, m_Caster.MechVisualReference.SpineBone.position, Vector3.zero, m_RemainingTime, m_RemainingTime + 3f);
		l_CastingFx.transform.SetParent(m_Caster.MechVisualReference.SpineBone);
		GameObject l_ChildFX = l_CastingFx.gameObject.GetComponent<FXReference>().ChildFx;
		FXStartColor l_FXColor = l_ChildFX.GetComponent<FXStartColor>();
		l_FXColor.SetColor(m_TypedData.m_CastingFxColorArray);
	}

	private IEnumerator ManageLoopSfx()
	{
		float l_Time = 0f;
		// Timed from when ActivateEffects starts this coroutine. With a 6 second duration and the
		// default 0.75 second fade, the fade-out begins 5.25 seconds later.
		float l_TimeNeeded = m_Duration - m_TypedData.m_LoopSfxFadeOut;

		while (l_Time < l_TimeNeeded)
		{
			l_Time += UnityEngine.Time.deltaTime;
			yield return null;
		}

		if (m_LoopSfx != null)
		{
			m_LoopSfx.Stop(m_TypedData.m_LoopSfxFadeOut);
		}
	}

	private void SetAuraFx(Transform a_Parent)
	{
		PlayingFX l_AuraFx = PlayComboFX(m_TypedData.m_AuraFx, a_Parent.position, Vector3.zero, m_Duration, m_Duration - m_TypedData.m_AuraFxFadeDuration);
		l_AuraFx.transform.SetParent(a_Parent);
	}

	private void SetWeaponGlow()
	{
		// The first glow asset whose name contains the knight type name is used. If none matches,
		// no glow is played.
		String l_MechName = MechUtil.GetKnightTypeByMechType(m_Caster.GetKnightType()).ToString();

		for (int i = 0; i < m_TypedData.m_WeaponGlowArray.Length; i++)
		{
			if (m_TypedData.m_WeaponGlowArray[i].name.Contains(l_MechName))
			{
				Transform l_WeaponTransform = m_Caster.KnightVisualRef.WeaponBone.transform;
				PlayingFX l_WeaponGlow = PlayComboFX(m_TypedData.m_WeaponGlowArray[i], l_WeaponTransform.position, Vector3.zero, m_TypedData.m_Duration, m_TypedData.m_Duration - 1f);
				l_WeaponGlow.transform.SetParent(l_WeaponTransform);
				FXReference l_FXReference = l_WeaponGlow.gameObject.GetComponent<FXReference>();
				l_FXReference.GetSpecificChild(0).SetActive(false);
				l_FXReference.GetSpecificChild(1).SetActive(false);
				l_WeaponGlow.transform.localRotation = Quaternion.identity;
				break;
			}
		}
	}

	public override void ActivateEffects()
	{
		m_LoopSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_LoopSfx, 1f, m_TypedData.m_LoopSfxFadeIn);
		m_ManageLoopSfx = StartCoroutine("ManageLoopSfx");

		if (m_LoopSfx != null)
		{
			// The field is cleared when the sound completes, so ManagePhaseDone does not call Stop
			// on a sound that has already finished.
			m_LoopSfx.SetPlayingCompleteCallback((IAudioObject aAudioObject) => { m_LoopSfx = null; }
				);
		}

		SetAuraFx(m_Caster.KnightVisualRef.OverheadTransform);
		SetWeaponGlow();
		AddCastingFx();
		AddDamageEffect();
	}

	public override void ManagePhaseDone(Boolean aIsPhaseCanceled)
	{
		if (m_ManageLoopSfx != null)
		{
			StopCoroutine(m_ManageLoopSfx);
			m_ManageLoopSfx = null;
		}

		if (m_LoopSfx != null)
		{
			m_LoopSfx.Stop();
			m_LoopSfx = null;
		}

		// A cancel ends the modifier at once. Otherwise it lasts its own m_Duration from the
		// outcome data.
		if (aIsPhaseCanceled && m_DamageDealtModifier != null)
		{
			m_DamageDealtModifier.EndEffect();
		}
	}
}
