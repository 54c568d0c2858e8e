using BelmeZa;
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(MechCooldown))]
public class PlayerMechController : PlayerKnightController
{
	//Constant variable for dash
	private const float FLICK_TIME = 0.3f;
	private const int DASH_SAMPLE_FRAME = 5;
	private const int DASH_SAMPLE_MIN_DISTANCE = 1;
	private const int CAMERA_FOLLOW_DASH_SPEED = 30;
	private const float FAIL_SAFE_STOP_DASH = 2.0f;
	
	private float FailSafeTime = 0.0f;
	
	private Vector3 m_DashVelocity;
	private Vector3 m_DashStartPos;
	private Vector3 m_LastDashSamplePos;
	private int m_DashSampleFrameCount;
		
	private MechController m_MechController;
	private MechData m_Data;
	
	private Vector2 m_SwipeStartPos;
	private Vector2 m_SwipeEndPos;
	private float m_SwipeStartTime;
	private float m_SwipeEndTime;
	private float m_FakeDashDist = -1;
	private PlayingFX m_DashTrail;	
	
	#region Unity Events
	
	protected override void Awake()
	{
		base.Awake();
		mKnightController = this.GetComponent<MechController>() as KnightController;
		m_MechController = mKnightController as MechController;
		m_Data = m_MechController.GetMechData();
		//Setup Variables for Shield Block
		m_EnemyTouchAcceptance = 1.2f;
	}	
	
	/// <summary>
	/// Dash handlers must be attached before the base enables, so the dash state has its callbacks.
	/// </summary>
	protected override void OnEnable()
	{
		//Dash attaches
		mKnightController.AttachToStateMachine(MECH_STATE.DASH,StateMachineGame.TypeActionState.OnEnter, OnEnterDash);
		mKnightController.AttachToStateMachine(MECH_STATE.DASH, StateMachineGame.TypeActionState.FixedUpdate, OnUpdateDash);
		mKnightController.AttachToStateMachine(MECH_STATE.DASH, StateMachineGame.TypeActionState.OnExit, OnExitDash);
		base.OnEnable();
	}
	
	protected override void OnDisable()
	{
		mKnightController.DetachFromStateMachine(MECH_STATE.DASH, StateMachineGame.TypeActionState.OnEnter, OnEnterDash);
		mKnightController.DetachFromStateMachine(MECH_STATE.DASH, StateMachineGame.TypeActionState.FixedUpdate, OnUpdateDash);
		mKnightController.DetachFromStateMachine(MECH_STATE.DASH, StateMachineGame.TypeActionState.OnExit, OnExitDash);
		base.OnDisable();
	}
	
	//Own MouseDown method for Swiping
	public override void MouseDown(Vector2 aPos)
	{
		m_SwipeStartPos = aPos;
		m_SwipeStartTime = Time.time;
		base.MouseDown(aPos);
	}
	
	//Own MouseUp method for Swiping
	public override void OnGameplayMouseUp(Vector2 aPos)
	{
		if (m_MechController == null ||!m_MechController.IsListeningInput)
			return;
		mMouseIsDown = false;
		mMousePos = aPos;
		
		// The end position is read from Input.mousePosition, not from aPos.
		m_SwipeEndPos = Input.mousePosition;
		m_SwipeEndTime = Time.time;
		CheckSwipeFlick();
		
		if ((mKnightController.CompareState(CHARACTER_STATE.IDLE) || mKnightController.CompareState(CHARACTER_STATE.MOVE)))
		{
			InteractAtScreenPos(mMousePos, false);
		}	
	}
	
	protected override void StartCharge()
	{
		base.StartCharge();
	}
	
	//Used to check whether aswing going to flick and dash
	private void CheckSwipeFlick()
	{
		if(Mathf.Abs(m_SwipeStartPos.x - m_SwipeEndPos.x) > m_MechController.GetMechData().m_FlickNeeded
		|| Mathf.Abs(m_SwipeStartPos.y - m_SwipeEndPos.y) > m_MechController.GetMechData().m_FlickNeeded)
		{
			//swipe time less than max time
			if((m_SwipeEndTime - m_SwipeStartTime) <= FLICK_TIME)
			{
				// The swipe must travel more than m_FlickNeeded on one axis within FLICK_TIME
				// seconds.
				VerifyDashCondition();
			}			                            
		}
	}
	#endregion Unity Events
	
	#region Public Methods
	private void VerifyDashCondition()
	{
		//verify whethe the mech ready to go into dash, i.e it is in idle state or move state or attack (attack for Ice Mech)
		bool canDash = m_MechController.CompareState(CHARACTER_STATE.IDLE)
			|| m_MechController.CompareState(CHARACTER_STATE.MOVE)
			|| m_MechController.CompareState(KNIGHT_STATE.ATTACK);
			
		// Dash needs an unlocked dash, except in arena battles.
		if(canDash && m_MechController.Cooldown.IsDashReady()
		   && (MonoSingleton<OnboardingManager>.Instance.IsDashUnlocked || MonoSingleton<CombatManager>.Instance.MissionData.BattleType == EBattleType.ARENA))
		{
			// Dash manual 
			m_MechController.EnterDashAnim();
			m_MechController.Cooldown.StartDashCooldown();
		}
	}
	
	private void OnEnterDash()
	{
		StartDashFx();
		
		// Mech and enemy layers ignore each other so the dash passes through enemies.
		Physics.IgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.ENEMY, true);
		this.gameObject.GetComponent<Rigidbody>().useGravity = false;
		
		m_MechController.IsUntouchable = true;

		// make the camera follow quicker
		MonoSingleton<CombatManager>.Instance.m_StartCamera.m_Pos.m_MoveMaxSpeed = CAMERA_FOLLOW_DASH_SPEED;
		
		var dir = Vector2.zero;
		var offset = 0f;
		//store direction and adjust rotation
		if (MonoSingleton<UnityScreenManagerGame>.Instance.CurrentLevel == EScene.TryPowerMech)
		{
			dir = (m_SwipeEndPos - m_SwipeStartPos);
		}
		else
		{
			// Outside the try-power level the swipe is reversed and rotated by the camera yaw
			// minus 180.
			dir = (m_SwipeStartPos - m_SwipeEndPos);
			offset = MonoSingleton<CombatManager>.Instance.GetCombatCamera.transform.localEulerAngles.y - 180f;
		}
		m_MechController.FreezeRotationY(false);
		Vector3 dir3 = new Vector3(dir.x, 0, dir.y);
		// LookAt takes a world point, so the direction is treated as a position.
		m_MechController.transform.LookAt(dir3);
		m_MechController.VisualTransform.LookAt(dir3);
		
		Vector3 modDir = new Vector3(m_MechController.transform.localEulerAngles.x, m_MechController.transform.localEulerAngles.y + offset, 0);
		m_MechController.transform.localEulerAngles = modDir;
		
		m_MechController.VisualReference.m_VisualParent.localEulerAngles = Vector3.zero;
		
		//movement
		m_DashVelocity = m_MechController.transform.forward * m_Data.m_DashForce;
		m_DashStartPos = m_MechController.transform.position;
		m_LastDashSamplePos = m_DashStartPos;
		m_DashSampleFrameCount = 0;
		
		FailSafeTime = 0.0f;
		
		m_MechController.OnEnterDash();
	}
	
	private void OnUpdateDash()
	{
		// Damps the velocity and returns to idle. The rest of this update still runs this frame.
		if (!ValidateDash())
		{
			m_DashVelocity *= 0.9f;
			m_MechController.GoIdle();
		}

		//HACK not sure if we need to do this, but just to ensure that character
		//always move heading to dashvelocity
		if (m_DashVelocity != Vector3.zero)
			m_MechController.transform.forward = m_DashVelocity;
		
		//notice how in comparison to player controlled knight, we move this character by force instead of adding
		this.GetComponent<Rigidbody>().velocity = m_DashVelocity;
		m_MechController.UpdateDash();

		// Failsafe: after 2 seconds OnExitDash is forced and repeats each step while the state
		// lasts.
		if(FailSafeTime < FAIL_SAFE_STOP_DASH)
		{
			FailSafeTime += Time.deltaTime;
		}
		else
		{
			//Stop Dash will always triggered after FAIL_SAFE_STOP_DASH, if the dash has not end
			OnExitDash();
		}
	}
	
	//Disable Ignore 
	private void OnExitDash()
	{
		m_MechController.IsUntouchable= false;
		//only need to toggle back this if exiting because mech reach end of dash, not the older current dash ends before we started
		Physics.IgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.ENEMY, false);
		m_MechController.GetAnimator().SetTrigger("DashOut");

		m_MechController.CallOnDashDone();

		StopDashFX();

		this.gameObject.GetComponent<Rigidbody>().useGravity = true;
		m_MechController.FreezeRotationY(true);

		//while in the Charging Combo Power, we can always move character to collect Power only, we cannot attack and special combat.
		//fun thing is the character will dash in Try Power Mech Stage after charging combo powers. 
		if(MonoSingleton<ComboPowerManager>.Instance.IsCasting)
		{
			m_MechController.IsListeningInput = false;
		}
	}
	
	public void OnDashOutAnimEvent()
	{
		PlayDashLandingFX();
		
		//Dashpush: push the enemy in landing
		List<CharacterController> nearCharactersFound = CombatEnemyUtil.GetEnemiesInRange(this.transform.position, m_Data.m_DashPushRange, null, 1 << 16);
		for (int i = 0; i < nearCharactersFound.Count; i++)
		{
			Vector3 knockDirection = nearCharactersFound[i].transform.position - this.transform.position;
			// The direction is not normalized, so the push depends on how KnockBack scales it.
			nearCharactersFound[i].KnockBack(knockDirection, m_Data.m_DashPushForce);
		}
	}
	
	private bool ValidateDash()
	{
		//need to calculate current dash distance
		float lCurrDashDist = Vector3.Distance(m_DashStartPos, m_MechController.transform.position);
		//Rules #1 based on max distance allowed
		if(m_FakeDashDist == -1 && lCurrDashDist >= m_Data.m_DashMaxDistance)
		{
			return false;
		}
		else if(m_FakeDashDist != -1 && lCurrDashDist >= m_FakeDashDist)
		{
			//reset if reach fake dist
			m_FakeDashDist = -1;
			return false;
		}
		
		//CHECK IF STUCK AND FORCE AN EXIT DASH
		m_DashSampleFrameCount++;
		// Every 5 fixed steps, a move of under 1 unit since the last sample counts as stuck and
		// ends the dash.
		if (m_DashSampleFrameCount >= DASH_SAMPLE_FRAME)
		{
			lCurrDashDist = Vector3.Distance(m_LastDashSamplePos, mKnightController.transform.position);
			
			if (lCurrDashDist < DASH_SAMPLE_MIN_DISTANCE)
			{
				return false;
			}
			else
			{
				m_LastDashSamplePos = mKnightController.transform.position;
				m_DashSampleFrameCount = 0;
			}
		}

		return true;
	}
	
	private void StartDashFx()
	{
		AudioManager.Instance.PlaySound("Mech_Rocketjump_SFX", this.transform, 1f, 0, 0);
		//FX
		FXManager.Instance.PlayFX(m_Data.m_DashActivateFX, this.transform.position, Vector3.zero, 0.5f, "CombatSpecific", -1f, false, false);
		
		Transform trTrail = mKnightController.KnightVisualRef.SpineBone;
		if (MonoSingleton<UnityScreenManagerGame>.Instance.CurrentLevel != EScene.TryPowerMech)
		{
			// The trail is parented to the spine bone so it follows the animated body. It is
			// skipped in the try-power level.
			m_DashTrail = FXManager.Instance.PlayFX(m_Data.m_DashTrailFX, trTrail.position, Vector3.zero, -1f, "CombatSpecific", -1f, false, false);
			m_DashTrail.gameObject.transform.SetParent(trTrail.gameObject.transform);
			m_DashTrail.gameObject.transform.localPosition = Vector3.zero;
			m_DashTrail.gameObject.transform.localRotation = Quaternion.identity;
		}
	}
	
	private void StopDashFX()
	{
		AudioManager.Instance.PlaySound("Mech_Rocketjump_Land_SFX", this.transform, 1f, 0, 0);
		if(m_DashTrail != null)
		{
			// Cleared so a second stop does not pool the same effect twice.
			m_DashTrail.FadeAndAddToPool(0.2f);
			m_DashTrail = null;
		}
	}
	
	private void PlayDashLandingFX()
	{
		FXManager.Instance.PlayFX(m_Data.m_DashLandFX, this.transform.position, Vector3.zero, 0.5f, "CombatSpecific", -1f, false, false);
	}
	
	/// <summary>
	/// Does not start the cooldown. Vector3 inputs become Vector2 swipes, which drop z.
	/// </summary>
	public void FakeDash(Vector3 aStartPos, Vector3 aEndPos)
	{
		//simulate swipe dash calls
		m_SwipeStartPos = aStartPos;
		m_SwipeEndPos = aEndPos;
		m_FakeDashDist = Vector3.Distance(m_SwipeEndPos, m_SwipeStartPos);
		m_MechController.EnterDashAnim();
	}
	
	/// <summary>
	/// Stops effects and velocity but leaves collision, gravity and untouchable as they are.
	/// </summary>
	public void FakeStopDash()
	{
		StopDashFX();
		m_MechController.FreezeRotationY(true);
		m_DashVelocity = Vector3.zero;
	}
	#endregion Public Methods
}
