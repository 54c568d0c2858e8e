/*
 * Casts a decoy snail. UnleashPower picks a spawn point near the closest enemy, plays the snail FX
 * and a looping 3D sound, builds the poison, slow and taunt data, and taunts every targetable
 * enemy toward the snail. WaitAndExplode waits the taunt duration, pools the snail FX, releases
 * the taunts, and applies slow and poison to enemies within explosion range of the spawn point.
 * ManagePowerDone stops a pending explosion, ends poison, slow and this taunt on all targetable
 * enemies, and stops the loop sound.
 */
using UnityEngine;
using System.Collections;

public class SlimeSlugsPower : Power {
	const string APPEAR_SFX = "SlimeSlugs_Appear";
	const string LOOP_SFX = "SlimeSlugs_Loop";
	const string EXPLOSION_SFX = "SlimeSlugs_Explosion";

	const float SNAIL_LIFETIME = 6f;
	const float EXPLOSION_LIFETIME = 2f;
	const float PADDING = 4f;

	/// <summary>
	/// This crowd-control key is shared by taunting, releasing and clearing, so only the taunt
	/// applied by this power is released.
	/// </summary>
	const string CC_ID = "SnailTaunt";

	SlimeSlugsData m_PowerData;

	Vector3 m_SpawnPos;
	TauntParams m_TauntParams;
	PoisonStatusData m_PoisonData;
	ChangeMoveSpeedEffectData m_SlowData;

	PlayingFX m_SnailFX;

	AudioObject m_LoopSFX;
	
	//-----------------------------------------------------------------------------
	public override void Cast() {
		// The typed data is cached at cast time because UnleashPower runs later, as the callback
		// passed to CastPower.
		m_PowerData = mPowerData.SpecificData as SlimeSlugsData;

		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}
	//-----------------------------------------------------------------------------
	public override void UnleashPower() {
		base.UnleashPower();

		BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play2DSound(APPEAR_SFX, 1f, 0f);

		m_SpawnPos = GetSpawnPositionForClosestEnemy(m_PowerData.m_SpawnDistance, PADDING);

		//Snail Spawn FX
		m_SnailFX = PlayPowerFX(m_PowerData.m_LoopFX, m_SpawnPos, Vector3.zero, SNAIL_LIFETIME, SNAIL_LIFETIME, m_PowerData.m_WantDissolveSpawnIn);
		m_LoopSFX = BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play3DSound(LOOP_SFX, m_SnailFX.transform.position, 0f, 500);

		// The callback nulls m_LoopSFX once the sound finishes, so the later Stop calls skip a
		// sound that has already ended.
		if (m_LoopSFX != null)
        {
			m_LoopSFX.SetPlayingCompleteCallback((fx) => { m_LoopSFX = null; });
        }

		// CreateData needs m_SnailFX for the taunt transform, and TauntEnemies passes the
		// m_TauntParams that CreateData builds, so these three calls must keep this order.
		CreateData();
		TauntEnemies();
		// If the power ends first, StopAllCoroutines in ManagePowerDone stops this wait and the
		// explosion never happens.
		StartCoroutine("WaitAndExplode");
	}
	//-----------------------------------------------------------------------------
	IEnumerator WaitAndExplode() {
		// The explosion is timed to the same m_TauntDuration that each taunt receives.
		yield return new WaitForSeconds(m_PowerData.m_TauntDuration);
		BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play3DSound(EXPLOSION_SFX, m_SnailFX.transform.position, 0f, 500);

		m_SnailFX.AddToPool();
		ReleaseTaunts();
		ExplodeAndApplyDot();
	}
	//-----------------------------------------------------------------------------
	void TauntEnemies() {
		var enemies = CombatEnemyUtil.GetTargetableEnemyList();
		for (int i = 0; i < enemies.Count; i++) {
			var enemy = enemies[i];
			if(enemy != null) {
				// Every targetable enemy is taunted with STUNNED priority and no range check, and
				// m_TauntParams is passed as the behaviour argument.
				enemy.GetCrowdControlled(new CrowdControlledInfo(CC_ID, typeof(TauntBehaviour), ECrowdControlPriority.STUNNED,
																		mPowerData.PowerColor, new object[] { m_TauntParams }));
			}
		}
	}
	//-----------------------------------------------------------------------------
	/// <summary>
	/// After the snail explodes the enemies would have to wait a little to return to their targets,
	/// so the taunt is released here directly.
	/// </summary>
	void ReleaseTaunts() {
		var enemies = CombatEnemyUtil.GetTargetableEnemyList();
		for (int i = 0; i < enemies.Count; i++) {
			CharacterController enemy = enemies[i];
			// Only enemies still carrying this power's taunt id are released, so an enemy whose
			// taunt already ended is skipped.
			if(enemy != null && enemy.IsCrowdControlled(CC_ID)) {
				enemy.ReleaseCrowdControl(CC_ID);
			}
		}
	}
	//-----------------------------------------------------------------------------
	void ExplodeAndApplyDot() {
		if(m_LoopSFX != null)
        {
			m_LoopSFX.Stop(1f);
        }
		
		PlayPowerFX(m_PowerData.m_ExplosionFX, m_SpawnPos, Vector3.zero, EXPLOSION_LIFETIME, -1, false);
		// Range is measured from m_SpawnPos, the point chosen at unleash, not from the snail
		// transform.
		var enemies = CombatEnemyUtil.GetEnemiesInRange(m_SpawnPos, m_PowerData.m_ExplosionRange);
		for (int i = 0; i < enemies.Count; i++) {
			CharacterController enemy = enemies[i];
			if(enemy != null) {
				// AddStatusEffect can return null; that debuff is then skipped for this enemy, but
				// the poison is still tried.
				var slowDebuff = enemy.AddStatusEffect<ChangeMoveSpeedEffect>(mPowerData.PowerColor);
				if(slowDebuff != null) {
					slowDebuff.Init(m_SlowData);
				}

				var dotDebuff = enemy.AddStatusEffect<PoisonEffect>(mPowerData.PowerColor);
				if(dotDebuff != null) {
					dotDebuff.Init(m_PoisonData);
				}
			}
		}
	}
	//-----------------------------------------------------------------------------
	void CreateData() {
		// The poison lasts m_PoisonDuration and ticks at m_TickFrequency.
		m_PoisonData = new PoisonStatusData {
			HitFrequency = m_PowerData.m_TickFrequency,
			m_Caster = mCaster,
			m_Color = Color.green,
			m_Duration = m_PowerData.m_PoisonDuration,
			m_PowerColor = mPowerData.PowerColor,
			m_PowerElement = mPowerData.m_PowerElement,
			m_StatusClass = typeof(PoisonEffect),
			m_HitData = new HitData(m_PowerData.m_DoTFlatDMG, mCaster, mPowerData.m_PowerElement) {
				AttackPowerPercent = m_PowerData.m_AttackPower,
				PowerColor = mPowerData.PowerColor
			}
		};

		// Slow strength comes from PowerUtil.GetEffect with the power color, so the multiplier can
		// differ by color.
		m_SlowData = new ChangeMoveSpeedEffectData {
			m_Caster = mCaster,
			m_Icon = EFX.SLOW_ICON,
			m_PoolName = "Power",
			m_PowerColor = mPowerData.PowerColor,
			m_PowerElement = mPowerData.m_PowerElement,
			m_StatusClass = typeof(ChangeMoveSpeedEffect),
			SpeedMultiplier = PowerUtil.GetEffect(m_PowerData.m_SlowAmount, mPowerData.PowerColor)
		};

		// The taunt lasts as long as the explosion delay and pulls enemies toward the snail FX
		// transform, with a buffer range of 1.
		m_TauntParams = new TauntParams {
			m_Duration = m_PowerData.m_TauntDuration,
			m_Icon = EFX.TAUNT_ICON,
			m_PoolName = "Power",
			m_DistanceBufferRange = 1,
			m_TauntTransform = m_SnailFX.transform
		};
	}
	//-----------------------------------------------------------------------------
	void ClearEffects() {
		// This covers every targetable enemy, not only those hit by the explosion. It ends the
		// first PoisonEffect and ChangeMoveSpeedEffect component found on each, whatever added
		// them.
		var enemies = CombatEnemyUtil.GetTargetableEnemyList();
		for (int i = 0; i < enemies.Count; i++) {
			var enemy = enemies[i];
			if(enemy != null) {
				var poison = enemy.GetComponent<PoisonEffect>();
				var slow = enemy.GetComponent<ChangeMoveSpeedEffect>();

				if(poison != null) poison.EndEffect();
				if(slow != null) slow.EndEffect();

				if(enemy != null && enemy.IsCrowdControlled(CC_ID)) {
					enemy.ReleaseCrowdControl(CC_ID);
				}
			}
		}
	}
	//-----------------------------------------------------------------------------
	protected override void ManagePowerDone(bool a_IsPowerCanceled) {
		// Coroutines are stopped first so a pending explosion cannot apply debuffs after the
		// clean-up below.
		StopAllCoroutines();
		ClearEffects();

		if(m_LoopSFX != null)
        {
			// A cancel cuts the loop at once; a normal end fades it over 1 second.
			m_LoopSFX.Stop(a_IsPowerCanceled ? 0f : 1f);
        }
	}
}
