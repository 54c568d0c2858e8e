/*
 * Runs a flying boss fight as a state machine whose handlers are registered in InitStateMachine.
 * Idle starts a wait for the combat zone, and that wait enters the first phase. MOVE sweeps the
 * boss side to side, bobs it on a sine wave and fires the current phase's timed attacks from
 * m_FlamaData.m_Phases. A fatigue window is the only time the boss is vulnerable. Falling below
 * the next phase's HP ratio leads into a firestorm, which then advances the phase. Every spawned
 * effect is kept in a field or list, so CancelAttackForCutscene can pool or kill it, and KO runs a
 * timed death coroutine.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using BelmeZa.Extension.Unity;

public class Flama : BossController {

	/// <summary>
	/// Each value is registered to handlers in InitStateMachine, and the same state machine is also
	/// driven with CHARACTER_STATE.IDLE in OnAnimEnd.
	/// </summary>
	public enum FLAMA_STATE {
		WAIT_FOR_COMBATZONE = 10,
		MOVE = 11,
		THROW_FIREBALL = 12,
		CALL_REINFORCEMENT = 13,
		THROW_FIRETRAPS = 14,
		FATIGUED = 15,
		FIRESTORM = 16,
		INFERNO = 17,
		LASERBEAM = 18,
	};

	/// <summary>
	/// This is half the width of the sweep, and the MOVE target x is m_InitialPos.x plus or minus
	/// this value. For example, with an initial x of 5 and a distance of 3, Flama moves between x 8
	/// and x 2.
	/// </summary>
	public float					m_LeftRightMovementDist;
	private Vector3					m_InitialPos;
	/// <summary>
	/// This and m_Timer are the time inside the current MOVE schedule on the previous and the
	/// current fixed step. A timed action fires when its trigger time lies strictly between them.
	/// </summary>
	private float					m_LastTimer = 0f;
	/// <summary>
	/// This also counts seconds while FATIGUED, so ResetTimer must run before MOVE resumes.
	/// </summary>
	private float					m_Timer = 0f;
	/// <summary>
	/// This is +1 or -1. It is flipped when a side position is reached and multiplies
	/// m_LeftRightMovementDist.
	/// </summary>
	private int						m_CurMovementDir;
	protected FlamaData				m_FlamaData;
	protected FlamaVisualReference	m_VisualReference;
	/// <summary>
	/// This stays at -1 until a combat zone is found, and OnEnterIdle uses that value to start the
	/// fight. Afterwards it indexes m_FlamaData.m_Phases.
	/// </summary>
	private int						m_FlamaPhase = -1;
	private Vector3					m_ZoneCenter;

	private List<PlayingFX>			m_FlyingFireFX = new List<PlayingFX>();
	private bool					m_FireStormActive;
	private FlamaWarningScreen		m_WarningScreen;
	private int						m_FireballDamage;
	private int						m_FireTrapsDamage;
	private int						m_FireShieldDamage;
	private int						m_FirestormDamage;
	private int						m_FireBeamDamage;
	private int						m_InfernoDamage;
	/// <summary>
	/// This carries a count from UpdateActions to the animation event that performs the fireball,
	/// reinforcement or firetrap attack.
	/// </summary>
	private int						m_ActionParam_Ammount;
	/// <summary>
	/// This is the bob angle in radians. It is reset to 0 each time it reaches 2π.
	/// </summary>
	private float					m_SinProgress;
	/// <summary>
	/// When set, fatigue waits until the current sine cycle ends, so the visual offset is back at
	/// zero when the boss stops.
	/// </summary>
	private bool					m_FatiguedAfterNextSin;

	private PlayingFX				m_InvincibilityShieldFX;
	private FlamaLaserBeam			m_LaserBeamFX;
	private PlayingFX				m_FireTrapPortalFX;
	private List<FlamaFiretrap>		m_FireTrapFX = new List<FlamaFiretrap>();
	private List<FlamaFireball>		m_FireballFX = new List<FlamaFireball>();
	private PlayingFX				m_DeathExplosionFX;
	private PlayingFX				m_DeathRocketFX;
	private FlamaInferno			m_InfernoFX;
	private PlayingFX				m_DeathSmokeFX;
	private PlayingFX				m_ShieldFX;
	private AudioObject				m_AmbientSound;
	/// <summary>
	/// This holds the living reinforcements spawned by this boss, capped by
	/// m_ReinforcementMaxAmount.
	/// </summary>
	private List<EnemyController>	m_Reinforcements;

	/// <summary>
	/// Resets per-activation state and replaces the reinforcement list, so a reused object starts
	/// with no reinforcements counted.
	/// </summary>
	private void OnEnable() {
		mUseHurtState = false;// No hurt state for Flama
		m_VisualReference =	VisualReference as FlamaVisualReference;
		m_SinProgress = 0;
		m_FatiguedAfterNextSin = false;
		m_Reinforcements = new List<EnemyController>();
	}

	/// <summary>
	/// Hides the warning screen before the base disable logic runs.
	/// </summary>
	protected override void OnDisable() {
		HideInfernoWarning();
		base.OnDisable();
	}

	/// <summary>
	/// Stops the looping ambient sound started in InitEnemyStats.
	/// </summary>
	private void OnDestroy() {
		if(m_AmbientSound != null) {
			m_AmbientSound.Stop();
		}
	}

	public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning) {
		base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
		// The data must be set before SetFlyingFireActive, which reads the flying fire effect data
		// from it.
		m_FlamaData = GetData() as FlamaData;
		SetFlyingFireActive(true);
	}

	protected override void Update() {
		base.Update();
		ManageEnemyList();
		// Forces the scale back to one after every frame's base update.
		gameObject.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// MOVE has enter, fixed-update and exit handlers, and FATIGUED has an update handler. Every
	/// other state has only an enter handler and is left when an animation event or coroutine calls
	/// ChangeState.
	/// </summary>
	override protected void InitStateMachine() {
		mStateMachine.AddState(FLAMA_STATE.WAIT_FOR_COMBATZONE, StateMachineGame.TypeActionState.OnEnter, OnStateEnterWaitForCombatZone);
		mStateMachine.AddState(FLAMA_STATE.MOVE, StateMachineGame.TypeActionState.OnEnter, OnStateEnterMove);
		mStateMachine.AddState(FLAMA_STATE.MOVE, StateMachineGame.TypeActionState.FixedUpdate, OnStateUpdateMove);
		mStateMachine.AddState(FLAMA_STATE.MOVE, StateMachineGame.TypeActionState.OnExit, OnStateExitMove);
		mStateMachine.AddState(FLAMA_STATE.THROW_FIREBALL, StateMachineGame.TypeActionState.OnEnter, OnStateEnterThrowFireball);
		mStateMachine.AddState(FLAMA_STATE.CALL_REINFORCEMENT, StateMachineGame.TypeActionState.OnEnter, OnStateEnterCallReinforcement);
		mStateMachine.AddState(FLAMA_STATE.THROW_FIRETRAPS, StateMachineGame.TypeActionState.OnEnter, OnStateEnterThrowFiretraps);
		mStateMachine.AddState(FLAMA_STATE.FATIGUED, StateMachineGame.TypeActionState.OnEnter, OnStateEnterFatigued);
		mStateMachine.AddState(FLAMA_STATE.FATIGUED, StateMachineGame.TypeActionState.Update, OnStateUpdateFatigued);
		mStateMachine.AddState(FLAMA_STATE.FIRESTORM, StateMachineGame.TypeActionState.OnEnter, OnStateFireStorm);
		mStateMachine.AddState(FLAMA_STATE.INFERNO, StateMachineGame.TypeActionState.OnEnter, OnStateInferno);
		mStateMachine.AddState(FLAMA_STATE.LASERBEAM, StateMachineGame.TypeActionState.OnEnter, OnStateLaserBeam);
		base.InitStateMachine();
	}

	protected override void InitEnemyStats() {
		base.InitEnemyStats();
		// The stat names map to damage fields: "Meteor" feeds the firestorm and "Fire_Beams" feeds
		// the laser beams.
		m_FireballDamage = GetEnemyStat("Fireball");
		m_FireTrapsDamage = GetEnemyStat("Fire_Traps");
		m_FireShieldDamage = GetEnemyStat("Fire_Shield");
		m_FirestormDamage = GetEnemyStat("Meteor");
		m_FireBeamDamage = GetEnemyStat("Fire_Beams");
		m_InfernoDamage = GetEnemyStat("Inferno");
		// This sound is stopped by reference in OnDestroy and by name in CancelAttackForCutscene.
		m_AmbientSound = MonoSingleton<GameAudioManager>.Instance.Play2DSound("Flama_Ambience_SFX", 1.0f, 0);
	}

	/// <summary>
	/// Called once from WaitForCombatZone, which takes the phase from -1 to 0, and again at the end
	/// of each firestorm. The timers are reset so the new phase's trigger times count from zero.
	/// </summary>
	private void GotoNextPhase() {
		SwitchPhase();
		m_FlamaPhase++;
		ResetTimer();
		ChangeState(FLAMA_STATE.MOVE);
	}

	private void ResetTimer() {
		m_LastTimer = 0.0f;
		m_Timer = 0.0f;
	}

	/// <summary>
	/// The shield effect is pooled and cleared here, so it no longer follows the boss during the
	/// death sequence.
	/// </summary>
	protected override void OnEnterKO() {
		if(m_InvincibilityShieldFX != null) {
			m_InvincibilityShieldFX.AddToPool();
			m_InvincibilityShieldFX = null;
		}
		StartCoroutine(FlamaDeathProcess());
		SpawnBlueprint();
	}

	public override void ReceiveHit(HitData aHitData) {
		base.ReceiveHit(aHitData);

		// This is a 0 to 1 ratio compared against the next phase's m_MaxHP. For example, 590 of
		// 1000 HP gives 0.59, which is below a next threshold of 0.6, so the firestorm starts.
		float hpRatio = mHP / (float)MaxHP;

		// While FATIGUED, the same check runs in OnStateUpdateFatigued when fatigue ends. In the
		// last phase there is no next entry, so a hit never starts a firestorm there.
		if(!mStateMachine.CompareState(FLAMA_STATE.FATIGUED) && m_FlamaPhase < (m_FlamaData.m_Phases.Length - 1) && hpRatio < m_FlamaData.m_Phases[m_FlamaPhase + 1].m_MaxHP) {
			MonoSingleton<GameAudioManager>.Instance.PlayVO("FlamaRandomQuote", VOType.SecondaryQueued);
			MonoSingleton<GameAudioManager>.Instance.PlayKnightRandomQuote(EKnightType.None);
			ChangeState(FLAMA_STATE.FIRESTORM);
		}
	}

	#region WAIT_FOR_COMBATZONE

	private void OnStateEnterWaitForCombatZone() {
		StartCoroutine(WaitForCombatZone());
	}

	/// <summary>
	/// Polls once per frame until the spawn manager reports a zone, then fixes the movement line
	/// and enters phase 0.
	/// </summary>
	private IEnumerator WaitForCombatZone() {
		CombatZone zone = null;
		while(zone == null) {
			zone = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone();
			yield return null;
		}
		m_ZoneCenter = zone.m_Center.transform.position;
		//Set the start and end positions
		m_InitialPos = transform.position;
		// The sweep keeps the spawn x but uses the zone center's height and a z set back from the
		// center by m_ZOffset. A ground hit below then overrides the height.
		m_InitialPos.y = m_ZoneCenter.y;
		m_InitialPos.z = m_ZoneCenter.z - m_FlamaData.m_ZOffset;
		RaycastHit hitInfo;
		// The ray starts one unit up so it can hit the ground
		// directly under Flama, and the hit sets the movement height.
		if(Physics.Raycast(transform.position + Vector3.up, -Vector3.up, out hitInfo, float.PositiveInfinity,(int)LayerMaskConstants.GROUND)) {
			m_InitialPos.y = hitInfo.point.y;
		}
		gameObject.transform.rotation = new Quaternion(0,0,0,0);
		// The first sweep heads toward +x.
		m_CurMovementDir = 1;

		// Flamas invincibility shield
		m_InvincibilityShieldFX = MonoSingleton<FXManager>.Instance.PlayFX(m_FlamaData.m_FireShield, m_VisualReference.HitFXParent.transform.position, Vector3.zero, 0, "CombatSpecific");
		m_InvincibilityShieldFX.transform.parent = m_VisualReference.HitFXParent.transform;
		GotoNextPhase();
	}

	#endregion

	#region MOVE

	/// <summary>
	/// The side-reached handler is added here and removed in OnStateExitMove, so it is never
	/// attached twice. SetFlyingFireActive does nothing if the fire is already playing.
	/// </summary>
	private void OnStateEnterMove() {
		SetVulnerable(false);
		OnDestinationReached += OnSidePosReached;
		mAnimator.SetInteger("MoveDir", m_CurMovementDir);
		SetFlyingFireActive(true);
	}

	private void OnSidePosReached() {
		// Flama reached one of his side positions, reverse direction
		m_CurMovementDir *= -1;
	}

	/// <summary>
	/// Runs on the fixed-update callback, where Unity's Time.deltaTime returns the fixed step, so
	/// the timers and bob advance per physics step.
	/// </summary>
	private void OnStateUpdateMove() {
		// Update position
		MoveTowards(new Vector3(m_InitialPos.x + m_LeftRightMovementDist * m_CurMovementDir, m_InitialPos.y, m_InitialPos.z), false);

		m_LastTimer = m_Timer;
		m_Timer += Time.deltaTime;
		m_SinProgress += m_FlamaData.m_FlyingSinSpeed * Time.deltaTime;

		// One bob cycle lasts 2π divided by m_FlyingSinSpeed. For example, a speed of 2 gives
		// about 3.14 seconds.
		if(m_SinProgress >= Math.PI * 2.0f) {
			m_SinProgress = 0;
			if(m_FatiguedAfterNextSin) {
				// The visual offset is zeroed so the fatigued pose starts from the rest position.
				m_VisualReference.m_FlamaRef.localPosition = new Vector3(0,0,0);
				ChangeState(FLAMA_STATE.FATIGUED);
				m_FatiguedAfterNextSin = false;
				return;
			}
		}

		float newYPosOffset = Mathf.Sin(m_SinProgress);
		m_VisualReference.m_FlamaRef.localPosition = new Vector3(0, newYPosOffset * m_FlamaData.m_FlyingSinAmplitude, 0);

		// Update Actions
		if(m_FatiguedAfterNextSin ==  false) {
			// Each phase's fatigue trigger time is measured on m_Timer, which restarts at each
			// phase and after each fatigue.
			if(m_Timer >= m_FlamaData.m_Phases[m_FlamaPhase].m_FatiguedTriggerTime) {
				m_FatiguedAfterNextSin = true;
				return;
			}
			else {
				UpdateActions();
			}
		}
	}

	/// <summary>
	/// Checks the phase's fireball, reinforcement, firetrap, inferno and laser-beam schedules in
	/// that order. Each entry fires once, when its trigger time lies strictly inside the step just
	/// taken. For example, with m_LastTimer at 1.98 and m_Timer at 2.02, an entry at 2.0 fires, and
	/// on the next step the window starts at 2.02.
	/// </summary>
	private void UpdateActions() {
		float triggerTime;
		// Update FireBall actions
		for(int i = 0; i < m_FlamaData.m_Phases[m_FlamaPhase].m_FireBallActions.Count; i++) {
			triggerTime = m_FlamaData.m_Phases[m_FlamaPhase].m_FireBallActions[i].m_TriggerTime;
			if(triggerTime > m_LastTimer && triggerTime < m_Timer) {
				m_ActionParam_Ammount = m_FlamaData.m_Phases[m_FlamaPhase].m_FireBallActions[i].m_Ammount;
				ChangeState(FLAMA_STATE.THROW_FIREBALL);
			}
		}

		// Update Reinforcement actions
		for(int i = 0; i < m_FlamaData.m_Phases[m_FlamaPhase].m_ReinforcementAction.Count; i++) {
			triggerTime = m_FlamaData.m_Phases[m_FlamaPhase].m_ReinforcementAction[i].m_TriggerTime;
			if(triggerTime > m_LastTimer && triggerTime < m_Timer) {
				// Unity's integer Random.Range excludes the maximum, so SpawnMin 2 and SpawnMax 5
				// give 2, 3 or 4.
				m_ActionParam_Ammount = UnityEngine.Random.Range(m_FlamaData.m_Phases[m_FlamaPhase].m_ReinforcementAction[i].m_SpawnMin, m_FlamaData.m_Phases[m_FlamaPhase].m_ReinforcementAction[i].m_SpawnMax);
				ChangeState(FLAMA_STATE.CALL_REINFORCEMENT);
			}
		}

		// Update FireTraps actions
		for(int i = 0; i < m_FlamaData.m_Phases[m_FlamaPhase].m_FireTrapsAction.Count; i++) {
			triggerTime = m_FlamaData.m_Phases[m_FlamaPhase].m_FireTrapsAction[i].m_TriggerTime;
			if(triggerTime > m_LastTimer && triggerTime < m_Timer) {
				m_ActionParam_Ammount = UnityEngine.Random.Range(m_FlamaData.m_Phases[m_FlamaPhase].m_FireTrapsAction[i].m_SpawnMin, m_FlamaData.m_Phases[m_FlamaPhase].m_FireTrapsAction[i].m_SpawnMax);
				ChangeState(FLAMA_STATE.THROW_FIRETRAPS);
				MonoSingleton<GameAudioManager>.Instance.Play3DSound("Flama_ThrowFireTraps_SFX", transform.position, 0, 500); 
			}
		}

		// Update Inferno actions
		for(int i = 0; i < m_FlamaData.m_Phases[m_FlamaPhase].m_InfernoAction.Count; i++) {
			triggerTime = m_FlamaData.m_Phases[m_FlamaPhase].m_InfernoAction[i].m_TriggerTime;
			if(triggerTime > m_LastTimer && triggerTime < m_Timer) {
				ChangeState(FLAMA_STATE.INFERNO);
			}
		}

		// Update LaserBeam actions
		for(int i = 0; i < m_FlamaData.m_Phases[m_FlamaPhase].m_LaserBeamAction.Count; i++) {
			triggerTime = m_FlamaData.m_Phases[m_FlamaPhase].m_LaserBeamAction[i].m_TriggerTime;
			if(triggerTime > m_LastTimer && triggerTime < m_Timer) {
				ChangeState(FLAMA_STATE.LASERBEAM);
			}
		}
	}

	private void OnStateExitMove() {
		OnDestinationReached -= OnSidePosReached;
	}

	#endregion

	#region THROW_FIREBALL

	/// <summary>
	/// Only starts the animation. The fireballs are thrown by OnAnimEvent_ThrowFireball.
	/// </summary>
	private void OnStateEnterThrowFireball() {
		FreezeRotationY(true);
		mAnimator.SetTrigger("FireballAction");
	}

	private void OnAnimEvent_ThrowFireball() {
		MonoSingleton<GameAudioManager>.Instance.Play3DSound("Flama_ThrowFireBall_SFX", transform.position, 0, 500); 
		//Get direction from projectile starting position to destination and normalize it
		Vector3 dir = (m_Target.transform.position - m_VisualReference.m_ProjectileLauchPosition.position).normalized;
		// An odd amount adds a center ball, and any amount above 1 adds one pair angled by
		// m_FireballAngle about the vertical. So 1 throws one ball, 2 throws the pair, 3 throws
		// all three, and 4 throws the pair only.
		if(m_ActionParam_Ammount % 2 != 0) {
			ThrowFireball(m_VisualReference.m_ProjectileLauchPosition.position, dir, m_FireballDamage, m_FlamaData.m_FireballAOERadius);
		}
		if(m_ActionParam_Ammount > 1) {
			ThrowFireball(m_VisualReference.m_ProjectileLauchPosition.position, Quaternion.AngleAxis(-m_FlamaData.m_FireballAngle, Vector3.up)*dir, m_FireballDamage, m_FlamaData.m_FireballAOERadius);
			ThrowFireball(m_VisualReference.m_ProjectileLauchPosition.position, Quaternion.AngleAxis(m_FlamaData.m_FireballAngle, Vector3.up)*dir, m_FireballDamage, m_FlamaData.m_FireballAOERadius);
		}
	}

	#endregion

	#region CALL_REINFORCEMENT

	private void OnStateEnterCallReinforcement() {
		FreezeRotationY(true);
		mAnimator.SetTrigger("ReinforcementAction");
		MonoSingleton<GameAudioManager>.Instance.Play3DSound("Flama_CallReinforcement_SFX", transform.position, 0, 500); 
	}

	private void OnAnimEvent_CallReinforcement() {
		// The count chosen in UpdateActions is applied only when the animation reaches this event.
		SpawnReinforcement(m_ActionParam_Ammount);
	}

	private void SpawnReinforcement(int aAmmount) {
		int ammount = aAmmount; 
		// Returns without spawning when the live count already equals or exceeds the maximum.
		if(m_Reinforcements.Count > m_FlamaData.m_ReinforcementMaxAmount - 1) return;
		// Trims the request to the free slots. For example, a maximum of 4 with 1 alive and 5
		// requested spawns 3.
		if(ammount + m_Reinforcements.Count > m_FlamaData.m_ReinforcementMaxAmount) {
			ammount = m_FlamaData.m_ReinforcementMaxAmount - m_Reinforcements.Count; 
		}
		float xDist;
		Vector3 startSpawnPosition;
		RaycastHit hitInfo;
		// Casts from one unit above the zone center, up to 30 units toward the target's side,
		// against the arena limit layer. The hit gives the signed distance to that wall.
		if(m_Target.transform.position.x < m_ZoneCenter.x) {
			Ray xRay = new Ray(m_ZoneCenter + Vector3.up, -Vector3.right);
			int layerMask = 1 << LayerConstants.ARENA_LIMIT;
			Physics.Raycast(xRay, out hitInfo, 30, layerMask);
		}
		else {
			Ray xRay = new Ray(m_ZoneCenter + Vector3.up, Vector3.right);
			int layerMask = 1 << LayerConstants.ARENA_LIMIT;
			Physics.Raycast(xRay, out hitInfo, 30, layerMask);
		}
		xDist = hitInfo.point.x - m_ZoneCenter.x;
		// Spawning is placed 90% of the wall distance away from the sweep's initial x. For
		// example, a wall 10 units left of center gives m_InitialPos.x - 9.
		startSpawnPosition.x = m_InitialPos.x + (xDist * 0.9f);
		//Right or Left based on target's Position
		
		for(int i = 0; i < ammount; i++) {
			// All reinforcements share the x. Each gets the sweep height plus 0.1 and its own
			// random z within the configured band.
			startSpawnPosition.y = m_InitialPos.y + 0.1f;
			startSpawnPosition.z = m_InitialPos.z + UnityEngine.Random.Range(m_FlamaData.m_ReinforcementSpawnMinZ, m_FlamaData.m_ReinforcementSpawnMaxZ);
			m_Reinforcements.Add(MonoSingleton<EnemySpawnManager>.Instance.CreateEnemy(EEnemy.DYNAMITE_SCURRIER, startSpawnPosition, null, EPowerColor.NONE, false ,true, true, false));
		}
	}

	/// <summary>
	/// Runs every Update to drop dead reinforcements, so the cap in SpawnReinforcement counts
	/// living ones.
	/// </summary>
	private void ManageEnemyList() {
		if(m_Reinforcements == null || m_Reinforcements.Count == 0) return;
		for(int i = 0; i < m_Reinforcements.Count; i++) {
			if(m_Reinforcements[i].IsDead()) m_Reinforcements.RemoveAt(i);
		}
	}

	#endregion

	#region THROW_FIRETRAPS

	/// <summary>
	/// The portal appears on an animation event. After m_FireTrapsPortalDuration this coroutine
	/// triggers the launch animation, whose event throws the traps.
	/// </summary>
	private void OnStateEnterThrowFiretraps() {
		FreezeRotationY(true);
		mAnimator.SetTrigger("FiretrapsAction");
		StartCoroutine(WaitFireTrapPortal());
	}

	private IEnumerator WaitFireTrapPortal() {
		yield return new WaitForSeconds(m_FlamaData.m_FireTrapsPortalDuration);
		mAnimator.SetTrigger("FiretrapsLaunch");
	}

	private void OnAnimEvent_ShowFireTrapsPortal() {
		m_FireTrapPortalFX = MonoSingleton<FXManager>.Instance.PlayFX(m_FlamaData.m_FireTrapPortalRData, m_VisualReference.m_FireTrapPortalLauchPosition.position, Vector3.forward, 0, "CombatSpecific");
	}

	private void OnAnimEvent_ThrowFiretraps() {
		Vector3 landingPosition;
		// flamaPos holds the target's x and z with y set to 0. Each trap lands at a random offset
		// within the X and Z spans around it.
		Vector3 flamaPos = new Vector3(m_Target.transform.position.x, 0, m_Target.transform.position.z);
		for(int i = 0; i < m_ActionParam_Ammount; i++) {
			landingPosition = flamaPos;
			landingPosition.x += UnityEngine.Random.Range(-m_FlamaData.m_FireTrapsLandingXSpan, m_FlamaData.m_FireTrapsLandingXSpan);
			landingPosition.z += UnityEngine.Random.Range(-m_FlamaData.m_FireTrapsLandingZSpan, m_FlamaData.m_FireTrapsLandingZSpan);
			PlayingFX projectileFX;
			projectileFX = MonoSingleton<FXManager>.Instance.PlayFX(m_FlamaData.m_FireTrapFireballRData, m_VisualReference.m_FireTrapPortalLauchPosition.position, Vector3.forward, 0, "CombatSpecific");
			// The pool callback removes the trap from m_FireTrapFX, and that list is what
			// CancelAttackForCutscene kills.
			projectileFX.OnAddedToPool += OnFireTrapReturnedToPool;
			FlamaFiretrap flamaFiretrap = projectileFX.GetComponent<FlamaFiretrap>();
			flamaFiretrap.Init(this, m_FireTrapsDamage, m_FlamaData.m_FireTrapsAutoExplodeDelay, m_FlamaData.m_FireTrapTrapRData, m_FlamaData.m_FireColumnRData);
			flamaFiretrap.Shoot(landingPosition, m_VisualReference.m_FireTrapPortalLauchPosition.position);
			m_FireTrapFX.Add(flamaFiretrap);
		}
		// The portal is returned to the pool once all traps have been thrown.
		if(m_FireTrapPortalFX != null) {
			m_FireTrapPortalFX.AddToPool();
			m_FireTrapPortalFX = null;
		}
	}

	/// <summary>
	/// Unsubscribes first, so the pooled object, when reused, does not call back into this boss.
	/// </summary>
	private void OnFireTrapReturnedToPool(PlayingFX aFireTrapFX) {
		aFireTrapFX.OnAddedToPool -= OnFireTrapReturnedToPool;
		FlamaFiretrap flamaFiretrap = aFireTrapFX.GetComponent<FlamaFiretrap>();
		m_FireTrapFX.Remove(flamaFiretrap);
	}

	#endregion

	#region FATIGUED

	/// <summary>
	/// This is the only state that makes the boss vulnerable. m_Timer is restarted to count the
	/// fatigue duration.
	/// </summary>
	private void OnStateEnterFatigued() {
		SetFlyingFireActive(false);
		FreezeRotationY(true);
		SetVulnerable(true);
		AddIcon(EFX.STUNNED_FX, "CombatSpecific");
		mAnimator.SetTrigger("Fatigued");
		MonoSingleton<GameAudioManager>.Instance.Play3DSound("Flama_Fatigued_SFX", transform.position, 0, 500); 
		m_Timer = 0.0f;
	}

	private void OnStateUpdateFatigued() {
		m_Timer += Time.deltaTime;
		// When fatigue ends, HP below the next phase's ratio leads into a firestorm. Otherwise
		// MOVE resumes with both timers reset, so the same phase schedule replays from its start.
		if(m_Timer >= m_FlamaData.m_Phases[m_FlamaPhase].m_FatiguedDuration) {
			float hpRatio = mHP / (float)MaxHP;
			if(m_FlamaPhase < (m_FlamaData.m_Phases.Length - 1) && hpRatio < m_FlamaData.m_Phases[m_FlamaPhase+1].m_MaxHP) {
				MonoSingleton<GameAudioManager>.Instance.PlayVO("FlamaRandomQuote", VOType.SecondaryQueued);
				MonoSingleton<GameAudioManager>.Instance.PlayKnightRandomQuote(EKnightType.None);
				RemoveIcon(EFX.STUNNED_FX, "CombatSpecific");
				ChangeState(FLAMA_STATE.FIRESTORM);
			}
			else {
				RemoveIcon(EFX.STUNNED_FX, "CombatSpecific");
				mAnimator.SetTrigger("GoIdle");
				ResetTimer();
				ChangeState(FLAMA_STATE.MOVE);
			}
		}
	}

	#endregion

	#region FIRESTORM

	/// <summary>
	/// Two coroutines share m_FireStormActive: FireStormEnder clears it after the phase's duration
	/// and advances the phase, and the FireStorm loop stops spawning once it sees the flag cleared.
	/// </summary>
	private void OnStateFireStorm() {
		SetVulnerable(false);
		m_FireStormActive = true;

		StartCoroutine(FireStormEnder());
		StartCoroutine(FireStorm());
		mAnimator.SetTrigger("FireStorm");
		MonoSingleton<GameAudioManager>.Instance.Play3DSound("Flama_FireStorm_SFX", transform.position, 0, 500); 
	}

	private IEnumerator FireStormEnder() {
		yield return new WaitForSeconds(m_FlamaData.m_Phases[m_FlamaPhase].m_FireStormDuration);
		m_FireStormActive = false;
		mAnimator.SetTrigger("FireStormOut");
		GotoNextPhase();
	}

	private IEnumerator FireStorm() {
		m_ShieldFX = MonoSingleton<FXManager>.Instance.PlayFX(m_FlamaData.m_ShieldRData, m_VisualReference.m_ShieldPosition.position, Vector3.forward, 0, "CombatSpecific");
		FlamaShield shield = m_ShieldFX.GetComponent<FlamaShield>();
		shield.Init(this, m_FireShieldDamage);
		// Storm fireballs fall straight down from a random point above the zone.
		Vector3 direction = new Vector3(0,-1, 0);
		// The flag is checked only after each interval wait, so the shield is killed up to one
		// interval after the storm ends.
		while(m_FireStormActive) {
			Vector3 startingPos;
			//Random position in space limited by FireStormBallXSpan
			startingPos.x = m_ZoneCenter.x + UnityEngine.Random.Range(-m_FlamaData.m_FireStormBallXSpan, m_FlamaData.m_FireStormBallXSpan);
			startingPos.y = m_ZoneCenter.y + m_FlamaData.m_FireStormBallInitialY;
			startingPos.z = m_ZoneCenter.z + UnityEngine.Random.Range(-m_FlamaData.m_FireStormBallZSpan, m_FlamaData.m_FireStormBallZSpan);
			//Throw the fireballs down
			ThrowFireball(startingPos, direction, m_FirestormDamage, m_FlamaData.m_FireStormBallAOERadius);
			yield return new WaitForSeconds(m_FlamaData.m_Phases[m_FlamaPhase].m_FireStormBallInterval);
		}

		// The field is cleared before Kill, so CancelAttackForCutscene no longer pools this
		// shield.
		m_ShieldFX = null;
		shield.Kill();
	}
	#endregion

	#region INFERNO

	private void OnStateInferno() {
		FreezeRotationY(true);
		// The animation side follows the target's side of the zone center, and its event starts
		// LaunchInferno.
		if (m_Target.transform.position.x < m_ZoneCenter.x) {
			mAnimator.SetTrigger("InfernoLeft");
		}
		else {
			mAnimator.SetTrigger("InfernoRight");
		}
				MonoSingleton<GameAudioManager>.Instance.Play3DSound("Flama_Inferno_SFX", transform.position, 0, 500); 
	}

	private void OnAnimEvent_LaunchInferno() {
		StartCoroutine(LaunchInferno());
	}

	private IEnumerator LaunchInferno() {
		Vector3 infernoLaunchPosition = m_ZoneCenter;
		infernoLaunchPosition.z += m_FlamaData.m_InfernoLaunchZOffsetFromCenter;
		int infernoDir;
		float rotationFactor;
		// A target left of center launches the wave from the left offset, moving in +x with a
		// negated forward vector. For example, a center x of 0 and an offset of 8 start the wave
		// at x -8.
		if(m_Target.transform.position.x < m_ZoneCenter.x) {
			infernoDir = 1;
			rotationFactor = -1;
			infernoLaunchPosition.x -= m_FlamaData.m_InfernoLaunchXOffsetFromCenter;
		}
		else {
			infernoDir = -1;
			rotationFactor = 1;
			infernoLaunchPosition.x += m_FlamaData.m_InfernoLaunchXOffsetFromCenter;
		}
		PlayingFX projectileFX = MonoSingleton<FXManager>.Instance.PlayFX(m_FlamaData.m_InfernoRData, infernoLaunchPosition, Vector3.forward * rotationFactor, 0, "CombatSpecific");
		m_InfernoFX = projectileFX.GetComponent<FlamaInferno>();
		m_InfernoFX.Init(this, m_InfernoDamage, m_FlamaData.m_InfernoSpeed, infernoDir, m_FlamaData.m_InfernoMaxDist, m_ZoneCenter);

		// The wave becomes active only after the warning delay. The coroutine then waits each
		// frame until InfernoActive reads false, and then returns to MOVE.
		yield return new WaitForSeconds(m_FlamaData.m_InfernoWarningDelay);
		m_InfernoFX.InfernoActive = true;
		MonoSingleton<GameAudioManager>.Instance.Play3DSound("Flama_InfernoWave_SFX", infernoLaunchPosition, 0, 500);
		while(m_InfernoFX.InfernoActive) {
			yield return null;
		}

		m_InfernoFX = null;
		ChangeState(FLAMA_STATE.MOVE);
	}

	/// <summary>
	/// The screen loads through a coroutine, and m_WarningScreen is set only after it finishes,
	/// which is what HideInfernoWarning checks.
	/// </summary>
	private IEnumerator ShowInfernoWarning(bool aShowLeftWarning, bool aShowRightWarning) {
		Coroutine<UIScreen> screenLoadCoroutine = ScreenManager.Instance.ShowAndGetScreen(EScreenMap.Value[EScreen.FlamaWarningScreen].m_Screen);
		yield return screenLoadCoroutine.coroutine;
		m_WarningScreen = screenLoadCoroutine.Value as FlamaWarningScreen;
		m_WarningScreen.Init(aShowLeftWarning, aShowRightWarning);
	}

	private void HideInfernoWarning() {
		// The warning screen is there only once an inferno has shown it, and every disable (pooling included) comes here.
		if(m_WarningScreen != null) ScreenManager.Instance.HideScreen(m_WarningScreen);
	}

	#endregion

	#region LASERBEAM

	/// <summary>
	/// The charged shot and the laser beams run as two parallel coroutines, each with its own
	/// delay.
	/// </summary>
	private void OnStateLaserBeam() {
		FreezeRotationY(true);
		StartCoroutine(LaserBeamChargeAttack());
		StartCoroutine(LaserBeamAttack());
		MonoSingleton<GameAudioManager>.Instance.Play3DSound("Flama_LaserBeam_SFX", transform.position, 0, 500); 
	}

	private IEnumerator LaserBeamChargeAttack() {
		mAnimator.SetTrigger("LaserBeam");
		yield return new WaitForSeconds(m_FlamaData.m_LaserBeamChargedAttackThrowDelay);
		//Get direction from projectile starting position to destination and normalize it
		Vector3 shootDir = (m_Target.transform.position - m_VisualReference.m_LaserBeamChargeLauchPosition.position).normalized;
		ThrowFireball(m_VisualReference.m_LaserBeamChargeLauchPosition.position, shootDir, m_FireballDamage, m_FlamaData.m_FireballAOERadius);
		MonoSingleton<GameAudioManager>.Instance.Play3DSound("Flama_LaserBeamBallLaunch_SFX", transform.position, 0, 500); 
		mAnimator.SetTrigger("LaserBeamOut");
	}

	private IEnumerator LaserBeamAttack() {
		yield return new WaitForSeconds(m_FlamaData.m_LaserBeamLaserDelay);
		// All beams are spawned in the same frame. m_LaserBeamFX keeps the most recent one.
		for(int i = 0; i < m_FlamaData.m_LaserBeamNBLaser; i++) {
			// Spawn a laser beam at a random position in the arena
			Vector3 randomStartPos;
			randomStartPos.x = m_ZoneCenter.x + UnityEngine.Random.Range(-m_FlamaData.m_LaserBeamXSpan, m_FlamaData.m_LaserBeamXSpan);
			randomStartPos.y = m_ZoneCenter.y;
			randomStartPos.z = m_ZoneCenter.z + UnityEngine.Random.Range(-m_FlamaData.m_LaserBeamZSpan, m_FlamaData.m_LaserBeamZSpan);
			PlayingFX laserBeam = MonoSingleton<FXManager>.Instance.PlayFX(m_FlamaData.m_LaserbeamRData, randomStartPos, Vector3.forward, m_FlamaData.m_LaserBeamFireDuration, "CombatSpecific");
			laserBeam.transform.Rotate(Vector3.up, UnityEngine.Random.value * 365);
			m_LaserBeamFX = laserBeam.GetComponent<FlamaLaserBeam>();
			m_LaserBeamFX.Init(this, m_FireBeamDamage, m_VisualReference.m_LaserBeamChargeLauchPosition.position, m_FlamaData.m_LaserBeamSpeed, m_FlamaData.m_LaserBeamFireHitDelay);
		}
	}

	/// <summary>
	/// Shared by normal throws, the firestorm and the laser charge shot, which supply their own
	/// damage and radius. Each fireball stays in m_FireballFX until its pool callback removes it.
	/// </summary>
	private void ThrowFireball(Vector3 aLaunchPosition, Vector3 aDirection, int aAOEMaxDamage, float aAOERadius) {
		PlayingFX projectileFX = MonoSingleton<FXManager>.Instance.PlayFX(m_FlamaData.m_FireballRData, aLaunchPosition, Vector3.forward, 0, "CombatSpecific");
		projectileFX.OnAddedToPool += OnFireballReturnedToPool;
		FlamaFireball fireball = projectileFX.GetComponent<FlamaFireball>();
		fireball.Init(aAOEMaxDamage, aAOERadius, this, m_FlamaData.m_FireballImpactRData, m_FlamaData);
		fireball.Shoot(aDirection, m_FlamaData.m_FireballSpeed);
		m_FireballFX.Add(fireball);
	}

	private void OnFireballReturnedToPool(PlayingFX aFireballFX) {
		aFireballFX.OnAddedToPool -= OnFireballReturnedToPool;
		FlamaFireball fireball = aFireballFX.GetComponent<FlamaFireball>();
		m_FireballFX.Remove(fireball);
	}


	#endregion

	/// <summary>
	/// Toggles as a set: targetability, shield visibility, invincibility, status-effect immunity
	/// and the child layers. It needs m_InvincibilityShieldFX to be non-null, so it can only run
	/// after WaitForCombatZone.
	/// </summary>
	private void SetVulnerable(bool aVulnerable) {
		if(aVulnerable) {
			m_IsTargetable = true;
			m_InvincibilityShieldFX.gameObject.SetActive(false);
			if(IsInvincible) {
				IsInvincible = false;
			}
			if(IsImmuneToStatusEffect) {
				IsImmuneToStatusEffect = false;
			}
			gameObject.SetLayerOnChildren(LayerConstants.ENEMY, true);
		}
		else {
			m_IsTargetable = false;
			m_InvincibilityShieldFX.gameObject.SetActive(true);
			if(!IsInvincible) {
				IsInvincible = true;
			}
			if(!IsImmuneToStatusEffect) {
				IsImmuneToStatusEffect = true;
			}
			gameObject.SetLayerOnChildren(LayerConstants.CROWD_CONTROLLED_CHARACTER, true);
		}
	}

	/// <summary>
	/// Activation does nothing while any flying fire is listed, so repeated calls keep one head and
	/// one trail. Deactivation pools every listed effect, including the death trail.
	/// </summary>
	private void SetFlyingFireActive(bool aActive) {
		if(aActive) {
			if(m_FlyingFireFX.Count <= 0) {
				PlayingFX fx;
				//fireHead
				fx = MonoSingleton<FXManager>.Instance.PlayFX(m_FlamaData.m_FlyingFireHeadRData, m_VisualReference.m_FlyingFireHeadPosition.position, Vector3.forward, 0, "CombatSpecific");
				fx.transform.parent = m_VisualReference.m_FlyingFireHeadPosition;
				m_FlyingFireFX.Add(fx);

				//fireTrail
				fx = MonoSingleton<FXManager>.Instance.PlayFX(m_FlamaData.m_FlyingFireTrailRData, m_VisualReference.m_FlyingFireTrailPosition.position, Vector3.forward, 0, "CombatSpecific");
				fx.transform.parent = m_VisualReference.m_FlyingFireTrailPosition;
				m_FlyingFireFX.Add(fx);
			}
		}
		else {
			for(int i = 0; i < m_FlyingFireFX.Count; i++) {
				m_FlyingFireFX[i].AddToPool();
			}
			m_FlyingFireFX.Clear();
		}
	}

	/// <summary>
	/// Four sparks 0.3 seconds apart, then 2.5 seconds more, delay the death sound and burn effect
	/// by about 3.7 seconds. The sound name is built from the enemy data's Name.
	/// </summary>
	private IEnumerator FlamaDeathProcess() {
		mAnimator.speed = 1;
		mAnimator.SetTrigger("KO");
		for(int i = 0; i < 4; i++) {
			Vector3 spawnPos = m_VisualReference.m_FlamaRef.position;
			spawnPos += new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(0f, 2f), UnityEngine.Random.Range(-0.5f, 0.5f));
			MonoSingleton<FXManager>.Instance.PlayFX(m_FlamaData.m_DeathSparksRData, spawnPos, Vector3.forward, 1, "CombatSpecific");
			yield return new WaitForSeconds(0.3f);
		}
		yield return new WaitForSeconds(2.5f);
		MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_Death_SFX", transform);
		StartCoroutine(PlayDeathBurnFX(false));
	}

	private void OnAnimEvent_DeathRocket() {
		PlayingFX fx = MonoSingleton<FXManager>.Instance.PlayFX(m_FlamaData.m_FlyingFireTrailRData, m_VisualReference.m_FlyingFireTrailPosition.position, Vector3.forward, 0, "CombatSpecific");
		fx.transform.parent = m_VisualReference.m_FlyingFireTrailPosition;
		// This trail is added to the flying fire list, so SetFlyingFireActive(false) in
		// OnAnimEvent_Explosion pools it.
		m_FlyingFireFX.Add(fx);
		m_DeathRocketFX = MonoSingleton<FXManager>.Instance.PlayFX(m_FlamaData.m_DeathRocketRData, m_VisualReference.m_FlamaRef.position, Vector3.forward, 3, "CombatSpecific");
	}

	private void OnAnimEvent_Explosion() {
		SetFlyingFireActive(false);
		m_DeathExplosionFX = MonoSingleton<FXManager>.Instance.PlayFX(m_FlamaData.m_DeathExplosionRData, m_VisualReference.m_FlamaRef.position, Vector3.forward, 3, "CombatSpecific");
	}

	private void OnAnimEvent_DeathSmoke() {
		m_DeathSmokeFX = MonoSingleton<FXManager>.Instance.PlayFX(m_FlamaData.m_DeathSmokeRData, m_VisualReference.m_FlamaRef.position, Vector3.forward, 5, "CombatSpecific");
	}

	#region IDLE

	/// <summary>
	/// Starts the fight only before phase 0. Later returns to IDLE through OnAnimEnd do not restart
	/// the combat-zone wait.
	/// </summary>
	protected override void OnEnterIdle() {
		if(m_FlamaPhase == -1) {
			ChangeState(FLAMA_STATE.WAIT_FOR_COMBATZONE);
		}
	}

	#endregion

	private void OnAnimEnd() {
		ChangeState(CHARACTER_STATE.IDLE);
	}

	/// <summary>
	/// Returns to MOVE when an action animation reports it is done.
	/// </summary>
	private void OnAnimEvent_ActionDone() {
		ChangeState(FLAMA_STATE.MOVE);
	}

	protected override void CancelAttackForCutscene() {
		MonoSingleton<AudioManager>.Instance.StopSound("Flama_Ambience_SFX", 0.5f);
		// Coroutines are stopped first, so no storm, laser or inferno loop spawns or changes state
		// after the cleanup below.
		StopAllCoroutines();
		SetFlyingFireActive(false);

		if(m_InvincibilityShieldFX != null) {
			m_InvincibilityShieldFX.AddToPool();
			m_InvincibilityShieldFX = null;
		}		
		if(m_FireTrapPortalFX != null) {
			m_FireTrapPortalFX.AddToPool();
			m_FireTrapPortalFX = null;
		}
		if(m_ShieldFX != null) {
			m_ShieldFX.AddToPool();
			m_ShieldFX = null;
		}
		if(m_InfernoFX != null) {
			m_InfernoFX.Kill();
			m_InfernoFX = null;
		}
		if(m_LaserBeamFX != null) {
			m_LaserBeamFX.Kill();
			m_LaserBeamFX = null;
		}
		if(m_DeathRocketFX != null) {
			m_DeathRocketFX.AddToPool();
			m_DeathRocketFX = null;
		}
		if(m_DeathExplosionFX != null) {
			m_DeathExplosionFX.AddToPool();
			m_DeathExplosionFX = null;
		}
		if(m_DeathSmokeFX != null) {
			m_DeathSmokeFX.AddToPool();
			m_DeathSmokeFX = null;
		}
		for(int i = 0; i < m_FireTrapFX.Count; i++) {
			// The pool callback is removed before Kill, so Kill cannot remove entries from the
			// list while this loop walks it. Clear then empties the list.
			m_FireTrapFX[i].GetComponent<PlayingFX>().OnAddedToPool -= OnFireTrapReturnedToPool;
			m_FireTrapFX[i].Kill();
		}
		m_FireTrapFX.Clear();

		for(int i = 0; i < m_FireballFX.Count; i++) {
			// The same order applies here: unsubscribe before Kill so the fireball list is not
			// changed mid-loop.
			m_FireballFX[i].GetComponent<PlayingFX>().OnAddedToPool -= OnFireballReturnedToPool;
			m_FireballFX[i].Kill();
		}
		m_FireballFX.Clear();
	}
}
