/*
 * Runs the gorilla's damage on the spawned FX. Init stores the payloads and starts a coroutine
 * that waits m_ImpactDelay, then hits everything in mEffectZone with the first-impact hit plus a
 * squish effect. After that it keeps hitting with the smash data every m_GorillaSmashDelay. KillFX
 * stops the coroutine and the camera shake and returns the FX to its pool.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimalBehaviorGorilla : UnityBehaviour
{
	public EffectZone mEffectZone;

	private AnimalBehaviorData mData;
	private HitData mHitData;
	private HitData mFirstHitData;
	private StatusEffectData mSquishEffect;
	private CombatCamera mCam;

	private WaitForSeconds mFirstImpactDelay;
	private WaitForSeconds mFistImpactDelays;

	public void Init(AnimalBehaviorData aGorillaData, HitData aSmashData, HitData aInitialHitData, StatusEffectData aEffect)
	{
		mData = aGorillaData;
		mHitData = aSmashData;
		mFirstHitData = aInitialHitData;
		mSquishEffect = aEffect;

		mCam = BelmeZa.MonoSingleton<CombatManager>.Instance.GetCombatCamera;
		mFirstImpactDelay = new WaitForSeconds(mData.m_ImpactDelay);
		mFistImpactDelays = new WaitForSeconds(mData.m_GorillaSmashDelay);
		// The coroutine is started by name so KillFX can stop it with the same string.
		StartCoroutine("GorillaDoubleHit");
	}

	private IEnumerator GorillaDoubleHit()
	{
		// due to variable prefab parenting the first two hits are seperated here
		yield return mFirstImpactDelay;
		HitEnemies(true);
		// With m_Duration 2 and m_GorillaSmashDelay 0.3, time steps 1.7, 1.4 ... 0.2, -0.1, and a
		// hit follows each step, so seven repeat smashes land after the first impact.
		float time = mData.m_Duration;
		while (time > 0.0f)
		{
			yield return mFistImpactDelays;
			time -= mData.m_GorillaSmashDelay;
			HitEnemies(false);
		}
	}

	private void HitEnemies(bool isFirstImpact = false)
	{
		MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(mData.m_HitSFX, this.transform, 1, 0);
		if (mCam != null)
		{
			mCam.AddCameraShake(mData.m_CamShake);
		}

		// Copying the keys means the loop walks a snapshot rather than the zone's live dictionary.
		List<CharacterController> affectedByAbility = new List<CharacterController>(mEffectZone.ListCharacterAffected.Keys);

		for (int i = 0; i < affectedByAbility.Count; ++i)
		{
			if (isFirstImpact)
			{
				affectedByAbility[i].ReceiveHit(mFirstHitData);

				SquishedEffect effect = affectedByAbility[i].AddStatusEffect<SquishedEffect>(mSquishEffect.m_PowerColor, false);
				if(effect)
				{
					effect.Init(mSquishEffect);
				}
			}
			else
			{
				affectedByAbility[i].ReceiveHit(mHitData);
			}
		}
		affectedByAbility.Clear();
		affectedByAbility = null;
	}


	/// <summary>
	/// kill them all!
	/// </summary>
	public void KillFX()
	{
		if (mCam != null) { mCam.StopCamShake(); }
		
		StopCoroutine("GorillaDoubleHit");

		PlayingFX playFX = GetComponent<PlayingFX>();
		if (playFX)
		{
			playFX.AddToPool();
			playFX = null;
		}
	}
}
