/*
 * Applies a stacking damage-over-time status through an EffectZone and turns stack thresholds into
 * effects and an area burst. Init builds a tick hit and a burst hit, wraps the tick hit in
 * DamageOverTimeData that calls back OnHitIncremented, and adds that to mZone. On each callback,
 * the enemy's current stack count is compared with the configured levels. The first three levels
 * play the stack effect with different children shown. The burst level hits nearby enemies and
 * resets the stacks to zero.
 */
using UnityEngine;

using System.Collections.Generic;
using BelmeZa;

public class MagicBehaviorMagicPulseCircle : UnityBehaviour {
	
	private const string STACK_SFX = "Stack_SFX";
	private const string PULSE_SFX = "UnleachWave_SFX";
	
	MagicBehaviorData mData;
	/// <summary>
	/// Public so it can be assigned on the prefab; it must be set before Init calls AddStatus.
	/// </summary>
	public EffectZone mZone;
	HitData mTickHit;
	HitData mBurstHit;
	DamageOverTimeData mDOTData;
	
	private const float VFX_DURATION = 0.4f;
	
	public void Init(MagicBehaviorData aData , CharacterController aCaster , GenericPowerData aPowerData)
	{
		mData = aData;
		// Both hits set IsCrit to true. The tick hit uses the stack sound, and the burst hit uses
		// the pulse sound and burst effect.
		mTickHit = new HitData(aData.m_DotFlatDamage, aCaster , aPowerData.m_PowerElement)
		{
			AttackPowerPercent = aData.m_DotAttackPowerPercent,
			PowerColor = aPowerData.PowerColor,
			IsCrit = true,
			HitSoundName = STACK_SFX
			
		};
		
		mBurstHit = new HitData(aData.m_BurstFlatDamage, aCaster , aPowerData.m_PowerElement)
		{
			AttackPowerPercent = aData.m_BurstAttackPowerPercent,
			PowerColor = aPowerData.PowerColor,
			IsCrit = true,
			HitFX = mData.m_BurstFX,
			HitSoundName = PULSE_SFX,
			FxPoolName = "Power"		
		};
		
		mDOTData = new DamageOverTimeData()
		{
			m_HitData = mTickHit,
			m_Caster = aCaster,
			m_PowerColor = aPowerData.PowerColor,
			m_Stacks = 0,
			HitFrequency = mData.m_DotHitDelay,
			m_OnHitCallback = OnHitIncremented,
			m_StatusClass = typeof(DamageOverTimeEffect),
			m_PowerElement = aPowerData.m_PowerElement
		};
		
		// From here the zone applies the damage-over-time status, and each tick it produces leads
		// to OnHitIncremented.
		mZone.AddStatus(mDOTData);
	}

	
	void OnHitIncremented(CharacterController enemy, HitData hitData)
	{
		DamageOverTimeEffect dot = enemy.GetComponent<DamageOverTimeEffect>();
		if(dot != null)
		{
			// These are separate ifs rather than else branches, so levels with equal values all
			// fire. Example: if the third level and the burst level are both 10, the stack effect
			// plays and the burst happens on the same tick.
			if(dot.mStacks == mData.m_FirstStackLevel)
			{
				PlayingFX fx = BelmeZa.MonoSingleton<FXManager>.Instance.PlayFX(mData.m_StackFX, enemy.Position, Vector3.zero, VFX_DURATION, "Power", -1f, false, false);
				// Children 2 and 3 are the parts toggled per level: the first level hides both,
				// the second shows one, and the third shows both.
				GameObject first = fx.GetComponentInChildren<FXReference>().GetSpecificChild(2);
				GameObject second = fx.GetComponentInChildren<FXReference>().GetSpecificChild(3);
				first.SetActive(false);
				second.SetActive(false);
				
			}
			
			if(dot.mStacks == mData.m_SecondStackLevel)
			{
				PlayingFX fx = BelmeZa.MonoSingleton<FXManager>.Instance.PlayFX(mData.m_StackFX, enemy.Position, Vector3.zero, VFX_DURATION, "Power", -1f, false, false);
				GameObject first = fx.GetComponentInChildren<FXReference>().GetSpecificChild(2);
				GameObject second = fx.GetComponentInChildren<FXReference>().GetSpecificChild(3);
				first.SetActive(true);
				second.SetActive(false);
			}
			
			if(dot.mStacks == mData.m_ThirdStackLevel)
			{
				PlayingFX fx = BelmeZa.MonoSingleton<FXManager>.Instance.PlayFX(mData.m_StackFX, enemy.Position, Vector3.zero, VFX_DURATION, "Power", -1f, false, false);
				GameObject first = fx.GetComponentInChildren<FXReference>().GetSpecificChild(2);
				GameObject second = fx.GetComponentInChildren<FXReference>().GetSpecificChild(3);
				first.SetActive(true);
				second.SetActive(true);
			}
			
			if(dot.mStacks == mData.m_BurstStackLevel)
			{
				BurstStacks(enemy);
				// Resetting to zero restarts the count. Example: with a burst level of 5, an enemy
				// bursts on every fifth counted stack.
				dot.mStacks = 0;
			}
		}
	
	}
	
	private void BurstStacks(CharacterController enemy)
	{
		// The search is centred on the enemy that reached the burst level and limited to the ENEMY
		// layer within m_BurstAOERange.
		List<CharacterController> characters = CombatEnemyUtil.GetEnemiesInRange(enemy.Position, mData.m_BurstAOERange, null, LayerConstants.ENEMY);
		
		for(int i = 0; i < characters.Count; i++)
		{
			characters[i].ReceiveHit(mBurstHit);
		}
		
	}
	
	
}
