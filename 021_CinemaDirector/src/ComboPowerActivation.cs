/*
 * Drives a combo power's activation: a beam effect with the combo casting camera, a spoken combo
 * name, and a timed ramp of Time.timeScale. The callout is either one predefined line or up to
 * three category lines, each started from the previous line's completion callback. BulletTime ends
 * the activation itself only if the hit is already flagged done. EndPowerActivation restores the
 * captured time scale and turns the camera off.
 */
using UnityEngine;
using System;
using System.Collections;
using BelmeZa;
using System.Collections.Generic;
using I2.Loc;

public class ComboPowerActivation : GenericPowerActivation
{
	/// <summary>
	/// Number of category name lines started in the current callout. PlaySoundCallout resets it to
	/// 0 and PlayNextPowerNameSound stops at 3.
	/// </summary>
	int m_CurPowerNameSoundPlaying ;

	const float SLOW_TIME_IN_TIME = 0.5f ;
	const float SLOW_TIME_OUT_TIME = 0.1f ;
	const float WAIT_BEFORE_SLOW_TIME = 2.3f ;
	const float WAIT_DURING_SLOW_TIME = 0.1f ;
	const float MIN_TIME_SCALE = 1.0f ;
	const string POWER_SUFFIX = "_NAME_VO" ;
	const string CONJURATION_SUFFIX = "CONJURATION" ;
	const string BEHAVIOR_SUFFIX = "BEHAVIOR" ;
	const string OUTCOME_SUFFIX = "OUTCOME" ;

	/// <summary>
	/// Captured in Init and again in BulletTime once unpaused. It is the ramp's start and end
	/// value, and EndPowerActivation restores it.
	/// </summary>
	float m_TimeScale ;

	public override void Init(EPower aPower, CharacterController aCaster, Action aPowerHitCallback, Action aPowerActivatedCallback = null)
	{
		base.Init(aPower, aCaster, aPowerHitCallback, aPowerActivatedCallback) ;

		m_TimeScale = Time.timeScale ;

		string lvoTerm ;
		if(!LocalizationManager.TryGetTermTranslation("2017/ComboCategories/Generic", out lvoTerm))
		{
			lvoTerm = "{Conjuration}{Behavior}{Outcome}";
		}
	}

	protected override void PlayBeamFX()
	{
		mPowerBeam = MonoSingleton<FXManager>.Instance.PlayFX(EFX.COMBO_ACTIVATE_BEAM, m_Caster.transform.position, Vector3.zero, 5, "CombatGeneric") ;
		mPowerBeam.transform.parent = m_Caster.transform ;
		mPowerBeam.transform.localRotation = Quaternion.identity ;

		mShieldPowerBeam.transform.localRotation = Quaternion.identity ;
		mShieldPowerBeam.transform.localPosition = new Vector3(0.0f, -0.7f, 0.8f) ;

		MonoSingleton<CombatManager>.Instance.SetComboCastingCam(true) ;
	}

	protected override void DoHit()
	{
		base.DoHit() ;
		OnPowerHit() ;
	}

	/// <summary>
	/// Empty override, so the base version never runs for combo powers.
	/// </summary>
	protected override void RemoveInvincibilityOnKnight()
	{
	}
		
	protected override void PlaySoundCallout()
	{
		m_CurPowerNameSoundPlaying = 0 ;

		// Any value other than -1 is the index of a predefined combo, whose single VO line
		// replaces the three-part callout.
		int idx = MonoSingleton<ComboPowerManager>.Instance.IsSelectedComboPredifined() ;
		if(idx != -1)
		{
			MonoSingleton<GameAudioManager>.Instance.PlayVO(MonoSingleton<ComboPowerManager>.Instance.m_PredefinedComboName.m_Combos[idx].m_PredefinedVO + POWER_SUFFIX, VOType.PowerVO) ;
		}
		else
		{
			PlayNextPowerNameSound() ;
		}
	}

	/// <summary>
	/// Takes an IAudioObject so it can serve as the completion callback. Each call plays the next
	/// category position, so three lines play in sequence and the fourth call ends the chain.
	/// </summary>
	void PlayNextPowerNameSound(IAudioObject aSound = null)
	{
		if(m_CurPowerNameSoundPlaying >= 3)
			return ;

		m_CurPowerNameSoundPlaying++ ;

		IAudioObject playingSound = PlayPowerNameSound(m_CurPowerNameSoundPlaying - 1) ;
		if(playingSound != null)
		{
			playingSound.SetPlayingCompleteCallback(PlayNextPowerNameSound) ;
		}
		else
		{

			//We still wanna play the next sound even if the curernt sound isnt available (For localization)
			PlayNextPowerNameSound() ;
		}
	}

	IAudioObject PlayPowerNameSound(int aCategoryIndex)
	{
		string lSoundName = string.Empty ;

		// If the current VO language has an entry in m_ComboVOOrder, the position is remapped
		// through it. For example, an order of [2, 0, 1] makes position 0 play the category whose
		// value is 2.
		int aNewCategoryIdx = aCategoryIndex ;
		if(MonoSingleton<ComboPowerManager>.Instance.m_ComboVOOrder.ContainsKey(LocalizationManager.CurrentLanguageCodeVO))
		{
			aNewCategoryIdx = MonoSingleton<ComboPowerManager>.Instance.m_ComboVOOrder[LocalizationManager.CurrentLanguageCodeVO][aCategoryIndex] ;
		}

		switch(aNewCategoryIdx)
		{
		case (int)ECombo.CONJURATION:
			lSoundName = MonoSingleton<ComboPowerManager>.Instance.Category1.m_CategoryName.ToUpper() + CONJURATION_SUFFIX ;
			break ;
		case (int)ECombo.BEHAVIOR:
			lSoundName = MonoSingleton<ComboPowerManager>.Instance.Category2.m_CategoryName.ToUpper() + BEHAVIOR_SUFFIX ;
			break ;
		case (int)ECombo.OUTCOME:
			lSoundName = MonoSingleton<ComboPowerManager>.Instance.Category3.m_CategoryName.ToUpper() + OUTCOME_SUFFIX ;
			break ;
		default:
			return null ;
		}

		// The name is the upper-cased category name, then the category suffix, then _NAME_VO. For
		// example, a category named fire gives FIRECONJURATION_NAME_VO.
		lSoundName += POWER_SUFFIX ;

		return MonoSingleton<GameAudioManager>.Instance.PlayVO(lSoundName, VOType.PowerVO) ;
	}


	protected override IEnumerator BulletTime()
	{
		// Waits out a pause (time scale 0) before capturing, so a paused scale never becomes the
		// ramp's target.
		while(Time.timeScale <= 0)
		{
			yield return null ;
		}

		m_TimeScale = Time.timeScale ;

		float timer = 0.0f ;
		// WaitForSeconds counts scaled time, so this 2.3 s delay stretches or shrinks with the
		// current scale.
		yield return new WaitForSeconds(WAIT_BEFORE_SLOW_TIME) ;

		while(timer < SLOW_TIME_IN_TIME)
		{
			// The timer advances on unscaled time, and only while unpaused. For example, from a
			// captured 0.5, after 0.25 s the scale is halfway to 1.0, which gives 0.75.
			if(Time.timeScale > 0)
			{
				timer += Time.unscaledDeltaTime ;
				Time.timeScale = Mathf.Lerp(m_TimeScale, MIN_TIME_SCALE, (timer /SLOW_TIME_IN_TIME)) ;
			}
			yield return null ;
		}

		yield return new WaitForSeconds(WAIT_DURING_SLOW_TIME) ;

		timer = 0.0f ;
		while(timer < SLOW_TIME_OUT_TIME)
		{
			if(Time.timeScale > 0)
			{
				timer += Time.unscaledDeltaTime ;
				Time.timeScale = Mathf.Lerp(MIN_TIME_SCALE, m_TimeScale, (timer /SLOW_TIME_OUT_TIME)) ;
			}
			yield return null ;
		}

		mBulletTimeDone = true ;
		if(mPowerHitDone)
		{
			EndPowerActivation() ;
		}
	}
		
	protected override void SetLayers(int aLayer)
	{
	}

	protected override IEnumerator DarkenScreen()
	{
		yield return null;
	}

	public override void EndPowerActivation()
	{
		base.EndPowerActivation() ;
		Time.timeScale = m_TimeScale;
		MonoSingleton<CombatManager>.Instance.SetComboCastingCam(false) ;
	}
}
