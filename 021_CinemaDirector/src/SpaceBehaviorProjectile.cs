/*
 * Moves a pooled projectile from where it stands at Init to a target point over a set duration,
 * with the easing taken from an animation curve. It reports the end of the flight as a wall
 * collision, or the first targetable character it touches as an enemy collision. After either
 * event it disables its collider and stops moving. EnableCollider ties the sampler subscription to
 * the collider state, so no hits arrive while it is off.
 */
using BelmeZa;
using System;
using UnityEngine;

public class SpaceBehaviorProjectile : UnityBehaviour, IPoolableObject 
{
	public Action<SpaceBehaviorProjectile> OnCollisionWall = null;
	public Action<CharacterController, SpaceBehaviorProjectile> OnCollisionEnemy = null;
	public CollisionSampler m_CollisionSampler = null;
	public Collider m_CollisionCollider = null;
	public PlayingFX m_PlayingFx = null;
	private AnimationCurve m_AnimationCurve = null;
	private Vector3 m_PointA = Vector3.zero;
	private Vector3 m_PointB = Vector3.zero;
	private bool m_IsUpdating = false;
	private float m_CurrentTime = 0;
	private float m_Duration = 0;

	public void Init(float a_Duration, Vector3 a_PointB, PlayingFX a_PlayingFx, AnimationCurve a_AnimationCurve)
	{
		m_Duration = a_Duration;
		m_PointB = a_PointB;
		m_PlayingFx = a_PlayingFx;
		m_AnimationCurve = a_AnimationCurve;
		m_PointA = transform.position;
		m_CurrentTime = 0;
		EnableCollider(true);
		m_IsUpdating = true;
	}
	
	private void Update()
	{
		if(!m_IsUpdating)
		{
			return;
		}
		
		m_CurrentTime += Time.deltaTime;
		float lRatio = m_CurrentTime / m_Duration;
		// Clamped so the curve is sampled only in [0, 1]; e.g. duration 1 at time 1.2 gives ratio
		// 1, which holds the projectile at the target.
		lRatio = lRatio <= 1.0f ? lRatio : 1.0f;
		transform.position = Vector3.Lerp(m_PointA, m_PointB, m_AnimationCurve.Evaluate(lRatio));
		
		if(m_CurrentTime >= m_Duration)
		{
			if(OnCollisionWall != null)
			{
				// The listener may return this FX to the pool; OnEnterPool then disables the
				// collider too, and removing a handler twice is harmless.
				OnCollisionWall(this);
			}
			
			EnableCollider(false);
			m_IsUpdating = false;
		}
	}
	
	private void EnableCollider(bool a_IsEnable)
	{
		m_CollisionSampler.enabled = a_IsEnable;
		m_CollisionCollider.enabled = a_IsEnable;
		
		if(a_IsEnable)
		{
			m_CollisionSampler.OnCollisionStart += OnCollisionStart;
		}
		else
		{
			m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
		}
	}
	
	private void OnCollisionStart(GameObject a_Enemy)
	{
		CharacterController lCharaController = a_Enemy.GetComponent<CharacterController>();
		
		if(lCharaController != null && lCharaController.IsTargetable())
		{
			if(OnCollisionEnemy != null)
			{
				OnCollisionEnemy(lCharaController, this);
			}
			
			// Disabling here stops a second character from triggering a second hit in the same
			// flight.
			EnableCollider(false);
			m_IsUpdating = false;
		}
	}

	public void OnEnterPool()
	{
		m_IsUpdating = false;
		EnableCollider(false);
	}
	
	/// <summary>
	/// A projectile taken from the pool stays idle with its collider off until Init runs.
	/// </summary>
	public void OnExitPool()
	{
		m_IsUpdating = false;
		EnableCollider(false);
	}
}
