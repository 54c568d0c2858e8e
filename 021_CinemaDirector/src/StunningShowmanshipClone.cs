/*
 * Drives a pooled summoned ally that fades in, patrols around its caster, chases the closest enemy
 * and makes a limited number of charged dashes that stun and damage enemies before fading out.
 * OnExitPool loads m_Data, and Init then builds the hit and stun payloads and the state machine,
 * so OnExitPool must run first. Unity's Update and FixedUpdate forward to the state machine, whose
 * callbacks start the named coroutines. Attack and ChargeAttackHit share m_NbOfAttacks and
 * m_IsAttacking to decide when to despawn and when the clone may leave the attack state.
 * OnEnterPool resets the state and releases the stun on enemies.
 */
using UnityEngine;

using BelmeZa;

using System.Collections;
using System.Collections.Generic;

public class StunningShowmanshipClone : MonoBehaviour, IPoolableObject
{
	#region Constants
	private const string CHARGE_SFX = "StunningShowmanship_Charge";
	private const string CROWD_SFX = "StunningShowmanship_Crowd";

	private const string CC_ID = "StunningStun";

	private const string PATROL_COROUTINE_ID = "WaitTimePatrol";
	private const string ATTACK_COROUTINE_ID = "Attack";

	private const string ANIM_ATTACK = "ChargingAttack";
	private const string ANIM_CHARGE_ATTACK = "DoChargeAttack";
	private const string ANIM_RUN = "IsRunning";
	private const string ANIM_IDLE = "IsIdle";

	private const float MAX_DISSOLVE = 1.5f;
	private const float MIN_DISSOLVE = -0.5f;

	private const float PATROL_TRESHOLD = 3f;
	private const float FULL_CHARGE_DELAY = 1f;

	private const float DISSOLVE_SPEED = 3f;
	#endregion

	#region Variables
	#region Public
	/// <summary>
	/// Overlap with a target's GameObject is what IsTargetInRange treats as attack range.
	/// </summary>
	public CollisionSampler m_CanAttackCollision;
	/// <summary>
	/// ChargeAttackHit reads the enemies inside this sampler when a dash lands.
	/// </summary>
	public CollisionSampler m_HitCollider;

	public Rigidbody m_Rigidbody;
	public Animator m_Animator;

	/// <summary>
	/// Shown only while the first second of a charge runs; m_FullyCharged replaces it for the rest
	/// of the wind-up.
	/// </summary>
	public GameObject m_ChargeUp;
	public GameObject m_FullyCharged;
	#endregion

	#region Private
	/// <summary>
	/// Cached in Init and reused on every loop of Attack, so no new wait object is made per dash.
	/// </summary>
	private WaitForSeconds m_FullChargeDelay;
	private WaitForSeconds m_AttackDelay;

	private HitData m_HitData;
	private CrowdControlParams m_CCParams;

	private StunningShowmanshipData m_Data;

	private KnightController m_Knight;

	/// <summary>
	/// Only updated when the chosen point is inside the arena; Patrol measures its distance against
	/// it.
	/// </summary>
	private Vector3 m_NextPosition;

	private StateMachineGame m_StateMachine;
	private CharacterController m_CurrentTarget;

	private PlayingFX m_ChargeFX;
	private PlayingFX m_AuraFX;

	private AudioObject m_CrowdSFX;

	private Renderer[] m_Renderers;

	/// <summary>
	/// Set once the patrol point is reached so Patrol starts WaitTimePatrol only once per stop
	/// instead of every fixed step.
	/// </summary>
	private bool m_AlreadyWaitingPatrol;
	/// <summary>
	/// True from the start of a charge until its hit is processed; OnUpdateAttack won't return to
	/// SEEK while it is set, so a dash in progress finishes even if the target leaves range.
	/// </summary>
	private bool m_IsAttacking;

	private int m_NbOfAttacks;
	#endregion
	#endregion

	#region Methods
	#region Public
	/// <summary>
	/// Called by the power right after the clone is spawned, once OnExitPool has filled m_Data.
	/// </summary>
	public void Init() {
		m_Knight = m_Data.m_Caster;
		// The attack count is set once per spawn, and ChargeAttackHit decrements it after each dash
		// lands.
		m_NbOfAttacks = m_Data.m_NbOfAttacks;

		InitStateMachine();

		m_FullChargeDelay = new WaitForSeconds(FULL_CHARGE_DELAY);
		// The wind-up is split so its total equals m_AllyAttackFrequency: with the default 2 s, 1
		// s shows m_ChargeUp and 1 s shows m_FullyCharged.
		m_AttackDelay = new WaitForSeconds(m_Data.m_AllyAttackFrequency - FULL_CHARGE_DELAY);

		// The stun length is scaled by the power color through PowerUtil.GetEffect before any hit
		// uses it.
		m_CCParams = new CrowdControlParams {
			m_Duration = PowerUtil.GetEffect(m_Data.m_StunDuration, m_Data.GenericData.PowerColor),
			m_Icon = EFX.STUNNED_FX,
			m_PoolName = "CombatGeneric"
		};

		m_HitData = new HitData(m_Data.m_FlatBaseDamage, m_Knight, m_Data.GenericData.m_PowerElement) {
			AttackPowerPercent = m_Data.m_AttackPowerPercent,
			HitStrength = EHitStrength.MEDIUM,
			IsCharged = true,
			PowerColor = m_Data.GenericData.PowerColor
		};

		// A -1 duration is passed and the FX is parented, so the aura follows the clone until
		// SpawnOut fades it or AddFXToPool returns it.
		m_AuraFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_AllyAuraFX, transform.position, Vector3.zero, -1f, "Power", -1f, false, false);
		m_AuraFX.SetParent(transform);
	}
	#endregion

	#region Virtual
	/// <summary>
	/// Range is decided by trigger overlap, not distance.
	/// </summary>
	protected virtual bool IsTargetInRange(Transform aTarget) {
		return m_CanAttackCollision.IsCollidingWith(aTarget.gameObject);
	}
	#endregion

	#region Init
	private void InitStateMachine() {
		m_StateMachine = new StateMachineGame();

		m_StateMachine.AddState(KNIGHTCLONE_STATE.INITIALISATION, StateMachineGame.TypeActionState.OnEnter, OnEnterInitialisation);

		m_StateMachine.AddState(CHARGE_KNIGHTCLONE_STATE.IDLE, StateMachineGame.TypeActionState.OnEnter, OnEnterIdle);
		m_StateMachine.AddState(CHARGE_KNIGHTCLONE_STATE.IDLE, StateMachineGame.TypeActionState.FixedUpdate, OnUpdateIdle);

		m_StateMachine.AddState(CHARGE_KNIGHTCLONE_STATE.SEEK, StateMachineGame.TypeActionState.OnEnter, OnEnterSeek);
		m_StateMachine.AddState(CHARGE_KNIGHTCLONE_STATE.SEEK, StateMachineGame.TypeActionState.FixedUpdate, OnUpdateSeek);
		m_StateMachine.AddState(CHARGE_KNIGHTCLONE_STATE.SEEK, StateMachineGame.TypeActionState.OnExit, OnExitSeek);

		m_StateMachine.AddState(CHARGE_KNIGHTCLONE_STATE.ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterAttack);
		m_StateMachine.AddState(CHARGE_KNIGHTCLONE_STATE.ATTACK, StateMachineGame.TypeActionState.Update, OnUpdateAttack);
		m_StateMachine.AddState(CHARGE_KNIGHTCLONE_STATE.ATTACK, StateMachineGame.TypeActionState.OnExit, OnExitAttack);

		m_StateMachine.AddState(CHARGE_KNIGHTCLONE_STATE.DESPAWN, StateMachineGame.TypeActionState.OnEnter, OnEnterDespawn);

		// Entering INITIALISATION starts the fade-in, which moves to IDLE when it ends.
		m_StateMachine.SetState(CHARGE_KNIGHTCLONE_STATE.INITIALISATION);
	}
	#endregion
	#endregion
	#region Internal
	#region Behavior
	/// <summary>
	/// The null check covers the time before Init and after OnEnterPool, when no state machine
	/// exists.
	/// </summary>
	private void FixedUpdate() {
		if(m_StateMachine != null) {
			m_StateMachine.SMFixedUpdate();
		}
	}

	private void Update() {
		if(m_StateMachine != null) {
			m_StateMachine.SMUpdate();
		}
	}
	#endregion

	#region State Machine
	private void OnEnterInitialisation() {
		// Renderers are cached here for both fades and cleared again in OnEnterPool.
		m_Renderers = GetComponentsInChildren<Renderer>();

		StartCoroutine("WaitForSpawnIn");
	}

	/// <summary>
	/// Raises the shader's _Dissolve value from -0.5 to 1.5 at 3 per second, which takes about 0.67
	/// s, then goes to IDLE.
	/// </summary>
	private IEnumerator WaitForSpawnIn() {
		float dissolve = -0.5f;
		while(dissolve < MAX_DISSOLVE) {
			dissolve += Time.deltaTime * DISSOLVE_SPEED;
			for(int i = 0; i < m_Renderers.Length; i++) {
				Renderer rend = m_Renderers[i];
				if(rend != null) {
					rend.material.SetFloat("_Dissolve", dissolve);
				}
			}

			yield return null;
		}

		m_StateMachine.SetState(CHARGE_KNIGHTCLONE_STATE.IDLE);
	}

	/// <summary>
	/// Each time the clone goes idle, it picks and faces a random patrol point around the caster.
	/// </summary>
	private void OnEnterIdle() {
		m_AlreadyWaitingPatrol = false;

		GetNextPosition(m_Knight.transform.position, true);

		m_Animator.SetBool(ANIM_RUN, false);
	}

	/// <summary>
	/// Runs every fixed step, so the enemy search repeats until one is found.
	/// </summary>
	private void OnUpdateIdle() {
		if(LookForTarget()) {
			m_StateMachine.SetState(CHARGE_KNIGHTCLONE_STATE.SEEK);
		}
		else {
			Patrol();
		}
	}

	/// <summary>
	/// Faces the target so MoveForward, which pushes along transform.forward, heads toward it.
	/// </summary>
	private void OnEnterSeek() {
		GetNextPosition(m_CurrentTarget.transform.position, false);

		m_Animator.SetBool(ANIM_RUN, true);
	}

	/// <summary>
	/// Re-aims at the target every fixed step before moving, since the target can move.
	/// </summary>
	private void OnUpdateSeek() {
		if(m_CurrentTarget.IsDead()) {
			StopCoroutine(Attack());
			m_StateMachine.SetState(CHARGE_KNIGHTCLONE_STATE.IDLE);
			return;
		}

		if(IsTargetInRange(m_CurrentTarget.transform)) {
			m_StateMachine.SetState(CHARGE_KNIGHTCLONE_STATE.ATTACK);
		}
		else {
			GetNextPosition(m_CurrentTarget.transform.position, false);
			MoveForward();
		}
	}

	private void OnExitSeek() {
		m_Animator.SetBool(ANIM_RUN, false);
	}


	/// <summary>
	/// Stops any leftover motion, then restarts the attack coroutine by name so only one copy runs.
	/// </summary>
	private void OnEnterAttack() {
		m_Rigidbody.velocity = Vector3.zero;
		m_Rigidbody.angularVelocity = Vector3.zero;

		StopCoroutine(ATTACK_COROUTINE_ID);
		StartCoroutine(ATTACK_COROUTINE_ID);
	}

	/// <summary>
	/// Runs every frame and keeps the clone facing the target while it charges.
	/// </summary>
	private void OnUpdateAttack() {
		if(m_CurrentTarget != null) {
			transform.LookAt(m_CurrentTarget.transform.position);

			if(m_CurrentTarget.IsDead()) {
				StopCoroutine(Attack());
				m_StateMachine.SetState(CHARGE_KNIGHTCLONE_STATE.IDLE);
			}

			// Leaving for SEEK waits until no dash is in progress, even when the target is out of
			// range.
			if(!IsTargetInRange(m_CurrentTarget.transform) && !m_IsAttacking) {
				StopCoroutine(Attack());
				m_StateMachine.SetState(CHARGE_KNIGHTCLONE_STATE.SEEK);
			}
		}
		else {
			StopCoroutine(Attack());
			m_StateMachine.SetState(CHARGE_KNIGHTCLONE_STATE.IDLE);
		}
	}

	/// <summary>
	/// Only the Attack loop is stopped here; a ChargeAttackHit already started still runs and can
	/// land its hit.
	/// </summary>
	private void OnExitAttack() {
		m_Animator.SetBool(ANIM_RUN, true);
		StopCoroutine(ATTACK_COROUTINE_ID);
	}

	/// <summary>
	/// Stopping every coroutine first ends attack, patrol and pending-hit timers before the
	/// fade-out starts.
	/// </summary>
	private void OnEnterDespawn() {
		StopAllCoroutines();

		m_Animator.SetBool(ANIM_IDLE, true);
		m_Animator.SetBool(ANIM_ATTACK, false);
		m_Animator.SetBool(ANIM_RUN, false);
		m_Animator.SetBool(ANIM_CHARGE_ATTACK, false);

		StartCoroutine("SpawnOut");
	}

	/// <summary>
	/// Fades the aura over 1 s and reverses the dissolve from 1.5 to -0.5, about 0.67 s, then
	/// returns the clone's own PlayingFX to its pool.
	/// </summary>
	private IEnumerator SpawnOut() {
		m_AuraFX.FadeAndAddToPool(1f);

		float dissolve = MAX_DISSOLVE;
		while(dissolve > MIN_DISSOLVE) {
			dissolve -= Time.deltaTime * DISSOLVE_SPEED;
			for(int i = 0; i < m_Renderers.Length; i++) {
				Renderer rend = m_Renderers[i];
				if(rend != null) {
					rend.material.SetFloat("_Dissolve", dissolve);
				}
			}

			yield return null;
		}

		PlayingFX fx = GetComponent<PlayingFX>();
		if(fx != null) {
			fx.AddToPool();
		}
	}
	#endregion

	#region Detection
	/// <summary>
	/// Stores the closest enemy within m_AllyDetectRange; null means none was found.
	/// </summary>
	private bool LookForTarget() {
		m_CurrentTarget = CombatEnemyUtil.GetClosestEnemyInRange(transform.position, m_Data.m_AllyDetectRange);
		return m_CurrentTarget != null;
	}
	#endregion

	#region Movement
	/// <summary>
	/// Sets velocity directly along the current facing, so GetNextPosition must have turned the
	/// clone first.
	/// </summary>
	private void MoveForward() {
		m_Rigidbody.velocity = m_Data.m_AllySpeed * transform.forward;
	}

	/// <summary>
	/// Either a random point within m_PatrolRadius of aPosition or aPosition itself; a point
	/// outside the arena is dropped, keeping the previous target point and facing.
	/// </summary>
	private void GetNextPosition(Vector3 aPosition, bool aRandomPositionAroundPosition) {
		Vector3 nextPosition;
		if(aRandomPositionAroundPosition) {
			nextPosition = CombatEnemyUtil.GetRandomPositionAroundPosition(aPosition, m_Data.m_PatrolRadius);
		}
		else {
			nextPosition = aPosition;
		}

		if(!MonoSingleton<CombatManager>.Instance.IsPositionInsideArena(nextPosition)) {
			return;
		}

		m_NextPosition = nextPosition;

		transform.LookAt(m_NextPosition);
	}
	#endregion

	#region Patrol
	/// <summary>
	/// Keeps running while farther than 3 units from the patrol point; on arrival it stops the run
	/// animation and starts a single wait.
	/// </summary>
	private void Patrol() {
		if(Vector3.Distance(transform.position, m_NextPosition) > PATROL_TRESHOLD) {
			MoveForward();
			m_Animator.SetBool(ANIM_RUN, true);
		}
		else if(m_AlreadyWaitingPatrol == false) {
			m_Animator.SetBool(ANIM_RUN, false);
			m_AlreadyWaitingPatrol = true;

			StopCoroutine(PATROL_COROUTINE_ID);
			StartCoroutine(PATROL_COROUTINE_ID);
		}
	}
	#endregion

	#region Attack
	/// <summary>
	/// Each loop is one dash: with the defaults, 1 s charge-up, 1 s fully charged, a dash, the hit
	/// 0.2 s later and 2 s of cooldown, about 4 s per dash for 3 dashes.
	/// </summary>
	private IEnumerator Attack() {
		while(m_CurrentTarget != null) {
			// Exhausted attacks end the clone; a dead target only sends it back to IDLE to look
			// for another.
			if(m_NbOfAttacks <= 0 || m_CurrentTarget.IsDead()) {
				if(m_NbOfAttacks <= 0) {
					m_StateMachine.SetState(CHARGE_KNIGHTCLONE_STATE.DESPAWN);
				}
				else {
					m_StateMachine.SetState(CHARGE_KNIGHTCLONE_STATE.IDLE);
				}

				yield break;
			}

			m_IsAttacking = true;

			m_CrowdSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSound(CHARGE_SFX, transform.position, 0f, 500f);

			m_ChargeFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_ChargeFX, transform.position, Vector3.zero, m_Data.m_ChargeTime, "Power", -1f, false, false);
			m_ChargeFX.SetParent(transform);

			m_Animator.SetBool(ANIM_IDLE, false);
			m_Animator.SetBool(ANIM_ATTACK, true);

			m_ChargeUp.SetActive(true);

			yield return m_FullChargeDelay;

			m_ChargeUp.SetActive(false);
			m_FullyCharged.SetActive(true);

			yield return m_AttackDelay;

			m_FullyCharged.SetActive(false);
			m_ChargeFX.AddToPool();

			m_Animator.SetBool(ANIM_ATTACK, false);
			m_Animator.SetBool(ANIM_CHARGE_ATTACK, true);

			// VelocityChange ignores mass, so the dash adds m_DashForce straight to the velocity
			// along the facing.
			m_Rigidbody.AddForce((gameObject.transform.forward) * m_Data.m_DashForce, ForceMode.VelocityChange);

			// The hit is started separately so the cooldown below begins at once instead of
			// waiting for it.
			StartCoroutine("ChargeAttackHit");

			// The cooldown counts down by frame time, so it stays in step with the frame rate.
			float timer = m_Data.m_AllyAttackFrequency;
			while(timer > 0) {
				timer -= Time.deltaTime;
				yield return null;
			}

			m_Animator.SetBool(ANIM_IDLE, true);
		}
	}

	/// <summary>
	/// Waits at the patrol point for m_TimeStayInPositionPatrol seconds, stops early if the clone
	/// starts seeking, then clears the wait flag and picks a new point around the caster.
	/// </summary>
	private IEnumerator WaitTimePatrol() {
		m_Animator.SetBool(ANIM_RUN, false);

		float timer = m_Data.m_TimeStayInPositionPatrol;
		while(timer > 0f) {
			if(m_StateMachine.CompareState(CHARGE_KNIGHTCLONE_STATE.SEEK)) {
				yield break;
			}

			timer -= Time.deltaTime;
			yield return null;
		}

		m_AlreadyWaitingPatrol = false;

		GetNextPosition(m_Knight.transform.position, true);
	}

	/// <summary>
	/// Called by the power when it ends; the sound fades over 1 s while the despawn state starts
	/// the fade-out.
	/// </summary>
	public void DespawnClone() {
		if(m_CrowdSFX != null) {
			m_CrowdSFX.Stop(1f);
		}

		m_StateMachine.SetState(CHARGE_KNIGHTCLONE_STATE.DESPAWN);
	}
	#endregion

	#region Animation Callback
	private void ChargeAttackOutDone() {
	}
	#endregion

	/// <summary>
	/// After m_AttackHitDelay, stuns and damages every targetable enemy in the hit sampler, then
	/// allows the clone to leave the attack state again.
	/// </summary>
	private IEnumerator ChargeAttackHit() {
		yield return new WaitForSeconds(m_Data.m_AttackHitDelay);

		// The count drops before any enemy is checked, so a dash that hits nothing still uses up
		// an attack.
		m_NbOfAttacks--;

		if(m_HitCollider != null) {
			MonoSingleton<GameAudioManager>.Instance.Play2DSound(CROWD_SFX, 1f, 0f);

			List<GameObject> channelEnemies = m_HitCollider.GetCollisions(LayerMaskConstants.ENEMY);
			foreach(GameObject dmgObject in channelEnemies) {
				CharacterController tempController = dmgObject.GetComponent<CharacterController>();
				if(tempController != null && tempController.IsTargetable()) {
					// The stun is applied under CC_ID so ClearEffect can find and release it
					// later.
					tempController.GetCrowdControlled(new CrowdControlledInfo(CC_ID, typeof(StunBehavior), ECrowdControlPriority.STUNNED, m_Data.GenericData.PowerColor, m_CCParams));

					tempController.ReceiveHit(m_HitData);
				}
			}

			m_IsAttacking = false;
		}
	}

	/// <summary>
	/// Releases the stun carrying CC_ID from every living enemy that still has it.
	/// </summary>
	private void ClearEffect() {
		List<CharacterController> enemies = CombatEnemyUtil.GetAliveEnemyList();

		for(int i = 0; i < enemies.Count; i++) {
			CharacterController enemy = enemies[i];

			if(enemy != null) {
				if(enemy.IsCrowdControlled(CC_ID)) {
					enemy.ReleaseCrowdControl(CC_ID);
				}
			}
		}
	}

	/// <summary>
	/// Both FX are checked for null because either may never have been played.
	/// </summary>
	public void AddFXToPool() {
		if(m_ChargeFX != null) {
			m_ChargeFX.AddToPool();
		}

		if(m_AuraFX != null) {
			m_AuraFX.AddToPool();
		}
	}
	#endregion

	#region If We Use PoolManager
	/// <summary>
	/// Hides the charge visuals and loads this power's data.
	/// </summary>
	public void OnExitPool() {
		m_ChargeUp.SetActive(false);
		m_FullyCharged.SetActive(false);

		m_Data = PowerUtil.GetPowerData(EPower.STUNNING_SHOWMANSHIP).SpecificData as StunningShowmanshipData;
	}

	/// <summary>
	/// Clearing m_StateMachine stops Update and FixedUpdate from driving any state until Init runs
	/// again.
	/// </summary>
	public void OnEnterPool() {
		StopAllCoroutines();
		ClearEffect();
		
		m_ChargeUp.SetActive(false);
		m_FullyCharged.SetActive(false);

		transform.rotation = Quaternion.identity;
		transform.position = Vector3.zero;

		m_Renderers = null;

		m_StateMachine = null;

		m_AlreadyWaitingPatrol = false;
		m_IsAttacking = false;

		AddFXToPool();
	}
	#endregion

	#region Old
	#region Event
	private void PlayFootStep() {
	}

	protected virtual void OnAttackDone() {
	}

	#region Soon To Be Deprecated
	/// <summary>
	/// Skips the call when there is no state machine or the state is already active, so its enter
	/// callbacks don't run again.
	/// </summary>
	private void ChangeState(System.Enum aState) {
		if(m_StateMachine == null || m_StateMachine.CompareState(aState)) {
			return;
		}

		m_StateMachine.SetState(aState);
	}
	#endregion
	#endregion
	#endregion
}
