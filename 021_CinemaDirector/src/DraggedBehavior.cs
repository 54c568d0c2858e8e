/*
 * Pulls a character toward a source transform while a drag lasts. On entry the rigidbody becomes
 * kinematic, with no gravity or collisions, and a random speed is picked. Each update moves the
 * character by that speed, scaled by a curve over the elapsed fraction. OnBehaviorDone restores
 * the physics settings.
 */
using System;
using UnityEngine;
using BelmeZa;

public class DraggedBehavior : CrowdControledBehaviour
{
	private Params m_Params;
	private Rigidbody m_Body;
	private float m_TargetSpeed;
	private float m_StartTime;

	public override void OnEnter(object[] aParams)
	{
		base.OnEnter(aParams);

		m_Params = aParams[0] as Params;

		// The remaining time at entry is the full span that later progress is measured against.
		m_StartTime = m_Params.GetDragRemainingTime();

		m_Body = GetComponent<Rigidbody>();
		m_Body.useGravity = false;
		m_Body.isKinematic = true;
		m_Body.detectCollisions = false;
		m_TargetSpeed = UnityEngine.Random.Range(m_Params.m_DragSpeedMin, m_Params.m_DragSpeedMax);
	}

	public override void
		OnUpdate()
	{
		// t is the elapsed fraction: starting at 4 s remaining and now at 1 s gives (4 - 1) / 4 =
		// 0.75.
		float t = (m_StartTime - m_Params.GetDragRemainingTime()) / m_StartTime;
		transform.position = Vector3.MoveTowards(transform.position,
												m_Params.m_DragSource.position,
												m_TargetSpeed * m_Params.m_DragSpeedAcceleration.Evaluate(t) * Time.deltaTime);
	}

	protected override void
		OnBehaviorDone()
	{
		if (m_Body != null)
		{
			m_Body.useGravity = true;
			m_Body.isKinematic = false;
			m_Body.detectCollisions = true;
		}
		m_Params = null;

		base.OnBehaviorDone();
	}

	[Serializable]
	public class
		Params
	{
		[HideInInspector]
		public	Transform				m_DragSource;
		[HideInInspector]
		public	Func<float>				GetDragRemainingTime;
		public	AnimationCurve			m_DragSpeedAcceleration;
		public	float					m_DragSpeedMin = 1f;
		public	float					m_DragSpeedMax = 5f;

		public Params()
		{}

		public	Params(Params aOther)
		{
			m_DragSource = aOther.m_DragSource;
			GetDragRemainingTime = aOther.GetDragRemainingTime;
			m_DragSpeedMin = aOther.m_DragSpeedMin;
			m_DragSpeedMax = aOther.m_DragSpeedMax;
			m_DragSpeedAcceleration = aOther.m_DragSpeedAcceleration;
		}
	}
}
