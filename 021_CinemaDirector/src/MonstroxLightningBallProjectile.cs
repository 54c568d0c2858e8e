/*
 * A lightning ball that damages a knight only once and explodes when it passes its destination.
 * Each frame it compares the squared distance with the last frame's, and OnExplode gets the ball
 * and its position.
 */
using UnityEngine;
using System;

public class MonstroxLightningBallProjectile : DirectProjectile
{
	public Action<MonstroxLightningBallProjectile, Vector3> OnExplode;

	private int m_Damage;
	private Vector3 m_Destination;
	private float m_LastDistance;
	private bool m_DamageOnce;
	private CharacterController m_Hitter;
	
	public void Init(int aDamage, Vector3 aDestination, CharacterController aHitter)
	{
		gameObject.SetActive(true);
		m_Damage = aDamage;
		m_Hitter = aHitter;
		m_Destination = aDestination;
		// Starting at infinity means the first frame's distance is always smaller, so the ball
		// can't explode on its first frame.
		m_LastDistance = Mathf.Infinity;
		m_DamageOnce = false;
	}
	
	protected override void Update()
	{
		if (m_Destination != Vector3.zero)
		{
			float distance = (m_Destination - transform.position).sqrMagnitude;
			// A distance that grows means the closest point has been passed. For example, squared
			// distances of 4, 1, 0.25 and then 0.5 trigger the explosion on the 0.5 frame.
			if (distance > m_LastDistance)
			{
				Explode();
				// Vector3.zero serves as "no destination". This stops any further check, and it
				// lets OnHit kill the ball on non-knight colliders.
				m_Destination = Vector3.zero;
			}
			m_LastDistance = distance;
		}
		
		base.Update();
	}
	
	private void Explode()
	{
		if (OnExplode != null)
		{
			OnExplode(this, transform.position);
		}
		
		Kill();
	}
	
	protected override void OnHit(Collider aOther)
	{
		KnightController knight = aOther.GetComponent<KnightController>();
		
		if (knight != null)
		{
			if (!m_DamageOnce)
			{
				m_DamageOnce = true;
				HitData data = new HitData (m_Damage, m_Hitter, null);
				data.HitFX = null;
				data.FxPoolName = GameConstants.COMBAT_SFX_POOL;
				knight.ReceiveHit(data);
			}
		}
		else if (m_Destination == Vector3.zero)
		{
			Kill();
		}
	}
	
	public override void Kill()
	{
		PlayingFX playingFX = GetComponent<PlayingFX>();
		
		if (playingFX != null)
		{
			gameObject.SetActive(true);
			playingFX.AddToPool();
			playingFX = null;
		}
	}
}
