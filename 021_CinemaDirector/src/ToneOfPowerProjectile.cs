/*
 * A pooled projectile. Init clears any leftover velocity and launches it with an impulse along the
 * given direction. It raises OnAttackEnemy when its trigger touches an EnemyController on the
 * enemy layer. OnEnterPool drops all subscribers, so a reused projectile never calls handlers from
 * an earlier cast.
 */
using BelmeZa;
using System;
using UnityEngine;

public class ToneOfPowerProjectile : MonoBehaviour, IPoolableObject
{
	const int ENEMY_LAYER_MASK = 1 << 16;

	ToneOfPowerData m_PowerData;
	Rigidbody m_Rigidbody;

	public System.Action<ToneOfPowerProjectile, EnemyController>  OnAttackEnemy;

	public void Init(ToneOfPowerData aPowerData, Vector3 aDir)
	{
		m_PowerData = aPowerData;

		Vector3 force = aDir * m_PowerData.m_Force;

		m_Rigidbody = GetComponent<Rigidbody>();
		m_Rigidbody.velocity = Vector3.zero;
		m_Rigidbody.angularVelocity = Vector3.zero;
		// The impulse size is m_Force; for example, a force of 10 on a unit direction gives 10
		// units of momentum.
		m_Rigidbody.AddForce(force, ForceMode.Impulse);
	}

	void OnTriggerEnter(Collider aCol)
	{
		// The shift binds tighter than the AND, so this tests whether the collider's layer bit is
		// in the mask.
		if((1 << aCol.gameObject.layer & ENEMY_LAYER_MASK) != 0) 
		{
			EnemyController enemy = aCol.GetComponent<EnemyController>();

			// Without a subscriber, contact does nothing, and no hit sound plays either.
			if(enemy != null && OnAttackEnemy != null)
			{
				OnAttackEnemy(this, enemy);
				MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_PowerData.m_HitSFX, transform.position);
			}
		}
	}

	public virtual void OnEnterPool()
	{
		OnAttackEnemy = null;
	}

	public virtual void OnExitPool()
	{
	}
}
