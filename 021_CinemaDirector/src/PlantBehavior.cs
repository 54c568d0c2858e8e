/*
 * Drops a plant effect in front of the caster mech, then a coroutine hits the enemies inside the
 * effect's zone twice: on landing with a squish status plus a hit, and again with only a hit when
 * phase two starts. InitialisePhase builds the shared status data, hit data and delays.
 * ActivateEffects spawns the effect, caches its child objects and zone, and starts the coroutine.
 * ManagePhaseDone stops the coroutine, resets the animator, tween and phase objects, and returns
 * the effect to its pool. It dereferences the cached tween and animator, so ActivateEffects must
 * have run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class PlantBehavior : ComboPowerBehavior 
{
	const float FLOWER_DROP_DELAY = 0.3f;
	const string SECOND_PHASE_TRIGGER = "Phase2";
    const string END_PHASE_TRIGGER = "Out";

	/// <summary>
	/// Built once in InitialisePhase from the data delays and reused by each coroutine run.
	/// </summary>
	WaitForSeconds mPhaseTwoDelay;
	WaitForSeconds mEndDelay;

    Animator mAnimator = null;

    GameObject mComboPlant;
    GameObject mPhaseOne;
    GameObject mPhaseTwo;

    TweenPosition mEndTween;

	PlantBehaviorData mData;
	StatusEffectData mSquishData;
	HitData mHitData;
	EffectZone mZone;
	PlayingFX mFlower;

	EPowerColor mColour;
	Vector3 mFlowerSpawnPoint;

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);

        mData = aPhaseData as PlantBehaviorData;

		mSquishData = new StatusEffectData ()
		{
			m_Caster = m_Caster,
			m_PowerColor = aPowerData.PowerColor,
			m_StatusClass = typeof(SquishedEffect),
			m_PowerElement = aPowerData.m_PowerElement,
			m_Duration = PowerUtil.GetEffect (mData.m_SquishDuration, aPowerData.PowerColor)
		};
		 
		// IsCrit is forced on, so both impacts deliver critical hits with the same damage inputs.
		mHitData = new HitData(mData.m_FlatDamage, m_Caster, aPowerData.m_PowerElement)
		{
			AttackPowerPercent = mData.m_AttackPowerPercent,
			PowerColor = aPowerData.PowerColor,
			IsCrit = true
		};

		mPhaseTwoDelay = new WaitForSeconds (mData.m_FlowerOpenDelay);
		mEndDelay = new WaitForSeconds (mData.m_EndDelay);
		mColour = aPowerData.PowerColor;
	}

    public override void ActivateEffects()
    {
		// The spawn point is m_PlantSpawnDistFromMech along the visual's forward axis; for
		// example, distance 5 with forward (0,0,1) from (2,0,0) gives (2,0,5).
		mFlowerSpawnPoint = m_Caster.MechVisualController.transform.position + m_Caster.MechVisualController.transform.forward * mData.m_PlantSpawnDistFromMech;
        mFlower = PlayComboFX(mData.m_PlantFX, mFlowerSpawnPoint, Vector3.zero, m_Duration);

        SetupFlowerItems(mFlower);
        mZone = mFlower.GetComponentInChildren<EffectZone>();

        // Started by name so that ManagePhaseDone can stop it with the string overload of
        // StopCoroutine, which only stops coroutines that were started by name.
        StartCoroutine("WaitForFlowerToOpen");
    }

    private void SetupFlowerItems(PlayingFX mFlower)
    {
        FXReference fxRef = mFlower.GetComponentInChildren<FXReference>();

        // Child 0 is shown until phase two starts and child 1 from then on; child 2 holds the
        // animator and the end tween.
        mPhaseOne = fxRef.GetSpecificChild(0);
        mPhaseTwo = fxRef.GetSpecificChild(1);
        
        mComboPlant = fxRef.GetSpecificChild(2);

        mEndTween = mComboPlant.GetComponentInChildren<TweenPosition>();
        mAnimator = mComboPlant.GetComponent<Animator>();
    }

    /// <summary>
    /// Timeline from activation: first impact at 0.3 s, phase two after m_FlowerOpenDelay more, the
    /// Out trigger after m_EndDelay more, and the end tween 0.5 s later. For example, delays of 1
    /// and 2 give 0.3, 1.3, 3.3 and 3.8 s.
    /// </summary>
    private IEnumerator WaitForFlowerToOpen()
    {
		MonoSingleton<GameAudioManager>.Instance.Play3DSound (mData.m_PlantFallSFX, mFlowerSpawnPoint, 0, 500);

        yield return new WaitForSeconds(FLOWER_DROP_DELAY);
        HitEnemiesInRange(true);

        yield return mPhaseTwoDelay;
        StartPhaseTwo();
        yield return mEndDelay;

        mAnimator.SetTrigger(END_PHASE_TRIGGER);

        yield return new WaitForSeconds(0.5f);
        mEndTween.enabled = true;
    }

    private void StartPhaseTwo() 
	{
        mPhaseTwo.SetActive(true);
        mAnimator.SetTrigger(SECOND_PHASE_TRIGGER);
		MonoSingleton<GameAudioManager>.Instance.Play3DSound (mData.m_PlantOpenSFX, mFlowerSpawnPoint, 0, 500);

		HitEnemiesInRange (false);
		mPhaseOne.SetActive (false);
    }

    private void HitEnemiesInRange(bool isFirstImpact)
    {
		// With an empty zone nothing happens, so the impact sound plays only when at least one
		// character is hit.
		if (mZone.ListCharacterAffected.Count != 0) 
		{
			MonoSingleton<GameAudioManager>.Instance.Play3DSound (mData.m_PlantImpactSFX, mFlowerSpawnPoint, 0, 500);

			// The loop walks a snapshot of the zone's keys, so it stays valid even if applying
			// hits changes the zone's dictionary.
			List<CharacterController> targets = new List<CharacterController> (mZone.ListCharacterAffected.Keys);

			for (int i = 0; i < targets.Count; i++) 
			{
				if (isFirstImpact) 
				{
					SquishedEffect affect = targets [i].AddStatusEffect<SquishedEffect> (mColour);

					// The result is tested because AddStatusEffect can fail; Init runs only on an
					// added effect, while the hit below still lands.
					if(affect)
					affect.Init (mSquishData);
				}

				targets [i].ReceiveHit (mHitData);
			}

			targets.Clear ();
			targets = null;
		}
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        StopCoroutine("WaitForFlowerToOpen");

        // The tween, triggers and phase objects are reset before pooling, so a reused effect
        // starts again from its phase-one state.
        mEndTween.ResetToBeginning();
        mEndTween.enabled = false;
        mAnimator.ResetTrigger(SECOND_PHASE_TRIGGER);
        mAnimator.ResetTrigger(END_PHASE_TRIGGER);

        mPhaseOne.SetActive(true);
        mPhaseTwo.SetActive(false);

		if (mFlower) 
		{
			mFlower.AddToPool ();
			mFlower = null;
		}
    }
}
