/*
 * Ballistic web projectile. Init stores the radius, stun duration, hit data and floor-web FX and
 * sets the collision mask from the thrower's side. Shoot gives it a ballistic velocity toward the
 * target, and on a hit it lays a floor web, paralyses and damages each hitable in the radius on
 * the knight layer, then returns itself to the FX pool.
 */
using BelmeZa;
using UnityEngine;

public class WebfallProjectile : Projectile
{
	private CharacterController mThrower;

	private RData m_FloorWebRData;

	private float m_Radius;

	private HitData m_HitData;

	private float m_StunDuration;
 
	public void Init(CharacterController aThrower, float aRadius, float aStunDuration, HitData aHitData, RData afloorWebRData)
	{
		m_Radius = aRadius;
		m_StunDuration = aStunDuration;
		m_HitData = aHitData;
		m_FloorWebRData = afloorWebRData;
		GetComponent<TrajectoryPrediction>().Init(string.Empty, true);
		mThrower = aThrower;
		if (aThrower != null)
		{
			// Without a thrower, the mask is left as the base projectile set it.
			InitLayerMask(aThrower.IsAlly());
		}
	}

	public void Shoot(Vector3 aTarget, Vector3 aFrom, float aLifetime)
	{
		// The velocity is computed from the projectile's own current position.
		GetComponent<Rigidbody>().velocity = GetComponent<TrajectoryPrediction>().BallisticVel(aTarget, base.transform.position, 8f);
	}

	protected override void OnHit(Collider aOther)
	{
		// The floor web is dropped to ground height under the impact point and lasts as long as
		// the paralysis.
		MonoSingleton<FXManager>.Instance.PlayFX(m_FloorWebRData, new Vector3(base.transform.position.x, 0f, base.transform.position.z), Vector3.zero, m_StunDuration, "CombatSpecific");
		Collider[] hitColliders = Physics.OverlapSphere(base.transform.position, m_Radius, (int)LayerMaskConstants.KNIGHT);
		for (int i = 0; i < hitColliders.Length; i++)
		{
			HitableObject hitableObject = hitColliders[i].gameObject.GetComponent<HitableObject>();
			if (!(hitableObject != null))
			{
				continue;
			}
			CharacterController character = hitableObject.GetComponent<CharacterController>();
			// Paralysis is only configured when a new effect instance comes back; the hit below is
			// applied either way.
			ParalyzedEffect paralyzedEffect = character.AddStatusEffect<ParalyzedEffect>();
			if (paralyzedEffect != null)
			{
				ParalyzedEffectData paralyzedEffectData = new ParalyzedEffectData();
				paralyzedEffectData.m_StatusClass = typeof(ParalyzedEffect);
				paralyzedEffectData.m_Duration = m_StunDuration;
				paralyzedEffectData.m_CCBehaviorVisual = EFX.STUNNED_FX;
				paralyzedEffect.Init(paralyzedEffectData);
			}
			hitableObject.ReceiveHit(m_HitData);
		}
		Kill();
	}

	public override void Kill()
	{
		// Hands the projectile back to the FX pool it was spawned from, when it has a PlayingFX.
		PlayingFX playingFX = GetComponent<PlayingFX>();
		if (playingFX != null)
		{
			playingFX.AddToPool();
			playingFX = null;
		}
	}
}
