/*
 * A falling gift that reports its own landing and its first contacts to whoever subscribes. Init
 * lifts the gift and turns on collision, and Drop moves it down each physics step until the next
 * step would reach y = 0. A touch from the collision sampler during the fall also counts as
 * landing. OnFallingEnd fires at most once per drop, and then a knight or enemy event is raised
 * for a character that was touched. Leaving the pool disables collision until Init runs; entering
 * it stops the fall and unsubscribes the sampler.
 */
using System;
using System.Collections;
using UnityEngine;
using BelmeZa;

public class ReindeerProjectile : UnityBehaviour, IPoolableObject
{
	public Action<ReindeerProjectile> OnFallingEnd;
	public Action<ReindeerProjectile> OnKnightCollision;
	public Action<ReindeerProjectile> OnEnemyCollision;
	public FXReference m_FXReference;
	public CollisionSampler m_CollisionSampler;
	public Collider m_Collider;

	private PlayingFX m_Fx;
	private float m_DropSpeed;
	private bool m_IsDropped;

	public PlayingFX Fx
	{
		get{ return m_Fx; }
	}

	public bool IsDropped
	{
		get{ return m_IsDropped; }
	}

	/// <summary>
	/// The drop speed is in units per second along the negative transform.up.
	/// </summary>
	public void Init(PlayingFX a_Fx, float a_YOffset, float a_DropSpeed)
	{
		transform.position = new Vector3(transform.position.x, transform.position.y + a_YOffset, transform.position.z);
		m_Fx = a_Fx;
		m_DropSpeed = a_DropSpeed;
		m_IsDropped = false;

		EnableCollision(true);
		// This subscription stays until OnEnterPool removes it, so the gift is expected to go back
		// through the pool before it is initialised again.
		m_CollisionSampler.OnCollisionStart += OnCollisionSamplerEnter;
	}

	private void OnCollisionSamplerEnter(GameObject a_GO)
	{
		// A first contact while still falling counts as landing. Setting m_IsDropped also ends the
		// Dropping loop on its next check.
		if(!m_IsDropped)
		{
			if(OnFallingEnd != null) OnFallingEnd(this);
			m_IsDropped = true;
		}

		// Objects without a CharacterController only end the fall.
		CharacterController character = a_GO.GetComponent<CharacterController>();
		if(character == null)
		{
			return;
		}

		if(character.IsKnight())
        {
			if(OnKnightCollision != null) OnKnightCollision(this);
        }
        else
        {
			if(OnEnemyCollision != null) OnEnemyCollision(this);
        }
	}

	public void Drop()
	{
		StopCoroutine("Dropping");
		StartCoroutine("Dropping");
	}

	private IEnumerator Dropping()
	{
		WaitForFixedUpdate fps = new WaitForFixedUpdate();
		while(!m_IsDropped)
		{
			// The next position is computed first, so the gift stops just above the ground instead
			// of sinking below y = 0.
			Vector3 projection = transform.position + transform.up * -m_DropSpeed * Time.fixedDeltaTime;
			if(projection.y <= 0.0f)
			{
				// The guard keeps OnFallingEnd from firing a second time if a collision already
				// marked the gift as landed.
				if(!m_IsDropped && OnFallingEnd != null) OnFallingEnd(this);
				m_IsDropped = true;
				yield break;
			}
			else
			{
				transform.position = projection;
				yield return fps;
			}
		}
	}

	private void EnableCollision(bool a_IsEnable)
	{
		m_CollisionSampler.enabled = a_IsEnable;
		m_Collider.enabled = a_IsEnable;
	}

    public void OnExitPool()
    {
		m_IsDropped = false;
		EnableCollision(false);
	}

    public void OnEnterPool()
    {
		StopAllCoroutines();
		m_CollisionSampler.OnCollisionStart -= OnCollisionSamplerEnter;
		EnableCollision(false);
	}
}
