/*
 * Runs a boss enemy that waits in idle for a short cooldown while facing its target, then enters
 * the next attack from a data-defined order that wraps around. Each attack state only fires an
 * animator trigger, and the damaging work happens later in the public animation-event methods. The
 * stone path attack burrows the boss: it becomes invincible and untargetable, moves to a raycast
 * destination, then emerges on arrival or after a fallback delay. The current boss phase scales
 * every attack, adding shards, paths, launchers, shockwaves, summons and walls. Wall slots,
 * summoned enemies and looped sound handles are state shared across these methods.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;
using System.Collections;

public class Rogul : ForbiddenBoss
{
	/// <summary>
	/// Numeric ids for the boss-specific states; the attack order in RogulData holds values that
	/// are passed to ChangeState.
	/// </summary>
	public enum ROGUL_STATE
	{
		ROGUL_POWER_ACTIVATION = 10,
		ROGUL_FLEE = 13,
		STONE_SHARD = 14,
		STONE_PATH = 15,
		STONE_COCOON = 16,
		STONE_SPIKES = 17,
	}

	/// <summary>
	/// Set in FetchComponents; the projectile launch point and the burrow and flee positions are
	/// read from it.
	/// </summary>
	protected RogulVisualReference	m_VisualReference;

	/// <summary>
	/// Set in FetchComponents from the enemy data; nearly every attack reads its timings, radii and
	/// effects, so SetupEnemy must run before any attack.
	/// </summary>
	protected RogulData				m_Data;

	const string					STONESHARD = "StoneShard";
	const string					STONEPATH = "StonePath";
	const string					STONEPATHOUT = "StonePathOut";
	const string					STONECOCOON = "StoneCocoon";
	const string					STONECOCOONOUT = "StoneCocoonOut";
	const string					STONESPIKE = "StoneSpike";
	const string					STONESPIKEOUT = "StoneSpikeOut";

	const string					ATTACK_SFX = "Rogul_Attack_SFX";
	const string					SPAWN_SFX = "Rogul_Spawning_SFX";
	const string					PATHBURROW_SFX = "Rogul_PathBurrow_SFX";
	const string					PATHDIG_SFX = "Rogul_PathDig_SFX";
	const string					PATHATTACK_SFX = "Rogul_PathAttack_SFX";
	const string					STONECOCOONTRANSFORM_SFX = "Rogul_StoneCocoonTransform_SFX";
	const string					STONECOCOONSHOCKWAVE_SFX = "Rogul_StoneCocoonShockwave_SFX";
	const string					STONESPIKES_SFX = "Rogul_StoneSpikes_SFX";
	const string					MOVELOOP_SFX = "Rogul_MovementLoop_SFX";
	const string					STONEWALLSPAWN_SFX = "Rogul_StoneWallSpawn_SFX";
	/// <summary>
	/// Looping dig sound while burrowed; a non-null handle also counts as being underground in
	/// IsUnderground.
	/// </summary>
	AudioObject						m_BurrowSFX;
	AudioObject						m_MoveSFX;

	int								m_StoneShardDamage;
	int								m_StonePathDamage;
	int								m_ShockwaveDamage;
	int								m_StoneSpikeDamage;
	/// <summary>
	/// Underground effect parented to the boss; a non-null value also marks the boss as
	/// underground.
	/// </summary>
	PlayingFX						m_UndergroundFx;
	float							m_MovementTimer;
	/// <summary>
	/// Six wall slots built by InitWallPosition; m_WallSpawned holds one flag per slot, set on
	/// spawn and cleared when that wall breaks.
	/// </summary>
	Vector3[]						m_WallPositions;
	bool[]							m_WallSpawned;
	/// <summary>
	/// Spike animation events seen in the current cast; reset once it reaches m_StoneSpikeCount.
	/// </summary>
	int								m_StoneSpikeCurrentCount;
	/// <summary>
	/// Enemies summoned by this boss; dead ones are pruned before the cap check in SpawnEnemy.
	/// </summary>
	List<EnemyController>			m_SpawnedEnemies = new List<EnemyController>();
	/// <summary>
	/// Time.time before which CheckDistanceFromCenter will not pick a new flee heading.
	/// </summary>
	float							m_FleeCooldown;
	/// <summary>
	/// Starts at -1 so that the first SetNextState call advances it to index 0.
	/// </summary>
	int								m_CurrentAttackIndex = -1;
	/// <summary>
	/// Seconds left in idle before the next attack; the initial 2 makes the first attack wait as
	/// well.
	/// </summary>
	float							m_Cooldown = 2f;

	protected override void Start()
	{
		m_MoveEpsilonSqr = GetComponent<CapsuleCollider>().radius;
		m_CurrentBossPhase = FORBIDDEN_BOSS_PHASE.PHASE_ONE;

		// Wall slots need the current combat zone. If none exists yet, the arrays stay null and
		// GetRemainingWallIndex tries again.
		InitWallPosition();
		base.Start();
		// Movement loop sound kept for the boss's lifetime; StopAllLoops ends it.
		m_MoveSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSound(MOVELOOP_SFX, transform.position, 0f, 500f);
	}

	protected override void OnUpdateIdle()
	{
		base.OnUpdateIdle();
		// Once the cooldown has run out, every idle update retries until a live target exists and
		// no power activation is running.
		if(m_Cooldown <= 0)
		{
			if(HasTarget() && !mStateMachine.CompareState(FORBIDDEN_BOSS_STATE.POWER_ACTIVATION))
			{
				// Passes the index of the last attack; SetNextState advances from it.
				SetNextState(m_CurrentAttackIndex);
			}
		}
		else
		{
			LookAtTarget();
			m_Cooldown -= Time.deltaTime;
		}
	}

	private bool HasTarget()
	{
		// A target counts only while it is assigned and its KnightController is not dead.
		return m_Target != null && (m_Target as KnightController).IsDead() == false;
	}

	private void SetNextState(int aNextState)
	{
		// A pending phase change takes priority over the next attack. The attack index and
		// cooldown are left unchanged, so the attack order resumes where it stopped.
		if (m_PhaseChanging)
		{
			ChangeState(FORBIDDEN_BOSS_STATE.PHASE_CHANGE);
		}
		else
		{
			// Wraps around the order. With four entries, index 3 gives 4 >= 4, so it returns to 0;
			// the starting -1 gives 0.
			m_CurrentAttackIndex = (aNextState + 1) >= m_Data.m_AttackOrder.Length ? 0 : aNextState + 1;
			ChangeState(m_Data.m_AttackOrder[m_CurrentAttackIndex]);
			// Rearms the idle delay so the boss pauses 2 s after this attack returns to idle.
			m_Cooldown = 2f;
		}
	}



	protected override void InitStateMachine ()
	{
		// Flee state: the enter action picks a heading, each FixedUpdate moves along it, and the
		// exit action restores the rotation lock and the animation.
		mStateMachine.AddState(ROGUL_STATE.ROGUL_FLEE, StateMachineGame.TypeActionState.OnEnter, new Action(OnEnterRogulFlee));
		mStateMachine.AddState(ROGUL_STATE.ROGUL_FLEE, StateMachineGame.TypeActionState.FixedUpdate, new Action(OnUpdateRogulFlee));
		mStateMachine.AddState(ROGUL_STATE.ROGUL_FLEE, StateMachineGame.TypeActionState.OnExit, new Action(OnExitRogulFlee));

		// Attack states register only an enter action that fires the animation; damage happens in
		// the matching On...AnimEvent methods.
		mStateMachine.AddState(ROGUL_STATE.STONE_SHARD, StateMachineGame.TypeActionState.OnEnter,	new Action(OnEnterStoneShard));
		mStateMachine.AddState(ROGUL_STATE.STONE_PATH, StateMachineGame.TypeActionState.OnEnter,	new Action(OnEnterStonePath));
		mStateMachine.AddState(ROGUL_STATE.STONE_COCOON, StateMachineGame.TypeActionState.OnEnter,	new Action(OnEnterStoneCocoon));
		mStateMachine.AddState(ROGUL_STATE.STONE_SPIKES, StateMachineGame.TypeActionState.OnEnter,	new Action(OnEnterStoneSpikes));
		mStateMachine.AddState(ROGUL_STATE.STONE_SPIKES, StateMachineGame.TypeActionState.OnEnter,	new Action(OnUpdateStoneSpikes));
		// Base states are registered after the boss states; the boss then starts idle unless it is
		// crowd controlled.
		base.InitStateMachine();

		if (!IsCrowdControlled())
		{
			GoIdle();
		}
	}

	protected override void OnExitSpawning()
	{
		base.OnExitSpawning();
		// Enemies stop colliding with each other once this boss has spawned. This is a global
		// layer setting, undone in OnDisable and CancelAttackForCutscene.
		Physics.IgnoreLayerCollision(LayerConstants.ENEMY, LayerConstants.ENEMY, true);
	}
	protected override void OnDisable()
	{
		base.OnDisable();
		Physics.IgnoreLayerCollision(LayerConstants.ENEMY, LayerConstants.ENEMY, false);
	}

	protected override void OnEnterKO()
	{
		mAnimator.SetTrigger("KO");
		CancelAttackForCutscene();
		base.OnEnterKO();
	}

	public virtual void SetState( Enum aState )
	{
		ChangeState(aState);
	}

	/// <summary>
	/// Stops everything this boss has started: enemy-to-enemy collision comes back, all enemies are
	/// killed, the burrow effect and sound loops stop, and pending Invoke calls are dropped.
	/// </summary>
	protected override void CancelAttackForCutscene()
	{
		Physics.IgnoreLayerCollision(LayerConstants.ENEMY, LayerConstants.ENEMY, false);
		MonoSingleton<CombatManager>.Instance.KillAllEnemies();
		if(m_UndergroundFx)
		{
			StopUndergroundFx();
		}
		StopAllLoops();
		// Drops any scheduled StoneCocoonExit and SpawnShockwave calls.
		CancelInvoke();
		base.CancelAttackForCutscene();
	}

	public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
	{
		base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
		FetchComponents();
	}

	protected override void InitEnemyStats()
	{
		base.InitEnemyStats();

		// Each attack's damage comes from the enemy stats by key; the shockwave key is written as
		// a literal.
		m_StoneShardDamage = GetEnemyStat(STONESHARD);
		m_StonePathDamage = GetEnemyStat(STONEPATH);
		m_ShockwaveDamage = GetEnemyStat("Shockwave");
		m_StoneSpikeDamage = GetEnemyStat(STONESPIKE);
	}

	protected virtual void FetchComponents()
	{
		m_VisualReference = GetComponent<RogulVisualReference>();
		m_Data = GetEnemyData() as RogulData;
	}


	private void OnEnterRogulFlee()
	{
		// Equal chance of a clockwise or counter-clockwise flee.
		m_FleeDirection = UnityEngine.Random.value > 0.5 ? EFleeDirection.CLOCKWISE : EFleeDirection.COUNTER_CLOCKWISE;
		// The heading is one of four diagonal unit vectors, such as (0.707, 0, -0.707).
		mFleeDirection = RandomVector3();
		// Flee length in seconds, counted down in fixed steps.
		m_MovementTimer = m_Data.m_MovementDuration;
		mAnimator.SetBool("IsRunning",true);
		// The boss may turn while running; OnExitRogulFlee locks the rotation again.
		FreezeRotationY(false);
	}

	protected override IEnumerator TerminatePowerDelayed()
	{
		// The power ends after the duration set in its data.
		yield return new WaitForSeconds(m_ForbiddenPowerData.SpecificData.Duration);
		StopPower();
	}

	private Vector3 RandomVector3()
	{
		float x = UnityEngine.Random.Range(0f,1f) * UnityEngine.Random.value > 0.5 ? 1f : -1f;
		float z = UnityEngine.Random.Range(0f,1f) * UnityEngine.Random.value > 0.5 ? 1f : -1f;
		Vector3 result = new Vector3(x,0f,z);
		result = result.normalized;
		return result;
	}

	private void OnUpdateRogulFlee()
	{
		// Each fixed step aims one unit ahead along the heading; CheckDistanceFromCenter may
		// replace the heading.
		MoveTowards(transform.position + mFleeDirection,true,true);
		CheckArenaLimitCollisions();
		CheckDistanceFromCenter();
		m_MovementTimer -= Time.fixedDeltaTime;
		// A pending phase change also ends the flee early, so that idle can route into
		// PHASE_CHANGE.
		if(m_MovementTimer <= 0f || m_PhaseChanging)
		{
			GoIdle();
		}
	}

	private void CheckDistanceFromCenter()
	{
		// Redirects at most once per second. The new heading points at a random spot inside the
		// allowed disc: with a radius of 10 at the origin, the target lies within 10 units of the
		// center.
		if(m_FleeCooldown < Time.time && IsTooFarFromCenter())
		{
			Vector3 center = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.transform.position;
			Vector2 coord = UnityEngine.Random.insideUnitCircle * m_Data.m_MaxDistanceFromCombatCenter;
			Vector3 newPos = center + new Vector3(coord.x, 0, coord.y);
			// Measured from the visual reference position, not from the root transform.
			mFleeDirection = (newPos - m_VisualReference.transform.position).normalized;
			m_FleeCooldown = Time.time + 1f;
		}
	}

	private bool IsTooFarFromCenter()
	{
		if (MonoSingleton<EnemySpawnManager>.Instance != null)
		{
			// Squared distances skip the square root. With a max of 10 the limit is 100; a boss 12
			// units out gives 144 > 100, so it is too far.
			float distanceFromCenter = (transform.position - MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.transform.position).sqrMagnitude;
			float maxDistance = m_Data.m_MaxDistanceFromCombatCenter * m_Data.m_MaxDistanceFromCombatCenter;
			return distanceFromCenter > maxDistance;
		}

		// With no spawn manager the boss never counts as too far.
		return false;
	}

	private void OnExitRogulFlee()
	{
		FreezeRotationY(true);
		mAnimator.SetBool("IsRunning",false);
	}

	private void OnEnterStoneShard()
	{
		LookAtTarget();
		mAnimator.SetTrigger(STONESHARD);
	}

	private void OnStoneShardAnimEvent()
	{
		if(HasTarget())
		{
			MonoSingleton<GameAudioManager>.Instance.Play3DSound(ATTACK_SFX, transform.position, 0f, 500f);
			// Normalized before y is zeroed, so the direction is shorter than one unit when the
			// target is at a different height.
			Vector3 direction = (m_Target.transform.position - m_VisualReference.m_ProjectileLaunchPosition.position).normalized;
			direction.y = 0;
			// Phase one throws one shard at the target. Phase two throws two at plus and minus the
			// shard angle, and phase three adds the center shard; with an angle of 20 the shots go
			// at -20, 0 and +20 degrees.
			switch(m_CurrentBossPhase)
			{
			case FORBIDDEN_BOSS_PHASE.PHASE_ONE:
				ThrowStoneShard(m_VisualReference.m_ProjectileLaunchPosition.position, direction, m_StoneShardDamage);
				break;
			case FORBIDDEN_BOSS_PHASE.PHASE_TWO:
				ThrowStoneShard(m_VisualReference.m_ProjectileLaunchPosition.position, Quaternion.AngleAxis(-m_Data.m_StoneShardAngle, Vector3.up) * direction, m_StoneShardDamage);
				ThrowStoneShard(m_VisualReference.m_ProjectileLaunchPosition.position, Quaternion.AngleAxis(m_Data.m_StoneShardAngle, Vector3.up) * direction, m_StoneShardDamage);
				break;
			case FORBIDDEN_BOSS_PHASE.PHASE_THREE:
				ThrowStoneShard(m_VisualReference.m_ProjectileLaunchPosition.position, Quaternion.AngleAxis(-m_Data.m_StoneShardAngle, Vector3.up) * direction, m_StoneShardDamage);
				ThrowStoneShard(m_VisualReference.m_ProjectileLaunchPosition.position, direction, m_StoneShardDamage);
				ThrowStoneShard(m_VisualReference.m_ProjectileLaunchPosition.position, Quaternion.AngleAxis(m_Data.m_StoneShardAngle, Vector3.up) * direction, m_StoneShardDamage);
				break;
			default:
				break;
			}
		}
	}

	private void ThrowStoneShard(Vector3 aLaunchPosition, Vector3 aDirection, int aDamage)
	{
		// Spawned facing world forward; Shoot sets the direction it actually travels.
		PlayingFX projectile = PlayEnemyFX(m_Data.m_FxStoneShard, aLaunchPosition, Vector3.forward);
		StoneShardProjectile stoneProjectile = projectile.GetComponent<StoneShardProjectile>();
		// Passes this boss as the owner, with the impact effect used on hit.
		stoneProjectile.Init(aDamage, m_Data.m_FxShardImpact,this);
		stoneProjectile.Shoot(aDirection, m_Data.m_StoneShardSpeed);
	}

	private void OnEnterStonePath()
	{
		mAnimator.SetTrigger(STONEPATH);
		LookAtTarget();
	}

	public void OnStonePathAnimEvent()
	{
		if(HasTarget())
		{
			// The flattened center direction plus two copies rotated by minus and plus the path
			// angle.
			Vector3 direction = (m_Target.transform.position - m_VisualReference.m_ProjectileLaunchPosition.position).normalized;
			direction.y = 0;
			Vector3[] directions = new Vector3[3];
			directions[0] = direction;
			directions[1] = Quaternion.AngleAxis(-m_Data.m_StonePathAngle, Vector3.up) * direction;
			directions[2] = Quaternion.AngleAxis(m_Data.m_StonePathAngle, Vector3.up) * direction;

			// A stationary base piece at the boss's feet, placed in every phase.
			CreateStonePathBase(transform.position, directions[0], m_StonePathDamage);

			// Number of path lines built, and the number of path ends used below.
			int destinationCount = 0;
			switch(m_CurrentBossPhase)
			{
				case FORBIDDEN_BOSS_PHASE.PHASE_ONE:
					destinationCount = 1;
				StartCoroutine(CreateStonePath(transform.position, directions[0], m_StonePathDamage));
				break;
				case FORBIDDEN_BOSS_PHASE.PHASE_TWO:
				case FORBIDDEN_BOSS_PHASE.PHASE_THREE:
					destinationCount = 3;
				StartCoroutine(CreateStonePath(transform.position, directions[1], m_StonePathDamage));
				StartCoroutine(CreateStonePath(transform.position, directions[0], m_StonePathDamage));
				StartCoroutine(CreateStonePath(transform.position, directions[2], m_StonePathDamage));
				break;
				default:
				break;
			}

			int destIndex = 0;
			// The boss burrows toward the end of the center path, index 0.
			Vector3 dest = GetPathDestination(directions[destIndex]);
			StonePathTeleportStart(dest);
			// For phases whose integer value is at least 1, the other path ends get launchers.
			// With three paths the loop visits index 1, then 2; with one path it does not run.
			if((int)m_CurrentBossPhase >= 1)
			{
				for (int i = 0; i < destinationCount - 1; i++)
				{
					destIndex = ++destIndex >= destinationCount ? 0 : destIndex;
					Vector3 spawnPoint = GetPathDestination(directions[destIndex]);
					// No launcher within 3 units of the target, since 9 is 3 squared.
					if (!IsLocationNearbyMech(spawnPoint))
					{
						SpawnStoneBallLauncher(spawnPoint);
					}
				}
			}
			MonoSingleton<GameAudioManager>.Instance.Play3DSound(PATHBURROW_SFX, transform.position, 0f, 500f);
		}
	}

	private bool IsLocationNearbyMech(Vector3 aSpawnDestination)
	{
		float distanceFromMech = (aSpawnDestination - m_Target.transform.position).sqrMagnitude;

		return distanceFromMech < 9f;
	}

	private void CreateStonePathBase(Vector3 aLaunchPosition, Vector3 aDirection, int aDamage)
	{
		PlayingFX projectile = PlayEnemyFX(m_Data.m_FxStonePath, aLaunchPosition, aDirection);
		StonePath stoneProjectile = projectile.GetComponent<StonePath>();
		// Zero speed keeps this piece in place.
		stoneProjectile.Init(aDamage,m_Data.m_StonePathStunDuration, m_Data.m_FxHitImpact,this);
		stoneProjectile.Shoot(aDirection, 0f);
	}

	private Vector3 GetPathDestination(Vector3 aDirection)
	{
		// Stops at the first arena limit hit, otherwise the full length. With a max of 15 and a
		// limit 9 units away, the destination is 9 units out.
		float distance = m_Data.m_StonePathMaxLength;
		RaycastHit hitInfo;
		int mask = 1 << LayerConstants.ARENA_LIMIT;
		if(Physics.Raycast(transform.position, aDirection, out hitInfo, m_Data.m_StonePathMaxLength, mask))
		{
			distance = hitInfo.distance;
		}
		return transform.position + aDirection * distance;
	}

	/// <summary>
	/// Lays path segments every 1.5 units, one every 0.25 s, alternating modules A and B. A 10-unit
	/// reach gives (int)6.67 = 6 segments at 1.5 through 9 units.
	/// </summary>
	private IEnumerator CreateStonePath(Vector3 aLaunchPosition, Vector3 aDirection, int aDamage)
	{
		float maxDistance = m_Data.m_StonePathMaxLength;
		int groundMask = 1 << LayerConstants.ARENA_LIMIT;
		RaycastHit hitInfo;
		// Runs before the first yield, so it happens in the frame StartCoroutine is called, when
		// transform.position still equals the launch position.
		if(Physics.Raycast(transform.position, aDirection, out hitInfo, m_Data.m_StonePathMaxLength, groundMask))
		{
			maxDistance = hitInfo.distance;
		}

		Vector3 position = aLaunchPosition;
		for (int i = 0; i < (int)(maxDistance / 1.5f); i++)
		{
			position += aDirection * 1.5f;
			PlayingFX projectileFX = PlayEnemyFX(i % 2 == 1?m_Data.m_FxStonePathModuleB:m_Data.m_FxStonePathModuleA, position, aDirection);
			StonePath pathSegement = projectileFX.GetComponent<StonePath>();
			pathSegement.Init(aDamage, m_Data.m_StonePathStunDuration, m_Data.m_FxHitImpact,this);
			pathSegement.Shoot(aDirection, 0f);

			// A dead boss stops extending the path.
			if (IsDead())
			{
				break;
			}
			yield return new WaitForSeconds(0.25f);
		}
	}

	private void StonePathTeleportStart(Vector3 aTeleportDestination)
	{
		// A dig loop still running from a previous burrow is stopped before the new one starts, so
		// only one handle exists.
		if(m_BurrowSFX != null)
		{
			m_BurrowSFX.Stop();
			m_BurrowSFX = null;
		}
		m_BurrowSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSound(PATHDIG_SFX, transform.position, 0f, 500f);
		// Invincible, no knight-to-enemy collisions and not targetable until
		// OnStonePathTeleportEnd.
		SetUntouchable(true);
		PlayUndergroundFX();
		// Speed boost for the burrow run; the end reverses it with the negative value.
		ChangeMoveSpeed(m_Data.m_StonePathMoveForce, true);
		// The emergence can come from reaching the destination or from the fallback in
		// SetDestination. The IsUnderground check makes whichever runs second do nothing.
		OnDestinationReached += OnStonePathTeleportEnd;
		StartCoroutine(SetDestination(aTeleportDestination));
	}

	private IEnumerator SetDestination(Vector3 aTeleportDestination)
	{
		// Waits 0.5 s before moving, then forces the emergence 5 s later if arrival has not
		// already done it.
		yield return new WaitForSeconds(0.5f);
		MoveDestination = aTeleportDestination;
		yield return new WaitForSeconds(5f);
		OnStonePathTeleportEnd();
	}

	private void OnStonePathTeleportEnd()
	{
		// The first call clears both underground markers, so repeated calls do not reapply the
		// speed change or the unsubscribe.
		if(IsUnderground())
		{
			if(m_BurrowSFX != null)
			{
				m_BurrowSFX.Stop();
				m_BurrowSFX = null;
			}
			MonoSingleton<GameAudioManager>.Instance.Play3DSound(PATHATTACK_SFX, transform.position, 0f, 500f);
			OnDestinationReached -= OnStonePathTeleportEnd;
			SetUntouchable(false);
			StopUndergroundFx();
			PlayEmergeFx();
			ChangeMoveSpeed(-m_Data.m_StonePathMoveForce, true);
			mAnimator.SetTrigger(STONEPATHOUT);
		}
	}

	private bool IsUnderground()
	{
		// True while either the dig sound handle or the underground effect is still set.
		return m_UndergroundFx != null || m_BurrowSFX != null;
	}

	private void SetUntouchable(bool aUntouchable)
	{
		IsInvincible = aUntouchable;
		// Layer-wide setting that affects all knights and all enemies, not only this boss.
		Physics.IgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.ENEMY, aUntouchable);
		SetTargetable(!aUntouchable);
	}

	private void SpawnStoneBallLauncher(Vector3 aSpawnPoint)
	{
		// Short emerge effect; the launcher itself lives for the crumble timer.
		PlayEnemyFX(m_Data.m_FxStoneBallLauncherEmerge, aSpawnPoint, transform.forward, 2f);
		PlayingFX stonBallLauncherFx = PlayEnemyFX(m_Data.m_FxStoneBallLauncher, aSpawnPoint, transform.forward, m_Data.m_StoneBallLauncherCrumbleTimer);
		StoneBallLauncher stoneBallLauncher = stonBallLauncherFx.GetComponent<StoneBallLauncher>();
		stoneBallLauncher.Init(ref m_Target, m_Data.m_StoneBallLauncherAttackSpeed, m_Data.m_StoneBallLauncherCrumbleTimer, m_StoneShardDamage);
		// Launcher shots reuse ThrowStoneShard, so they use the same shard effect and speed. Both
		// handlers are removed when the launcher breaks.
		stoneBallLauncher.OnStoneShard += ThrowStoneShard;
		stoneBallLauncher.OnBreak += OnStoneBallLauncherBreak;
	}

	void OnStoneBallLauncherBreak(PlayingFX aFx)
	{
		StoneBallLauncher stonBallLauncher = aFx.GetComponent<StoneBallLauncher>();
		stonBallLauncher.OnBreak -= OnStoneBallLauncherBreak;
		stonBallLauncher.OnStoneShard -= ThrowStoneShard;
		// Only in phase three, and only when m_BrokenFromGPI is false, does a broken launcher
		// leave an enemy at its spot.
		if(m_CurrentBossPhase == FORBIDDEN_BOSS_PHASE.PHASE_THREE && !stonBallLauncher.m_BrokenFromGPI)
		{
			SpawnEnemy(stonBallLauncher.transform.position);
		}
	}

	private void SpawnEnemy(Vector3 aPosition)
	{
		ManageEnemyList();
		// The list is pruned of dead enemies first, so only living summons count toward the cap.
		if(m_SpawnedEnemies.Count < m_Data.m_MaxSpawnedEnemies)
		{
			EnemyController enemy = MonoSingleton<EnemySpawnManager>.Instance.CreateEnemy(m_Data.m_StoneBallLauncherCrumbleEnemy, aPosition);
			m_SpawnedEnemies.Add(enemy);
		}
	}

	/// <summary>
	/// Removes entries whose enemy is dead, so they stop counting toward m_MaxSpawnedEnemies.
	/// </summary>
	private void ManageEnemyList()
	{
		if(m_SpawnedEnemies != null)
		{
			for (int i = 0; i < m_SpawnedEnemies.Count; i++)
			{
				if(m_SpawnedEnemies[i].IsDead())
				{
					m_SpawnedEnemies.RemoveAt(i);
				}
			}
		}
	}


	private void PlayUndergroundFX()
	{
		m_UndergroundFx = PlayEnemyFX(m_Data.m_FxRogulUnderground, m_VisualReference.transform.position, Vector3.forward);
		// Parented so the effect follows the boss while it moves underground.
		m_UndergroundFx.transform.parent = transform;
	}

	private void StopUndergroundFx()
	{
		if(m_UndergroundFx != null)
		{
			// Returned to the pool and cleared, which also clears one of the underground markers.
			m_UndergroundFx.AddToPool();
			m_UndergroundFx = null;
		}
	}

	private void OnEnterStoneCocoon()
	{
		mAnimator.SetTrigger(STONECOCOON);
	}

	public void OnStoneCocoonAnimEvent()
	{
		// Adds the reduction as a negative multiplier; StoneCocoonExit adds the same amount back,
		// so 0.5 becomes -0.5 and then +0.5.
		AddReceivedDamageMultiplier((-1) * m_Data.m_StoneCocoonDamageReduction);
		SpawnCocoon();
	}

	private void SpawnCocoon()
	{
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(STONECOCOONTRANSFORM_SFX, transform.position, 0f, 500f);
		PlayEnemyFX(m_Data.m_FxStoneCocoonEmerge, transform.position, transform.forward, 2f);
		// The cocoon effect lasts one second longer than the timer, so it is still present when
		// the exit runs.
		PlayingFX cocoon = PlayEnemyFX(m_Data.m_FxStoneCocoon, m_VisualReference.transform.position,Vector3.forward, m_Data.m_StoneCocoonTimer + 1f);
		cocoon.GetComponent<StoneCocoon>().Init(m_Data.m_StoneCocoonTimer);
		// Called by name, so renaming StoneCocoonExit silently breaks the exit.
		Invoke("StoneCocoonExit", m_Data.m_StoneCocoonTimer);
		SpawnShockwave();
		if(m_CurrentBossPhase == FORBIDDEN_BOSS_PHASE.PHASE_THREE)
		{
			PlayShockwaveLoopFx();
			// Extra waves in phase three: a 6 s timer gives (6-2)/1 = 4 waves at 1, 2, 3 and 4 s,
			// on top of the immediate wave and the exit wave. A timer of 2.5 gives 0, and a timer
			// under 2 gives a negative count, so the loop does not run.
			int waveCount = (int)((m_Data.m_StoneCocoonTimer - 2f)/1f);
			for (int i = 0; i < waveCount; i++)
			{
				Invoke("SpawnShockwave", 1f + i * 1f);
			}
		}
	}

	private void StoneCocoonExit()
	{
		// For phases whose integer value is at least 1, the exit adds a shockwave and summons a
		// launcher in phase three or an enemy otherwise.
		if((int)m_CurrentBossPhase >= 1)
		{
			SpawnShockwave();
			if(m_CurrentBossPhase == FORBIDDEN_BOSS_PHASE.PHASE_THREE)
			{
				SpawnStoneBallLauncher(transform.position);
			}
			else
			{
				SpawnEnemy(transform.position);	
			}
		}
		PlayEmergeFx();
		// Restores the damage reduction applied in OnStoneCocoonAnimEvent.
		AddReceivedDamageMultiplier(m_Data.m_StoneCocoonDamageReduction);
		mAnimator.SetTrigger(STONECOCOONOUT);
	}

	private void PlayEmergeFx()
	{
		PlayEnemyFX(m_Data.m_FxRogulEmerge, transform.position, transform.forward, 2f);
	}

	private void SpawnShockwave()
	{
		PlayShockwaveFX();
		// Camera shake plays on every wave, even when there is no target.
		MonoSingleton<CombatManager>.Instance.AddCameraShake( new CamShake(1.5f, 85f, 0.955f));
		if(HasTarget())
		{
			// Only colliders on the knight layer within the shockwave radius are hit; each one
			// found is damaged and stunned.
			Collider[] enemies = Physics.OverlapSphere(transform.position, m_Data.m_StoneCocoonShockwaveRadius, 1 << LayerConstants.KNIGHT);
			for (int i = 0; i < enemies.Length; i++)
			{
				KnightController mech = enemies[i].GetComponent<KnightController>();
				if(mech != null)
				{
					int aDamage = Mathf.RoundToInt(m_ShockwaveDamage);
					HitData hit = new HitData(aDamage, this, null);
					hit.HitFX = m_Data.m_FxHitImpact;
					hit.FxPoolName = "CombatSpecific";
					mech.ReceiveHit(hit);
					StunnedEffect stun = mech.AddStatusEffect<StunnedEffect>();
					StatusEffectData stunData = new StatusEffectData();
					stunData.m_Duration = m_Data.m_StoneCocoonStunDuration;
					stunData.m_StatusClass = typeof(StunnedEffect);
					// The stun is initialized only when AddStatusEffect returned an effect.
					if(stun != null)
					{
						stun.Init(stunData);
					}
				}
			}
		}
	}

	private void PlayShockwaveFX()
	{
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(STONECOCOONSHOCKWAVE_SFX, transform.position, 0f, 500f);
		PlayEnemyFX(m_Data.m_FxStoneCocoonShockwave, transform.position, Vector3.zero, 2f);
	}

	private void PlayShockwaveLoopFx()
	{
		// The loop effect lasts as long as the cocoon timer.
		PlayEnemyFX(m_Data.m_FxStoneCocoonShockwaveLoop, transform.position, Vector3.zero, m_Data.m_StoneCocoonTimer);
	}
	
	public void OnStoneWallAnimEvent()
	{
		SpawnStoneWalls();
		// Clearing the flag lets SetNextState resume attacks instead of entering PHASE_CHANGE.
		m_PhaseChanging = false;
	}

	private void InitWallPosition()
	{
		// Three slots on the back edge and three on the front edge: at 0.75 of the left limit, at
		// the center, and at 0.75 of the right limit. With a center at the origin, left and right
		// of 10 and back and front of 8, the slots are (-7.5,0,-8), (0,0,-8), (7.5,0,-8) and the
		// same three at z = 8.
		CombatZone combatZone = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone();
		if(combatZone)
		{
			Vector3 center = combatZone.m_Center.position;		
			m_WallPositions = new Vector3[]
			{
				new Vector3(center.x - combatZone.m_CollisionLimits.m_Left * 0.75f, center.y, center.z - combatZone.m_CollisionLimits.m_Back), 
				new Vector3(center.x, center.y, center.z - combatZone.m_CollisionLimits.m_Back), 
				new Vector3(center.x + combatZone.m_CollisionLimits.m_Right * 0.75f, center.y, center.z - combatZone.m_CollisionLimits.m_Back),

				new Vector3(center.x - combatZone.m_CollisionLimits.m_Left * 0.75f, center.y, center.z + combatZone.m_CollisionLimits.m_Front), 
				new Vector3(center.x, center.y, center.z + combatZone.m_CollisionLimits.m_Front), 
				new Vector3(center.x + combatZone.m_CollisionLimits.m_Right * 0.75f, center.y, center.z + combatZone.m_CollisionLimits.m_Front)
			};
			m_WallSpawned = new bool[m_WallPositions.Length];
		}
	}

	/// <summary>
	/// Editor-only green markers at each wall slot.
	/// </summary>
	void OnDrawGizmos()
	{
		if(m_WallPositions != null)
		{
			for (int i = 0; i < m_WallPositions.Length; i++)
			{
				Gizmos.color = new Color(0,1,0,0.5f);
				Gizmos.DrawSphere(m_WallPositions[i],0.25f);
			}
		}
		
	}

	/// <summary>
	/// The end of the wall animation returns the boss to idle, facing the target.
	/// </summary>
	public void OnStoneWallEndAnimEvent()
	{
		LookAtTarget();
		GoIdle();
	}

	private void SpawnStoneWalls()
	{
		// Target number of standing walls: a phase value of 0 gives 1, 1 gives 3 and 2 gives 5.
		// Walls already standing are subtracted, so with a target of 3 and one standing, two are
		// spawned.
		int wallCount = ((int)m_CurrentBossPhase + 1) * 2 - 1;
		List<int> remainingIndex = GetRemainingWallIndex();
		int missingWalls = m_WallPositions.Length - remainingIndex.Count;
		for (int i = 0; i < wallCount - missingWalls; i++)
		{
			// The upper bound is exclusive for ints. Picked slots are removed, so no slot is used
			// twice.
			int index = UnityEngine.Random.Range(0, remainingIndex.Count);
			SpawnStoneWall(remainingIndex[index]);
			remainingIndex.RemoveAt(index);
		}
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(STONEWALLSPAWN_SFX, transform.position, 0f, 500f);
	}

	private List<int> GetRemainingWallIndex()
	{
		// Retries the slot setup when Start found no combat zone.
		if(m_WallSpawned == null)
		{
			InitWallPosition();
		}
		List<int> remainingIndex = new List<int>();

		for (int i = 0; i < m_WallSpawned.Length; i++)
		{
			if(!m_WallSpawned[i])
			{
				remainingIndex.Add(i);
			}
		}

		return remainingIndex;
	}

	private void SpawnStoneWall(int aIndex)
	{
		m_WallSpawned[aIndex] = true;
		// The int range gives 0, 1 or 2, so the wall turns 0, 45 or 90 degrees.
		float randomAngleY = 45f * UnityEngine.Random.Range(0,3);
		Vector3 direction = Quaternion.AngleAxis(randomAngleY, Vector3.up) * Vector3.forward;
		PlayingFX wallFx = PlayEnemyFX(m_Data.m_FxStoneWall, m_WallPositions[aIndex], direction);
		StoneWall wall = wallFx.GetComponent<StoneWall>();
		// The wall stores its slot index so OnStoneWallBreak can free that slot.
		wall.Init(aIndex);
		wall.OnBreak += OnStoneWallBreak;
	}

	private void OnStoneWallBreak(PlayingFX aFx)
	{
		StoneWall stonWall = aFx.GetComponent<StoneWall>();
		stonWall.OnBreak -= OnStoneWallBreak;
		// Freeing the slot lets the next SpawnStoneWalls refill it.
		m_WallSpawned[stonWall.m_Index] = false;
		stonWall.Kill();
		stonWall = null;
	}

	private void OnEnterStoneSpikes()
	{
		mAnimator.SetTrigger(STONESPIKE);
	}

	private void OnUpdateStoneSpikes()
	{
		LookAtTarget();
	}

	public void OnStoneSpikeAnimEvent()
	{
		// Each animation event places one spike at a random point within the spawn radius of the
		// target. A warning effect appears first, and the spike rises at the same spot 0.75 s
		// later.
		m_StoneSpikeCurrentCount++;

		Vector2 coord = UnityEngine.Random.insideUnitCircle * m_Data.m_StoneSpikeSpawnRadius;
		Vector3 position = m_Target.transform.position + new Vector3(coord.x, 0f, coord.y);
		PlayTargetFx(position);
		StartCoroutine(SpawnStoneSpikeDelayed(position));

		// After the configured number of events, the counter resets and the exit animation starts;
		// the check uses an exact match, so it depends on the reset.
		if(m_StoneSpikeCurrentCount == m_Data.m_StoneSpikeCount)
		{
			m_StoneSpikeCurrentCount = 0;
			mAnimator.SetTrigger(STONESPIKEOUT);
		}
	}

	private IEnumerator SpawnStoneSpikeDelayed(Vector3 aSpawnPosition)
	{
		yield return new WaitForSeconds (0.75f);
		SpawnStoneSpike(aSpawnPosition);
	}

	private void PlayTargetFx(Vector3 aSpawnPoint)
	{
		// Identity euler angles is the zero vector; the marker fades after 1.5 s.
		PlayEnemyFX(m_Data.m_FxTarget, aSpawnPoint, Quaternion.identity.eulerAngles, 1.5f);
	}

	private void SpawnStoneSpike(Vector3 aSpawnPoint)
	{
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(STONESPIKES_SFX, transform.position, 0f, 500f);
		// A random yaw for the spike's look; aiming comes only from its position.
		float angleY = UnityEngine.Random.Range(0f, 360f);
		Vector3 direction = Quaternion.AngleAxis(angleY, Vector3.up) * Vector3.forward;
		// The spike effect lives exactly as long as its crumble time.
		PlayingFX stoneSpikeBaseFx = PlayEnemyFX(m_Data.m_FxStoneSpike, aSpawnPoint, direction, m_Data.m_StoneSpikeCrumbleTime);
		StoneSpike stoneSpikeBase = stoneSpikeBaseFx.GetComponent<StoneSpike>();
		stoneSpikeBase.Init(m_StoneSpikeDamage, m_Data.m_StoneSpikeCrumbleTime, m_Data.m_FxHitImpact, this);
	}

	public void OnStoneSpikeOutAnimEvent()
	{
		// The end of the spike animation returns the boss to idle.
		GoIdle();
	}

	protected void OnDestroy()
	{
		// Sound loops are stopped before the base teardown.
		StopAllLoops();
		base.OnDestroy();
	}

	private void StopAllLoops()
	{
		if(m_BurrowSFX != null)
		{
			m_BurrowSFX.Stop();
			m_BurrowSFX = null;
		}
		if(m_MoveSFX)
		{
			m_MoveSFX.Stop();
			m_MoveSFX = null;
		}
	}
}
