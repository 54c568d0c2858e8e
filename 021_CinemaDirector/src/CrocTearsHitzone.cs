using UnityEngine;
using BelmeZa;
using System.Collections.Generic;

/// <summary>
/// Strike zone of the croc tears power: set down at its target facing away from the caster, it
/// splashes, hits and paralyzes the enemies within its collider's reach, and returns to the pool
/// on Disappear.
/// </summary>
public class CrocTearsHitzone : MonoBehaviour
{
	public void Spawn(Vector3 aSpawnPosition, Vector3 aSpawnFrom, CrocTearsData aData, CharacterController aCaster)
	{
		transform.position = aSpawnPosition;
		Vector3 direction = aSpawnPosition - aSpawnFrom;
		direction.y = 0f;
		if (direction != Vector3.zero)
		{
			transform.forward = direction.normalized;
		}

		MonoSingleton<FXManager>.Instance.PlayFX(aData.m_FX_Splash, aSpawnPosition, Vector3.zero, 2f, "Power");
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(aData.m_Attack_SFX_Linkage, aSpawnPosition);

		HitData hitData = new HitData(aData.m_FlatDamage, aCaster, aData.GenericData.m_PowerElement)
		{
			AttackPowerPercent = aData.m_DamageRatio,
			PowerColor = aData.GenericData.PowerColor,
			FxPoolName = "Power"
		};

		List<CharacterController> enemies = CombatEnemyUtil.GetEnemiesInRange(aSpawnPosition, GetComponent<Collider>().bounds.extents.x);
		for (int i = 0; i < enemies.Count; i++)
		{
			enemies[i].ReceiveHit(hitData);
			ParalyzedEffect effect = enemies[i].AddStatusEffect<ParalyzedEffect>(hitData.PowerColor, false);
			if (effect != null)
			{
				ParalyzedEffectData data = new ParalyzedEffectData();
				data.m_Duration = aData.m_ParalyzeDuration;
				data.m_StatusClass = typeof(ParalyzedEffect);
				data.m_PowerColor = hitData.PowerColor;
				data.m_PowerElement = aData.GenericData.m_PowerElement;
				effect.Init(data);
			}
		}
	}

	public void Disappear()
	{
		PlayingFX fx = GetComponent<PlayingFX>();
		if (fx != null)
		{
			fx.AddToPool();
		}
	}
}
