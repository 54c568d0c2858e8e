/*
 * Moves one outcome projectile at constant speed and damages each targetable character its
 * TargetHelper reports, without stopping on hits. Update does nothing until CreateTargetHelper
 * arms the projectile. On leaving the arena it calls OnMovingEnd and drops the helper, which stops
 * all further movement.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BelmeZa;

public class ToolOutcomeProjectile : UnityBehaviour, IPoolableObject
{
	public PlayingFX Fx
	{
		get
		{
			return this.m_Fx;
		}
	}

	public void Init(float a_Speed, float a_Radius, PlayingFX a_Fx, Vector3 a_Dir, HitData a_HitData)
	{
		this.m_Speed = a_Speed;
		this.m_Radius = a_Radius;
		this.m_Fx = a_Fx;
		this.m_Dir = a_Dir;
		this.m_HitData = a_HitData;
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
				this.OnMovingEnd(this);
			}
			this.DeleteTargetHelper();
			return;
		}
		// Each frame's travel is split into two sub-steps with a target refresh after each. At
		// speed 20 and 0.02 s, that is 0.2 units per step and 0.4 in total.
		Vector3 step = this.m_Dir * (this.m_Speed / COLLISION_DETECTION_COUNT);
		for (int i = 0; i < COLLISION_DETECTION_COUNT; i++)
		{
			base.transform.position += step * Time.deltaTime;
			this.m_TargetHelper.UpdateTargets();
		}
	}

	public void CreateTargetHelper()
	{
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
	}

	private List<CharacterController> RefreshTargetRule()
	{
		return CombatEnemyUtil.FindEnemiesInRange(base.transform.position, this.m_Radius);
	}

	/// <summary>
	/// A projectile taken from the pool starts without a helper, so it stays still until
	/// CreateTargetHelper is called.
	/// </summary>
	public void OnExitPool()
	{
		this.m_TargetHelper = null;
	}

	public void OnEnterPool()
	{
		this.DeleteTargetHelper();
	}

	private const int COLLISION_DETECTION_COUNT = 2;

	public Action<ToolOutcomeProjectile> OnMovingEnd;

	public FXReference m_FxReference;

	private float m_Speed;

	private float m_Radius;

	private Vector3 m_Dir;

	private HitData m_HitData;

	private TargetHelper m_TargetHelper;

	private PlayingFX m_Fx;
}
