/*
 * Runs a timed area power that puts a basket effect near the battlefield centre, dissolves it in,
 * and then keeps lobbing apple projectiles that leave puddles where they land. Cast picks the
 * caster, and UnleashPower sets up the shared lists, centre and throw interval before it starts
 * the RotApples and WaitForEndOfPower coroutines. Each apple is subscribed to OnAppleHit, which
 * swaps the apple for a puddle. Cleanup can come from WaitForEndOfPower or ManagePowerDone, and
 * each nulls the lists, so whichever runs second skips them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class RavagingRotPower : Power
{
	private const string APP = "RavagingRotAppear_SFX";
	private const string BURST = "RavagingRotVolcano_SFX";
	private const string HIT = "RavagingRotHit_SFX";
	private const string THROW = "RavagingRotThrow_SFX";

	private const string ICON_OUT_TRIGGER = "Out";
	private const float Y_OFFSET = 0.7f;
	private const float BASKET_Y_OFFSET = -0.4f;
	private const float ZONE_Y_OFFSET = -0.1f;

	/// <summary>
	/// Set in Cast and read by every later step, so Cast must run before UnleashPower.
	/// </summary>
	private RavagingRotData m_Data;
	private Vector3 m_BattlefieldCenter;
	/// <summary>
	/// Holds whichever caster was present, player or enemy, so puddles and effect cleanup use one
	/// reference.
	/// </summary>
	private CharacterController m_PowerCaster;

	private PlayingFX m_IconFx;
	private AnimateProperty m_AnimProp;
	private Animator m_Animator;
	/// <summary>
	/// Apples still in flight. An entry leaves when it lands (OnAppleHit) or when cleanup kills it.
	/// </summary>
	private List<RavagingRotAppleProjectile> m_AppleList;
	private List<RavagingRotApplePuddle> m_PuddleList;
	/// <summary>
	/// Built once in UnleashPower and yielded on every throw, so no new wait object is made per
	/// apple.
	/// </summary>
	private WaitForSeconds m_AppleThrowInterval;
	private float m_PowerDuration;

	private AudioObject m_LoopSFX = null;

	public override void Cast()
	{
		m_Data = mPowerData.SpecificData as RavagingRotData;

		// A player caster plays its own cast and calls UnleashPower back. Without one, the enemy
		// caster is used and the power is activated through PowerActivationManager with its
		// duration.
		if(mCaster != null)
		{
			m_PowerCaster = mCaster;
			mCaster.CastPower(mPowerData.PowerID, UnleashPower);
		}
		else
		{
			m_PowerCaster = mEnemyCaster;
			MonoSingleton<PowerActivationManager>.Instance.ActivatePower(mPowerData.PowerID, GetDuration());
		}
	}

	public override void UnleashPower()
	{
		base.UnleashPower();

		m_PowerDuration = GetDuration();
		m_AppleList = new List<RavagingRotAppleProjectile>();
		m_PuddleList = new List<RavagingRotApplePuddle>();
		// The centre is fixed once here; the basket, icon, volcano, sounds and every apple target
		// are placed relative to it.
		m_BattlefieldCenter = GetRandomPositionAroundCenter(0f, 0f, null, 0.2f);
		m_AppleThrowInterval = new WaitForSeconds(m_Data.m_LaunchAppleInterval);

		PlayAuraFX(m_Data.m_AuraFX, m_Data.m_AuraColours);
		
		StartCoroutine("RotApples");
		StartCoroutine("WaitForEndOfPower");
	}

	IEnumerator WaitForEndOfPower()
	{
		// Cleanup begins one second before the duration ends; a 5 s power clears apples and
		// puddles at 4 s.
		yield return new WaitForSeconds(m_PowerDuration - 1.0f);

		if(m_AppleList != null) 
		{
			for(int l = 0; l < m_AppleList.Count; ++l) 
			{
				// Unsubscribing before Kill stops a dying apple from calling OnAppleHit and
				// creating a new puddle in the list being cleared.
				m_AppleList[l].OnHitGroundOrEnemy -= OnAppleHit;
				m_AppleList[l].Kill();	
			}
			m_AppleList.Clear();
			m_AppleList = null;
		}
		if(m_PuddleList != null) 
		{
			for(int l = 0; l < m_PuddleList.Count; ++l) 
			{
				m_PuddleList[l].Kill(false);
			}
			m_PuddleList.Clear();
			m_PuddleList = null;
		}

		StopCoroutine("RotApples");
		m_Animator.SetTrigger(ICON_OUT_TRIGGER);
		
		// Waits Y_OFFSET seconds, 0.7, to give the icon's Out animation time to play before the
		// icon is pooled.
		yield return new WaitForSeconds(Y_OFFSET);

		
		if(m_IconFx)
		{
			m_IconFx.AddToPool();
		}
		
	}

	IEnumerator DissolveBasket()
	{
		string dissolve = "_Dissolve";
		// The value is set to 1, and the loop then sweeps it from -1 to 1. With a 2 s dissolution
		// time, it reads 0 after 1 s and reaches 1 at 2 s.
		m_AnimProp.GetRenderer.material.SetFloat(dissolve, 1.0f);
		float elapsedTime = 0f;
		float dissolutionTime =  m_Data.m_BasketDissolutionTime;

		while(elapsedTime < dissolutionTime)
		{
			elapsedTime += Time.deltaTime;
			m_AnimProp.GetRenderer.material.SetFloat(dissolve, Mathf.Lerp(-1.0f, 1.0f, elapsedTime/dissolutionTime));
			yield return null;
		}
	}
	
	IEnumerator RotApples()
	{
		yield return new WaitForSeconds(m_Data.m_StartPowerDelay);
		// m_Animator is found only here, after the start delay, and WaitForEndOfPower later
		// triggers it.
		m_IconFx = PlayPowerFX(m_Data.m_IconFX, m_BattlefieldCenter, Vector3.zero, m_PowerDuration);
		m_Animator = m_IconFx.GetComponentInChildren<Animator>();

		PlayingFX basketFX = PlayPowerFX(m_Data.m_BasketFX, m_BattlefieldCenter.uSetY(BASKET_Y_OFFSET), Vector3.zero, m_PowerDuration + m_Data.m_WaitingTimeFadeParticules, m_PowerDuration);
		m_AnimProp = basketFX.GetComponentInChildren<AnimateProperty>();

		PlayPowerFX(m_Data.m_BasketAuraFX, m_BattlefieldCenter.uSetY(ZONE_Y_OFFSET), Vector3.zero, RemainingTime).SetFxColor(m_Data.m_AuraColours);
		StartCoroutine("DissolveBasket");

		MonoSingleton<GameAudioManager>.Instance.Play3DSound(APP, m_BattlefieldCenter, 0.0f, 500.0f);
		// Apples only start once the basket has finished dissolving, since this wait matches
		// DissolveBasket's duration.
		yield return new WaitForSeconds(m_Data.m_BasketDissolutionTime);
		PlayPowerFX(m_Data.m_VolcanoFX, basketFX.transform.position, Vector3.zero, m_PowerDuration + m_Data.m_WaitingTimeFadeParticules, m_PowerDuration);

		Vector3 startLaunchPos = new Vector3
		(
			m_BattlefieldCenter.x,
			m_Data.m_AppleHeightLaunchOffset,
			m_BattlefieldCenter.z
		);

		m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSound(BURST, m_BattlefieldCenter, 0.0f, 500.0f);
		if(m_LoopSFX != null)
		{
			// Clearing the field when the sound ends stops ManagePowerDone from stopping a
			// finished sound.
			m_LoopSFX.SetPlayingCompleteCallback((aAudioObject) => { m_LoopSFX = null; });
		}

		// Counts 1, 2, 3 and then resets to 0, so throws 1, 4, 7 and so on are the aimed ones.
		int l_AppleNum = 0;
		while(true)
		{
			Vector3 targetPos;
			l_AppleNum ++;


			// When the caster is a knight, the aimed throw goes at the closest enemy within range.
			// If none is found it falls back to a random point between the min and max range, as
			// the other throws do.
			if (l_AppleNum == 1 && IsCasterKnight)
			{
				CharacterController randTarget  = CombatEnemyUtil.GetClosestEnemyInRange(m_BattlefieldCenter, m_Data.m_AppleRangeMAX);
				if(randTarget)
				{
					targetPos = randTarget.Position;
				}
				else
				{
					targetPos = CombatEnemyUtil.GetRandomPositionAroundPosition(m_BattlefieldCenter, m_Data.m_AppleRangeMAX, m_Data.m_AppleRangeMIN, Y_OFFSET);
				}
			}
			else
			{
				targetPos = CombatEnemyUtil.GetRandomPositionAroundPosition(m_BattlefieldCenter, m_Data.m_AppleRangeMAX, m_Data.m_AppleRangeMIN, Y_OFFSET);
			}
				
			if(l_AppleNum >= 3)
			{
				l_AppleNum = 0;
			}
			PlayingFX l_Fx = PlayPowerFX(m_Data.m_AppleFX, startLaunchPos, Vector3.zero, m_PowerDuration);
			RavagingRotAppleProjectile l_Apple = l_Fx.GetComponent<RavagingRotAppleProjectile>();
			l_Apple.Init(startLaunchPos, targetPos);
			m_AppleList.Add(l_Apple);

			MonoSingleton<GameAudioManager>.Instance.Play3DSound(THROW, m_BattlefieldCenter, 0.0f, 500.0f);

			// Subscribed after the apple is added to m_AppleList, so OnAppleHit's Remove finds it.
			l_Apple.OnHitGroundOrEnemy += OnAppleHit;
			yield return m_AppleThrowInterval;
		}

	}

	void OnAppleHit(RavagingRotAppleProjectile aGroundedApple, Vector3 aLandingPos)
	{
		// Called once per apple. The handler unsubscribes itself, so one apple never makes two
		// puddles.
		aGroundedApple.OnHitGroundOrEnemy -= OnAppleHit;
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(HIT, m_BattlefieldCenter, 0.0f, 500.0f);
		m_AppleList.Remove(aGroundedApple);
		// The landing point is moved to Y_OFFSET height, whatever height the impact was at.
		aLandingPos.y = Y_OFFSET;
		// Puddle lengths come from RemainingTime, so a late puddle lasts only as long as the power
		// has left.
		PlayingFX l_Fx = PlayPowerFX(m_Data.m_PuddleFX, aLandingPos, Vector3.zero, RemainingTime + 1.0f, RemainingTime);
		RavagingRotApplePuddle l_Apple = l_Fx.GetComponent<RavagingRotApplePuddle>();
		l_Apple.Init(m_Data, m_PowerCaster, m_Data.m_PuddleRange, m_Data.m_PuddleLifetime);
		m_PuddleList.Add(l_Apple);	
	}

	/// <summary>
	/// Ends any ChangeGlobalSpeedEffect and DamageOverTimeEffect on the character, whatever set
	/// them.
	/// </summary>
	void RemoveAllEffects(CharacterController aCharContoller)
	{
		ChangeGlobalSpeedEffect l_SpeedEffect = aCharContoller.GetComponent<ChangeGlobalSpeedEffect>();
		
		if(l_SpeedEffect)
		{
			l_SpeedEffect.EndEffect();
		}
		
		DamageOverTimeEffect l_DamageEffect = aCharContoller.GetComponent<DamageOverTimeEffect>();
		
		if(l_DamageEffect)
		{
			l_DamageEffect.EndEffect();
		}
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		// Stops RotApples, DissolveBasket and WaitForEndOfPower, so no new apple spawns during
		// cleanup.
		StopAllCoroutines();
		
		if(m_LoopSFX)
		{
			// A cancel cuts the loop sound at once; a normal end passes 1.0 instead.
			m_LoopSFX.Stop(a_IsPowerCanceled ? 0.0f : 1.0f);
		}

		RemoveAllEffects(m_PowerCaster);

		
		// The caster and then every targetable enemy are cleared of those effects.
		List<CharacterController> l_CharacterList = CombatEnemyUtil.GetTargetableEnemyList();
		for(int i = 0; i < l_CharacterList.Count; ++i)
		{
			RemoveAllEffects(l_CharacterList[i]);
		}
		l_CharacterList.Clear();
		l_CharacterList = null;

		if(m_AppleList != null) 
		{
			for(int l = 0; l < m_AppleList.Count; ++l) 
			{
				m_AppleList[l].OnHitGroundOrEnemy -= OnAppleHit;
				m_AppleList[l].Kill();	
			}
			m_AppleList.Clear();
			m_AppleList = null;
		}
		if(m_PuddleList != null) 
		{
			for(int l = 0; l < m_PuddleList.Count; ++l) 
			{
				m_PuddleList[l].Kill(a_IsPowerCanceled);
			}
			m_PuddleList.Clear();
			m_PuddleList = null;
		}
	}
}
