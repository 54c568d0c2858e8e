/*
 * Runs the bomb barrage. Init caches the caster's Animator, works out the damage the bombs deal to
 * the caster and resets the counters. The caller polls ShouldLaunch each frame; it launches a bomb
 * whenever m_DelayBetweenBombs has been exceeded until m_MaxBombs bombs have gone, then reports
 * completion. Launches alternate between the catapults, and each bomb stays in m_LaunchedBombs
 * until BombExploded removes it or StopAll kills it.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

[System.Serializable]
public class SustainedFireData
{
	public float m_Cooldown;
	public float m_DelayBetweenBombs;
	public int m_MaxBombs;
	public float m_Radius;

	public float m_MagmarSelfInflictedDamageMultiplier;

	public RData m_BombFX;
	public RData m_ExplosionFX;
}

public class GeneralMagmarVehicle_SustainedFire : MonoBehaviour
{
	const string CATAPULT_RIGHT_ANIMATION = "Catapult_Right";
	const string CATAPULT_LEFT_ANIMATION = "Catapult_Left";
	
	GeneralMagmarVehicleData m_Data;
	
	GeneralMagmarVehicleVisualReference mVisualRef;

	HitableObject m_Target;
	const float VORTEX_DELAY_STUN = 0.5f;
	
	HitData m_BombHitData;
	
	float m_BombTimer;
	int m_BombCounter;
	
	List<GeneralMagmarBomb> m_LaunchedBombs = new List<GeneralMagmarBomb> ();
	
	Animator m_Animator;

	HitData m_SelfHitHitData;
	
	public void Init(HitData aHit, CharacterController aCaster,GeneralMagmarVehicleData aData, GeneralMagmarVehicleVisualReference aVisualRef,
		HitableObject aTarget)
	{
		m_Animator = aCaster.GetComponent<Animator>();
		m_Data = aData;
		m_BombHitData = aHit;
		// The cast truncates. For example, damage 10 with multiplier 0.25 gives 2.5, stored as 2.
		int selfHit = (int) (m_BombHitData.Damage * m_Data.m_SustainedFireData.m_MagmarSelfInflictedDamageMultiplier);
		m_SelfHitHitData = new HitData(selfHit,aCaster);
		m_Target = aTarget;
		mVisualRef = aVisualRef;
		m_BombTimer = 0;
		m_BombCounter = 0;
	}	
	
	public void StopAll()
	{
		StopAllCoroutines();
		for (int i = 0; i < m_LaunchedBombs.Count; i++)
		{
			m_LaunchedBombs[i].Kill();
		}
		m_LaunchedBombs.Clear();
	}

	public bool ShouldLaunch()
	{
		m_BombTimer += Time.deltaTime;
		// Returns false on the frame that launches the last bomb and true from the next call. With
		// m_MaxBombs 3, that is three launches and then true.
		if (m_BombCounter < m_Data.m_SustainedFireData.m_MaxBombs && m_BombTimer > m_Data.m_SustainedFireData.m_DelayBetweenBombs)
		{
			m_BombTimer = 0;
			m_BombCounter++;
			LaunchBomb();
		}
		else if (m_BombCounter >= m_Data.m_SustainedFireData.m_MaxBombs)
		{
			return true;
		}

		return false;
	}

	void LaunchBomb()
	{
		MonoSingleton<AudioManager>.Instance.PlaySound("GeneralMagmarVehicle_BombLaunch_SFX", transform, 1, 0, 0);
		Transform currentCatapult;
		// The counter is incremented before this call, so the first bomb uses the left catapult
		// and the second the right.
		if (m_BombCounter % 2 == 0)
		{
			m_Animator.SetTrigger(CATAPULT_RIGHT_ANIMATION);
			currentCatapult = mVisualRef.m_CatapultRight;
		}
		else
		{
			m_Animator.SetTrigger(CATAPULT_LEFT_ANIMATION);
			currentCatapult = mVisualRef.m_CatapultLeft;
		}
		var pfx = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_SustainedFireData.m_BombFX, 
			currentCatapult.position, Vector3.zero, 0,
			"CombatSpecific");
		
		GeneralMagmarBomb bomb = pfx.GetComponent<GeneralMagmarBomb>();
		// Passing this gives the bomb a way to reach BombExploded.
		bomb.Init(m_BombHitData, m_SelfHitHitData, this, m_Data.m_SustainedFireData, m_Target.transform);
		m_LaunchedBombs.Add(bomb);
	}

	public void BombExploded(GeneralMagmarBomb aBomb)
	{
		MonoSingleton<AudioManager>.Instance.PlaySound("GeneralMagmarVehicle_BombExplode_SFX", transform, 1, 0, 0);
		// A bomb no longer in the list, such as one cleared by StopAll, is ignored.
		int bombIndex = m_LaunchedBombs.IndexOf(aBomb);
		if (bombIndex != -1)
		{
			m_LaunchedBombs.RemoveAt(bombIndex);
		}
	}

	public void AddedToPool(PlayingFX aFx)
	{
	}
}
