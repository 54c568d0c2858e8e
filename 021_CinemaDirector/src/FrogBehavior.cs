/*
 * Behavior phase that summons a frog. InitialisePhase casts the phase data to FrogBehaviorData and
 * builds one crit HitData that every landing of the frog reuses. ActivateEffects plays the appear
 * sound and spawns the frog FX above this object, passing that data and hit to the
 * FrogBehaviorFrogSquash inside it. ManagePhaseDone stops coroutines and releases the frog: at
 * once when the phase is canceled, with a one-second fade otherwise.
 */
using UnityEngine;
using BelmeZa;

public class FrogBehavior : ComboPowerBehavior
{
	FrogBehaviorData mData;
	GenericPowerData mPowerData;
	HitData mJumpImpact;
	PlayingFX mLiveFrogFX;

	const float FILL_IN = 0.1f;

	public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);

		mData = aPhaseData as FrogBehaviorData;
		mPowerData= aPowerData;

		// A single HitData instance is shared by every enemy the frog lands on, flagged as a crit.
		mJumpImpact = new HitData(mData.m_FlatDamage, m_Caster, aPowerData.m_PowerElement)
		{
			AttackPowerPercent = mData.m_AttackPowerPercent,
			PowerColor = aPowerData.PowerColor,
			IsCrit = true
		};
	}

	public override void ActivateEffects()
	{
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(mData.m_FrogAppearSFX);

		// Only the height changes; a transform at y 0 with m_FrogSpawnHeight 3 spawns the frog at
		// y 3, and it then falls under gravity.
		Vector3 lSpawnPoint = new Vector3()
		{
			x = transform.position.x,
			y = transform.position.y + mData.m_FrogSpawnHeight,
			z = transform.position.z
		};

		SpawnFrog(lSpawnPoint);
	}

	void SpawnFrog(Vector3 spawnPoint)	{
		// play and setup frog
		mLiveFrogFX = PlayComboFX(mData.m_FrogJumpFX, spawnPoint, Vector3.zero, mData.m_Duration + 1, mData.m_Duration);
		// The position is set again after the FX is fetched, so the frog's root ends up exactly on
		// the spawn point.
		mLiveFrogFX.transform.position = spawnPoint;
		// send data to frog gaurdian
		mLiveFrogFX.GetComponentInChildren<FrogBehaviorFrogSquash>().Init(
			mData,
			m_Caster,
			mJumpImpact,
			mPowerData,
			spawnPoint
		);
	}

	public override void ManagePhaseDone(bool aIsPhaseCanceled)
	{
		StopAllCoroutines();
		// The reference is cleared after release, so a second call finds nothing to release.
		if(mLiveFrogFX){
			if(aIsPhaseCanceled){
				mLiveFrogFX.AddToPool();
			}else{
				mLiveFrogFX.FadeAndAddToPool(1);
			}	
			mLiveFrogFX = null;
		}
	}
}
