/*
 * Fires a projectile that explodes on its first hit. The explosion plays an impact effect and
 * sound, then deals distance-scaled damage to knights inside a sphere. Init has to run before the
 * projectile lands so the damage, radius, owner and impact effect are set. Explode finishes by
 * calling Kill, which returns the object to its pool.
 */
using BelmeZa;
using UnityEngine;

public class FlamaChargedAttack : DirectProjectile
{
	private int m_AOEMaxDamage;
	
	private float m_AOERadius;
	
	private CharacterController mCharacter;
	
	private RData m_ImpactRData;
	
	public void Init(int aAOEMaxDamage, float aAOERadius, CharacterController aCharacter, RData aImpactRData)
	{
		m_AOEMaxDamage = aAOEMaxDamage;
		m_AOERadius = aAOERadius;
		mCharacter = aCharacter;
		m_ImpactRData = aImpactRData;
	}
	
	public override void Shoot(Vector3 aDirection, float aSpeed)
	{
		base.Shoot(aDirection, aSpeed);
	}
	
	protected override void OnHit(Collider aOther)
	{
		Explode();
	}
	
	/// <summary>
	/// Pools the object only when a PlayingFX sits on the same GameObject; without one, Kill does
	/// nothing.
	/// </summary>
	public override void Kill()
	{
		PlayingFX playingFX = GetComponent<PlayingFX>();
		if (playingFX != null)
		{
			playingFX.AddToPool();
			playingFX = null;
		}
	}
	
	private void Explode()
	{
		GameObject impactObject = MonoSingleton<FXManager>.Instance.PlayFX(m_ImpactRData, base.transform.position, Vector3.forward, 2f, "CombatSpecific", -1f, false, false).gameObject;
		MonoSingleton<AudioManager>.Instance.PlaySound("Flama_LaserBeamBallHit_SFX", impactObject.transform, 1f, 0f, 0f);
		// Only colliders on the player layer are gathered, and only those with a KnightController
		// are damaged.
		Collider[] hitColliders = Physics.OverlapSphere(base.transform.position, m_AOERadius, (int)LayerMaskConstants.KNIGHT);
		for (int i = 0; i < hitColliders.Length; i++)
		{
			KnightController knight = hitColliders[i].GetComponent<KnightController>();
			if (knight != null)
			{
				float magnitude = (hitColliders[i].transform.position - base.transform.position).magnitude;
				// Damage falls off linearly with distance from the centre. For example, with a
				// maximum of 100 and a radius of 3, a knight 1.5 units away takes round(100 × 0.5)
				// = 50, and one at exactly 3 units takes 0.
				int damage = Mathf.RoundToInt(m_AOEMaxDamage * (1f - magnitude / m_AOERadius));
				knight.ReceiveHit(new HitData(damage, mCharacter));
			}
		}
		Kill();
	}
}
