/*
 * Fires a projectile that explodes on impact. The explosion plays an effect and sound, deals the
 * full area damage to every knight within the radius and hides the fireball. The fireball stays
 * out of its pool until the impact effect returns to its pool, then Kill pools it. Calling Kill
 * earlier pools both the fireball and the impact effect.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

public class FlamaFireball : DirectProjectile
{
	private int m_AOEMaxDamage;
	
	private float m_AOERadius;
	
	private CharacterController mCharacter;
	
	private RData m_ImpactRData;
	
	private PlayingFX m_ImpactFX;
	
	public void Init(int aAOEMaxDamage, float aAOERadius, CharacterController aCharacter, RData aImpactRData, FlamaData aData)
	{
		// Sets up trajectory prediction for the new flight as part of each Init.
		GetComponent<TrajectoryPrediction>().Init(string.Empty, true);
		m_AOEMaxDamage = aAOEMaxDamage;
		m_AOERadius = aAOERadius;
		mCharacter = aCharacter;
		m_ImpactRData = aImpactRData;
	}
	
	protected override void OnHit(Collider aOther)
	{
		m_ImpactFX = MonoSingleton<FXManager>.Instance.PlayFX(m_ImpactRData, base.transform.position, Vector3.forward, 2f, "CombatSpecific", -1f, false, false);
		m_ImpactFX.OnAddedToPool += OnImpactReturnedToPool;
		MonoSingleton<AudioManager>.Instance.PlaySound("Flama_FireBall_Explosion_SFX", m_ImpactFX.transform, 1f, 0f, 0f);
		List<CharacterController> charactersInRange = CombatEnemyUtil.GetCharactersInRange(base.transform.position, m_AOERadius, (int)LayerMaskConstants.KNIGHT, null);
		for (int i = 0; i < charactersInRange.Count; i++)
		{
			KnightController knight = charactersInRange[i].GetComponent<KnightController>();
			if (knight != null)
			{
				// Every knight in range takes the full m_AOEMaxDamage whatever its distance;
				// nothing here scales it.
				int damage = Mathf.RoundToInt(m_AOEMaxDamage);
				knight.ReceiveHit(new HitData(damage, mCharacter));
			}
		}
		// Hides the fireball instead of pooling it, so it remains tied to the impact effect until
		// that effect is pooled.
		base.gameObject.SetActive(false);
	}
	
	private void OnImpactReturnedToPool(PlayingFX aImpactFX)
	{
		aImpactFX.OnAddedToPool -= OnImpactReturnedToPool;
		m_ImpactFX = null;
		Kill();
	}
	
	public override void Kill()
	{
		PlayingFX playingFX = GetComponent<PlayingFX>();
		if (playingFX != null)
		{
			base.gameObject.SetActive(true);
			playingFX.AddToPool();
			playingFX = null;
		}
		if (m_ImpactFX != null)
		{
			// Unsubscribes before pooling the impact effect so OnImpactReturnedToPool does not
			// call Kill a second time.
			m_ImpactFX.OnAddedToPool -= OnImpactReturnedToPool;
			m_ImpactFX.AddToPool();
			m_ImpactFX = null;
		}
	}
}
