/*
 * Drops a tower effect on the ground and, after a configured delay, detonates it for area damage.
 * Cast passes UnleashPower to the caster as a callback. UnleashPower picks and clamps the landing
 * point, aims the tower and starts WaitAndExplode, which calls Explode. m_TypedPowerData,
 * m_TowerFX and m_SpawnPosition are shared across these steps, so Explode relies on UnleashPower
 * having set all three.
 */
using System.Collections;
using BelmeZa;
using UnityEngine;

public class CoolCreationPower : Power
{
	private const string FALLING_SFX = "Falling_SFX";

	private const string EXPLOSION_SFX = "Explosion_SFX";

	private const float Y_OFFSET = 2.5f;

	private const float EXPLOSION_LIFETIME = 3f;

	private const float EXPLOSION_FADETIME = 2f;

	private CoolCreationData m_TypedPowerData;

	private PlayingFX m_TowerFX;

	private Vector3 m_SpawnPosition;

	public override void Cast()
	{
		m_TypedPowerData = base.mPowerData.SpecificData as CoolCreationData;
		base.mCaster.CastPower(base.mPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
		// The point starts at ground level. It is clamped into the arena only after the tower FX
		// exists, because the clamp uses the FX collider.
		m_SpawnPosition = GetSpawnPosition();
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(FALLING_SFX, m_SpawnPosition);
		m_TowerFX = PlayPowerFX(m_TypedPowerData.m_TowerFX, m_SpawnPosition, Vector3.zero, GetDuration());
		m_SpawnPosition = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(m_TowerFX.gameObject.GetComponent<Collider>(), m_SpawnPosition);
		m_TowerFX.transform.position = m_SpawnPosition;
		// Facing is set after the final position, so the direction to the nearest enemy is
		// measured from where the tower actually stands.
		m_TowerFX.transform.forward = GetNearestEnemyDirection();
		StartCoroutine(WaitAndExplode());
	}

	private Vector3 GetSpawnPosition()
	{
		Vector3 spawnPosition = base.mCaster.transform.position + base.mCaster.transform.forward * m_TypedPowerData.m_SpawnDistance;
		if (MonoSingleton<EnemySpawnManager>.Instance.IsFightOngoing)
		{
			// During a fight the spawn distance is ignored and the tower lands at the centre of
			// the current combat zone.
			spawnPosition = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.position;
		}
		spawnPosition.y = 0f;
		return spawnPosition;
	}

	private void Explode()
	{
		// Raising the stored point by 2.5 lifts the explosion sound and FX above the ground.
		// UnleashPower overwrites the point on the next cast.
		m_SpawnPosition.y += Y_OFFSET;
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(EXPLOSION_SFX, m_SpawnPosition);
		PlayPowerFX(m_TypedPowerData.m_ExplosionFX, m_SpawnPosition, m_TowerFX.transform.forward, EXPLOSION_LIFETIME, EXPLOSION_FADETIME);
		HitData hitData = new HitData(m_TypedPowerData.m_FlatBaseDmg, base.mCaster, base.mPowerData.m_PowerElement);
		hitData.AttackPowerPercent = m_TypedPowerData.m_PowerAttackPercent;
		hitData.PowerColor = base.mPowerData.PowerColor;
		hitData.HitFX = m_TypedPowerData.m_ImpactFX;
		hitData.FxPoolName = "Power";
		hitData.HitStrength = EHitStrength.STRONG;
		foreach (CharacterController enemy in CombatEnemyUtil.GetEnemiesInRange(m_TowerFX.gameObject.transform.position, m_TypedPowerData.m_DamageDiameter))
		{
			enemy.ReceiveHit(hitData);
		}
		if (m_TowerFX != null)
		{
			m_TowerFX.transform.forward = Vector3.zero;
			m_TowerFX.AddToPool();
		}
	}

	private IEnumerator WaitAndExplode()
	{
		yield return new WaitForSeconds(m_TypedPowerData.m_ExplosionDelay);
		Explode();
	}

	private Vector3 GetNearestEnemyDirection()
	{
		return CombatEnemyUtil.GetClosestTargetDirection(m_TowerFX.gameObject.transform);
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
	}
}
