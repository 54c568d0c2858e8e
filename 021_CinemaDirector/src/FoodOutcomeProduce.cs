/*
 * Pooled pickup that heals a knight on touch or expires after a set lifetime. Init stores the food
 * and heal data, subscribes OnPickUp to the sampler's collision start, plays a crack effect and
 * starts the KillProduce lifetime coroutine. Whichever comes first ends it: a touching object on
 * the knight layer, or the lifetime running out. Either path unsubscribes OnPickUp and returns
 * this object's PlayingFX to its pool. A pickup also plays a heal sound on the knight, spawns heal
 * FX at its position and applies the stored heal data.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class FoodOutcomeProduce : UnityBehaviour, IPoolableObject
{
	public CollisionSampler mSampler;

	const string HEAL_SFX = "FoodOutcomeHeal_SFX";

	const float DEFAULT_FADE_TIME = 1;

	FoodOutcomeData mData;
	HealEffectData mHealData;
	WaitForSeconds mLifeTime;

	public void Init(FoodOutcomeData aData, GenericPowerData aPowerData, HealEffectData aHealData, float aLifetime)
	{
		mData = aData;
		mHealData = aHealData;
		mLifeTime = new WaitForSeconds(aLifetime);

		mSampler.OnCollisionStart += OnPickUp;

		CreateCrackFX();

		StartCoroutine("KillProduce");
	}

	void CreateCrackFX()
	{
		// The last argument is the crack duration less DEFAULT_FADE_TIME, so a crack duration of 3
		// passes 2.
		MonoSingleton<FXManager>.Instance.PlayFX(mData.m_CrackFX, transform.position, Vector3.zero, mData.m_CrackDuration, "Power", mData.m_CrackDuration-DEFAULT_FADE_TIME);
	}

	void OnPickUp(GameObject aMech)
	{
		if (aMech.layer == LayerConstants.KNIGHT)
		{
			// Unsubscribing first means later collisions from this sampler cannot heal a second
			// time before the object is pooled.
			mSampler.OnCollisionStart -= OnPickUp;

			CharacterController lTarget = aMech.GetComponent<CharacterController>();

			MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(HEAL_SFX, aMech.transform);

			MonoSingleton<FXManager>.Instance.PlayFX(mData.m_HealFX, lTarget.Position, Vector3.zero, mData.m_HPRegenTickDelay, "Power");

			lTarget.Heal(mHealData);

			KillVege();
		}
	}


	IEnumerator KillProduce()
	{
		yield return mLifeTime;

		// The lifetime path unsubscribes too, so a pooled instance keeps no handler from this run.
		mSampler.OnCollisionStart -= OnPickUp;

		KillVege();
	}

	/// <summary>
	/// Only returns the object to the pool if a PlayingFX sits on this same GameObject; without
	/// one, nothing is released.
	/// </summary>
	public void KillVege()
	{
		PlayingFX lPlayingFX = GetComponent<PlayingFX>();
		if (lPlayingFX != null)
		{
			lPlayingFX.AddToPool();
			lPlayingFX = null;
		}
	}

	public void OnEnterPool()
	{
		// Init adds OnPickUp again on every reuse, so it is removed here to stop handlers piling
		// up; removing an absent handler is harmless.
		mSampler.OnCollisionStart -= OnPickUp;
	}
	public void OnExitPool()
	{

	}
}
