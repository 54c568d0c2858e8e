/*
 * Pooled projectile that drifts toward a target and damages one knight in contact at a fixed rate.
 * Init supplies target, damage, speed and caster; leaving the pool attaches collision handlers,
 * which set or clear the tracked knight that Update damages.
 */
using UnityEngine;
using BelmeZa;

public class SpiritVortexAttack : MonoBehaviour, IPoolableObject {
	public CollisionSampler m_CollisionSampler;
	
	private int m_Damage;
	public float m_Speed;
	public float m_DamageInterval = 0.2f;
	private Transform m_Target;
	
	private CharacterController m_Caster;
	
	private KnightController m_CurrentCollidingKnight;
	private float m_CurrentInterval;
	
	public void Init(Transform aTarget, int aDamage, float aSpeed, CharacterController aCaster) {
		m_Target = aTarget;
		m_Damage = aDamage;
		m_Speed = aSpeed;
		m_Caster = aCaster;
	}
	
	void Update () {
		if (m_Target != null) {
			// Squared distance on the horizontal plane only, compared to 0.5 squared to avoid a
			// square root.
			float d = (this.m_Target.position.x - this.transform.position.x) * (this.m_Target.transform.position.x - this.transform.position.x) + (this.m_Target.transform.position.z - this.transform.position.z) * (this.m_Target.transform.position.z - this.transform.position.z); 
			if (d > (0.5f * 0.5f)) {
				// Movement direction still includes height difference.
				Vector3 moveDir = (this.m_Target.position - this.transform.position).normalized;
				this.transform.position += moveDir * m_Speed * Time.deltaTime;
			}
		}
		
		if (m_CurrentCollidingKnight != null) {
			m_CurrentInterval -= Time.deltaTime;
			// Interval starts at 0, so contact hits on its first frame, then every 0.2 seconds by
			// default.
			if (m_CurrentInterval <= 0) {
				m_CurrentInterval = m_DamageInterval;
				HitData hitData = new HitData(m_Damage, m_Caster, null);
				hitData.PowerColor = EPowerColor.WHITE;
				m_CurrentCollidingKnight.ReceiveHit(hitData);
			}
		}
	}
	
	void OnHitKnight(GameObject aEnemy) {
	    // A newer contact replaces any tracked knight.
	    m_CurrentCollidingKnight = aEnemy.GetComponent<KnightController>();
	}
	
	void OnReleaseKnight(GameObject aEnemy) {
		// Clears whichever object ended contact.
		m_CurrentCollidingKnight = null;
		m_CurrentInterval = 0;
	}
	
	#region IPoolableObject
	public void OnEnterPool() {
		m_CollisionSampler.OnCollisionStart -= OnHitKnight;
		m_CollisionSampler.OnCollisionEnd -= OnReleaseKnight;
	} 

	public void OnExitPool() {
		// Detached again in OnEnterPool, so handlers never stack across reuses.
		m_CollisionSampler.OnCollisionStart += OnHitKnight;
		m_CollisionSampler.OnCollisionEnd += OnReleaseKnight;
		m_CurrentCollidingKnight = null;
		m_CurrentInterval = 0;
	}
	
	#endregion
}
