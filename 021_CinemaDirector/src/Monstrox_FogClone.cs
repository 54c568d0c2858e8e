/*
 * An invincible Monstrox clone. SetDestination sends it toward a point with a temporary speed
 * boost. On arrival it snaps into place, stops and removes the boost. Its tornado animation event
 * reports the tornado handle's position to the m_FogClonesTornado listener.
 */
using BelmeZa;
using System;
using UnityEngine;

public class Monstrox_FogClone : EnemyController
{
	private const float MONSTROX_CLONE_MOVE_SPEED = 10.0f;
	public System.Action<Vector3> m_FogClonesTornado;
	
	protected MonstroxVisualReference m_VisualReference;
	
	private Vector3 m_Destination = Vector3.zero;

	protected override void Start()
	{
		// Set before base.Start so the clone is invincible from its first frame.
		IsInvincible = true;
		m_VisualReference = GetComponent<MonstroxVisualReference>();
		base.Start();
	}
	
	protected override void CancelAttackForCutscene()
	{
		
	}
	
	public void SetDestination(Vector3 aPosition)
	{
		m_Destination = aPosition;
		// The boost is added here and removed with the opposite sign on arrival, so each
		// SetDestination must be matched by one arrival.
		ChangeMoveSpeed(MONSTROX_CLONE_MOVE_SPEED, false);
	}
	
	protected override void Update()
	{
		// Vector3.zero means "no destination", so a clone sent to the exact origin would never
		// move.
		if (m_Destination != Vector3.zero)
		{
			VisualTransform.forward = Vector3.forward;
			
			if (UpdateMoveTo())
			{
				// Snapping to the exact point and clearing the rigidbody velocity stops any drift
				// left from MoveTowards.
				transform.position = m_Destination;
				GetComponent<Rigidbody>().velocity = Vector3.zero;
				m_Destination = Vector3.zero;
				ChangeMoveSpeed(-MONSTROX_CLONE_MOVE_SPEED, false);
			}
		}
		
		base.Update();
	}
	
	private bool UpdateMoveTo()
	{
		// Arrival is either MoveTowards reporting it is done or being within 0.25 units, compared
		// as squared distances (under 0.0625).
		return MoveTowards(m_Destination, false, false) || IsInRange(m_Destination, 0.25f);
	}
	
	private bool IsInRange(Vector3 aTarget, float aDistanceTreshold)
	{
		float distance = Vector3.SqrMagnitude(transform.position - aTarget);
		return distance < aDistanceTreshold * aDistanceTreshold;
	}

	private void OnFogClonesTornadoAnimEvent()
	{
		if (m_FogClonesTornado != null)
		{
			m_FogClonesTornado(m_VisualReference.m_TornadoHandle.position);
		}
	}	
	
	public void SetAnimatorTrigger(string aTrigger)
	{
		mAnimator.SetTrigger(aTrigger);
	}

	/// <summary>
	/// Left empty, so a clone's death drops no memory bit.
	/// </summary>
	protected override void SpawnMemoryBitOnDeath()
	{
	}
}
