/*
 * Moves one burst projectile in a straight line and ends it on the first targetable hit or on
 * leaving the arena. Init stores the movement and hit values, and CreateTargetHelper arms the
 * projectile. Update then ramps speed along the curve and moves in sub-steps that refresh targets.
 * Either ending calls OnMovingEnd with whether the projectile left the arena and drops the
 * TargetHelper, after which Update does nothing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BelmeZa;

public class ToolBehaviorProjectile : UnityBehaviour, IPoolableObject
{
	public PlayingFX Fx
	{
		get
		{
			return this.m_Fx;
		}
	}

	public void Init(float a_Speed, float a_AccelerationTime, float a_Radius, PlayingFX a_Fx, Vector3 a_Dir, HitData a_HitData, AnimationCurve a_AnimationCurve)
	{
		this.m_Speed = a_Speed;
		this.m_AccelerationTime = a_AccelerationTime;
		this.m_Radius = a_Radius;
		this.m_Fx = a_Fx;
		this.m_Dir = a_Dir;
		this.m_HitData = a_HitData;
		this.m_AnimationCurve = a_AnimationCurve;
	}

	private void Update()
	{
		if (this.m_TargetHelper == null)
		{
			return;
		}
		if (!MonoSingleton<CombatManager>.Instance.IsPositionInsideArena(base.transform.position))
		{
			if (this.OnMovingEnd != null)
			{
				this.OnMovingEnd(this, true);
			}
			this.DeleteTargetHelper();
			return;
		}
		this.m_CurrentTime += Time.deltaTime;
		// Before m_AccelerationTime is reached, speed is the curve at normalized time times full
		// speed. For example, with 0.5 s acceleration and 0.25 s elapsed, speed is curve(0.5) x
		// 30.
		float speed = (this.m_CurrentTime >= this.m_AccelerationTime) ? this.m_Speed : (this.m_AnimationCurve.Evaluate(this.m_CurrentTime / this.m_AccelerationTime) * this.m_Speed);
		this.Move(speed);
	}

	private void Move(float a_Speed)
	{
		// The frame's travel is split into four sub-steps with a target refresh after each, so a
		// fast projectile checks for enemies along its whole path. At speed 30 and 0.02 s, that is
		// 0.15 units per step and 0.6 in total.
		Vector3 step = this.m_Dir * (a_Speed / COLLISION_DETECTION_COUNT);
		for (int i = 0; i < COLLISION_DETECTION_COUNT; i++)
		{
			base.transform.position += step * Time.deltaTime;
			// A hit in an earlier sub-step clears the helper; the remaining sub-steps still move
			// the projectile but no longer look for targets.
			if (this.m_TargetHelper != null)
			{
				this.m_TargetHelper.UpdateTargets();
			}
		}
	}

	public void CreateTargetHelper()
	{
		this.m_CurrentTime = 0f;
		this.m_TargetHelper = new TargetHelper();
		this.m_TargetHelper.OnCharacterAdded = new Action<CharacterController>(this.OnCharacterAdded);
		this.m_TargetHelper.RefreshTargetRule = new Func<List<CharacterController>>(this.RefreshTargetRule);
	}

	public void DeleteTargetHelper()
	{
		if (this.m_TargetHelper != null)
		{
			this.m_TargetHelper.OnCharacterAdded = null;
			this.m_TargetHelper.RefreshTargetRule = null;
			this.m_TargetHelper.ClearTargets();
			this.m_TargetHelper = null;
		}
	}

	private void OnCharacterAdded(CharacterController aCharacter)
	{
		if (!aCharacter.IsTargetable())
		{
			return;
		}
		aCharacter.ReceiveHit(this.m_HitData);
		if (this.OnMovingEnd != null)
		{
			this.OnMovingEnd(this, false);
		}
		this.DeleteTargetHelper();
	}

	private List<CharacterController> RefreshTargetRule()
	{
		return CombatEnemyUtil.FindEnemiesInRange(base.transform.position, this.m_Radius);
	}

	public void OnExitPool()
	{
		this.m_TargetHelper = null;
	}

	public void OnEnterPool()
	{
		this.DeleteTargetHelper();
	}

	private const int COLLISION_DETECTION_COUNT = 4;

	public Action<ToolBehaviorProjectile, bool> OnMovingEnd;

	public FXReference m_FxReference;

	private float m_CurrentTime;

	private float m_Speed;

	private float m_AccelerationTime;

	private float m_Radius;

	private Vector3 m_Dir;

	private HitData m_HitData;

	private TargetHelper m_TargetHelper;

	private AnimationCurve m_AnimationCurve;

	private PlayingFX m_Fx;
}
