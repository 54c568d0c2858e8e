/*
 * Drops a spinner effect at the caster, knocks back nearby enemies when it lands, and then hits
 * enemies around it while it spins. InitialisePhase builds one reusable HitData. ActivateEffects
 * plays the casting effect and the spinner effect, then starts the SpinnerUpdate coroutine. That
 * coroutine waits through the falling time, knocks enemies back, waits again, then creates a
 * TargetHelper that CoroutineUpdate refreshes while it exists. After the spinning time the
 * coroutine deletes the helper. ManagePhaseDone stops the coroutine and tears the helper down, so
 * cancelling partway leaves nothing running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class LuckBehavior : ComboPowerBehavior
{
	private LuckBehaviorData m_TypedData;
	/// <summary>
	/// Child index given to GetSpecificChild to find the spinner part, whose transform is the
	/// centre for both the knockback and the hit radius.
	/// </summary>
	private const int SPINNER_CHILD_ID = 0;
	private TargetHelper m_TargetHelper;
	private List<CharacterController> m_HittedEnemyList;
	private Transform m_SpinnerTransform;
	private Coroutine m_SpinnerUpdate;
	private HitData m_HitData;
	
	public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);
		
		m_TypedData = aPhaseData as LuckBehaviorData;
		// Built once per phase and passed to ReceiveHit for every character the spinner hits.
		m_HitData = CreateComboHitData(m_TypedData.m_FlatDamage, m_TypedData.m_AttackPowerPercent, m_TypedData.m_AttackColor, m_PowerData.PowerColor);
		m_HittedEnemyList = new List<CharacterController>();
	}
	
	public override void ActivateEffects ()
	{
		AddCastingFx();
		AddSpinnerFx();
	}
	
	protected override void CoroutineUpdate()
	{
		if(m_TargetHelper != null)
		{
			m_TargetHelper.UpdateTargets();
		}
	}

	private void AddCastingFx()
	{
		PlayingFX fx = PlayComboFX(m_TypedData.m_CastingFx, m_Caster.VisualTransform.position, Vector3.zero, m_RemainingTime+3, m_RemainingTime);
		// Passing true keeps the world position, so the effect stays where it spawned and then
		// follows the caster.
		fx.transform.SetParent(m_Caster.VisualTransform, true);
		GameObject child = fx.gameObject.GetComponent<FXReference>().ChildFx;
		FXStartColor startCol = child.GetComponent<FXStartColor>();
		startCol.SetColor(m_TypedData.m_CastingFxColorArray);
	}
	
	private void AddSpinnerFx()
	{
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_AppearSfx, 1.0f, 0.0f);
		PlayingFX fx = PlayComboFX(m_TypedData.m_SpinnerFx, m_Caster.VisualTransform.position, Vector3.zero, m_RemainingTime+3, m_RemainingTime);
		GameObject child = fx.gameObject.GetComponent<FXReference>().GetSpecificChild(SPINNER_CHILD_ID);
		// Cached before the coroutine starts, because KnockBackEnemies and RefreshTargetRule both
		// read this position.
		m_SpinnerTransform = child.transform;
		
		// A running sequence is stopped first, so only one spinner timeline ever drives the
		// knockback and the helper.
		if(m_SpinnerUpdate != null)
		{
			StopCoroutine(m_SpinnerUpdate);
			m_SpinnerUpdate = null;
		}
		// Started by name, so the string must match the coroutine method's name exactly.
		m_SpinnerUpdate = StartCoroutine("SpinnerUpdate");
	}
	
	/// <summary>
	/// Each wait adds up deltaTime, so a stage ends on the first frame at or past its duration.
	/// With the defaults (0.75, 0.3 and 3), knockback happens at about 0.75 s, hits start at about
	/// 1.05 s, and hits end at about 4.05 s.
	/// </summary>
	private IEnumerator SpinnerUpdate()
	{
		float time = 0f;
		while(time < m_TypedData.m_SpinnerFxFallingDuration)
		{
			time += Time.deltaTime;
			yield return null;
		}
		KnockBackEnemies();
        
		time = 0f;
		while(time < m_TypedData.m_SpinnerFxWaitAfterFalling)
		{
			time += Time.deltaTime;
			yield return null;
		}
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_SpinSfx, 1.0f, 0.0f);
        CreateTargetHelper();
		
		time = 0f;
		while(time < m_TypedData.m_SpinnerFxSpinningDuration)
		{
			time += Time.deltaTime;
			yield return null;
		}
		DeleteTargetHelper();
	}
	
	private void KnockBackEnemies()
	{
		List<CharacterController> enemies = CombatEnemyUtil.FindEnemiesInRange(m_SpinnerTransform.position, m_TypedData.m_SpinnerFxRadius);
		for(int i = enemies.Count - 1; i >= 0 ; i--)
		{
			// Knocks the enemy away from the spinner's position, passing the same radius used to
			// find the enemies.
			enemies[i].KnockBack(m_TypedData.m_SpinnerFxKnockBackForce, m_SpinnerTransform.position, m_TypedData.m_SpinnerFxRadius);
		}
	}
	
	private void CreateTargetHelper()
	{
		// Given the radius query and the hit handler. CoroutineUpdate calls UpdateTargets only
		// while this field is non-null, so targeting runs only during the spinning stage.
		m_TargetHelper = new TargetHelper
		{
			OnCharacterAdded = OnCharacterAdded, 
			RefreshTargetRule = RefreshTargetRule
		};
	}
	
	private void DeleteTargetHelper()
	{
		// The null check lets both the end of the coroutine and ManagePhaseDone call this, in
		// either order.
		if(m_TargetHelper != null)
		{
			// The callbacks are detached before the targets are cleared, so the discarded helper
			// no longer refers to this behaviour's methods.
			m_TargetHelper.OnCharacterAdded = null;
			m_TargetHelper.RefreshTargetRule = null;
			m_TargetHelper.ClearTargets();
			m_TargetHelper = null;
		}
	}
	
	private void OnCharacterAdded(CharacterController aCharacter)
	{
		// A character that is not targetable gets neither the hit sound nor the hit.
		if(!aCharacter.IsTargetable())
		{
			return;
		}
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_HitSfx, 1.0f, 0.0f);
		aCharacter.ReceiveHit(m_HitData);
	}
	
	private List<CharacterController> RefreshTargetRule()
	{
		return CombatEnemyUtil.FindEnemiesInRange(m_SpinnerTransform.position, m_TypedData.m_SpinnerFxRadius);
	}
	
	public override void ManagePhaseDone(bool aIsPhaseCanceled)
	{
		// Stopping the coroutine here means a cancelled phase cannot go on to knock back enemies
		// or create a helper afterwards.
		if(m_SpinnerUpdate != null)
		{
			StopCoroutine(m_SpinnerUpdate);
			m_SpinnerUpdate = null;
		}
		
		DeleteTargetHelper();
		
		if(m_HittedEnemyList != null)
		{
			m_HittedEnemyList.Clear();
			m_HittedEnemyList = null;
		}
	}
}
