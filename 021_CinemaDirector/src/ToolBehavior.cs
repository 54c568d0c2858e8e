/*
 * Drives a behavior phase in which a tool strikes around its own position several times and then
 * bursts into a ring of projectiles. ActivateEffects builds two HitData objects, one for the
 * strikes and one shared by every projectile, plays the tool effect and starts AttackInterval.
 * Each AttackInterval run waits its configured delay and damages enemies within that step's
 * radius. It then starts the next run or, after the last entry, fires the projectiles. Projectiles
 * report back through OnMovingEnd, which drops them from m_ProjectileList, and ManagePhaseDone
 * stops the chain and destroys any still flying.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class ToolBehavior : ComboPowerBehavior
{
	private const float COMPLETE_REVOLUTION = 360f;

	private const float DIRECTION_RANGE = 10f;

	private ToolBehaviorData m_TypedData;

	private Coroutine m_AttackInterval;

	private HitData m_ToolHitData;

	private HitData m_ProjectileHitData;

	/// <summary>
	/// Index of the current strike into m_AttackInterval and m_AttackRadius; it ends one past the
	/// last entry.
	/// </summary>
	private int m_Index;

	private List<ToolBehaviorProjectile> m_ProjectileList;

	public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);
		this.m_ProjectileList = new List<ToolBehaviorProjectile>();
		this.m_TypedData = (aPhaseData as ToolBehaviorData);
		this.m_Index = 0;
	}

	public override void ActivateEffects()
	{
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(this.m_TypedData.m_AppearSfx, 1f, 0f);
		this.m_ToolHitData = new HitData(this.m_TypedData.m_FlatDamage, this.m_Caster, this.m_PowerData.m_PowerElement)
		{
			AttackPowerPercent = this.m_TypedData.m_AttackPowerPercent,
			PowerColor = this.m_PowerData.PowerColor,
			HitSoundName = this.m_TypedData.m_HitSfx,
			IsCrit = true
		};
		this.m_ProjectileHitData = new HitData(this.m_TypedData.m_ProjectileFlatDamage, this.m_Caster, this.m_PowerData.m_PowerElement)
		{
			AttackPowerPercent = this.m_TypedData.m_ProjectileDamagePercent,
			PowerColor = this.m_PowerData.PowerColor,
			HitSoundName = this.m_TypedData.m_HitSfx,
			IsCrit = true
		};
		this.AddToolFx();
		// A chain left from an earlier activation is stopped, so only one chain runs.
		if (this.m_AttackInterval != null)
		{
			base.StopCoroutine(this.m_AttackInterval);
			this.m_AttackInterval = null;
		}
		this.m_AttackInterval = base.StartCoroutine("AttackInterval");
	}

	private void AddToolFx()
	{
		base.PlayComboFX(this.m_TypedData.m_ToolFx, base.transform.position, Vector3.zero, this.m_RemainingTime + 3f, this.m_RemainingTime);
	}

	private IEnumerator AttackInterval()
	{
		float[] newAttackInterval = this.m_TypedData.m_AttackInterval;
		float time = 0f;
		// Example: intervals {1, 0.5, 2} give three strikes about 1, 1.5 and 3.5 seconds after
		// activation, using radii [0], [1] and [2]. The third strike is followed by the big shake
		// and the projectiles.
		while (time < newAttackInterval[this.m_Index])
		{
			time += Time.deltaTime;
			yield return null;
		}
		this.Attack();
		if (this.m_AttackInterval != null)
		{
			base.StopCoroutine(this.m_AttackInterval);
			this.m_AttackInterval = null;
		}
		if (this.m_Index < newAttackInterval.Length - 1)
		{
			MonoSingleton<CombatManager>.Instance.MediumCameraShake();
			this.m_AttackInterval = base.StartCoroutine("AttackInterval");
		}
		else
		{
			MonoSingleton<CombatManager>.Instance.BigCameraShake();
			this.CreateProjectiles();
		}
		// The index is incremented after the next run has started. That run only reads the index
		// again after its first frame yield, so for positive intervals it waits and strikes with
		// the new entry.
		this.m_Index++;
		yield break;
	}

	private void Attack()
	{
		// Every enemy in the radius receives the same strike HitData.
		CharacterController[] enemies = CombatEnemyUtil.GetEnemiesInRange(base.transform.position, this.m_TypedData.m_AttackRadius[this.m_Index], null, (int)LayerMaskConstants.ENEMY).ToArray();
		for (int i = 0; i < enemies.Length; i++)
		{
			enemies[i].ReceiveHit(this.m_ToolHitData);
		}
	}

	private void CreateProjectiles()
	{
		// Projectiles are spread evenly from a random start angle: with 20 projectiles the step is
		// 360 / 20 = 18 degrees.
		float angle = Random.value * COMPLETE_REVOLUTION;
		float angleStep = COMPLETE_REVOLUTION / this.m_TypedData.m_ProjectileCount;
		for (int i = 0; i < this.m_TypedData.m_ProjectileCount; i++)
		{
			PlayingFX playingFX = base.PlayComboFX(this.m_TypedData.m_ProjectileFx, base.transform.position, Vector3.zero, this.m_RemainingTime, -1f);
			ToolBehaviorProjectile projectile = playingFX.gameObject.GetComponent<ToolBehaviorProjectile>();
			Vector3 position = base.transform.position;
			// Each aim point lies DIRECTION_RANGE (10) units out on the XZ plane. Only its
			// direction matters, since dir is normalized and the projectile turns to face the
			// point.
			position.x += Mathf.Cos(angle * Mathf.Deg2Rad) * DIRECTION_RANGE;
			position.z += Mathf.Sin(angle * Mathf.Deg2Rad) * DIRECTION_RANGE;
			angle += angleStep;
			// Angles past 360 wrap back, e.g. 350 + 18 = 368 becomes 8.
			angle = ((angle / COMPLETE_REVOLUTION <= 1f) ? angle : (angle % COMPLETE_REVOLUTION));
			Vector3 dir = position - base.transform.position;
			dir.Normalize();
			projectile.transform.LookAt(position);
			projectile.OnMovingEnd += this.OnProjectileMovingEnd;
			projectile.Init(this.m_TypedData.m_ProjectileFxSpeed, this.m_TypedData.m_ProjectileAccelerationTime, this.m_TypedData.m_ProjectileFxRadius, playingFX, dir, this.m_ProjectileHitData, this.m_TypedData.m_ProjectileAnimationCurve);
			projectile.CreateTargetHelper();
			this.m_ProjectileList.Add(projectile);
		}
	}

	private void OnProjectileMovingEnd(ToolBehaviorProjectile a_Projectile, bool a_IsOutOfBattleZone)
	{
		a_Projectile.OnMovingEnd -= this.OnProjectileMovingEnd;
		this.m_ProjectileList.Remove(a_Projectile);
		// The destroy effect plays only when the projectile left the arena, not when it hit a
		// character.
		if (a_IsOutOfBattleZone)
		{
			base.PlayComboFX(this.m_TypedData.m_DestroyFx, a_Projectile.transform.position, Vector3.zero, this.m_TypedData.m_DestroyFxDuration, -1f);
		}
		a_Projectile.Fx.AddToPool();
	}

	public override void ManagePhaseDone(bool aIsPhaseCanceled)
	{
		if (this.m_AttackInterval != null)
		{
			base.StopCoroutine(this.m_AttackInterval);
			this.m_AttackInterval = null;
		}
		if (this.m_ProjectileList != null)
		{
			int count = this.m_ProjectileList.Count;
			int i = 0;
			// Each projectile still flying is detached, stops targeting and gets a destroy effect
			// at its position; the list is then cleared and nulled.
			while (i < count)
			{
				this.m_ProjectileList[i].OnMovingEnd -= this.OnProjectileMovingEnd;
				this.m_ProjectileList[i].DeleteTargetHelper();
				base.PlayComboFX(this.m_TypedData.m_DestroyFx, this.m_ProjectileList[i].transform.position, Vector3.zero, this.m_TypedData.m_DestroyFxDuration, -1f);
				i++;
			}
			this.m_ProjectileList.Clear();
			this.m_ProjectileList = null;
		}
		this.m_ToolHitData = null;
		this.m_ProjectileHitData = null;
	}
}
