/*
 * Flies as StormEye's fireball and explodes on its first contact with something other than its
 * owner. Init has to run before it flies. Init sets the collision layer to the opposing side,
 * excludes the owner from the blast and stores the damage. On explosion, each character found in
 * the blast radius takes damage that falls with distance from the impact. It then plays the impact
 * effect and sound and returns itself to the pool.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class StormEyeFireball : DirectProjectile
{
	private int m_AOEMaxDamage;
	private float m_AOERadius;
	private CharacterController m_Character;
	private RData m_ImpactRData;
	private HitData m_HitData;
	private StormEyeData m_StormEyeData;

	private List<CharacterController> m_ExceptedTarget;

	private float m_AOEDamageReduction = 0;

	public void Init(int aAOEMaxDamage, float aAOERadius, CharacterController aCharacter, RData aImpactRData, StormEyeData aData)
	{
		m_AOEMaxDamage = aAOEMaxDamage;
		m_AOERadius = aAOERadius;
		m_Character = aCharacter;
		m_ImpactRData = aImpactRData;
		m_StormEyeData = aData;

		m_CollisionSampler.m_LayerMask = m_Character.IsAlly() ? (int)LayerMaskConstants.ENEMY : (int)LayerMaskConstants.KNIGHT;

		m_ExceptedTarget = new List<CharacterController>();
		// The owner is excluded so that its own blast never damages it.
		m_ExceptedTarget.Add(m_Character);

		int damage = Mathf.RoundToInt(m_AOEMaxDamage * (1 - m_AOEDamageReduction));
		m_HitData = new HitData(damage, m_Character);

	}

	public override void Kill()
	{
		// Pools only while active, so a second Kill does not pool it twice.
		if(gameObject.activeSelf)
		{
			gameObject.GetComponent<PlayingFX>().AddToPool();
		}
	}

	protected override void OnHit(Collider aOther)
	{
		CharacterController character = aOther.GetComponent<CharacterController>();
		// Hitter is the owner, so touching the owner does not set the fireball off.
		if (character != null && m_HitData.Hitter == character)
		{
			return;
		}

		Explode();
	}

	private void Explode()
	{
		GameObject explosionFx = FXManager.Instance.PlayFX(m_ImpactRData, transform.position, Vector3.forward).gameObject;
		AudioManager.Instance.PlaySound("Flama_FireBall_Explosion_SFX", explosionFx.transform, 1f, 0, 0);

		List<CharacterController> characters = CombatEnemyUtil.GetCharactersInRange(transform.position, m_AOERadius, m_CollisionSampler.m_LayerMask, m_ExceptedTarget);
		for (int i = 0; i < characters.Count; i++)
		{
			CharacterController characterDetected = characters[i].GetComponent<CharacterController>();
			if (characterDetected != null)
			{
				float distance = (characterDetected.transform.position - transform.position).magnitude;

				// If AoeDmgBoost is not 0, modifier dmg according to where the projectile lands
				// Max dmg at the center, less further out
				if(m_StormEyeData.m_LaserAOEDmgBoost != 0)
				{
					// Example with default data and full damage 100: radius 2 and boost 3 give a
					// divisor of 6, so a character 1.5 away gets reduction 0.25 and takes
					// round(100 × 0.75) = 75.
					m_AOEDamageReduction = distance / (m_AOERadius * m_StormEyeData.m_LaserAOEDmgBoost);
				}
				else
				{
					m_AOEDamageReduction = 0;
				}

				// Each character gets its own HitData built from its own distance.
				int damage = Mathf.RoundToInt(m_AOEMaxDamage * (1 - m_AOEDamageReduction));
				m_HitData = new HitData(damage, m_Character);
				
				characterDetected.ReceiveHit(m_HitData);
			}
		}

		Kill();
	}


}
