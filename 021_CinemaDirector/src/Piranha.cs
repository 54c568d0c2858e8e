/*
 * A pooled piranha that bites a fixed list of enemies. Init stores the caster and targets and
 * builds one HitData from the global piranha bite data. OnBite plays the attack sound, then stuns
 * and hits each enemy that is still targetable. Leaving the pool plays a splash, and SplashIn
 * plays another.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class Piranha : MonoBehaviour, IPoolableObject
{
	private List<EnemyController> mToBite;
	private PiranhaBiteData mPowerData;

	private KnightController m_Caster;
	private HitData m_HitData;

	public void Init(List<EnemyController> aToBite, KnightController a_Caster)
	{
		m_Caster = a_Caster;
		mToBite = aToBite;
		mPowerData = PowerUtil.GetPowerData(EPower.PIRANHA_BITE).SpecificData as PiranhaBiteData;

		// One HitData with zero flat damage, attack percent 1 and weak strength is reused for
		// every target of every bite.
		m_HitData = new HitData(0,m_Caster,mPowerData.GenericData.m_PowerElement)
		{
			AttackPowerPercent = 1f,
			PowerColor = mPowerData.GenericData.PowerColor,
			HitStrength = EHitStrength.WEAK
		};
	}

	public void OnEnterPool()
	{
		
	}

	public void OnExitPool()
	{
		// The splash on leaving the pool is one unit behind the piranha.
		MonoSingleton<FXManager>.Instance.PlayFX(EFX.PIRANHA_SPLASH, transform.position - transform.forward, Vector3.forward, 0f, "Power");
	}

	public void OnBite()
	{
		MonoSingleton<AudioManager>.Instance.PlaySound("Piranha_Attack_SFX", transform);
		// Before Init the list is null and a bite only plays the sound.
		if (mToBite != null)
		{
			for (int i = 0; i < mToBite.Count; i++)
			{
				if (mToBite[i].IsTargetable())
				{
					// The stun is applied before the hit and lasts m_StunDuration (2 s by
					// default).
					mToBite[i].GetCrowdControlled(new CrowdControlledInfo("Stunned", typeof(StunBehavior), ECrowdControlPriority.STUNNED, EPowerColor.RED, new CrowdControlParams() { m_Duration = mPowerData.m_StunDuration }));
					mToBite[i].ReceiveHit(m_HitData);
				}
			}
		}
	}

	public void SplashIn()
	{
		// Subtracting the negated forward puts this splash one unit in front.
		MonoSingleton<FXManager>.Instance.PlayFX(EFX.PIRANHA_SPLASH, transform.position - (-transform.forward),Vector3.forward, 0f, "Power");
	}
}
