/*
 * Does all its work in InitialisePhase. It puts every targetable enemy that is not already asleep
 * to sleep, and plays a spore effect at the caster's screen-centre position, or at its world
 * position if that lookup throws. It also plays an appear sound and a colored glow effect on the
 * caster. ManagePhaseDone is empty, so nothing set here is undone when the phase ends.
 */
using System.Collections.Generic;

using UnityEngine;
using BelmeZa;

public class PlantConjuration : ComboPowerConjuration 
{
	private const float ANIM_SPORE_DURATION = 4f;

	private PlantConjurationData mData;
	private StatusEffectData mSleepEffectData;
	private Vector3 mCastingPosition;

	public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase (aPhaseData, aPowerData);
		mData = aPhaseData as PlantConjurationData;

		mSleepEffectData = new StatusEffectData ()
		{
			m_Caster = m_Caster,
			m_Duration = mData.m_SleepDuration,
			m_PowerColor = aPowerData.PowerColor,
			m_StatusClass = typeof(SleepEffect),
			m_StatusEffectFX = mData.m_SleepFX,
			m_PoolName = "Power",
			m_PowerElement = aPowerData.m_PowerElement
		}; 

		StartComboConjuration(aPowerData.PowerColor);
	}

	private void StartComboConjuration(EPowerColor powerColor)
	{
		try 
		{
			// Any exception from GetScreenCenterPos falls back to the caster's world position, so
			// the spore effect still gets a spawn point.
			mCastingPosition = m_Caster.GetScreenCenterPos ();
		} catch 
		{
			mCastingPosition = m_Caster.Position;
		}

		PlayComboFX (mData.m_SporeFX, mCastingPosition, Vector3.zero, ANIM_SPORE_DURATION);
		MonoSingleton<GameAudioManager>.Instance.Play2DSound (mData.m_AppearSFX, 1f, 0f);
		// The glow lasts the whole phase, and its colors come from m_FXColors.
		PlayingFX glowFX = MonoSingleton<FXManager>.Instance.PlayFX (mData.m_MechGlowFX, m_Caster.Position,
			Vector3.zero, m_Duration, "Power", m_Duration - 1f, false, false);
		glowFX.SetFxColor (mData.m_FXColors);

		List<CharacterController> targets = CombatEnemyUtil.GetTargetableEnemyList ();

		for (int i = 0; i < targets.Count; i++) 
		{
			//don't refresh of effected character
			if (null != targets [i].GetComponent<SleepEffect>()) {
				continue;
			}

			// AddStatusEffect can return null, so Init is applied only to effects that were
			// actually added.
			SleepEffect affect = targets [i].AddStatusEffect<SleepEffect> (powerColor);
			if (affect)
				affect.Init (mSleepEffectData);
		}

		if (targets != null) {
			targets.Clear ();
			targets = null;
		}
	}

	protected override void CallConjurationDoneEvent()
	{
		// Passes the caster's transform to ConjurationDone, whereas MonsterConjuration passes its
		// own repositioned transform.
		ConjurationDone (m_Caster.transform, this);
	}

	public override void ManagePhaseDone(bool aIsPhaseCanceled)
	{
	}
}
