/*
 * Drops a set of gift projectiles around the combat zone centre that lure enemies in and then
 * explode to freeze them. Cast caches the typed data and hands UnleashPower to the caster as a
 * callback. UnleashPower then fades the music, plays the casting and shadow effects, and starts
 * the DropProjectile coroutine, which spawns gifts on a schedule. While any gift exists, Update
 * taunts each eligible enemy toward its nearest landed gift. Collisions reported by each
 * ReindeerProjectile either hand memory bits to a knight or paralyse nearby enemies.
 * ManagePowerDone restores the music and releases every taunt, paralysis and projectile
 * subscription.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class ReindeerPower : Power
{
	private const float FADE_MUSIC_DURATION = 0.3f;
	private const int NB_OF_GIFT = 4;
	private const string DROP_PROJECTILE_LOOP = "DropProjectile";
	private const string TAUNT_ID = "ReindeerTaunt";

	/// <summary>
	/// Taken from the power data in Cast, before UnleashPower runs, because every later step reads
	/// it.
	/// </summary>
	private ReindeerData m_TypedPowerData;
	/// <summary>
	/// Gifts still in play. A gift is added when it spawns and removed when something touches it.
	/// Update reads this list, so it is set to null at the end to stop the taunting.
	/// </summary>
	private List<ReindeerProjectile> m_ProjectileList;
	private Vector3 m_Center;
	/// <summary>
	/// Built lazily by the first paralysis and then shared by every ParalyzedEffect this cast
	/// creates.
	/// </summary>
	private ParalyzedEffectData m_EffectData;
	/// <summary>
	/// Paralyses this cast applied. It is used to skip frozen enemies when taunting and to end
	/// every effect when the power finishes.
	/// </summary>
	private List<ParalyzedEffect> m_ParalyzedEffectList;
	/// <summary>
	/// Music volume captured at unleash. It is the start of the fade and the value restored in
	/// ManagePowerDone.
	/// </summary>
	private float m_MusicVolume;
	/// <summary>
	/// Starting slot in the projectile model array, advanced round-robin by CreateProjectile.
	/// </summary>
	private int m_RandomIndex;
	private AudioObject m_AppearSFX;

	public override void Cast()
	{
		// Only the typed data is stored here; the rest of the setup waits until the caster
		// triggers UnleashPower.
		m_TypedPowerData = mPowerData.SpecificData as ReindeerData;
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower()
	{
		// The random start slot is picked once per cast, so the gift models vary between casts but
		// still cycle through every model within one cast.
		m_RandomIndex = UnityEngine.Random.Range(0, m_TypedPowerData.m_ProjectileModelFxArray.Length);
		base.UnleashPower();
		// Both lists must exist before any gift spawns, because Update, the collision handlers and
		// ManagePowerDone all read them.
		m_ParalyzedEffectList = new List<ParalyzedEffect>();
		m_ProjectileList = new List<ReindeerProjectile>();
		m_MusicVolume = MonoSingleton<OptionsManager>.Instance.Options.MusicVolume;
		// With the music already at zero there is nothing to fade, so the coroutine is skipped.
		if(m_MusicVolume != 0)
		{
			StartCoroutine("FadeMusic");
		}
		AddCastingFx();
		AddShadowFx();
	}

	/// <summary>
	/// Scales the music category linearly from the captured volume to zero over
	/// FADE_MUSIC_DURATION. For example, with volume 0.8, after 0.15 s the ratio is 0.5 and the
	/// music is set to 0.4. The volume is left lowered until ManagePowerDone writes m_MusicVolume
	/// back.
	/// </summary>
	private IEnumerator FadeMusic()
	{
		float volume = m_MusicVolume;
		float time = FADE_MUSIC_DURATION;
		float ratio = 0.0f;
		while(time > 0.0f)
		{
			time -= Time.deltaTime;
			ratio = time / FADE_MUSIC_DURATION;
			// Clamps the ratio to 1, so the volume never rises above the captured level.
			ratio = ratio <= 1.0f ? ratio : 1.0f;
			MonoSingleton<AudioManager>.Instance.SetCategoryVolume(SoundCategory.MUSIC.ToString(), ratio * volume);
			yield return null;
		}
	}

	private void CreateParalyzeEffect()
	{
		m_EffectData = new ParalyzedEffectData()
		{
			m_Color = m_TypedPowerData.m_ParalyzeEffectColor,
			m_Duration = m_TypedPowerData.m_ParalyzeEffectDuration,
			m_StatusEffectFX = FXToRDataMapper.GetValue(EFX.GENERIC_ICE),
			m_PoolName = "Power",
			m_FadeTime = m_TypedPowerData.m_WaitingTimeFadeParticules,
			m_StatusClass = typeof(ParalyzedEffect),
			m_PowerColor = mPowerData.PowerColor,
			m_PowerElement = mPowerData.m_PowerElement,
			m_Caster = mCaster
		};
	}

	private void Update()
	{
		// Taunting runs every frame, but only while gifts exist. m_ProjectileList is null before
		// unleash and after cleanup.
		if(m_ProjectileList != null && m_ProjectileList.Count > 0)
		{
			TauntEnemies();
		}
	}

	/// <summary>
	/// Pulls each targetable enemy toward the closest gift that has landed. The taunt lasts for the
	/// power's remaining time.
	/// </summary>
	private void TauntEnemies()
	{
		List<CharacterController> enemyList = CombatEnemyUtil.GetTargetableEnemyList();
		if(enemyList.Count > 0)
		{
			for(int i = enemyList.Count - 1; i > -1; i--)
			{
				int index = -1;
				float dist = float.MaxValue;
				float tempDist = float.MaxValue;
				bool needToSkip = false;

				// Enemies that already carry this taunt are skipped, so each one stays locked on
				// its first chosen gift rather than being re-targeted every frame.
				needToSkip = enemyList[i].IsImmuneToCrowdControl || enemyList[i].IsCrowdControlled(TAUNT_ID);

				// Dont taunt already paralyzed enemies
				if(!needToSkip && m_ParalyzedEffectList.Count >= 1)
				{
					// The whole list is scanned; a match on any live effect marks the enemy to
					// skip.
					FunctionUtil.uForEach(m_ParalyzedEffectList, (ParalyzedEffect effect) =>
					{
						if(effect != null && effect.CurrentController == enemyList[i])
						{
							needToSkip = true;
						}
					});
				}

				if(!needToSkip)
				{
					// Only landed gifts count (IsDropped), so enemies are never sent toward a gift
					// that is still falling. If none has landed, index stays -1 and no taunt is
					// applied.
					for(int j = m_ProjectileList.Count - 1; j >= 0; j--)
					{
						if(m_ProjectileList[j].IsDropped)
						{
							tempDist = Vector3.Distance(m_ProjectileList[j].transform.position, enemyList[i].Position);
							if(tempDist < dist)
							{
								dist = tempDist;
								index = j;
							}
						}
					}

					if(index >= 0)
					{
						TauntParams param = new TauntParams()
						{
							m_DistanceBufferRange = 0.1f,
							m_Duration = RemainingTime,
							m_TauntTransform = m_ProjectileList[index].transform
						};

						enemyList[i].GetCrowdControlled(new CrowdControlledInfo(TAUNT_ID, typeof(TauntBehaviour), ECrowdControlPriority.STUNNED, mPowerData.PowerColor, param));
					}
				}
			}
		}
	}

	/// <summary>
	/// If this caster already froze the enemy, the existing effect is restarted instead of stacking
	/// a second one. Otherwise a non-stackable effect is added, set up with the shared data, and
	/// tracked for cleanup.
	/// </summary>
	private void AddParalyzeEffect(CharacterController a_Enemy)
	{
		ParalyzedEffect effect = a_Enemy.gameObject.GetComponent<ParalyzedEffect>();
		// If already paralyzed by this power, we reset the effect only
		if(effect != null && effect.Caster == mCaster)
		{
			effect.Reset();
		}
		else
		{
			// Else we create a new paralyze not stackable
			effect = a_Enemy.AddStatusEffect<ParalyzedEffect>(mPowerData.PowerColor, false);

			if(effect != null)
			{
				if(m_EffectData == null)
				{
					CreateParalyzeEffect();
				}

				// Release taunt if on enemy
				a_Enemy.ReleaseCrowdControl(TAUNT_ID);

				effect.Init(m_EffectData);
				m_ParalyzedEffectList.Add(effect);
			}
		}
	}

	private void AddCastingFx()
	{
		// The casting effect lives for the remaining time plus the particle fade. It follows the
		// caster's visual transform through SimpleFollow, so the prefab is expected to carry that
		// component.
		PlayingFX fx = PlayPowerFX(m_TypedPowerData.m_CastingFx, mCaster.VisualTransform.position, Vector3.zero, RemainingTime + m_TypedPowerData.m_WaitingTimeFadeParticules, RemainingTime);
		fx.SetFxColor(m_TypedPowerData.m_ShadowFxColorArray);
		fx.gameObject.GetComponent<SimpleFollow>().m_Target = mCaster.VisualTransform;
	}

	private void AddShadowFx()
	{
		m_AppearSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_AppearSfx, 1.0f, 0.0f);

		CombatZone currentZone = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone();
		// Uses the combat zone centre when there is a zone. Otherwise it uses the world point
		// under the middle of the camera view (ratio 0.5, 0.5, at a depth of 100).
		m_Center = currentZone != null ? currentZone.m_Center.position : CombatEnemyUtil.GetWorldPositionByRatio(MonoSingleton<CombatManager>.Instance.GetCamera, new Vector2(0.5f, 0.5f), 100.0f);
		m_Center.y += 0.6f;

		// The noise effect is pinned to ground level (y = 0) under the lifted centre.
		PlayPowerFX(m_TypedPowerData.m_NoiseFx, new Vector3(m_Center.x, 0.0f, m_Center.z), Vector3.zero, RemainingTime + m_TypedPowerData.m_ShadowFxDuration, RemainingTime);
		PlayPowerFX(m_TypedPowerData.m_ShadowFx, m_Center, Vector3.zero, m_TypedPowerData.m_ShadowFxDuration);
		// The coroutine is stopped before it is started, so a repeated call never leaves two drop
		// loops spawning gifts side by side.
		StopCoroutine(DROP_PROJECTILE_LOOP);
		StartCoroutine(DROP_PROJECTILE_LOOP);
	}

	/// <summary>
	/// Spawns one gift each time the elapsed share of m_ShadowFxDuration passes the next threshold
	/// in m_ProjectileInterval. For example, with a duration of 2 s and thresholds {0.1, 0.4, 0.7,
	/// 0.9}, gifts fall at about 0.2, 0.8, 1.4 and 1.8 s. m_ProjectileAngleArray is indexed with
	/// the same counter, so it needs at least as many entries.
	/// </summary>
	private IEnumerator DropProjectile()
	{
		WaitForEndOfFrame fps = new WaitForEndOfFrame();
		int count = 0;
		float time = 0.0f;
		float ratio = 0.0f;

		CombatZone combatZone = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone();
		Limits limits = combatZone != null ? combatZone.m_CollisionLimits : m_TypedPowerData.m_DefaultLimit;
		// Sets the radius range per axis. The maximum is the smaller of the two zone limits and
		// the minimum is the offset, capped at that maximum. For example, left 5, right 3 and
		// offset 1 give an x distance of 1 to 3.
		float xMaxDistance = Mathf.Min(limits.m_Left, limits.m_Right);
		float zMaxDistance = Mathf.Min(limits.m_Front, limits.m_Back);
		float xMinDistance = Mathf.Min(m_TypedPowerData.m_DistanceOffset, xMaxDistance);
		float zMinDistance = Mathf.Min(m_TypedPowerData.m_DistanceOffset, zMaxDistance);

		while(time < m_TypedPowerData.m_ShadowFxDuration)
		{
			time += Time.deltaTime;
			ratio = time / m_TypedPowerData.m_ShadowFxDuration;
			if(ratio >= m_TypedPowerData.m_ProjectileInterval[count])
			{
				Vector3 targetPos = m_Center;
				targetPos += new Vector3(Mathf.Cos(m_TypedPowerData.m_ProjectileAngleArray[count] * Mathf.Deg2Rad) * UnityEngine.Random.Range(xMinDistance, xMaxDistance), 0.0f, Mathf.Sin(m_TypedPowerData.m_ProjectileAngleArray[count] * Mathf.Deg2Rad) * UnityEngine.Random.Range(zMinDistance, zMaxDistance));

				CreateProjectile(targetPos);

				// number of gift
				if(m_TypedPowerData.m_ProjectileInterval.Length <= count + 1)
				{
					yield break;
				}
				count ++;
			}
			yield return fps;
		}
	}

	private void CreateProjectile(Vector3 a_Pos)
	{
		// Each new gift takes the next model slot and wraps at the end. For example, with 3 models
		// and a start of 2, the gifts use models 2, 0, 1, 2.
		PlayingFX fx = PlayPowerFX(m_TypedPowerData.m_ProjectileModelFxArray[m_RandomIndex], a_Pos, Vector3.zero, RemainingTime);
		m_RandomIndex ++;
		if(m_RandomIndex >= m_TypedPowerData.m_ProjectileModelFxArray.Length)
		{
			m_RandomIndex = 0;
		}
		ReindeerProjectile projectile = fx.gameObject.GetComponent<ReindeerProjectile>();
		// Init lifts the gift by the starting Y offset above the target point, and Drop then lets
		// it fall back toward the ground.
		projectile.Init(fx, m_TypedPowerData.m_ProjectileModelStartingY, m_TypedPowerData.m_ProjectileDropSpeed);
		projectile.Drop();

		MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_ProjectileFallingSfx, 1.0f, 0.0f);

		projectile.OnFallingEnd += OnFallingEnd;
		projectile.OnKnightCollision += OnKnightCollision;
		projectile.OnEnemyCollision += OnEnemyCollision;

		m_ProjectileList.Add(projectile);
	}

	private void OnFallingEnd(ReindeerProjectile a_Projectile)
	{
		// Only the landing sound is tied to this event, so the handler unsubscribes itself once it
		// has played.
		a_Projectile.OnFallingEnd -= OnFallingEnd;
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_ProjectileGroundedSfx, 1.0f, 0.0f);
	}

	/// <summary>
	/// A knight catching a gift removes it and spawns a share of the power's memory bits at the
	/// gift's position, split across NB_OF_GIFT gifts.
	/// </summary>
	private void OnKnightCollision(ReindeerProjectile a_Projectile)
	{
		OnDefaultCollision(a_Projectile);
		MonoSingleton<LootManager>.Instance.SpawnMemoryBit(Mathf.CeilToInt(GetMemoryBitsToDrop() / NB_OF_GIFT), a_Projectile.transform.position, null, false, true, false, "CombatGeneric");
	}

	/// <summary>
	/// An enemy touching a gift sets off an explosion that paralyses every enemy in m_AttackRange
	/// that is not immune to status effects. The gift is then removed in the same way as a knight
	/// pickup.
	/// </summary>
	private void OnEnemyCollision(ReindeerProjectile a_Projectile)
	{
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_ExplosionSfx, 1.0f, 0.0f);
		List<CharacterController> characters = CombatEnemyUtil.GetEnemiesInRange(a_Projectile.transform.position, m_TypedPowerData.m_AttackRange);
		for(int i = 0; i < characters.Count; i ++)
		{
			EnemyController controller = characters[i] as EnemyController;
			if(!controller.IsImmuneToStatusEffect)
			{
				AddParalyzeEffect(controller);
			}
		}

		OnDefaultCollision(a_Projectile);
		PlayPowerFX(m_TypedPowerData.m_ExplosionFx, a_Projectile.transform.position, Vector3.zero, m_TypedPowerData.m_ExplosionFxDuration);
	}

	/// <summary>
	/// Common teardown for a touched gift. It unsubscribes the collision handlers so that one gift
	/// can never fire twice, takes the gift out of the taunt targets, and returns its effect to the
	/// pool.
	/// </summary>
	private void OnDefaultCollision(ReindeerProjectile a_Projectile)
	{
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_ProjectileTouchedSfx, 1.0f, 0.0f);
		a_Projectile.OnKnightCollision -= OnKnightCollision;
		a_Projectile.OnEnemyCollision -= OnEnemyCollision;
		PlayPowerFX(m_TypedPowerData.m_ProjectileExplosionFx, a_Projectile.transform.position, Vector3.zero, m_TypedPowerData.m_ProjectileExplosionFxDuration);
		m_ProjectileList.Remove(a_Projectile);
		a_Projectile.Fx.AddToPool();
	}

	/// <summary>
	/// The order matters: the spawning stops first, then the music volume is restored, then the
	/// remaining gifts are detached (they only explode visually when the power was not canceled),
	/// and finally every taunt and paralysis is released.
	/// </summary>
	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		StopCoroutine(DROP_PROJECTILE_LOOP);
		if(m_AppearSFX != null)
		{
			m_AppearSFX.Stop();
		}
		MonoSingleton<AudioManager>.Instance.SetCategoryVolume(SoundCategory.MUSIC.ToString(), m_MusicVolume);
		if(m_ProjectileList != null)
		{
			while(m_ProjectileList.Count > 0)
			{
				// A canceled power removes its gifts silently. A power that ran out plays the
				// explosion effect on each remaining gift.
				if(!a_IsPowerCanceled)
				{
					PlayPowerFX(m_TypedPowerData.m_ProjectileExplosionFx, m_ProjectileList[0].transform.position, Vector3.zero, m_TypedPowerData.m_ProjectileExplosionFxDuration);
				}
				m_ProjectileList[0].OnFallingEnd -= OnFallingEnd;
				m_ProjectileList[0].OnKnightCollision -= OnKnightCollision;
				m_ProjectileList[0].OnEnemyCollision -= OnEnemyCollision;
				m_ProjectileList.RemoveAt(0);
			}
			m_ProjectileList = null;
		}
		// The taunt is released on every targetable enemy, not only the ones this power tracked,
		// because taunts are not recorded per enemy.
		CharacterController[] enemyArray = CombatEnemyUtil.GetTargetableEnemyList().ToArray();
		for(int i = 0; i < enemyArray.Length; i++)
		{
			enemyArray[i].ReleaseCrowdControl(TAUNT_ID); // release taunt if on enemies
		}
		if(m_ParalyzedEffectList != null)
		{
			while(m_ParalyzedEffectList.Count > 0)
			{
				if(m_ParalyzedEffectList[0] != null)
				{
					m_ParalyzedEffectList[0].EndEffect();
				}
				m_ParalyzedEffectList.RemoveAt(0);
			}
			m_ParalyzedEffectList = null;
		}
	}
}
