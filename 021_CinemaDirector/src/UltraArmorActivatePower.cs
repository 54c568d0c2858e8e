/*
 * Casts an armor power that strikes back when the caster is hit. UnleashPower starts a looping
 * sound, attaches the activate FX to the caster, gives the caster a received-damage modifier and
 * subscribes to OnReceiveHit. A hit from another character starts a cooldown and a chain
 * coroutine. The chain draws gates, hits the hitter, then bounces to nearby enemies up to the
 * chain limit. Each chain keeps its own list in m_EnemiesAlreadyTouched, and ManagePowerDone
 * unsubscribes, stops coroutines and the loop, and drops the lists.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using BelmeZa;

public class UltraArmorActivatePower : Power
{
	//----------------------------------------------------------------------------------
	// CONSTANTS
	//----------------------------------------------------------------------------------
	private const string DO_COOLDOWN_ID = "DoCooldown";

	//----------------------------------------------------------------------------------
	// PRIVATE VARIABLES
	//----------------------------------------------------------------------------------
	private UltraArmorActivateData				mTypedPowerData	= null;

	/// <summary>
	/// There is one inner list per running chain, and its first entry is the hitter. Each chain
	/// removes its own list after m_KillListDelay.
	/// </summary>
	private List< List<CharacterController> >	m_EnemiesAlreadyTouched;
	private List<Coroutine>						m_CoroutineList;
	private PlayingFX							m_ActivateFX;
	/// <summary>
	/// True from an accepted hit until DoCooldown finishes. Hits in between start no chain.
	/// </summary>
	private	bool								m_IsCoolingDown;
	private AudioObject							m_LoopingSfx;

	//----------------------------------------------------------------------------------
	// CASTING
	//----------------------------------------------------------------------------------
	public override void Cast()
	{
		// The typed data is read here, so Cast must run before UnleashPower uses it.
		mTypedPowerData = mPowerData.SpecificData as UltraArmorActivateData;
		mCaster.CastPower(mPowerData.PowerID, () => UnleashPower(), null);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
		m_LoopingSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound( mTypedPowerData.m_LightingActivateLoopSFXLinkage );
		if (null != m_LoopingSfx)
		{
			// Clears the field when the sound ends, so ManagePowerDone does not stop a sound that
			// has already finished.
			m_LoopingSfx.SetPlayingCompleteCallback((IAudioObject aAudioObject) =>
			{
				m_LoopingSfx = null;
			});
		}

		// Fresh lists are made on each unleash before OnReceiveHit is subscribed, because the
		// handler adds to them.
		m_EnemiesAlreadyTouched = new List< List<CharacterController> >();
		m_CoroutineList = new List<Coroutine>();

		m_IsCoolingDown = false;
		mCaster.OnReceiveHit += OnReceiveHit;

		// Parented to the caster with a zero local position, so the effect moves with the caster.
		m_ActivateFX 				 = PlayPowerFX(mTypedPowerData.m_ActivateFX, mCaster.transform.position, Vector3.forward);
		m_ActivateFX.SetParent(mCaster.transform);
		m_ActivateFX.transform.localPosition = Vector3.zero;
		AddReceivedDamageModifierEffect(mCaster);
	}

	private void AddReceivedDamageModifierEffect(CharacterController aCharacter)
	{
		// A caster who already has this modifier keeps it as it is: no second one is added and its
		// duration is not refreshed.
		var existingEffect = aCharacter.GetComponent<ReceivedDamageModifierEffect>();
		if (existingEffect != null)
			return;

		var effect = aCharacter.AddStatusEffect<ReceivedDamageModifierEffect>(mPowerData.PowerColor);
		if (effect != null)
		{
			var typedEffect = new ReceivedDamageModifierEffectData();
			// The reduction ratio passes through GetNegatifEffect, and the effect lasts as long as
			// the power's GetDuration.
			typedEffect.DamageReduction = GetNegatifEffect(mTypedPowerData.m_DamageReductionRatio);
			typedEffect.m_Duration 		= GetDuration();
			typedEffect.m_StatusClass 	= typeof(ReceivedDamageModifierEffect);
			typedEffect.m_PowerColor 	= mPowerData.PowerColor;
			typedEffect.m_PowerElement 	= mPowerData.m_PowerElement;
			effect.Init(typedEffect);
		}
	}

	//----------------------------------------------------------------------------------
	// POWER FUNCTIONS
	//----------------------------------------------------------------------------------
	private void OnReceiveHit(HitData a_HitData)
	{
		// A hit with no hitter, or one the caster dealt itself, never starts a chain. Any hit
		// during the cooldown is ignored.
		if (m_IsCoolingDown || a_HitData.Hitter == null || a_HitData.Hitter == mCaster)
			return;

		m_IsCoolingDown = true;
		List<CharacterController> CurrentList = new List<CharacterController>();
		CurrentList.Add(a_HitData.Hitter);
		m_EnemiesAlreadyTouched.Add(CurrentList);

		// Stopping by name first restarts the cooldown timer from zero. The string form of
		// StartCoroutine finds DoCooldown by this name.
		StopCoroutine(DO_COOLDOWN_ID);
		StartCoroutine(DO_COOLDOWN_ID);

		// Chains run side by side: a hit after the cooldown starts a new chain while earlier ones
		// may still be bouncing.
		m_CoroutineList.Add(StartCoroutine(GetNearestEnemy(CurrentList)));
	}

	//----------------------------------------------------------------------------------
	// COROUTINES
	//----------------------------------------------------------------------------------
	private IEnumerator DoCooldown()
	{
		float time = 0.0f;
		// The cooldown in seconds is scaled by the power color, then counted up with each frame's
		// deltaTime.
		float timeNeeded = PowerUtil.GetDuration(mTypedPowerData.m_Cooldown, this.mPowerData.PowerColor);
		while (time < timeNeeded)
		{
			time += Time.deltaTime;
			yield return 0;
		}
		m_IsCoolingDown = false;
	}

	private IEnumerator GetNearestEnemy(List<CharacterController> a_CurrentList)
	{
		// The first hit uses one chain slot, so with m_MaxChainCount 5 this leaves 4 bounces.
		int chainCurrentCount = mTypedPowerData.m_MaxChainCount - 1;

		// Orb Attraction
		CreateGateFX			(mCaster, a_CurrentList[0]);
		yield return new WaitForSeconds(mTypedPowerData.m_AttackFXDelay);

		// FirstAttack
		CreateHitFX		 		(a_CurrentList[0]);
		// true selects hit damage (flat 100, ratio 1.75 by default) rather than bounce damage.
		CreateHitData			(a_CurrentList[0], true);

		// Chaining
		CharacterController nextCharacter = null;
		while(chainCurrentCount > 0)
        {
			// Searches from the last character in this chain. It passes every character held in
			// any running chain, without duplicates.
			nextCharacter = CombatEnemyUtil.GetClosestEnemyInChainStrike(a_CurrentList[a_CurrentList.Count-1].transform.position, CurrentEnemiesList());

			// If no candidate is found, the chain ends before the count runs out.
			if (nextCharacter == null)
				break;
			
			// Add AttackFX
			yield return new WaitForSeconds(mTypedPowerData.m_AttackFXDelay);

			CreateGateFX			(a_CurrentList[a_CurrentList.Count-1], nextCharacter);
			// The character is added before its hit, so the next search already sees it in the
			// list.
			a_CurrentList.Add(nextCharacter);

			// Bounce FX
			yield return new WaitForSeconds(mTypedPowerData.m_AttackFXDelay);
			CreateHitFX		 		(nextCharacter);
			CreateHitData			(nextCharacter, false);
			--chainCurrentCount;
		}

		// FX Remove Delay
		yield return new WaitForSeconds(mTypedPowerData.m_KillListDelay);
		a_CurrentList.Clear();
		// Remove matches this chain's own list by reference, so other chains' lists stay.
		m_EnemiesAlreadyTouched.Remove(a_CurrentList);
	}

	private List<CharacterController> CurrentEnemiesList()
	{
		// Flattens all chains into one list with no duplicates, so a character found in two chains
		// appears once.
		List<CharacterController> NewList = new List<CharacterController>();
		{
			int chainCount = m_EnemiesAlreadyTouched.Count;
			int chainTargetCount = 0;
			for ( int i = 0; i < chainCount; ++i )
			{
				{
                    chainTargetCount = m_EnemiesAlreadyTouched[i].Count;
					for ( int j = 0; j < chainTargetCount; ++j )
					{
						if (!NewList.Contains(m_EnemiesAlreadyTouched[i][j]))
						{
							NewList.Add(m_EnemiesAlreadyTouched[i][j]);
						}
					}
				}
			}
		}
		return NewList;
	}

	private void CreateGateFX(CharacterController a_Origin, CharacterController a_Target)
	{
		// Spawned at the world origin with no direction. The gate component then places its line
		// ends on the two characters.
		PlayingFX lFx = PlayPowerFX(mTypedPowerData.m_GateFX, Vector3.zero, Vector3.zero, mTypedPowerData.m_GateFXDuration, mTypedPowerData.m_GateFXFadeAt);
		// The m_GateFX prefab must carry an UltraArmorActivateGate component.
		lFx.GetComponent<UltraArmorActivateGate>().Init(a_Origin.gameObject, a_Target.gameObject);
	}

	private void CreateHitFX(CharacterController a_Character)
	{
		Vector3 CharacterPosition = a_Character.transform.position;
		// The sound and hit FX play at the position where the hit lands and are not attached to
		// the character.
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(mTypedPowerData.m_LightingHitEnemySFXLinkage, CharacterPosition);
		PlayPowerFX(mTypedPowerData.m_HitFX, CharacterPosition, Vector3.forward, mTypedPowerData.m_HitFXDuration, mTypedPowerData.m_HitFXFadeAt);
	}

	private void CreateHitData(CharacterController a_Character, bool a_IsHitter)
	{
		// Hit and bounce differ only in flat damage and AttackPowerPercent. The caster is given as
		// the source in both cases.
		var lFlatDamageBase = a_IsHitter ? mTypedPowerData.m_HitFlatDamage 			: mTypedPowerData.m_BounceFlatDamage;
		HitData lData		= new HitData(lFlatDamageBase, mCaster, mPowerData.m_PowerElement)
		{
			AttackPowerPercent	= a_IsHitter ? mTypedPowerData.m_HitterRatioDamage 		: mTypedPowerData.m_BounceRatioDamage,
			PowerColor			= mPowerData.PowerColor,
			FxPoolName 			= "Power"
		};

		// Notify Hit 
		a_Character.ReceiveHit(lData);
	}

	//----------------------------------------------------------------------------------
	// POWER DONE
	//----------------------------------------------------------------------------------
	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		// Unsubscribing first means no new chain can start while the rest is torn down.
		if (mCaster != null)
		{
			mCaster.OnReceiveHit -= OnReceiveHit;
		}

		// Stops the cooldown and every chain mid-bounce. Those chains never remove their own
		// lists, so the outer list is cleared below.
		StopAllCoroutines();

		if (m_LoopingSfx)
		{
			m_LoopingSfx.Stop();
		}

		if (m_EnemiesAlreadyTouched != null)
		{
			m_EnemiesAlreadyTouched.Clear();
			// A later UnleashPower builds a new list.
			m_EnemiesAlreadyTouched = null;
		}
	}
}
