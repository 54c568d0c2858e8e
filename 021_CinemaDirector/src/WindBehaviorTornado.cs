/*
 * Drives one pooled tornado. Init stores its data, subscribes to the collision sampler, builds one
 * HitData for all hits, starts the sounds and launches MoveForward, which pushes the rigidbody
 * every frame while swinging it between two Z bounds. Each enemy-layer collision deals the hit and
 * may knock the enemy back. OnEnterPool undoes Init so the object can be reused. Init must run
 * again after the object leaves the pool, since OnExitPool does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;
	using BelmeZa.CommonInterface;

public class
	WindBehaviorTornado : UnityBehaviour, IPoolableObject
{
	public const string				APP_SFX	= "Behavior_Tornados_Appear_SFX";
	public const string				LOOP_SFX = "Behavior_TornadosLoop_SFX";
	public const string				HIT_SFX = "Behavior_Tornados_Hit_SFX";

	public CollisionSampler			m_Sampler;
	public Rigidbody				m_Body;

	
	private WindBehaviorData	m_Data;
	private Vector3				m_TravelDirection;
	private Vector3				m_StartingPos;
	private GenericPowerData		m_PowerData;
	private CharacterController		m_Caster;
	private HitData					m_HitData;
	private	AudioObject				m_LoopSFX;
	

	public void
		Init(WindBehaviorData aData, Vector3 aDirection, Vector3 aStartPosition, float aRemainingTime,
			GenericPowerData aPowerData, CharacterController aCaster)
	{
		m_Data = aData;
		m_TravelDirection = aDirection;
		m_StartingPos = aStartPosition;
		// Paired with the removal in OnEnterPool so a reused tornado holds a single subscription.
		m_Sampler.OnCollisionStartDetailed += GetEnemiesAndHit;
		m_PowerData = aPowerData;
		m_Caster = aCaster;
		SetHitData();
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(APP_SFX, transform.position, 0, 500);

		m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(LOOP_SFX, transform, 1f, 0f);
		if (m_LoopSFX != null)
		{
			m_LoopSFX.SetPlayingCompleteCallback((IAudioObject aAudioObject) =>
			{
				// Clearing the field on completion stops OnEnterPool from calling Stop on a
				// finished sound.
				m_LoopSFX = null;
			});
		}
		
		m_Body.velocity = Vector3.zero;
		m_Body.angularVelocity = Vector3.zero;
		m_Body.isKinematic = false;
		StartCoroutine("MoveForward");
	}

	private void
		SetHitData()
	{
		// Built once per Init and shared by every hit; IsCrit is always true.
		m_HitData = new HitData(m_Data.m_FlatDamage, m_Caster, m_PowerData.m_PowerElement)
		{
			AttackPowerPercent = m_Data.m_AttackPowerPercent,
			PowerColor = m_PowerData.PowerColor,
			IsCrit = true
		};
	}

	private void
		GetEnemiesAndHit(GameObject aCollidedObj, GameObject thisObj)
	{
		if (aCollidedObj.layer == LayerConstants.ENEMY)
		{
			KnockBackAndHurt(aCollidedObj, thisObj);
		}
	}

	private IEnumerator
		MoveForward()
	{
		// The starting Z swing scales with the X travel. For example, amplitude 2 and direction
		// (1,0,0) give (1,0,2) before normalising.
		m_TravelDirection.z = m_Data.m_TornadoSwingAmplitude * m_TravelDirection.x;

		bool isSlowedDown = false;
		while (true)
		{
			float zPos = m_Body.transform.position.z;
			//Move side to side
			if (zPos < m_StartingPos.z - m_Data.m_MaxDistanceFromCenter)
			{
				m_TravelDirection.z = m_Data.m_TornadoSwingAmplitude;

				if (!isSlowedDown)
				{
					// Scaled by the current speed, this kick points back toward the allowed band;
					// the vector is not yet normalised here.
					m_Body.AddForce(m_TravelDirection * m_Body.velocity.magnitude, ForceMode.Impulse);
					isSlowedDown = true;
				}
			}

			if (zPos > m_StartingPos.z + m_Data.m_MaxDistanceFromCenter)
			{
				m_TravelDirection.z = -m_Data.m_TornadoSwingAmplitude;

				if (!isSlowedDown)
				{
					m_Body.AddForce(m_TravelDirection * m_Body.velocity.magnitude, ForceMode.Impulse);
					// Setting this flag skips further bound kicks until speed climbs back above
					// the threshold.
					isSlowedDown = true;
				}
			}

			m_TravelDirection.Normalize();
			// Added once per frame with no deltaTime factor, so the push per second follows the
			// frame rate.
			m_Body.AddForce(m_TravelDirection * m_Data.m_TornadoMoveSpeed, ForceMode.Impulse);

			//Bounced off the wall, reset bool if it slowed down
			if (isSlowedDown)
			{
				if (m_Body.velocity.magnitude > m_Data.m_MaxDistanceFromCenter)
				{
					isSlowedDown = false;
				}
			}

			yield return new WaitForEndOfFrame();
		}
	}

	private void
		KnockBackAndHurt(GameObject aHitEnemy, GameObject aColliderObj)
	{
		EnemyController enemy = aHitEnemy.GetComponent<EnemyController>();

		if (enemy == null)
		{
			return;
		}

		if (enemy.IsTargetable() == true)
		{
			enemy.ReceiveHit(m_HitData);
			MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_GenericHitFX, enemy.Position, Vector3.zero, 1f, "Power", -1f, false, false);
			
			MonoSingleton<GameAudioManager>.Instance.Play3DSound(HIT_SFX, enemy.Position, 0, 500);

			if (enemy.IsImmuneToCrowdControl == false)
			{
				// Points from the enemy toward the collider that hit it.
				Vector3 dir = (aColliderObj.transform.position - aHitEnemy.transform.position).normalized;
				enemy.KnockBack(dir, m_Data.m_KnockbackStrength);
			}
		}
	}

	public void
		OnEnterPool()
	{
		StopAllCoroutines();

		m_Body.velocity = Vector3.zero;
		m_Body.angularVelocity = Vector3.zero;

		// Moves the tornado back to the spawn point recorded by Init.
		transform.position = m_StartingPos;

		m_Sampler.OnCollisionStartDetailed -= GetEnemiesAndHit;
		m_Body.isKinematic = true;
		
		if (m_LoopSFX != null)
		{
			m_LoopSFX.Stop();
		}
	}

	public void
		OnExitPool()
	{ }
}
