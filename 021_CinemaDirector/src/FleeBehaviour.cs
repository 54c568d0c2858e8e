/*
 * Makes an enemy run from the caster until it is out of range or the duration ends. Entry reads
 * FleeParams, attaches an optional trail FX and sound, forces the running animation and freezes
 * tilt. Each update counts the timers down, asks the enemy for a direction away from the target
 * and walls, and steps along it. OnBehaviorDone clears the target, pools the trail and restores
 * the earlier running flag.
 */
using UnityEngine;
using BelmeZa;
public class FleeBehaviour : CrowdControledBehaviour
{
	private Rigidbody m_Body;
	private	Animator	m_Animator;
	private Vector3		m_FleeDirection;
	private EnemyController m_Enemy;

	private GameObject m_Target;

	private PlayingFX m_TrailFX;
	private string m_SFX;

	private float m_IgnoreKnightCountdown;
	private float m_AvoidingObstacleCountdown;

	private float m_FleeRange;
	private float m_FleeCurrentTimer;
	bool		m_InitIsRunning;
	

	public override void OnEnter(object[] aParams)
	{
		base.OnEnter(aParams);

		// FleeParams derives from CrowdControlParams, so the base call above has already taken its
		// pool name and icon.
		FleeParams fleeParams = aParams[0] as FleeParams;

		m_Target = fleeParams.m_CasterGO;
		m_FleeCurrentTimer = fleeParams.m_Duration;
		m_FleeRange = fleeParams.m_FleeRange;

		BelmeZa.RData trail = fleeParams.m_TrailFX;

		if (!string.IsNullOrEmpty(fleeParams.m_SFX))
		{
			m_SFX = fleeParams.m_SFX;
		}

		if (!BelmeZa.RData.IsNullOrEmpty(trail))
		{
			m_TrailFX = MonoSingleton<FXManager>.Instance.PlayFX(trail, m_Character.VisualReference.HitFXParent.position,
			Vector3.zero, m_FleeCurrentTimer, "Power", m_FleeCurrentTimer, false, false);

			m_TrailFX.transform.SetParent(fleeParams.m_TrailParent != null ? fleeParams.m_TrailParent : m_Character.transform);

			m_TrailFX.SetFxColor(fleeParams.m_TrailColors != null ? fleeParams.m_TrailColors : null);
		}

		if (!string.IsNullOrEmpty(m_SFX))
		{
			MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_SFX, m_Character.Position, 0, 500);
		}

		m_Enemy = m_Character as EnemyController;
		m_Animator = GetComponent<Animator>();
		m_Body = GetComponent<Rigidbody>();

		// The earlier running flag is saved so OnBehaviorDone can put it back instead of forcing
		// it off.
		m_InitIsRunning = m_Animator.GetBool("IsRunning");
		m_Animator.SetBool("IsRunning", true);

		m_IgnoreKnightCountdown = 0f;
		m_AvoidingObstacleCountdown = 0f;

		m_Body.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
	}

	public override void
		OnUpdate()
	{
		// A null target also means the behaviour has finished, since OnBehaviorDone clears it, so
		// later updates do nothing.
		if (m_Target == null)
		{
			return;
		}

		// For example, with a range of 10, a target 10.2 units away ends the flee even with time
		// left.
		if (Vector3.Distance(m_Target.transform.position, transform.position) >= m_FleeRange
			|| m_FleeCurrentTimer < 0f)
		{
			OnBehaviorDone();
			return;
		}

		var delta = Time.deltaTime;
		m_FleeCurrentTimer -= delta;
		m_IgnoreKnightCountdown -= delta;
		m_AvoidingObstacleCountdown -= delta;

		if (m_IgnoreKnightCountdown > 0)
		{
			if (Vector3.Distance(transform.position, m_Enemy.GetScreenCenterPos()) < 1f)
			{
				m_IgnoreKnightCountdown = 0;
			}
		}

		// While either countdown is above zero the previous flee direction is kept; both start at
		// zero on entry.
		if (m_IgnoreKnightCountdown <= 0 && m_AvoidingObstacleCountdown <= 0)
		{
			m_Enemy.AvoidTargetAndWalls(m_Target.transform);
			m_FleeDirection = m_Enemy.FleeDirection;
		}

		m_Enemy.MoveTowards(transform.position + m_FleeDirection, false, true);
	}

	protected override void
		OnBehaviorDone()
	{
		m_Target = null;

		if (m_TrailFX != null)
		{
			m_TrailFX.AddToPool();
			m_TrailFX = null;
		}

		m_Animator.SetBool("IsRunning", m_InitIsRunning);

		m_Character.GoIdle();
		base.OnBehaviorDone();
	}
}

public class
	FleeParams : CrowdControlParams
{
	public	GameObject				m_CasterGO;
	public	BelmeZa.RData		m_TrailFX;
	public	Transform				m_TrailParent;
	public	System.Collections.Generic.List<FXColor> m_TrailColors;
	public	float					m_FleeRange;
	public	string					m_SFX;
}
