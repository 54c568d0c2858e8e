/*
 * Outcome phase that buffs the caster for the phase duration. InitialisePhase builds three status
 * data objects from FrogOutcomeData (move speed, crit chance and damage received), plays the
 * appear sound and starts a loop sound. ActivateEffects adds the three effects to the caster and
 * keeps them in mStatusList. It also lights a weapon glow and attaches two colored FX to the
 * caster, keeping those in mFXList. ManagePhaseDone stops the loop sound, stops the listed FX and
 * ends the listed effects, then nulls both lists so a repeated call does nothing.
 */
using System.Collections.Generic; 
using BelmeZa;
using UnityEngine;

public class FrogOutcome: ComboPowerOutcome
{
	FrogOutcomeData mData;

	ChangeMoveSpeedEffectData mSpeedData;
	CriticalModifierEffectData mCriticalData;
	ReceivedDamageModifierEffectData mDMGReceivedData;
	EPowerColor mPowerColour;

	List<StatusEffect> mStatusList;
	List<PlayingFX> mFXList;
	AudioObject mLoopSFX;

	public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);
		mData = aPhaseData as FrogOutcomeData;

		mPowerColour = aPowerData.PowerColor;
		// The same element list is shared by all three status data objects.
		List<EElement> lEffectElement = aPowerData.m_PowerElement;

		mStatusList = new List<StatusEffect>();
		mFXList = new List<PlayingFX>();

		mSpeedData = new ChangeMoveSpeedEffectData()
		{
			m_Caster = m_Caster,
			m_Duration = m_Duration,
			m_PowerColor = mPowerColour,
			m_PowerElement = lEffectElement,
			m_StatusClass = typeof(ChangeMoveSpeedEffect),

			SpeedMultiplier = mData.m_SpeedPercentIncrease
		};

		mCriticalData = new CriticalModifierEffectData()
		{
			m_Caster = m_Caster,
			m_Duration = m_Duration,
			m_PowerColor = mPowerColour,
			m_PowerElement = lEffectElement,
			m_StatusClass = typeof(CriticalModifierEffect),

			CriticalChanceBonus = mData.m_CRITRateIncrease
		};

		mDMGReceivedData = new ReceivedDamageModifierEffectData()
		{
			m_Caster = m_Caster,
			m_Duration = m_Duration,
			m_PowerColor = mPowerColour,
			m_PowerElement = lEffectElement,
			m_StatusClass = typeof(ReceivedDamageModifierEffect),

			DamageReduction = mData.m_DEFPercentIncrease
		};

		MonoSingleton<GameAudioManager>.Instance.Play2DSound(mData.m_AppearSFX);
		AddLoopSfx();
	}

	void AddLoopSfx()
	{
		// The loop length is one second less than the phase; a 10-second phase gives 9.
		mLoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(mData.m_FrogLoopSFX, 1, m_Duration-1);
		if (mLoopSFX != null)
		{
			// Clearing the field when playback finishes stops ManagePhaseDone from stopping a
			// sound that has already ended.
			mLoopSFX.SetPlayingCompleteCallback((aAudioObject)=>{
				mLoopSFX = null;
			});
		}
	}

	public override void ActivateEffects()
	{
		StatusEffect lRageEffect = m_Caster.AddStatusEffect<ChangeMoveSpeedEffect>(mPowerColour, true);
		lRageEffect.Init(mSpeedData);
		mStatusList.Add(lRageEffect);
		// critical rate increase
		StatusEffect lMOREffect = m_Caster.AddStatusEffect<CriticalModifierEffect>(mPowerColour, true);
		lMOREffect.Init(mCriticalData);
		mStatusList.Add(lMOREffect);
		// damage received reduction
		StatusEffect lDEFEffect = m_Caster.AddStatusEffect<ReceivedDamageModifierEffect>(mPowerColour, true);
		lDEFEffect.Init(mDMGReceivedData);
		mStatusList.Add(lDEFEffect);

		SetWeaponGlow();
        // frog out fx
		PlayingFX lMechOutFX = PlayComboFX(mData.m_FrogOutFX, m_Caster.Position, Vector3.zero, m_Duration, -1);
		lMechOutFX.SetFxColor(mData.mGlowColours);
		lMechOutFX.transform.SetParent(m_Caster.transform);
		mFXList.Add(lMechOutFX);

		PlayingFX lMechGlow = PlayComboFX(mData.m_GenMechGlowFX, m_Caster.Position, Vector3.zero, m_Duration, -1);
		lMechGlow.SetFxColor(mData.mGlowColours);
		lMechGlow.transform.SetParent(m_Caster.transform);
		mFXList.Add(lMechGlow);
	}

	void SetWeaponGlow()
	{
		// The knight type's name is matched against asset names. The first weapon glow whose name
		// contains it is used; if none matches, no glow plays.
		string lFilteredType = MechUtil.GetKnightTypeByMechType(m_Caster.GetKnightType()).ToString();
		for(int i = 0; i < mData.m_WeaponGlowArray.Length; i++)
		{
			if(mData.m_WeaponGlowArray[i].name.Contains(lFilteredType))
			{
				Transform lWeapon = m_Caster.KnightVisualRef.WeaponBone.transform;
				// The weapon glow is not added to mFXList, so ManagePhaseDone never stops it; it
				// ends through its own duration arguments.
				PlayingFX lWeaponGlow = PlayComboFX(mData.m_WeaponGlowArray[i], lWeapon.position, Vector3.zero, mData.m_Duration, mData.m_Duration-1);
                lWeaponGlow.transform.SetParent(lWeapon, true);
                FXReference lReference = lWeaponGlow.gameObject.GetComponent<FXReference>();
                // Children 0 and 1 of the glow's FXReference are hidden after it spawns.
                lReference.GetSpecificChild(0).SetActive(false);
                lReference.GetSpecificChild(1).SetActive(false);
                // After parenting to the weapon bone, the local rotation is reset so the glow
                // lines up with the bone.
                lWeaponGlow.transform.localRotation = Quaternion.identity;
				break;
			}
		}
	}

	  
	public override void ManagePhaseDone(bool aIsPhaseCanceled)
	{
		if(mLoopSFX)
		{
			// A canceled phase stops the loop with 0, a normal end with 1.
			mLoopSFX.Stop((aIsPhaseCanceled)? 0 : 1);
		}

		if (mFXList != null)
		{
			for (int i = 0; i < mFXList.Count; i++)
			{
				mFXList[i].Stop();
			}
			mFXList.Clear();
			mFXList = null;
		}

		if (mStatusList != null)
		{
			for (int i = 0; i < mStatusList.Count; i++)
			{
				mStatusList[i].EndEffect();
			}
			mStatusList.Clear();
			mStatusList = null;
		}
	}
}
