/*
 * Drives a state machine for this enemy. It walks toward its target until it is within dust-storm
 * range, then casts a dust storm that damages and pulls. After each storm it alternates between a
 * stone-flight attack and a statue-teleport attack, and both of them end back in MOVE.
 * InitStateMachine registers the enter, update and exit handlers for each state. Several
 * transitions fire from animation events rather than timers, so the animator must raise those
 * events for the cycle to continue. SetupEnemy must run first, because it resolves the typed data,
 * the visual anchors, the rigidbody, the collider and the starting mass that every state relies
 * on.
 */
using UnityEngine;
using BelmeZa;

/// <summary>
///	StoneSorcerer : EnemyController class implementation
/// </summary>
public class StoneSorcerer : EnemyController
{
	//------------------------------------------------------------------
	// CONSTS / ENUMS
	//------------------------------------------------------------------
	// ANIM
	private const string ANIM_DUST_STORM_IN = "DustStormIn";
	private const string ANIM_DUST_STORM_OUT = "DustStormOut";

	private const string ANIM_FLIGHT_IN = "FlightIn";
	private const string ANIM_FLIGHT_OUT = "FlightOut";

	private const string ANIM_TELEPORT_IN = "TeleportIn";

	// SOUND
	private const string SOUND_DEATH = "StoneSorcerer_Death_SFX";
	private const string SOUND_FALL_DOWN = "StoneSorcerer_FallDown_SFX";
	private const string SOUND_FLY_UP = "StoneSorcerer_FlyUp_SFX";
	private const string SOUND_HIT = "StoneSorcerer_Hit_SFX";
	private const string SOUND_LAND = "StoneSorcerer_Land_SFX";
	private const string SOUND_DUSTSTORM = "StoneSorcerer_DustStorm_SFX";
    private const string SOUND_SPAWNING = "StoneSorcerer_Spawning_SFX";
	private const string SOUND_TELEPORT_APPEAR = "StoneSorcerer_TeleportAppear_SFX";
	private const string SOUND_TELEPORT_DISAPPEAR = "StoneSorcerer_TeleportDisappear_SFX";
	private const string SOUND_FOOTSTEPS = "StoneSorcerer_Footstep01_SFX";
	private const string SOUND_ROCK_FALL = "StoneSorcerer_RockFall_SFX";
	private const string SOUND_ROCK_HIT = "StoneSorcerer_RockHit_SFX";

	// STATE
	private enum SORCERER_STATE
	{
		/// <summary>
		/// Numbered from 10, so the members that follow take 11 through 18 in declaration order.
		/// </summary>
		DUST_STORM = 10,
		STONE_FLIGHT_IN,
		STONE_FLIGHT_UP,
		STONE_FLIGHT_OUT,
		TELEPORT_IN,
		TELEPORT_STATUE,
		TELEPORT_EXPLODE,
		TELEPORT_HIDDEN,
		TELEPORT_REAPPEAR,
	};

	//------------------------------------------------------------------
	// VARIABLES
	//------------------------------------------------------------------
	private const float FLIGHT_HEIGHT = 20f;
	/// <summary>
	/// Rise rate in units per second during flight-in, so with FLIGHT_HEIGHT at 20 the climb takes
	/// about one second. OnEnterFlightOut also adds this value to the landing point as the drop
	/// height.
	/// </summary>
	private const float FLY_UP_SPEED = 20f;

	//==============================================
	// INHERITED
	new private StoneSorcererVisualReference m_VisualRef;
	/// <summary>
	/// This field and m_VisualRef hide the base fields with the derived types. SetupEnemy fills
	/// them with as-casts, so either one is null if the assigned asset is of another type.
	/// </summary>
	new private StoneSorcererData m_Data;

	/// <summary>
	/// Selects the attack that follows the next dust storm. SetupEnemy sets it to STONE_FLIGHT_IN,
	/// and each finished storm flips it between flight and teleport.
	/// </summary>
	private StoneSorcerer.SORCERER_STATE m_StateAfterDustStorm;
	/// <summary>
	/// Mass captured at setup, so the dust storm and teleport states can restore it after they
	/// change it.
	/// </summary>
	private float m_InitialMass;

	//==============================================
	// PRIVATE

	// Dust Storm
	private HitData m_HitData;
	/// <summary>
	/// Advances only after DustStormDmgStartAnimEvent, so the configured duration does not include
	/// the wind-up animation.
	/// </summary>
	private float m_DustStormTimer;
	private bool m_DustStormDmgActive;
    /// <summary>
    /// Pooled effect that carries the EffectZone. It is parented to the visual root during the
    /// storm and detached, faded and pooled on exit.
    /// </summary>
    private PlayingFX m_DustStormFX;

	// Flight
	private float m_FlightTimer;
	/// <summary>
	/// Makes OnUpdateFlightOut set the landing trigger once, even though it sees the grounded state
	/// on every frame after touchdown.
	/// </summary>
	private bool m_FlightLanded;
	private int m_StoneCount;
	/// <summary>
	/// Set when the charge-up delay ends. The actual climb waits for m_TranslateUp, which an
	/// animation event sets.
	/// </summary>
	private bool m_ReadyToFly;
	private bool m_TranslateUp;
	private PlayingFX m_FlyAnticipation;
	private PlayingFX m_FlightLandDangerZone;
	/// <summary>
	/// Built once in SetupEnemy from the FlightStoneDamage stat and reused for every stone hit.
	/// </summary>
	private HitData m_StoneHitData;

	// Teleport
	private const float DISSOLVE_MIN_VALUE = -0.5f;
	/// <summary>
	/// The dissolve sweeps between -0.5 and 1.5. That span of 2 matches DISSOLVE_RANGE, so each
	/// sweep takes exactly the configured duration.
	/// </summary>
	private const float DISSOLVE_MAX_VALUE = 1.5f;
	private const float DISSOLVE_RANGE = 2f;
	/// <summary>
	/// Seconds spent in TELEPORT_EXPLODE before the sorcerer hides and the explosion hit lands.
	/// </summary>
	private const float EXPLOSION_ANTICIPATION = 2f;
	/// <summary>
	/// Seconds into TELEPORT_REAPPEAR before the renderers turn back on.
	/// </summary>
	private const float HIDDEN_TIME = 0.2f;

	private float m_DissolveValue;
	/// <summary>
	/// End flag for the current dissolve sweep. The statue state clears it on reaching the maximum,
	/// and the reappear state sets it on reaching the minimum.
	/// </summary>
	private bool m_DissolveToStone;
	private bool m_IsHidden;


	//------------------------------------------------------------------
	// CALL BACKS
	//------------------------------------------------------------------
	//==============================================
	// INIT / UPDATE / REMOVE / RESET / DESTROY
	protected override void InitStateMachine()
	{
		// DUST STORM
		mStateMachine.AddState(SORCERER_STATE.DUST_STORM, StateMachineGame.TypeActionState.OnEnter, OnEnterDustStorm);
		mStateMachine.AddState(SORCERER_STATE.DUST_STORM, StateMachineGame.TypeActionState.Update, OnUpdateDustStorm);
		mStateMachine.AddState(SORCERER_STATE.DUST_STORM, StateMachineGame.TypeActionState.OnExit, OnExitDustStorm);

		// FLIGHT IN
		mStateMachine.AddState(SORCERER_STATE.STONE_FLIGHT_IN, StateMachineGame.TypeActionState.OnEnter, OnEnterFlightIn);
		mStateMachine.AddState(SORCERER_STATE.STONE_FLIGHT_IN, StateMachineGame.TypeActionState.Update, OnUpdateFlightIn);

		// FLIGHT UP
		mStateMachine.AddState(SORCERER_STATE.STONE_FLIGHT_UP, StateMachineGame.TypeActionState.OnEnter, OnEnterFlightUp);
		mStateMachine.AddState(SORCERER_STATE.STONE_FLIGHT_UP, StateMachineGame.TypeActionState.Update, OnUpdateFlightUp);
		mStateMachine.AddState(SORCERER_STATE.STONE_FLIGHT_UP, StateMachineGame.TypeActionState.OnExit, OnExitFlightUp);

		// FLIGHT OUT
		mStateMachine.AddState(SORCERER_STATE.STONE_FLIGHT_OUT, StateMachineGame.TypeActionState.OnEnter, OnEnterFlightOut);
		mStateMachine.AddState(SORCERER_STATE.STONE_FLIGHT_OUT, StateMachineGame.TypeActionState.Update, OnUpdateFlightOut);
		mStateMachine.AddState(SORCERER_STATE.STONE_FLIGHT_OUT, StateMachineGame.TypeActionState.OnExit, OnExitFlightOut);

		// TELEPORT IN
		mStateMachine.AddState(SORCERER_STATE.TELEPORT_IN, StateMachineGame.TypeActionState.OnEnter, OnEnterTeleportIn);

		// TELEPORT STATUE
		mStateMachine.AddState(SORCERER_STATE.TELEPORT_STATUE, StateMachineGame.TypeActionState.OnEnter, OnEnterTeleportStatue);
		// TELEPORT_IN registers only an enter handler, so it can be left only through
		// TeleportInDoneAnimEvent.
		mStateMachine.AddState(SORCERER_STATE.TELEPORT_STATUE, StateMachineGame.TypeActionState.Update, OnUpdateTeleportStatue);
		mStateMachine.AddState(SORCERER_STATE.TELEPORT_STATUE, StateMachineGame.TypeActionState.OnExit, OnExitTeleportStatue);

		// TELEPORT EXPLODE
		mStateMachine.AddState(SORCERER_STATE.TELEPORT_EXPLODE, StateMachineGame.TypeActionState.OnEnter, OnEnterTeleportExplode);
		mStateMachine.AddState(SORCERER_STATE.TELEPORT_EXPLODE, StateMachineGame.TypeActionState.Update, OnUpdateTeleportExplode);

		// TELEPORT HIDDEN
		mStateMachine.AddState(SORCERER_STATE.TELEPORT_HIDDEN, StateMachineGame.TypeActionState.Update, OnUpdateTeleportHidden);

		// TELEPORT REAPPEAR
		mStateMachine.AddState(SORCERER_STATE.TELEPORT_REAPPEAR, StateMachineGame.TypeActionState.OnEnter, OnEnterTeleportReappear);
		// TELEPORT_HIDDEN above registers only an update handler, which waits on the state timer.
		mStateMachine.AddState(SORCERER_STATE.TELEPORT_REAPPEAR, StateMachineGame.TypeActionState.Update, OnUpdateTeleportReappear);
		mStateMachine.AddState(SORCERER_STATE.TELEPORT_REAPPEAR, StateMachineGame.TypeActionState.OnExit, OnExitTeleportReappear);

		base.InitStateMachine();
	}

	public override AudioObject PlayIntroSound()
	{
		return MonoSingleton<GameAudioManager>.Instance.Play2DSound("PC_StoneSorcerer_Entrance_SFX");
	}

	/// <summary>
	/// Hurt state is turned off here, and m_StoneHitData is created once for all stones. The
	/// rigidbody mass is read here, before any attack changes it.
	/// </summary>
	public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
	{
		base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
		mUseHurtState = false;

		m_Data = GetEnemyData() as StoneSorcererData;
		m_VisualRef = VisualReference as StoneSorcererVisualReference;

		m_StateAfterDustStorm = SORCERER_STATE.STONE_FLIGHT_IN;
		m_RigidBody = GetComponent<Rigidbody>();
		m_Collider = GetComponent<Collider>();

		m_InitialMass = m_RigidBody.mass;

		m_StoneHitData = new HitData(GetEnemyStat("FlightStoneDamage"), this);
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(SOUND_SPAWNING, 1f, 0f);
	}

	/// <summary>
	/// Restores targetability, which the flight and explode states turn off.
	/// </summary>
	protected override void OnEnterIdle()
	{
		m_IsTargetable = true;
		base.OnEnterIdle();
	}

	protected override void OnUpdateIdle()
	{
		// Leaves idle as soon as there is a target or a pending move destination.
		if (m_Target != null || HasMoveDest)
		{
			ChangeState(CHARACTER_STATE.MOVE);
		}

		base.OnUpdateIdle();
	}

	protected override void OnUpdateMoving()
	{
		if (m_Target != null)
		{
			float distance = Vector3.Distance(transform.position, m_Target.transform.position);
			// Example: with a range of 5, a distance of 6 keeps chasing and a distance of 4
			// switches to DUST_STORM.
			if (distance > m_Data.m_DustStorm.m_Range)
			{
				// too far from target, keep running toward it
				MoveTowards(m_Target.transform.position);
			}
			else
			{
				// close enough to target, use dust storm
				ChangeState(SORCERER_STATE.DUST_STORM);
			}
		}
		base.OnUpdateMoving();
	}

	// DUST STORM -------------------------------------
	private void OnEnterDustStorm()
	{
		LookAtTarget();
		m_DustStormDmgActive = false;
		m_DustStormTimer = 0f;
		mAnimator.SetTrigger(ANIM_DUST_STORM_IN);
		// The storm mass stays in place until OnExitDustStorm restores m_InitialMass.
		m_RigidBody.mass = m_Data.m_DustStorm.m_Mass;

		// The effect lives for the storm duration plus 5 seconds, so it outlasts the active phase.
		// It is snapped to the visual root and kept inactive until the damage animation event
		// enables it.
		m_DustStormFX = PlayEnemyFX(m_Data.m_DustStorm.m_AttackFX, Vector3.zero, Vector3.zero, m_Data.m_DustStorm.m_Duration + 5f);
		m_DustStormFX.transform.SetParent(m_VisualRef.m_Root.transform);
		m_DustStormFX.transform.localPosition = Vector3.zero;
		m_DustStormFX.transform.localRotation = Quaternion.identity;
		m_DustStormFX.gameObject.SetActive(false);
		// The zone gets two statuses: periodic damage every HitFrequency, and a pull toward the
		// magnet anchor on the visual reference.
		EffectZone effectZone = m_DustStormFX.GetComponent<EffectZone>();
		DamageOverTimeData dotData = new DamageOverTimeData()
		{
			HitFrequency = m_Data.m_DustStorm.m_HitFrequency,
			m_StatusClass = typeof(DamageOverTimeEffect),
			m_HitData = GetHitData(this.GetEnemyStat("DustStormDamage"), this),
			m_Caster = this,
		};
		effectZone.AddStatus(dotData);
		PullKnightEffectData pullData = new PullKnightEffectData()
		{
			m_PullPosition = m_VisualRef.m_DustStormMagnetPos.transform,
			m_PullStrength = m_Data.m_DustStorm.m_PushStrength,
			m_StatusClass = typeof(PullKnightEffect),
		};
		effectZone.AddStatus(pullData);
	}

	/// <summary>
	/// Animation event at which the storm really begins. It starts the duration timer, plays the
	/// storm sound and enables the effect and its collider.
	/// </summary>
	private void DustStormDmgStartAnimEvent()
	{
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(SOUND_DUSTSTORM, 1f, 0f);

		m_DustStormDmgActive = true;

		if (m_DustStormFX != null)
		{
			m_DustStormFX.gameObject.SetActive(true);
			m_DustStormFX.gameObject.GetComponent<Collider>().enabled = true;
		}
	}

	private void OnUpdateDustStorm()
	{
		if (m_DustStormDmgActive)
		{
			m_DustStormTimer += Time.deltaTime;
			// Example: the first storm leads to stone flight, the second to teleport, and the
			// third to stone flight again.
			if (m_DustStormTimer > m_Data.m_DustStorm.m_Duration)
			{
				ChangeState(m_StateAfterDustStorm);

				// alternate between stone flight and teleport when using dust storm attack
				if (m_StateAfterDustStorm == SORCERER_STATE.STONE_FLIGHT_IN)
				{
					m_StateAfterDustStorm = SORCERER_STATE.TELEPORT_IN;
				}
				else
				{
					m_StateAfterDustStorm = SORCERER_STATE.STONE_FLIGHT_IN;
				}
			}
		}
	}

	private void OnExitDustStorm()
	{
		// Runs on any exit from the storm. The effect is detached so it fades out where it stands
		// over 2 seconds.
		m_RigidBody.mass = m_InitialMass;

		if (m_DustStormFX != null)
		{
			m_DustStormFX.transform.SetParent(null);
			m_DustStormFX.gameObject.GetComponent<Collider>().enabled = false;
			m_DustStormFX.FadeAndAddToPool(2f);
		}
	}

	// STONE FLIGHT IN -------------------------------------
	private void OnEnterFlightIn()
	{
		m_ReadyToFly = false;
		m_TranslateUp = false;
		m_FlightLanded = false;
		m_RigidBody.useGravity = false;
		// Kinematic with gravity off, so the body stays put through the charge-up and the climb.
		m_RigidBody.isKinematic = true;
		m_FlightTimer = 0f;
		mAnimator.SetTrigger(ANIM_DUST_STORM_OUT);

		m_FlyAnticipation = PlayEnemyFX(m_Data.m_StoneFlight.m_FXChargeUp, m_VisualRef.m_Root.transform.position);
	}

	private void OnUpdateFlightIn()
	{
		// Two phases. First wait m_FlyUpAnticipation seconds and trigger the flight animation.
		// Then, once the animation event sets m_TranslateUp, rise until above FLIGHT_HEIGHT.
		if (m_TranslateUp)
		{
			Vector3 pos = new Vector3(transform.position.x, transform.position.y, transform.position.z);
			pos.y += FLY_UP_SPEED * Time.deltaTime;
			transform.position = pos;
			// Example: starting at y 0 and rising 20 units per second, the height passes 20 after
			// just over one second of frames.
			if (transform.position.y > FLIGHT_HEIGHT)
			{
				ChangeState(SORCERER_STATE.STONE_FLIGHT_UP);
			}
		}
		else
		{
			if (!m_ReadyToFly)
			{
				m_FlightTimer += Time.deltaTime;
				if (m_FlightTimer >= m_Data.m_StoneFlight.m_FlyUpAnticipation)
				{
					m_ReadyToFly = true;
					m_RigidBody.isKinematic = false;
					mAnimator.SetTrigger(ANIM_FLIGHT_IN);
				}
			}
		}
	}

	/// <summary>
	/// Animation event that starts the climb. It makes the sorcerer untargetable, swaps the
	/// charge-up effect for a take-off effect and hides the elite effect until landing.
	/// </summary>
	private void FlightInTranslateUpAnimEvent()
	{
		m_TranslateUp = true;
		m_IsTargetable = false;
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(SOUND_FLY_UP, 1f, 0f);

		PlayEnemyFX(m_Data.m_StoneFlight.m_FXTakeOff, m_VisualRef.m_Root.transform.position, Vector3.zero, 1f);

		if (m_FlyAnticipation != null)
		{
			m_FlyAnticipation.AddToPool();
			m_FlyAnticipation = null;
		}

		// hide the eye
		if(mEliteFX != null)
		{
			mEliteFX.gameObject.SetActive(false);
		}
	}

	// STONE FLIGHT UP -------------------------------------
	private void OnEnterFlightUp()
	{
		// Hiding also makes the body kinematic with no gravity and disables the collider, so the
		// sorcerer hangs unseen while the stones fall.
		HideStoneSorcerer(true);
		m_StoneCount = 0;
		m_FlightTimer = 0f;
	}

	private void OnUpdateFlightUp()
	{
		m_FlightTimer += Time.deltaTime;
		if (m_FlightTimer >= m_Data.m_StoneFlight.m_StoneInterval)
		{
			m_StoneCount++;
			m_FlightTimer = 0f;
            SpawnStone();

			// Example: an interval of 0.5 and a count of 6 drops a stone every half second and
			// leaves after the sixth. A count below 1 still drops one stone.
			if (m_StoneCount >= m_Data.m_StoneFlight.m_StoneCount)
			{
				ChangeState(SORCERER_STATE.STONE_FLIGHT_OUT);
			}
		}
	}

	private void OnExitFlightUp()
	{
	}

	private void SpawnStone()
	{
		// Picks a point around the target within Random.value times the spawn range, then lifts it
		// by FLIGHT_HEIGHT. m_Target is dereferenced, so a target must exist.
		Vector3 pos = CombatEnemyUtil.GetRandomPositionAround(m_Target.transform, Random.value * m_Data.m_StoneFlight.m_StoneSpawnRange, 0, 0.7f);
		pos.y += FLIGHT_HEIGHT;
		PlayingFX fx = PlayEnemyFX(m_Data.m_StoneFlight.m_FXStoneProjectile, pos, Vector3.zero, 0f, 0f);
		SphereCollider stoneCollider = fx.GetComponent<SphereCollider>();
		if (stoneCollider != null)
		{
			stoneCollider.radius = m_Data.m_StoneFlight.m_StoneHitRadius;
		}

		GenericFXStoneProjectile projectile = fx.GetComponent<GenericFXStoneProjectile>();
		projectile.m_Sound_RockFall = SOUND_ROCK_FALL;
		projectile.m_Sound_RockHit = SOUND_ROCK_HIT;
		// Subscribed for each stone and removed in OnStoneHit on its first callback, so each
		// subscription handles one hit.
		projectile.OnStoneHit += OnStoneHit;
		projectile.Shoot(m_Data.m_StoneFlight.m_FXStoneExplosion, 0f);
	}

	private void OnStoneHit(GenericFXStoneProjectile aProjectile, CharacterController aCharacter)
	{
		aProjectile.OnStoneHit -= OnStoneHit;
		// A null character means the stone hit nothing that takes damage.
		if (aCharacter != null)
		{
			aCharacter.ReceiveHit(m_StoneHitData);
		}
	}

	// STONE FLIGHT OUT -------------------------------------
	private void OnEnterFlightOut()
	{
		// move the stone sorcerer toward currentTarget
		Vector3 pos = new Vector3(m_Target.transform.position.x, m_Target.transform.position.y, m_Target.transform.position.z);
		// The position built from the target above is passed through the CombatManager calls,
		// which keep it inside the arena and off the walls.
		pos = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(Collider, pos, 1);
		pos = MonoSingleton<CombatManager>.Instance.MoveIfOverWall(Collider, pos);
		// The drop starts 20 units above the clamped target position.
		pos.y += FLY_UP_SPEED;
		transform.position = pos;
		m_RigidBody.velocity = Vector3.zero;
		// Showing the sorcerer restores gravity and the collider, so the body falls from here.
		HideStoneSorcerer(false);
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(SOUND_FALL_DOWN, 1f, 0f);
		// Collision with the target is ignored during the fall, and OnExitFlightOut turns it back
		// on.
		Physics.IgnoreCollision(m_Collider, m_Target.GetComponent<Collider>(), true);
		m_FlightLandDangerZone = PlayEnemyFX(FXToRDataMapper.GetValue(EFX.DANGER_ZONE), new Vector3(pos.x, 1, pos.z), Vector3.forward);
		// The danger marker scales with the impact range, so a range of 5 gives a scale of 2.
		float scale = m_Data.m_StoneFlight.m_FallImpactRange / 2.5f;
		m_FlightLandDangerZone.transform.localScale = new Vector3(scale, 1, scale);
	}

	private void OnUpdateFlightOut()
	{
		// The state ends only through FlightOutAnimEvent after the landing animation plays.
		if (IsGrounded(false))
		{
			// toggle state with anim event
			if (!m_FlightLanded)
			{
				m_FlightLanded = true;
				mAnimator.SetTrigger(ANIM_FLIGHT_OUT);
			}
		}
	}

	/// <summary>
	/// Animation event at impact. It removes the danger zone, resetting its scale before pooling
	/// it, and damages and knocks back a KnightController target within m_FallImpactRange.
	/// </summary>
	private void FlightLandAnimEvent()
	{
		m_IsTargetable = true;

		MonoSingleton<GameAudioManager>.Instance.Play2DSound(SOUND_LAND, 1f, 0f);

		if (m_FlightLandDangerZone != null)
		{
			m_FlightLandDangerZone.transform.localScale = Vector3.one;
			m_FlightLandDangerZone.AddToPool();
		}

		PlayEnemyFX(m_Data.m_StoneFlight.m_FXImpact, m_VisualRef.m_Root.transform.position, Vector3.zero, 3f);

		if (m_Target != null)
		{
			if (Vector3.Distance(m_Target.transform.position, transform.position) < m_Data.m_StoneFlight.m_FallImpactRange)
			{
				KnightController knightControler = m_Target as KnightController;
				if (knightControler != null)
				{
					// Random horizontal direction with x and z each in [-1, 1] and a fixed upward
					// 0.5.
					Vector3 dir = new Vector3(1 - Random.value * 2, 0.5f, 1 - Random.value * 2);
					knightControler.KnockBack(dir, m_Data.m_StoneFlight.m_KnockBackStr);

					HitData hitData = GetHitData(this.GetEnemyStat("FlightLandDamage"), this);
					knightControler.ReceiveHit(hitData);
				}
			}
		}

		if(mEliteFX != null)
		{
			mEliteFX.gameObject.SetActive(true);
		}
	}

	private void FlightOutAnimEvent()
	{
		// go move
		ChangeState(CHARACTER_STATE.MOVE);
	}

	private void OnExitFlightOut()
	{
		m_IsTargetable = true;
		// Undoes the collision ignore set in OnEnterFlightOut. This requires m_Target to still be
		// set.
		Physics.IgnoreCollision(m_Collider, m_Target.GetComponent<Collider>(), false);
	}

	// TELEPORT IN -------------------------------------
	private void OnEnterTeleportIn()
	{
		// The statue mass stays in place through explode and hidden until OnExitTeleportReappear
		// restores m_InitialMass.
		m_RigidBody.mass = m_Data.m_Teleport.m_StatueMass;
		mAnimator.SetTrigger(ANIM_TELEPORT_IN);
	}

	private void TeleportInDoneAnimEvent()
	{
		ChangeState(SORCERER_STATE.TELEPORT_STATUE);
	}

	// TELEPORT STATUE -------------------------------------
	private void OnEnterTeleportStatue()
	{
		m_DissolveToStone = true;
		m_DissolveValue = DISSOLVE_MIN_VALUE;

		// Lowers incoming damage for the statue phase. OnExitTeleportStatue adds the same amount
		// back, so the two must stay paired.
		AddReceivedDamageMultiplier(-m_Data.m_Teleport.m_StatueDmgReduction);
	}

	private void OnUpdateTeleportStatue()
	{
		// Example: a duration of 4 adds 0.5 per second, taking the value from -0.5 to 1.5 in 4
		// seconds.
		m_DissolveValue += Time.deltaTime * DISSOLVE_RANGE * (1f / m_Data.m_Teleport.m_StatueDuration);
		if (m_DissolveValue > DISSOLVE_MAX_VALUE)
		{
			m_DissolveValue = DISSOLVE_MAX_VALUE;
			m_DissolveToStone = false;
		}
		SetDissolveValue(m_DissolveValue);

		if (!m_DissolveToStone)
		{
			ChangeState(SORCERER_STATE.TELEPORT_EXPLODE);
		}
	}

	private void OnExitTeleportStatue()
	{
		AddReceivedDamageMultiplier(m_Data.m_Teleport.m_StatueDmgReduction);
	}

	// TELEPORT EXPLODE -------------------------------------
	private void OnEnterTeleportExplode()
	{
		// The sorcerer stays untargetable from here until the reappear state begins.
		m_IsTargetable = false;
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(SOUND_TELEPORT_DISAPPEAR, 1f, 0f);

		PlayEnemyFX(m_Data.m_Teleport.m_FXTeleportExplode, m_VisualRef.m_Root.transform.position, Vector3.zero, 3f);
	}

	private void OnUpdateTeleportExplode()
	{
		// After 2 seconds in this state, it hides, hits the target once if in range, and leaves in
		// the same frame.
		if (mStateMachine.StateTimer > EXPLOSION_ANTICIPATION)
		{
			HideStoneSorcerer(true);

			if (m_Target != null)
			{
				if (Vector3.Distance(m_Target.transform.position, transform.position) < m_Data.m_Teleport.m_ExplosionRange)
				{
					KnightController knightControler = m_Target as KnightController;
					if (knightControler != null)
					{
						// Points away from the sorcerer horizontally with 0.5 upward. It is not
						// normalized here, so its length grows with distance.
						Vector3 dir = new Vector3(m_Target.transform.position.x - transform.position.x, 0.5f, m_Target.transform.position.z - transform.position.z);
						knightControler.KnockBack(dir, m_Data.m_Teleport.m_ExplosionKnockBackStr);

						HitData hitData = GetHitData(this.GetEnemyStat("TeleportExplodeDamage"), this);
						knightControler.ReceiveHit(hitData);
					}
				}
			}
			ChangeState(SORCERER_STATE.TELEPORT_HIDDEN);
		}
	}

	// TELEPORT HIDDEN -------------------------------------
	private void OnUpdateTeleportHidden()
	{
		// Stays hidden for m_HiddenDuration seconds, measured by the state timer.
		if (mStateMachine.StateTimer >= m_Data.m_Teleport.m_HiddenDuration)
		{
			ChangeState(SORCERER_STATE.TELEPORT_REAPPEAR);
		}
	}

	// TELEPORT REAPPEAR -------------------------------------
	private void OnEnterTeleportReappear()
	{
		m_IsTargetable = true;

		// reset dissolve process
		m_DissolveValue = DISSOLVE_MAX_VALUE;
		m_DissolveToStone = false;
		m_IsHidden = true;

		Vector3 pos;
		if(m_Target != null)
		{
			Vector3 direction = (m_Target.transform.position - transform.position).normalized;
			// Zeroing y after normalizing shortens the step when the target sits at another
			// height. Example: an offset of (0, 3, 4) normalizes to (0, 0.6, 0.8), leaving (0, 0,
			// 0.8), which moves 4.8 rather than 6.
			direction.y = 0;

			pos = GetTeleportDestination(direction);
		}
		else
		{
			// With no target, the sorcerer reappears where it vanished.
			pos = transform.position;
		}

		transform.position = pos;
		m_RigidBody.velocity = Vector3.zero;

		PlayEnemyFX(m_Data.m_Teleport.m_FXTeleportReappear, pos, Vector3.zero, 3f);
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(SOUND_TELEPORT_APPEAR, 1f, 0f);
	}

	private Vector3 GetTeleportDestination(Vector3 aDirection)
	{
		float distance = 6f;

		// if the teleport target position is obstructed, move the stone sorcerer close to it
		RaycastHit hit;
		// The mask selects only the arena-limit layer, so other colliders do not shorten the jump.
		int layerMask = 1 << LayerConstants.ARENA_LIMIT;
		if (Physics.Raycast(transform.position, aDirection, out hit, distance, layerMask))
		{
			distance = hit.distance;
		}

		// Example: a limit hit at 2.5 units gives a destination 2.5 units away. With no hit, the
		// full 6 units are used.
		return transform.position + aDirection * distance;
	}

	private void OnUpdateTeleportReappear()
	{
		// The dissolve runs only after the renderers are visible again.
		if(m_IsHidden && mStateMachine.StateTimer >= HIDDEN_TIME)
		{
			HideStoneSorcerer(false);
			m_IsHidden = false;
		}

		if (!m_DissolveToStone && !m_IsHidden)
		{
			// Sweeps from 1.5 down to -0.5 over m_ReappearDuration, then returns to MOVE.
			m_DissolveValue -= Time.deltaTime * DISSOLVE_RANGE * (1f / m_Data.m_Teleport.m_ReappearDuration);
			if (m_DissolveValue < DISSOLVE_MIN_VALUE)
			{
				m_DissolveValue = DISSOLVE_MIN_VALUE;
				m_DissolveToStone = true;
			}
			SetDissolveValue(m_DissolveValue);

			if (m_DissolveToStone)
			{
				ChangeState(CHARACTER_STATE.MOVE);
			}
		}
	}

	private void OnExitTeleportReappear()
	{
		m_IsTargetable = true;
		// Runs on any exit from reappear and restores the mass set in TELEPORT_IN.
		m_RigidBody.mass = m_InitialMass;
	}

	//==============================================
	// OTHERS
	private HitData GetHitData(int aDamage, CharacterController aHitter)
	{
		if (m_HitData == null)
		{
			m_HitData = new HitData(aDamage, aHitter);
		}
		else
		{
			m_HitData.ResetHitData(aDamage, 0, 0, aHitter);
		}
		return m_HitData;
	}

	/// <summary>
	/// Turns renderers, collider and physics on or off together. Hidden means kinematic with no
	/// gravity and no collisions.
	/// </summary>
	private void HideStoneSorcerer(bool aHide)
	{
		for (int i = 0; i < m_VisualRef.RendererList.Count; i++)
		{
			m_VisualRef.RendererList[i].enabled = !aHide;
		}

		m_RigidBody.isKinematic = aHide;
		m_RigidBody.useGravity = !aHide;
		m_Collider.enabled = !aHide;
	}

	public override void ReceiveHit(HitData aHitData)
	{
		// Plays the hit sound before the base class handles the hit.
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(SOUND_HIT, 1f, 0f);

		base.ReceiveHit(aHitData);
	}

	protected override void OnEnemyDeath()
	{
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(SOUND_DEATH, 1f, 0f);
	}

	protected override void CancelAttackForCutscene()
	{
		KillAllFX();
	}
	/// <summary>
	/// With aFadeOut, the storm effect fades over 2 seconds and the field keeps its reference.
	/// Otherwise it is pooled at once and the field is cleared.
	/// </summary>
	private void KillAllFX(bool aFadeOut = false)
	{
		if (aFadeOut)
		{
			m_DustStormFX.FadeAndAddToPool (2f);
		}
		else if(m_DustStormFX != null)
		{
			m_DustStormFX.AddToPool();
			m_DustStormFX = null;
		}
	}

	private void PlayFootStepsSounds()
	{
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(SOUND_FOOTSTEPS, 1f, 0f);
	}
}
