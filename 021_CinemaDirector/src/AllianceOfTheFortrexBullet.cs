using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

/// <summary>
/// Shell of the fortrex canons: flies from the canon to its landing point (m_BulletSpeed is the
/// share of the flight covered per second), then explodes there, hitting the enemies within
/// m_BulletExplosionRadius, and returns to the pool.
/// </summary>
public class AllianceOfTheFortrexBullet : MonoBehaviour
{
	private const float EXPLOSION_FX_LIFETIME = 2f;

	private AllianceOfTheFortrexData m_Data;
	private Vector3 m_StartPosition;
	private Vector3 m_TargetPosition;
	private float m_Progress;
	private bool m_IsFlying;

	public void Init(AllianceOfTheFortrexData aData, Vector3 aStartPosition, Vector3 aTargetPosition)
	{
		m_Data = aData;
		m_StartPosition = aStartPosition;
		m_TargetPosition = aTargetPosition;
		m_Progress = 0f;
		m_IsFlying = true;
		transform.position = aStartPosition;
	}

	private void Update()
	{
		if (!m_IsFlying)
		{
			return;
		}

		m_Progress += Time.deltaTime * m_Data.m_BulletSpeed;
		transform.position = Vector3.Lerp(m_StartPosition, m_TargetPosition, m_Progress);
		if (m_Progress >= 1f)
		{
			Explode();
		}
	}

	private void Explode()
	{
		m_IsFlying = false;
		MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FX_Explosion, m_TargetPosition, Vector3.zero, EXPLOSION_FX_LIFETIME, "Power");

		HitData hitData = new HitData(m_Data.m_AttackFlatBaseDamage, m_Data.m_Caster, m_Data.GenericData.m_PowerElement)
		{
			AttackPowerPercent = m_Data.m_AttackPowerPercentDamage,
			PowerColor = m_Data.GenericData.PowerColor,
			FxPoolName = "Power"
		};
		List<CharacterController> enemies = CombatEnemyUtil.GetEnemiesInRange(m_TargetPosition, m_Data.m_BulletExplosionRadius);
		for (int i = 0; i < enemies.Count; i++)
		{
			enemies[i].ReceiveHit(hitData);
		}

		PlayingFX fx = GetComponent<PlayingFX>();
		if (fx != null)
		{
			fx.AddToPool();
		}
	}
}
