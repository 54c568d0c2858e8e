/*
 * Moves one firefly toward its enemy; on arrival it plays the impact, deals the hit and pools the
 * fly. The shared LittleFireFly record carries the damage percent in and the impact FX back out to
 * FirefliesPower.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class FireflyObject : MonoBehaviour 
{
	private FirefliesData m_PowerData;
	private CharacterController m_Caster;
	private CharacterController m_Enemy;
	private FirefliesPower.LittleFireFly m_firefly;

	public void Init(FirefliesData aPowerData, CharacterController aKnight, CharacterController aEnemy, FirefliesPower.LittleFireFly aFireFly)
	{
		m_PowerData = aPowerData;
		m_Caster = aKnight;
		m_Enemy = aEnemy;
		m_firefly = aFireFly;
		
		StartCoroutine(MoveToEnemy());
	}
	
	IEnumerator MoveToEnemy()
	{
		float angleZ = 0;
		float currentTime = 0.0f;
		Vector3 newPos = Vector3.zero;
		Vector3 startingPos = transform.position;

		// Follows the enemy's current position every frame until the fly is within 1 unit.
		while (!ReachToEnemy(m_firefly.m_LitteFly, m_Enemy))
		{
			currentTime += Time.deltaTime;
			angleZ += m_PowerData.m_FlyAngleZ;
			
			// t is elapsed time over m_FlyDuration; Slerp clamps it to 1, so after m_FlyDuration
			// the base point is the enemy itself.
			newPos = Vector3.Slerp(startingPos, m_Enemy.transform.position, currentTime / m_PowerData.m_FlyDuration);
			// Adds a z wobble of up to 1 unit; with m_FlyAngleZ at 5 the sine completes a cycle
			// every 72 frames.
			newPos.z += Mathf.Sin(Mathf.Deg2Rad * angleZ);
			
			transform.position = newPos;
			
			yield return null;
		}

		// Kept in the record so FirefliesPower can pool it later.
		m_firefly.m_Impact = MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_Fireflies_ImpactFX, m_Enemy.transform.position, Vector3.zero, 0, "Power");

		MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("FirefliesPower_Fire", m_Enemy.transform);

		ApplyDamage(m_Enemy);

		m_firefly.m_LitteFly.AddToPool();
	}
	
	private void ApplyDamage(CharacterController aCharacter)
	{
		HitData hitData = new HitData(m_PowerData.m_FlatBaseDamage, m_Caster, m_PowerData.GenericData.m_PowerElement);
		hitData.AttackPowerPercent = m_firefly.m_Damage;
		hitData.PowerColor = m_PowerData.GenericData.PowerColor;
		
		aCharacter.ReceiveHit(hitData);
	}
	
	private bool ReachToEnemy(PlayingFX aFirefly, CharacterController aEnemy)
	{
		return Vector3.Distance(aFirefly.transform.position, aEnemy.transform.position) < 1;
	}
}
