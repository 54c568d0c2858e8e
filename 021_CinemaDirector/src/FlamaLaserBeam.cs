/*
 * Draws a pooled laser beam. Init places the base at the given point, resets the tip and runs two
 * coroutines side by side. TraceLaser pushes the tip forward until it has moved LINE_LENGTH units,
 * then hides the line. DelayHit waits m_HitDelay seconds, then enables collision and subscribes
 * OnHit, so the beam deals damage only after that delay. OnEnterPool undoes the subscription.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlamaLaserBeam : MonoBehaviour, IPoolableObject
{
	private const float LINE_LENGTH = 4f;
	
	public CollisionSampler m_CollisionSampler;
	
	public LineRenderer m_Laser;
	
	public GameObject m_Base;
	
	public GameObject m_Tip;
	
	private CharacterController m_Thrower;
	
	private int m_Damage;
	
	private Vector3 m_BasePosition;
	
	private float m_BeamSpeed;
	
	private float m_HitDelay;
	
	public void Init(CharacterController aThrower, int aDamage, Vector3 aBasePosition, float aBeamSpeed, float aHitDelay)
	{
		m_Thrower = aThrower;
		m_Damage = aDamage;
		m_BasePosition = aBasePosition;
		m_BeamSpeed = aBeamSpeed;
		m_HitDelay = aHitDelay;
		m_Base.transform.position = m_BasePosition;
		// Resets the tip to its parent's origin so each reuse traces the beam from the start.
		m_Tip.transform.localPosition = Vector3.zero;
		StartCoroutine(TraceLaser());
		StartCoroutine(DelayHit());
		m_Laser.enabled = true;
	}
	
	public void OnEnterPool()
	{
		m_CollisionSampler.enabled = false;
		m_CollisionSampler.OnCollisionStart -= OnHit;
	}
	
	/// <summary>
	/// Leaves this empty because collision is armed only by DelayHit once the delay has passed.
	/// </summary>
	public void OnExitPool()
	{
	}
	
	private void OnHit(GameObject aOther)
	{
		HitableObject hitable = aOther.GetComponent<HitableObject>();
		if (hitable != null)
		{
			hitable.ReceiveHit(new HitData(m_Damage, m_Thrower));
		}
	}
	
	public void Kill()
	{
		// Stops the coroutines before pooling so a pending DelayHit cannot subscribe OnHit on a
		// pooled beam.
		StopAllCoroutines();
		PlayingFX playingFX = GetComponent<PlayingFX>();
		if (playingFX != null)
		{
			playingFX.AddToPool();
			playingFX = null;
		}
	}
	
	private IEnumerator TraceLaser()
	{
		float dist = 0f;
		while (dist < LINE_LENGTH)
		{
			// For example, at a beam speed of 4 the tip covers the 4 units in about one second.
			float delta = m_BeamSpeed * Time.deltaTime;
			m_Tip.transform.position += delta * base.transform.forward;
			dist += delta;
			yield return null;
		}
		m_Laser.enabled = false;
		yield break;
	}
	
	private IEnumerator DelayHit()
	{
		yield return new WaitForSeconds(m_HitDelay);
		m_CollisionSampler.enabled = true;
		m_CollisionSampler.OnCollisionStart += OnHit;
		yield break;
	}
}
