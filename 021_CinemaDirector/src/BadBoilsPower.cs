/*
 * Drops a ring of boils around the caster that explode on contact, hitting and poisoning nearby
 * enemies. UnleashPower builds the shared hit and poison data, plays the colored activation effect
 * and spawns the boils, subscribing to each boil's OnDetectEnemy. Every explosion increments a
 * counter, and once all boils have burst the power flags itself and ends through
 * PowerActivationManager. ManagePowerDone then either pools everything at once, for that case or a
 * cancel, or forces the remaining boils to explode and pools them after a delay.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class BadBoilsPower : Power
{
	private List<BadBoilsElement> m_ElementList;
	private BadBoilsData mTypedPowerData;
	
	private HitData m_HitData;
	private PoisonStatusData m_PoisonData;
	private int m_ElementCount;
	/// <summary>
	/// Set when every boil has exploded, so ManagePowerDone treats the end as a cancel and pools at
	/// once.
	/// </summary>
	private bool m_IsDoneForced;

	public BadBoilsPower() {}
	
	public override void Cast()
	{
		mTypedPowerData = mPowerData.SpecificData as BadBoilsData;
		
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}
	
	public override void UnleashPower()
	{
		base.UnleashPower();
		
		// One hit template shared by every enemy that any boil strikes.
		m_HitData = new HitData(mTypedPowerData.m_HitFlatDamage, mCaster, mPowerData.m_PowerElement)
		{
			AttackPowerPercent = mTypedPowerData.m_HitPercentDamage,
			PowerColor = mPowerData.PowerColor,
			FxPoolName = "Power",
		};
		
		m_PoisonData = new PoisonStatusData()
		{
			m_PowerColor = mPowerData.PowerColor,
			m_StatusClass = typeof(PoisonEffect),
			HitFrequency = mTypedPowerData.m_PoisonFrequency,
			m_Duration = PowerUtil.GetDuration(mTypedPowerData.m_PoisonDuration,mPowerData.PowerColor),
			m_PowerElement = mPowerData.m_PowerElement,
			m_HitData = new HitData( mTypedPowerData.m_PoisonFlatDamage, mCaster, mPowerData.m_PowerElement )
			{
				AttackPowerPercent = mTypedPowerData.m_PoisonRatioDamage,
				PowerColor = mPowerData.PowerColor
			}
		};
		
		m_ElementCount = 0;
		m_IsDoneForced = false;
		
		PlayingFX j_ActivateFX = PlayPowerFX(
			mTypedPowerData.m_ActivateFX,
			transform.position,
			Vector3.forward,
			mTypedPowerData.m_ActivateFXDuration);
		
		FXStartColor j_FXColor = j_ActivateFX.GetComponent<FXStartColor>();
		j_FXColor.SetColor( mTypedPowerData.m_ActivateColor);
		
		CreateElementList();
	}
	
	private void CreateElementList()
	{
		m_ElementList = new List<BadBoilsElement>();
		
		// Positions are built first; the list holds exactly m_DropQuantity entries, matching the
		// loop below.
		List<Vector3> j_Positions = CreatePositionList();
		
		int j_ElementCount = mTypedPowerData.m_DropQuantity;
		for(int i = 0 ; i < j_ElementCount; i++)
		{
			// Taken from the "Power" pool; the pooled object must carry a BadBoilsElement
			// component.
			GameObject j_Element = MonoSingleton<FXManager>.Instance.GetFromPool(mTypedPowerData.m_ElementObj, "Power", false);
			j_Element.transform.position = j_Positions[i];
			
			MonoSingleton<GameAudioManager>.Instance.Play3DSound(mTypedPowerData.m_EmergesSFXLinkage
			                                                     ,j_Element.transform.position, 0f, 500f);
			
			m_ElementList.Add(j_Element.GetComponent<BadBoilsElement>());
			
			m_ElementList[i].Init(mTypedPowerData);
			// Subscribed before PlayActivate, so an armed boil always has a listener.
			m_ElementList[i].OnDetectEnemy += OnDetectEnemy;
			m_ElementList[i].PlayActivate();
		}
	}
	
	private List<Vector3> CreatePositionList()
	{
		Vector3 j_CasterCenter = mCaster.gameObject.transform.position;
		
		List<Vector3> j_Positions = new List<Vector3>();
		
		// Angles are spread evenly from a random start. Example: 5 drops give a step of 2π/5,
		// about 1.257 radians or 72 degrees.
		float j_Perimeter = 2 * Mathf.PI;
		float j_DistanceBetween = j_Perimeter / mTypedPowerData.m_DropQuantity;
		float j_Angle = UnityEngine.Random.Range(0, j_Perimeter);
		
		while (j_Positions.Count < mTypedPowerData.m_DropQuantity)
		{
			
			// The radius varies per boil between the min and max spawn distances, 5 and 7.5 by
			// default.
			float j_Dist = UnityEngine.Random.Range(mTypedPowerData.m_MinSpawnDistance, mTypedPowerData.m_MaxSpawnDistance);
			
			Vector3 pos = new Vector3(
				j_CasterCenter.x + Mathf.Cos(j_Angle) * j_Dist,
				j_CasterCenter.y,
				j_CasterCenter.z + Mathf.Sin(j_Angle) * j_Dist);
			
			// Each point is moved to the closest spot inside the arena, so boils near a wall may
			// not sit on the ring.
			pos = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(null, pos);
			
			j_Angle += j_DistanceBetween;
			
			j_Positions.Add(pos);
		}
		
		return j_Positions;
	}
	
	private void OnDetectEnemy(BadBoilsElement a_Element)
	{
		// Unsubscribed so that each boil can explode only once for this power.
		a_Element.OnDetectEnemy -= OnDetectEnemy;
		
		Vector3 j_Position = a_Element.transform.position;
		
        PlayPowerFX(
			mTypedPowerData.m_ExplosionFX,
			j_Position,
			Vector3.forward,
			mTypedPowerData.m_ExplosionDisappearTime);
		
		List<CharacterController> j_Enemies = CombatEnemyUtil.GetEnemiesInRange(j_Position,
		                                                                        mTypedPowerData.m_ExplosionAOE);
        int j_EnemiesCount = j_Enemies.Count;
        
		for(int i = 0 ; i < j_EnemiesCount; i++)
		{
			// Only entries with a CharacterController component are hit and poisoned.
			CharacterController j_Char = j_Enemies[i].GetComponent<CharacterController>();
			
			if (j_Char != null)
			{
				Hit(j_Char);
				AddPoisonEffect(j_Char);
			}
		}
        
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(mTypedPowerData.m_ExplodesSFXLinkage
        ,j_Position, 0f, 500f);
        
        m_ElementCount++;
        
		// Example: with 5 drops, the fifth explosion ends the power.
		if (m_ElementCount >= mTypedPowerData.m_DropQuantity)
		{
			m_IsDoneForced = true;
			MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
		}
	}
	
	private void Hit(CharacterController a_Character)
	{
		a_Character.ReceiveHit(m_HitData);
	}
	
	private void AddPoisonEffect( CharacterController a_Character )
	{
		PoisonEffect j_Status = a_Character.GetComponent<PoisonEffect>();
        
		// An existing poison is reset rather than a second one being added.
		if (j_Status != null)
		{
			j_Status.Reset();
			return;
		}
		
		j_Status = a_Character.AddStatusEffect<PoisonEffect>(mPowerData.PowerColor);
		
		if (j_Status != null)
		{
			j_Status.Init(m_PoisonData);
		}
	}
    
	private void ForceExplosion()
	{
		// Boils still emerging have their sampler off, so they return without exploding.
		int j_Count = m_ElementList.Count;
		for(int i = 0 ; i < j_Count ; i++)
		{
			m_ElementList[i].ForceExplosion();
		}
	}
	
	private void StopAll()
	{
		if (m_ElementList != null)
		{
			int j_Count = m_ElementList.Count;
			for(int i = 0 ; i < j_Count ; i++)
			{
				m_ElementList[i].StopAll();
			}
		}
	}
	
	private void AddToPool()
	{
		if (m_ElementList != null)
		{
			int j_Count = m_ElementList.Count;
			for (int i = 0; i < j_Count; i++)
			{
				m_ElementList[i].PoolAll();
				m_ElementList[i].OnDetectEnemy -= OnDetectEnemy;
	            
				// Also pools the boil object itself when it carries a PlayingFX.
				PlayingFX j_PlayingFX = m_ElementList[i].GetComponent<PlayingFX>();
				if (j_PlayingFX != null){
					j_PlayingFX.AddToPool();
					j_PlayingFX = null;    
				}
			}
		}
	}
	
	protected override void ManagePowerDone (bool a_IsPowerCanceled)
	{
		// Ending by itself after all explosions takes the immediate cleanup path.
		if (m_IsDoneForced)
		{
			a_IsPowerCanceled = true;
		}
		
		if (a_IsPowerCanceled)
		{
			MonoSingleton<CoroutineManager>.Instance.StopCoroutine(WaitUntilDone());
			
			StopAll();
			AddToPool();
			if (m_ElementList != null)
			{
				m_ElementList.Clear();
				m_ElementList = null;
			}
		}
		else
		{
			StopAll();
			// Arming is stopped first, then every armed boil is made to burst; pooling waits on
			// WaitUntilDone.
			ForceExplosion();
			
			MonoSingleton<CoroutineManager>.Instance.StopCoroutine(WaitUntilDone());
			// Runs on CoroutineManager rather than on this component.
			MonoSingleton<CoroutineManager>.Instance.StartCoroutine(WaitUntilDone());
		}
	}
	
	private IEnumerator WaitUntilDone()
	{
		if (mTypedPowerData != null)
		{
			// Waits the fade time from the power data before pooling, so the explosion effects can
			// finish.
			yield return new WaitForSeconds(mTypedPowerData.m_WaitingTimeFadeParticules);
		}
		
		AddToPool();
        
		if (m_ElementList != null)
		{
			m_ElementList.Clear();
			m_ElementList = null;
		}
	}
	
}
