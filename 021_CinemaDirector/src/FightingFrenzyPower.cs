/*
 * Turns enemies against each other for the power's remaining time. Cast stores the typed data and
 * passes UnleashPower to the caster as the cast callback. UnleashPower starts the sounds and the
 * caster aura, then MakeBrawl sorts out the situation. With two or more living enemies, each one
 * gets ally, hit-visual and damage-bonus status effects and picks targets among the others. A lone
 * enemy is confused while SearchForOtherTarget polls for a second target, and with no usable enemy
 * the power ends after a short delay. ManagePowerDone restores targets, hit layers, subscriptions
 * and effects on every living enemy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class FightingFrenzyPower : Power
{
	private const string APPEAR_SFX = "FightingFrenzy_Appear";
	private const string LOOP_SFX = "FightingFrenzy_Loop";
	private const float FULL_ARENA_RANGE = 60f;
	/// <summary>
	/// Seconds WaitAndKillPower waits before forcing the power done.
	/// </summary>
	private const float TERMINATE_DEALY = 0.5f;
	/// <summary>
	/// Crowd-control id used to apply the confusion on a lone enemy, and later to test for it and
	/// release it.
	/// </summary>
	private const string CC_ID = "FrenzyConfused";

	private FightingFrenzyData m_PowerData;
	private AllyEffectData m_AllyEffectData;
	private AudioObject m_LoopSFX;
	private EPowerColor m_PowerColor;
	private WaitForSeconds m_UpdateDelay;
	private MeleeHitVisualModifierEffectData m_HitEffectData;
	private DamageDealtModifierEffectData m_DmgData;
	private CharacterController m_ConfusedEnemy;
	
	/// <summary>
	/// Aura and overhead icon FX for each enemy; an existing key also stops PlayFXForEnemey from
	/// spawning a second set for the same enemy.
	/// </summary>
	private Dictionary<CharacterController, List<PlayingFX>> m_EnmeyFXList;
	
	public override void Cast()
	{
		m_PowerData = mPowerData.SpecificData as FightingFrenzyData;
		mCaster.CastPower(mPowerData.PowerID, UnleashPower, null);
	}
	

	public override void UnleashPower()
	{
		base.UnleashPower();
		m_EnmeyFXList = new Dictionary<CharacterController, List<PlayingFX>>();

		// Built once so the polling coroutine reuses the same wait object on every pass.
		m_UpdateDelay = new WaitForSeconds(m_PowerData.m_UpdateDelay);
		m_PowerColor = mPowerData.PowerColor;

		MonoSingleton<GameAudioManager>.Instance.Play2DSound(APPEAR_SFX);
		m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(LOOP_SFX);
		if(m_LoopSFX != null)
		{
			// Clearing the reference when the loop ends keeps ManagePowerDone from stopping a
			// sound that already finished.
			m_LoopSFX.SetPlayingCompleteCallback((IAudioObject aAudioObject) => { m_LoopSFX = null; } );
		}

		// The first duration adds m_WaitingTimeFadeParticules on top of RemainingTime; the aura
		// then follows the caster.
		PlayingFX aura = PlayPowerFX(m_PowerData.m_CastingFX, mCaster.Position, Vector3.zero, RemainingTime + m_PowerData.m_WaitingTimeFadeParticules, RemainingTime, false);
		aura.SetFxColor(m_PowerData.m_FXColors);
		aura.SetFollowParent(mCaster.transform, Vector3.zero);

		MakeBrawl();
	}


	/// <summary>
	/// Rebuilt on every MakeBrawl, so effect durations use the RemainingTime value current at that
	/// call, including a rerun from SearchForOtherTarget.
	/// </summary>
	private void CreateData()
	{
		List<EElement> elementList = mPowerData.m_PowerElement;

		// m_Enemy is left unset here; EnterTheBrawl fills it for each enemy just before
		// AllyEffect.Init.
		m_AllyEffectData = new AllyEffectData
		{
			m_Knight = mCaster, m_Duration = RemainingTime, m_PowerColor = m_PowerColor,
			m_PowerElement = elementList, m_WantLayerSwitch = false,  m_StatusClass = typeof(AllyEffect)
		};

		m_HitEffectData = new MeleeHitVisualModifierEffectData
		{
			m_Caster = mCaster, m_Duration = RemainingTime, m_PowerColor = m_PowerColor, m_PowerElement = elementList, 
			VisualFX = m_PowerData.m_HitFX, PoolName = "Power", m_StatusClass = typeof(MeleeHitVisualModifier)
		};

		m_DmgData = new DamageDealtModifierEffectData
		{
			m_Caster = mCaster, m_Duration = RemainingTime, m_PowerColor = m_PowerColor, m_PowerElement = elementList, 
			DamageMultiplier = m_PowerData.m_EnemyAttackBonus, m_StatusClass = typeof(DamageDealtModifier)
		};
	}
	
	/// <summary>
	/// Three cases from the alive count: exactly one non-immune enemy is confused and polling
	/// starts; zero enemies, or one immune to crowd control, ends the power after TERMINATE_DEALY;
	/// two or more all enter the brawl, immune or not.
	/// </summary>
	private void MakeBrawl()
	{
		List<CharacterController> enemies = CombatEnemyUtil.GetAliveEnemyList();
		CreateData();

		if (enemies.Count == 1 && !enemies[0].IsImmuneToCrowdControl)
		{
			m_ConfusedEnemy = enemies[0];
			// Confusion lasts the full RemainingTime at FEARED priority and is released early if
			// SearchForOtherTarget finds a second target.
			m_ConfusedEnemy.GetCrowdControlled(new CrowdControlledInfo(CC_ID, typeof(ConfusedBehaviour),
				ECrowdControlPriority.FEARED, m_PowerColor, RemainingTime, EFX.CONFUSED_ICON));

			// Both this and WaitAndKillPower run on this component, so StopAllCoroutines in
			// ManagePowerDone ends them.
			StartCoroutine("SearchForOtherTarget");
		}
		else if (enemies.Count <= 0 || enemies.Count == 1 && enemies[0].IsImmuneToCrowdControl)
		{
			StartCoroutine("WaitAndKillPower");
		}
		else for (int index = 0; index < enemies.Count; index++)
		{
			EnterTheBrawl(enemies[index]);
		}
	}

	private IEnumerator WaitAndKillPower()
	{
		yield return new WaitForSeconds(TERMINATE_DEALY);
		MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
	}

	/// <summary>
	/// Polls every m_UpdateDelay while at most one enemy is targetable and gives each new enemy its
	/// aura and icon. Once two or more are targetable, it frees the confused enemy and reruns
	/// MakeBrawl, which reads the alive list again.
	/// </summary>
	private IEnumerator SearchForOtherTarget()
	{
		List<CharacterController> enemies;

		do
		{
			enemies = CombatEnemyUtil.GetTargetableEnemyList();

			for (int index = 0; index < enemies.Count; index++)
			{
				CharacterController enemy = enemies[index];
				PlayFXForEnemey(enemy);
			}

			yield return m_UpdateDelay;
		}
		while(enemies.Count <= 1);

		if(m_ConfusedEnemy != null && m_ConfusedEnemy.IsCrowdControlled(CC_ID))
		{
			m_ConfusedEnemy.ReleaseCrowdControl(CC_ID);
			// Removing the entry first lets PlayFXForEnemey build a new set; the new icon uses
			// RemainingTime instead of the 1 s given to a confused enemy.
			m_EnmeyFXList.Remove(m_ConfusedEnemy);
			PlayFXForEnemey(m_ConfusedEnemy);
			m_ConfusedEnemy = null;
		}

		MakeBrawl();
	}

	private void PlayFXForEnemey(CharacterController aEnemy)
	{
		if(m_EnmeyFXList.ContainsKey(aEnemy))
		{
			return;
		}

		List<PlayingFX> enemyFX = new List<PlayingFX>();

		RData fxAsset = (aEnemy.GetEnemyData().m_EnemySize == EEnemySize.BIG) ? m_PowerData.m_EnemyAuraBigFX : m_PowerData.m_EnemyAuraFX; 
		PlayingFX aura = PlayPowerFX(fxAsset, aEnemy.transform.position, Vector3.zero, RemainingTime + m_PowerData.m_WaitingTimeFadeParticules, RemainingTime, false);

		aura.SetFollowParent(aEnemy.transform, Vector3.zero);

		// While the enemy holds CC_ID, its icon's second duration is 1 s instead of RemainingTime.
		PlayingFX icon = PlayPowerFX(m_PowerData.m_IconFX, aEnemy.VisualReference.OverheadTransform.position, Vector3.zero, RemainingTime + m_PowerData.m_WaitingTimeFadeParticules, aEnemy.IsCrowdControlled(CC_ID) ? 1f: RemainingTime, false);

		icon.SetFollowParent(aEnemy.VisualReference.OverheadTransform, Vector3.zero);
	
		enemyFX.Add(aura);
		enemyFX.Add(icon);
		m_EnmeyFXList.Add(aEnemy, enemyFX);
	}

	/// <summary>
	/// Only when AllyEffect is added does the enemy also get the two modifiers, the event hooks and
	/// the FX; otherwise it is left as it was.
	/// </summary>
	private void EnterTheBrawl(CharacterController aEnemy)
	{
			EnemyController enemyController = aEnemy.GetEnemyController();

			if(aEnemy != null)
			{
				AllyEffect allyEffect = aEnemy.AddStatusEffect<AllyEffect>(m_PowerColor, false);
				
				if(allyEffect != null)
				{
					MeleeHitVisualModifier hitVizualEffect = aEnemy.AddStatusEffect<MeleeHitVisualModifier>(m_PowerColor, false);
					DamageDealtModifier damageEffect = aEnemy.AddStatusEffect<DamageDealtModifier>(m_PowerColor, false);
					// m_AllyEffectData is one shared object; m_Enemy is overwritten for each enemy
					// right before Init reads it.
					m_AllyEffectData.m_Enemy = enemyController;
					
					allyEffect.SetTargetFor += SetTargetFor;
					allyEffect.Init(m_AllyEffectData);

					// The ENEMY hit layer makes this enemy's attacks land on other enemies;
					// ManagePowerDone resets both values.
					enemyController.m_IsOverridingHitLayer = true;
					enemyController.HitLayer = LayerMaskConstants.ENEMY;

					hitVizualEffect.Init(m_HitEffectData);
					damageEffect.Init(m_DmgData);


					aEnemy.DeathReached += OnEnemyDeath;
					PlayFXForEnemey(aEnemy);
				}
			}
	}

	/// <summary>
	/// Picks the closest character on the ENEMY layer within FULL_ARENA_RANGE, leaving out the
	/// asking enemy; the cast treats aEnemy as an EnemyController.
	/// </summary>
	private void SetTargetFor(CharacterController aEnemy)
	{
		(aEnemy as EnemyController).SetTarget(CombatEnemyUtil.GetClosestCharacterInRange(aEnemy.Position, FULL_ARENA_RANGE,
		                                                                     (int)LayerMaskConstants.ENEMY, new List<CharacterController>(){aEnemy}));
	}

	/// <summary>
	/// Unhooks itself, returns the enemy's FX to the pool and restores the KNIGHT hit layer before
	/// dropping the entry.
	/// </summary>
	private void OnEnemyDeath(CharacterController aEnemy)
	{
		aEnemy.DeathReached -= OnEnemyDeath;

		if (m_EnmeyFXList.ContainsKey(aEnemy))
		{
			for (int index = 0; index < m_EnmeyFXList[aEnemy].Count; index++)
			{
				m_EnmeyFXList[aEnemy][index].AddToPool();
			}
		}

		aEnemy.GetEnemyController().HitLayer = LayerMaskConstants.KNIGHT;
		m_EnmeyFXList.Remove(aEnemy);
	}
	
	/// <summary>
	/// The status effects are components on the enemy, so each is looked up and ended only if
	/// present; the SetTargetFor handler is removed before AllyEffect ends.
	/// </summary>
	private void KillEffects(EnemyController aEnemy)
	{
		AllyEffect allyEffect = aEnemy.GetComponent<AllyEffect>();
		MeleeHitVisualModifier hitVizualEffect = aEnemy.GetComponent<MeleeHitVisualModifier>();
		DamageDealtModifier damageEffect = aEnemy.GetComponent<DamageDealtModifier>();

		if(m_ConfusedEnemy != null && m_ConfusedEnemy.IsCrowdControlled(CC_ID))
		{
			m_ConfusedEnemy.ReleaseCrowdControl(CC_ID);
		}

		if(allyEffect != null)
		{
			allyEffect.SetTargetFor -= SetTargetFor;
			allyEffect.EndEffect();
		}

		if(hitVizualEffect != null)
		{
			hitVizualEffect.EndEffect();
		}

		if(damageEffect != null)
		{
			damageEffect.EndEffect();
		}
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		// Stops the polling and delayed-kill coroutines so neither can start a brawl or force an
		// end after cleanup.
		StopAllCoroutines();

		if(m_LoopSFX != null)
		{
			// A canceled power cuts the loop at once; a normal end fades it over 1 s.
			m_LoopSFX.Stop(a_IsPowerCanceled ? 0f: 1f);
		}
		
		List<CharacterController> enemies = CombatEnemyUtil.GetAliveEnemyList();
		for (int i = 0; i < enemies.Count; i++)
		{
			EnemyController enemy = enemies[i].GetEnemyController();
			
			if(enemy != null)
			{
				// Every living enemy is pointed back at the caster and put back on the KNIGHT hit
				// layer, whether or not it joined the brawl.
				enemy.SetTarget(mCaster);
				enemy.m_IsOverridingHitLayer = false;
				enemy.HitLayer = LayerMaskConstants.KNIGHT;
				enemy.DeathReached -= OnEnemyDeath;
				KillEffects(enemy);		}
		}
	}
}
