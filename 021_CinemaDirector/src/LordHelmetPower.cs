/*
 * Turns the first enemy that the caster hits into a temporary ally and sets the other enemies
 * against it. UnleashPower subscribes to the caster's hit event, starts the sounds, and parents
 * the casting and helmet effects to the caster, with a coroutine keeping the helmet facing the
 * camera. A qualifying hit adds an AllyEffect, registers the enemy as an ally with CombatManager
 * and retargets the other living enemies onto it. The ally's death forces the power done.
 * ManagePowerDone unsubscribes, fades the loop sound, points the remaining enemies back at the
 * caster and turns each ally back into a normal enemy.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class LordHelmetPower : Power
{	
	#region Members 
	
	private LordHelmetData m_TypedPowerData;

	private PlayingFX m_GenericCastingFX;
	private PlayingFX m_HelmetFX;
	private PlayingFX m_AllyFX;

	private AudioObject m_LoopSFX;

	/// <summary>
	/// Enemies turned into allies. Only OnHitEnemy adds to it, and only while it is empty, so it
	/// holds at most one entry.
	/// </summary>
	private List<CharacterController> m_AllyEnemyList;
	#endregion

	#region Activation

	public override void Cast()
	{
		m_TypedPowerData = mPowerData.SpecificData as LordHelmetData;
		mCaster.CastPower(mPowerData.PowerID, UnleashPower, null);
	}

	public override void UnleashPower()
	{
		base.UnleashPower ();

		// A fresh list is made before the hit event is subscribed, so OnHitEnemy never sees null.
		m_AllyEnemyList = new List<CharacterController>();
		mCaster.OnHitEnemy += OnHitEnemy;

		// Play Appear Sound
		GameAudioManager.Instance.Play3DSound(m_TypedPowerData.m_AppearSFX, mCaster.transform.position);

		// Play Sound Loop
		m_LoopSFX = GameAudioManager.Instance.Play2DSound(m_TypedPowerData.m_LoopSFX);
		
		// Clears the field once the loop finishes playing, so the power stops holding the finished
		// audio object.
		if(m_LoopSFX != null)
			m_LoopSFX.SetPlayingCompleteCallback(delegate(IAudioObject aAudioObject) { m_LoopSFX = null; });

		// Generic Casting FX positioned on the caster and parented
		m_GenericCastingFX = PlayPowerFX(m_TypedPowerData.m_GenericCastingFX, mCaster.transform.position, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), false);
		// Parented so the effect follows the caster as it moves.
		m_GenericCastingFX.transform.SetParent(mCaster.transform);
		// Expects the casting effect prefab to carry an FXStartColor component.
		m_GenericCastingFX.GetComponent<FXStartColor>().SetColor(m_TypedPowerData.m_CastingFXColors);

		// Helmet FX positioned on the caster and orientated towards the camera and parented
		m_HelmetFX = PlayPowerFX(m_TypedPowerData.m_HelmetFX, mCaster.transform.position, Vector3.forward, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), false);
		m_HelmetFX.transform.SetParent(mCaster.transform);
		StartCoroutine(UpdateHelmetOrientation());
	}

	/// <summary>
	/// Re-aims the helmet at the camera every frame, since parenting alone would turn it with the
	/// caster.
	/// </summary>
	public IEnumerator UpdateHelmetOrientation()
	{
		while(true)
		{
			m_HelmetFX.transform.LookAt(CombatManager.Instance.GetCamera.transform);
			yield return null;
		}
	} 
	
	/// <summary>
	/// Points every living non-ally enemy back at the caster.
	/// </summary>
	private void ResetTarget()
	{
		List<CharacterController> enemies = CombatEnemyUtil.GetEnemyAliveListExcept( m_AllyEnemyList );
		for (int i = 0; i < enemies.Count; i++)
		{
			EnemyController enemeyController = enemies[i] as EnemyController;
			if( enemeyController != null )
			{
				enemeyController.SetTarget(mCaster);
			}
		}
	}
	
	private void OnHitEnemy( GameObject aGameObject, HitData aDamage )
	{
		EnemyController enemy = aGameObject.GetComponent<EnemyController>();
		
		// Converts only on the first qualifying hit, while no ally exists yet; the target must be
		// targetable and not immune to crowd control.
		if (m_AllyEnemyList.Count == 0 && enemy.IsTargetable() && !enemy.IsImmuneToCrowdControl)
		{
			// Play Sound Attack
			GameAudioManager.Instance.Play3DSound(m_TypedPowerData.m_AttackSFX, mCaster.transform.position);

			ApplyAllyEffect(enemy);
		}
	}

	private void ApplyAllyEffect(CharacterController aEnemy)
	{
		if (aEnemy != null)
		{
			// When this returns null nothing changes and the list stays empty, so the next hit can
			// try again.
			AllyEffect allyEffect = aEnemy.AddStatusEffect<AllyEffect>(mPowerData.PowerColor);
			
			if (allyEffect != null)
			{
				AllyEffectData statusData = new AllyEffectData();
				statusData.m_Knight = mCaster;
				statusData.m_Enemy = aEnemy.GetEnemyController();
				// The ally status lasts for the power's duration.
				statusData.m_Duration = GetDuration();
				statusData.m_PowerColor = mPowerData.PowerColor;
				statusData.m_PowerElement = mPowerData.m_PowerElement;
				allyEffect.Init(statusData);
				m_AllyEnemyList.Add( aEnemy );
				// Losing the ally ends the whole power.
				aEnemy.DeathReached += AllyDeathReached;

				// AllyFX positioned on the enemy and parented
				m_AllyFX = PlayPowerFX(m_TypedPowerData.m_AllyFX, aEnemy.transform.position, Vector3.forward, 0, -1, false);
				// Parented so the ally marker follows the enemy.
				m_AllyFX.transform.SetParent(aEnemy.transform);

				// Taunt all enemies alive and make them fight the new ally
				ApplyTaunt(CombatEnemyUtil.GetEnemyAliveListExcept(m_AllyEnemyList));

				// Undone in ManagePowerDone through UnregisterEnemyAsAlly.
				CombatManager.Instance.RegisterEnemyAsAlly(aEnemy);
			}
		}
	}

	private void AllyDeathReached(CharacterController aEnemy)
	{
		// Unsubscribes before forcing done, so the handler runs only once per ally.
		aEnemy.DeathReached -= AllyDeathReached;
		PowerActivationManager.Instance.ForcePowerDone(mPowerData.PowerID);
	}

	private void ApplyTaunt(List<CharacterController> aEnemies)
	{
		for(int i = 0; i < aEnemies.Count; i++)
		{
			EnemyController enemyController = aEnemies[i] as EnemyController;
			if( enemyController != null && !enemyController.IsImmuneToCrowdControl )
			{
				// Every taunted enemy targets the first, and only, ally.
				enemyController.SetTarget(m_AllyEnemyList[0]);	
			}
		}
	}

	#endregion

	#region Polling
	protected override void ManagePowerDone(bool a_IsPowerCanceled) 
	{
		GameAudioManager.Instance.FadeSound(m_LoopSFX, 0);

		if (mCaster != null)
		{
			mCaster.OnHitEnemy -= OnHitEnemy;
		}
		// Runs while the allies are still listed, so they are left out here and retargeted one by
		// one below.
		ResetTarget();
		if (m_AllyEnemyList != null && m_AllyEnemyList.Count > 0)
		{
			// Each ally's status ends, its flag and layer are reset to a normal enemy's, it
			// targets the caster again, and it is unhooked and unregistered.
			int numAllies = m_AllyEnemyList.Count;
			for (int i = 0; i < numAllies; i++)
			{
				EnemyController enemyController = m_AllyEnemyList[i].GetEnemyController();
				AllyEffect allyEffect = enemyController.GetComponent<AllyEffect>();
				if( allyEffect != null)
				{
					allyEffect.EndEffect();
				}

				enemyController.m_isCreatedByPower = false;
				enemyController.gameObject.layer = LayerConstants.ENEMY;
				enemyController.SetTarget(mCaster);
				enemyController.DeathReached -= AllyDeathReached;
				CombatManager.Instance.UnregisterEnemyAsAlly( enemyController );
			}
			
			// Emptied so that a repeated call skips the restore loop.
			m_AllyEnemyList.Clear();
		}
	}
	#endregion
}
