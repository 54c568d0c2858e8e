/*
 * Moves a pooled object along a spiral around a center point. Init stores the path settings and
 * starts ForwardLoop. ForwardLoop sweeps outward from the center to the maximum distance while
 * turning through the revolution angle, then starts GoBackLoop. GoBackLoop retraces the same
 * angles inward to the center. Each leg takes half the duration. Collision is switched on when the
 * outward sweep starts, and switched off on leaving and on entering the pool. Only x and z follow
 * the spiral; y keeps the center's height.
 */
using BelmeZa;
using UnityEngine;
using System.Collections;

public class LightBehaviorBeam : UnityBehaviour, IPoolableObject
{
	public CollisionSampler m_CollisionSampler;

	public CapsuleCollider m_CollisionCollider;

	private Coroutine m_ForwardLoop;

	private Coroutine m_GoBackLoop;

	private Vector3 m_Center;

	private float m_RevolutionDuration;

	private float m_MaxDistance;

	private float m_StartingAngle;

	private float m_RevolutionAngle;

	/// <summary>
	/// The fields must be set before the loop starts, because ForwardLoop reads them on its first
	/// frame.
	/// </summary>
	public void Init( float a_RevolutionDuration,
	                  float a_MaxDistance,
	                  Vector3 a_Center,
	                  float a_StartingAngle,
	                  float a_RevolutionAngle )
	{
		m_RevolutionDuration = a_RevolutionDuration;
		m_MaxDistance = a_MaxDistance;
		m_Center = a_Center;
		m_StartingAngle = a_StartingAngle;
		m_RevolutionAngle = a_RevolutionAngle;

		// Stops an outward sweep that is already running, so a re-initialised beam starts its path
		// from the center.
		if ( m_ForwardLoop != null )
		{
			StopCoroutine(m_ForwardLoop);
			m_ForwardLoop = null;
		}
		
		m_ForwardLoop = StartCoroutine("ForwardLoop");
	}
	
	private IEnumerator ForwardLoop()
	{
		EnableCollision(true);
		
		Vector3 newPos = m_Center;
		float time = 0.0f;
		// Each leg gets half the revolution duration: a duration of 4 gives 2 seconds out and 2
		// seconds back.
		float neededTime = m_RevolutionDuration * 0.5f;
		float ratio = 0.0f;
		
		float currentAngle = m_StartingAngle;
		float endingAngle = m_StartingAngle + m_RevolutionAngle;
		float currentDistance = 0.0f;

		while ( time < neededTime )
		{
			time += Time.deltaTime;
			
			// On the last frame time can pass neededTime, so ratio can go above 1. Mathf.Lerp
			// clamps it, so the beam ends exactly on the endpoint.
			ratio = time / neededTime;
			
			currentAngle = Mathf.Lerp(m_StartingAngle, endingAngle, ratio);
			
			currentDistance = Mathf.Lerp(0.0f, m_MaxDistance, ratio);
			
			// Polar to XZ: at angle 90 and distance 10, x stays at center.x and z becomes center.z
			// + 10. The % 360 does not change cos or sin.
			newPos.x = Mathf.Cos(currentAngle % 360 * Mathf.Deg2Rad) * currentDistance + m_Center.x;
			
			newPos.z = Mathf.Sin(currentAngle % 360 * Mathf.Deg2Rad) * currentDistance + m_Center.z;
			
			transform.position = newPos;

			yield return null;
		}
		
		// The return leg starts only after the outward leg has finished, so the two loops run one
		// after the other.
		if ( m_GoBackLoop != null )
		{
			StopCoroutine(m_GoBackLoop);
			m_GoBackLoop = null;
		}
		m_GoBackLoop = StartCoroutine("GoBackLoop");
	}
	
	private IEnumerator GoBackLoop()
	{
		Vector3 newPos = m_Center;
		float time = 0.0f;
		float neededTime = m_RevolutionDuration * 0.5f;
		float ratio = 0.0f;
		
		float currentAngle = 0.0f;
		float endingAngle = m_StartingAngle;
		float currentDistance = m_MaxDistance;
		
		while ( time < neededTime )
		{
			time += Time.deltaTime;
			
			ratio = time / neededTime;
			
			// Runs the outward angles in reverse, from start plus revolution back to start, while
			// the distance shrinks from max to zero.
			currentAngle = Mathf.Lerp(m_StartingAngle + m_RevolutionAngle, endingAngle, ratio);
			
			currentDistance = Mathf.Lerp(m_MaxDistance, 0.0f, ratio);
			
			newPos.x = Mathf.Cos(currentAngle % 360 * Mathf.Deg2Rad) * currentDistance + m_Center.x;
			
			newPos.z = Mathf.Sin(currentAngle % 360 * Mathf.Deg2Rad) * currentDistance + m_Center.z;
			
			transform.position = newPos;
			
			yield return null;
		}
	}

	/// <summary>
	/// The sampler and the capsule are always toggled together.
	/// </summary>
	private void EnableCollision( bool a_IsEnabled )
	{
		m_CollisionSampler.enabled = a_IsEnabled;
		
		m_CollisionCollider.enabled = a_IsEnabled;
	}

	public void OnExitPool()
	{
		EnableCollision(false);
	}

	/// <summary>
	/// Stops both legs before the beam goes back into the pool, so a pooled beam does not keep
	/// moving.
	/// </summary>
	public void OnEnterPool()
	{
		if ( m_ForwardLoop != null )
		{
			StopCoroutine(m_ForwardLoop);
			m_ForwardLoop = null;
		}
		
		if ( m_GoBackLoop != null )
		{
			StopCoroutine(m_GoBackLoop);
			m_GoBackLoop = null;
		}

		EnableCollision(false);
	}
}
