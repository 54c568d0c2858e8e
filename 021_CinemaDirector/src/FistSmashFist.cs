/*
 * Handles one fist impact. Init gives the fist a random yaw and starts Smash, which after 0.17 s
 * shakes the camera and runs two samplings. Enemies in the hit zone take a STRONG direct hit, and
 * the fist returns to the pool 3 s later. Enemies in the shockwave zone but outside the hit zone
 * are knocked into the air, take a MEDIUM hit and are pushed away.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class FistSmashFist : MonoBehaviour 
{
	public CollisionSampler m_HitSampler;
	public CollisionSampler m_ShockwaveSampler;

	private int mDirectDamage;
	private int mShockwaveDamage;
	private CharacterController mCaster;
	private FistSmashData m_Data;
	private GenericPowerData mPowerData;

	private List<GameObject> mHitSample;
	private List<GameObject> mShockwaveSample;

	public void Init(FistSmashData aData, CharacterController aCaster, GenericPowerData aPowerData)
	{
		transform.rotation = Quaternion.Euler(0, Random.Range(0f,360f), 0);
		m_Data = aData;
		mDirectDamage = aData.m_DirectFlatBaseDamage;
		mShockwaveDamage = aData.m_ShockWaveFlatBaseDamage;
		mCaster = aCaster;
		mPowerData = aPowerData;
		StartCoroutine(Smash());
	}
	
	private IEnumerator Smash()
	{
		yield return new WaitForSeconds(0.17f);
		
		MonoSingleton<CombatManager>.Instance.AddCameraShake(new CamShake(0.4f,90,0.97f));

		GetEnemiesInHitZone(OnHitZoneSampled);
		// Samples the hit zone again together with the shockwave so the two lists can be compared.
		GetEnemiesInShockwave(OnShockwaveSampled);
	}

	private IEnumerator RemoveFist()
	{
		yield return new WaitForSeconds(3f);
	
		PlayingFX fx = GetComponent<PlayingFX>();
		if(fx != null)
		{
			fx.AddToPool();
			fx = null;
		}	
	}

	private void OnHitZoneSampled(List<GameObject> aHit)
	{
		// One HitData is built and sent to every sampled character.
		HitData hitData = new HitData(mDirectDamage, mCaster, mPowerData.m_PowerElement);
		hitData.AttackPowerPercent = m_Data.DirectAttackPowerPercent;
		hitData.PowerColor = mPowerData.PowerColor;
		hitData.HitStrength = EHitStrength.STRONG;
		
		for (int i=0; i < aHit.Count; i++)
		{
			CharacterController controller = aHit[i].GetComponent<CharacterController>();
			if(controller != null)
			{
				controller.ReceiveHit(hitData);
			}
		}

		StartCoroutine(RemoveFist());
	}
	
	private void OnShockwaveAndHitSampled(List<GameObject> aHit)
	{
		HitData hitData = new HitData(mShockwaveDamage, mCaster, mPowerData.m_PowerElement);
		hitData.AttackPowerPercent = m_Data.ShockwaveAttackPowerPercent;
		hitData.PowerColor = mPowerData.PowerColor;
		hitData.HitStrength = EHitStrength.MEDIUM;

		for (int i = 0; i < aHit.Count; i++)
		{
			EnemyController enemyController = aHit[i].GetComponent<EnemyController>();
			if(enemyController != null)
			{
				enemyController.GetCrowdControlled(new CrowdControlledInfo("FistSmash", typeof(KnockedInAirBehavior), 
					ECrowdControlPriority.KNOCKED_IN_AIR, mPowerData.PowerColor, null));

				enemyController.ReceiveHit(hitData);
				
				// An offset of (3, 0, 4) normalizes to (0.6, 0, 0.8) and becomes (0.6, 0.5, 0.8),
				// adding lift; the push strength is random between 6 and 10.
				Vector3 diff = enemyController.transform.position - transform.position;
				diff.Normalize();
				diff.y = 0.5f;
				
				enemyController.KnockBack(diff, Random.Range(6f,10f));
			}
		}
	}
	
	public void GetEnemiesInHitZone(System.Action<List<GameObject>> aCallback)
	{
		m_HitSampler.SampleCollisions(aCallback, LayerMaskConstants.ENEMY);
	}
	
	public void GetEnemiesInShockwave(System.Action<List<GameObject>> aCallback)
	{
		// Both samples are reset so results from an earlier call can't trigger the merge early;
		// ReturnShockwaveList runs once both callbacks arrive, in either order.
		mHitSample = null;
		mShockwaveSample = null;


		m_HitSampler.SampleCollisions(OnHitSampled, LayerMaskConstants.ENEMY);
		m_ShockwaveSampler.SampleCollisions(aCallback, LayerMaskConstants.ENEMY);
	}

	private void OnHitSampled(List<GameObject> aList)
	{
		mHitSample = aList;
		if(mShockwaveSample != null)
		{
			ReturnShockwaveList();
		}
	}

	private void OnShockwaveSampled(List<GameObject> aList)
	{
		mShockwaveSample = aList;
		if(mHitSample != null)
		{
			ReturnShockwaveList();
		}
	}

	/// <summary>
	/// Keeps only shockwave entries missing from the hit sample, so an enemy in both zones takes
	/// just the direct hit.
	/// </summary>
	private void ReturnShockwaveList()
	{
		List<GameObject> shockwaveList = new List<GameObject>();
		for (int i=0; i < mShockwaveSample.Count; i++)
		{
			if(mHitSample.IndexOf(mShockwaveSample[i]) == -1)
			{
				shockwaveList.Add(mShockwaveSample[i]);
			}
		}
		OnShockwaveAndHitSampled(shockwaveList);
	}
}
