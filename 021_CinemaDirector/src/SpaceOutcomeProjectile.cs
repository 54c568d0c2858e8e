/*
 * Times a pooled projectile's fall and reports its landing through OnCollisionCallback once the
 * set duration has passed. Init casts a ray from the child FX toward the root against the enemy
 * layer. A hit moves the root to the hit point and hides the crack child; a miss shows the crack.
 * Pool entry stops any fall still running.
 */
using BelmeZa;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpaceOutcomeProjectile : UnityBehaviour, IPoolableObject 
{
	private const float RAYCAST_MAX_DISTANCE = 500f;
	public Action<SpaceOutcomeProjectile> OnCollisionCallback;
	public FXReference m_FxReference;
	public int m_CrackIndex;
	public Collider m_PositionCollider;
	[HideInInspector]
	public PlayingFX m_Fx;
	private float m_Duration = 0.0f;
	private Coroutine m_Fall = null;

	public void Init(float a_Duration, PlayingFX a_Fx)
	{
		m_Duration = a_Duration;
		m_Fx = a_Fx;
		// Direction from the child FX toward the root, so the ray follows the fall's path.
		Vector3 lDirection = (transform.position - m_FxReference.ChildFx.transform.position).normalized;
		RaycastHit lRaycastHit;
		bool lLanded = Physics.Raycast(m_FxReference.ChildFx.transform.position, lDirection, out lRaycastHit, RAYCAST_MAX_DISTANCE, 1 << LayerConstants.ENEMY);
		m_FxReference.GetSpecificChild(m_CrackIndex).SetActive(!lLanded);
		
		if(lLanded)
		{
			transform.position = lRaycastHit.point;
		}
		
		StopFall();
		// Any earlier fall is stopped first, so a reused projectile runs only one timer.
		m_Fall = StartCoroutine(Fall());
	}

	public void StopFall()
	{
		if(m_Fall != null)
		{
			StopCoroutine(m_Fall);
			m_Fall = null;
		}
	}

	private IEnumerator Fall()
	{
		float lTimer = 0;
		
		while(lTimer < m_Duration)
		{
			lTimer += Time.deltaTime;
			yield return null;
		}

		// The callback is null once the owner has unsubscribed, and then the fall ends silently.
		if(OnCollisionCallback != null)
		{
			OnCollisionCallback(this);
		}
	}
	
	public void OnEnterPool()
	{
		StopFall();
	}
	
	public void OnExitPool()
	{}
}
