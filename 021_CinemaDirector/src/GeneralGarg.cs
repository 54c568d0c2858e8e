/*
 * A flying boss runs a data-driven attack sequence for each boss phase: it dives across the combat
 * zone, drops stones on its target, lands on a pillar to summon an army, rests there, and fights
 * in close melee. Idle reads m_Data.m_AttackSequence, indexed by m_CurrentBossPhase and
 * m_CurrentAttackStep, and changes to that state. Each attack ends through GoToNextAttackStep,
 * which either starts the next attack at once or returns to idle to wait out a cooldown. Attacks
 * share m_AttackTimer, m_AttackCount and m_AttackStartingPosition, which their enter handlers
 * reset, and they step through m_SubState. Knocking the boss off its pillar forces a fall that
 * cuts HP to the next phase's threshold; once no pillar can be found it enters PHASE_FIVE and
 * switches to MANOAMANO.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BelmeZa;

public class GeneralGarg : ForbiddenBoss
{
	public enum GENERAL_GARG_STATE
	{
		/// <summary>
		/// The numbers matter because ChangeState receives these values cast from the integer
		/// m_AttackType in the attack data: DIVE is 13, STONE_DROP 14, GENERAL 15, REST 16 and
		/// MANOAMANO 17.
		/// </summary>
		GARG_FORBIDDEN_POWER = 10,
		DIVE = 13,
		STONE_DROP,
		GENERAL,
		REST,
		MANOAMANO,
		COUNT,
	}
	protected enum GENERAL_GARG_SUBSTATE
	{
		/// <summary>
		/// NOTHING is a resting sub-state that every switch over m_SubState ignores;
		/// animation-driven methods such as OnTakeOff and OnMeleeAttackEnd move the boss out of it.
		/// </summary>
		NOTHING = 18,
		DIVE_IN,
		DIVE_WARNING,
		DIVING,
		DIVE_OUT,
		GENERAL_MOVE_TO_PILLAR,
		GENERAL_SUMMON,
		GENERAL_WAIT,
		MANOAMANO_FOLLOW,
		MANOAMANO_ATTACK,
		MANOAMANO_HOP
	}

	protected GeneralGargVisualReference m_VisualReference;
	protected GeneralGargData m_Data;
	
	protected GENERAL_GARG_SUBSTATE m_SubState;

	protected int m_DiveAttackDamage;
	protected int m_StoneDropAttackDamage;
	protected int m_ManoamanoAttackDamage;

	protected const float FLY_TO_FLYING_HEIGTH = 0.5f;
	protected const float DIVE_DISTANCE_LEFT = 37.5f;
	protected const float DIVE_DISTANCE_RIGHT = -35f;
	protected const float DIVE_WARNING_DISTANCE = 9.5f;

	protected const float MANOAMANO_HIT_RADIUS = 3.6f;
	protected const float FORBIDDEN_POWER_HIT_RADIUS = 5.25f;
	protected const float MANOAMANO_HOP_SPEED_ADDED = 0.7f;
	
	/// <summary>
	/// Read from the first destructible's SecureLocation in Start and stays 0 if none is in range.
	/// It is used both as the visual child's world offset while flying and as the root's offset
	/// while standing on a pillar.
	/// </summary>
	protected float m_FlyingHeight = 0f;
	/// <summary>
	/// Index into the current phase's m_AttackOrders; it wraps to 0 past the last order.
	/// </summary>
	protected int m_CurrentAttackStep;
	/// <summary>
	/// True when the current step has finished and idle must wait out its cooldown before
	/// advancing; false makes idle re-enter the current step.
	/// </summary>
	protected bool m_IsStepCompleted = false;
	/// <summary>
	/// Reused per state: dive passes done, stones spawned, or hop frames elapsed.
	/// </summary>
	protected int m_AttackCount = 0;
	protected float m_AttackTimer = 0f;
	/// <summary>
	/// Origin of the lerps for the fly-up, the pillar run, and the hop bookkeeping.
	/// </summary>
	protected Vector3 m_AttackStartingPosition = new Vector3();

	/// <summary>
	/// Remembers that a chase is in progress, so the chase stop distance can differ from the start
	/// distance.
	/// </summary>
	protected bool m_ForbiddenPowerFollowing = false;
	protected bool m_ForbiddenPowerMeleeAttack = false;

	protected AudioObject m_FlyingLoopSound = null;
	private AudioObject m_GeneralGardPillarAnimationLoopSFX = null;


	// DIVE
	protected HitData m_DiveHitData = null;
	/// <summary>
	/// Objects already hit during the current dive pass; it is cleared after each pass, so a knight
	/// takes at most one hit per pass.
	/// </summary>
	protected List<GameObject> m_HitKnight;

	/// <summary>
	/// m_DiveFrom and m_DiveTo both at zero mean the pass endpoints are not computed yet.
	/// </summary>
	protected Vector3 m_DiveFrom = Vector3.zero;
	protected Vector3 m_DiveTo = Vector3.zero;
	/// <summary>
	/// Picked at random in SetupEnemy and flipped after every pass, so dives alternate sides.
	/// </summary>
	protected bool m_DiveFromLeft = false;
	protected CombatZone m_CombatZone;


	// STONE DROP
	protected HitData m_StoneHitData = null;
	protected PlayingFX m_StoneDropAura = null;
	/// <summary>
	/// Stones still in flight; the stone drop only ends once this list is empty.
	/// </summary>
	protected List<GenericFXStoneProjectile> m_StoneProjectileList;


	// GENERAL
	protected GeneralGargPillar m_TargetPillar = null;


	// REST
	protected PlayingFX m_RestAura = null;

	// MANOAMANO
    protected HitData m_ManoamanoHitData = null;
    protected HitData m_BasicAttackHitData = null;

	/// <summary>
	/// Index into m_ManoamanoData.m_HopAtHp of the last HP threshold hopped at.
	/// </summary>
	protected int m_CurrentHop = 0;
	protected Vector3 m_HopPosition = new Vector3();

	protected override void Awake()
	{
		base.Awake();
		
		// Created in Awake so the list exists before any dive hit is handled.
		m_HitKnight = new List<GameObject>();
	}

	protected override void Start()
	{
		// The boss starts in phase one and cannot be hit or targeted until PHASE_FIVE or a fall.
		m_CurrentBossPhase = FORBIDDEN_BOSS_PHASE.PHASE_ONE;

		SetUntouchable(true);

		m_IsStepCompleted = false;
		m_CurrentAttackStep = 0;

		m_VisualReference = GetComponent<GeneralGargVisualReference>();

		// Only element 0 is used, cast to a pillar, to set the flying height.
		List<DestructableGPI> lPillars = CombatEnemyUtil.GetDestructiblesInRange(transform.position, 30f, null, (int)LayerMaskConstants.ENEMY);

		if( lPillars.Count > 0 )
		{
			m_FlyingHeight = (lPillars[0] as GeneralGargPillar).SecureLocation.y;
		}

		base.Start();
	}

	public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
	{
		base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

		m_Data = GetEnemyData() as GeneralGargData;
		
		// Each HitData takes the damage value held at this moment, so InitEnemyStats must already
		// have filled the three damage fields.
		m_DiveHitData = new HitData(m_DiveAttackDamage, this);
		m_StoneHitData = new HitData(m_StoneDropAttackDamage, this);
		m_ManoamanoHitData = new HitData(m_ManoamanoAttackDamage, this);
		m_BasicAttackHitData = new HitData(Damage, this);
		
		m_DiveFromLeft = Random.value > 0.5f;
	}

	protected override void InitEnemyStats()
	{
		base.InitEnemyStats();

		m_DiveAttackDamage = GetEnemyStat("Dive");
		m_StoneDropAttackDamage = GetEnemyStat("StoneDrop");
		m_ManoamanoAttackDamage = GetEnemyStat("Manoamano");
	}

	protected override void InitStateMachine()
	{
		base.InitStateMachine();

		// GENERAL registers its update on FixedUpdate, unlike the other states, so the
		// Time.deltaTime in MoveToPillar is the fixed step.
		mStateMachine.AddState(GENERAL_GARG_STATE.DIVE, StateMachineGame.TypeActionState.OnEnter, OnEnterDive);
		mStateMachine.AddState(GENERAL_GARG_STATE.DIVE, StateMachineGame.TypeActionState.Update, OnUpdateDive);
		mStateMachine.AddState(GENERAL_GARG_STATE.STONE_DROP, StateMachineGame.TypeActionState.OnEnter, OnEnterStoneDrop);
		mStateMachine.AddState(GENERAL_GARG_STATE.STONE_DROP, StateMachineGame.TypeActionState.Update, OnUpdateStoneDrop);
		mStateMachine.AddState(GENERAL_GARG_STATE.GENERAL, StateMachineGame.TypeActionState.OnEnter, OnEnterGeneral);
		mStateMachine.AddState(GENERAL_GARG_STATE.GENERAL, StateMachineGame.TypeActionState.FixedUpdate, OnUpdateGeneral);
		mStateMachine.AddState(GENERAL_GARG_STATE.GENERAL, StateMachineGame.TypeActionState.OnExit, OnExitGeneral);
		mStateMachine.AddState(GENERAL_GARG_STATE.REST, StateMachineGame.TypeActionState.OnEnter, OnEnterRest);
		mStateMachine.AddState(GENERAL_GARG_STATE.REST, StateMachineGame.TypeActionState.Update, OnUpdateRest);
		mStateMachine.AddState(GENERAL_GARG_STATE.MANOAMANO, StateMachineGame.TypeActionState.OnEnter, OnEnterManoamano);
		mStateMachine.AddState(GENERAL_GARG_STATE.MANOAMANO, StateMachineGame.TypeActionState.Update, OnUpdateManoamano);

		m_AllowedPillarState.Add(GENERAL_GARG_STATE.GENERAL);
		m_AllowedPillarState.Add(GENERAL_GARG_STATE.REST);
	}

	/**
	 * Idle while flying :
	 * */
	protected override void OnEnterIdle()
	{
		base.OnEnterIdle();

		// The cooldown in OnUpdateIdle counts from this reset, so it starts anew on each idle
		// entry.
		m_AttackTimer = 0;

		if (m_CurrentBossPhase != FORBIDDEN_BOSS_PHASE.PHASE_FIVE)
		{
			// Outside PHASE_FIVE the boss hovers, with physics off and the visual raised by
			// FlyInAir. The loop sound is started only if none is playing, so repeated idle
			// entries don't stack it.
			DisablePhysics(true, true, true);

			if (m_IsPaused == false)
			{
				if (m_FlyingLoopSound == null)
				{
					m_FlyingLoopSound = GameAudioManager.Instance.Play3DSoundWithParent("GeneralGarg_FlyingLoop_SFX", transform, 1f);
				}
				StartCoroutine(FlyInAir());
			}
		}
		else
		{
			// In PHASE_FIVE the boss stays grounded and hittable.
			SetUntouchable(false);
			EnablePhysics();
		}
	}

	/// <summary>
	/// Raises the visual child from local y 0 to the flying height over FLY_TO_FLYING_HEIGTH (0.5
	/// s). The height is divided by the root's y scale because the child's local position is scaled
	/// by the parent: a height of 3 at scale 1.5 gives local y 2. After 0.25 s the ratio is 0.5, so
	/// y is half that target. The loop exits at once if the visual is already exactly at height.
	/// </summary>
	protected IEnumerator FlyInAir()
	{
		float time = 0;
		float timeRatio = 0;

		Vector3 newPos = m_VisualReference.m_VisualParent.transform.localPosition;
		float visualHeight = m_FlyingHeight / transform.localScale.y;

		while (timeRatio < 1)
		{
			if (m_VisualReference.m_VisualParent.transform.localPosition.y != visualHeight)
			{
				time += Time.deltaTime;
				timeRatio = time / FLY_TO_FLYING_HEIGTH;
				timeRatio = timeRatio < 1f ? timeRatio : 1f;
				newPos.y = Mathf.Lerp(0, visualHeight, timeRatio);
				m_VisualReference.m_VisualParent.transform.localPosition = newPos;

				yield return 0;
			}
			else
			{
				break;
			}
		}
	}

	protected override void OnUpdateIdle()
	{
		if (m_IsPaused == true)
		{
			return;
		}

		base.OnUpdateIdle();

		// Nothing is chosen while the power activation state is active or the target is missing or
		// dead.
		if (HasTarget() && mStateMachine.CompareState(FORBIDDEN_BOSS_STATE.POWER_ACTIVATION) == false)
		{
			m_PhaseChanging = false;

			if (m_CurrentBossPhase != FORBIDDEN_BOSS_PHASE.PHASE_FIVE)
			{
				// Example with three orders at step 2: once the cooldown of order 2 elapses, the
				// step becomes 3, wraps to 0, and order 0's attack starts.
				if (m_IsStepCompleted)
				{
					m_AttackTimer += Time.deltaTime;
					if (m_AttackTimer >= m_Data.m_AttackSequence[(int)m_CurrentBossPhase].m_AttackOrders[m_CurrentAttackStep].m_AttackCooldown)
					{
						m_CurrentAttackStep++;
						m_CurrentAttackStep = m_CurrentAttackStep >= m_Data.m_AttackSequence[(int)m_CurrentBossPhase].m_AttackOrders.Length ? 0 : m_CurrentAttackStep;

						m_IsStepCompleted = false;
						ChangeState((GENERAL_GARG_STATE)m_Data.m_AttackSequence[(int)m_CurrentBossPhase].m_AttackOrders[m_CurrentAttackStep].m_AttackType);
					}
				}
				else
				{
					// A step that is not yet completed, such as step 0 at the first idle, starts
					// at once with no cooldown.
					ChangeState((GENERAL_GARG_STATE)m_Data.m_AttackSequence[(int)m_CurrentBossPhase].m_AttackOrders[m_CurrentAttackStep].m_AttackType);
				}
			}
			else
			{
				if (m_FlyingLoopSound != null)
				{
					m_FlyingLoopSound.Stop();
					m_FlyingLoopSound = null;
				}
				ChangeState(GENERAL_GARG_STATE.MANOAMANO);
			}
		}
	}

	protected void OnEnterDive()
	{
		// Zeroing both endpoints makes OnGargDiveWarning compute new ones on the first warning
		// frame.
		m_DiveTo = Vector3.zero;
		m_DiveFrom = Vector3.zero;

		m_CombatZone = EnemySpawnManager.Instance.GetCurrentCombatZone();

		m_DiveHitData.HitFX = m_Data.m_DiveData.m_FXDiveHit;
		m_DiveHitData.FxPoolName = "CombatSpecific";

		// The sub-state stays NOTHING, and OnUpdateDive does nothing, until OnTakeOff sets
		// DIVE_IN.
		m_SubState = GENERAL_GARG_SUBSTATE.NOTHING;

		m_AttackTimer = 0f;
		m_AttackCount = 0;

		// This collider is enabled for the whole dive and disabled again in OnGargFlyBack.
		m_VisualReference.m_DiveHitDetection.GetComponent<Collider>().enabled = true;
		mAnimator.SetInteger("DivingState", 1);
	}

	protected void OnTakeOff()
	{
		// The fly-up lerp in OnGargFlyUp starts from this position.
		m_AttackStartingPosition = transform.position;

		// The elite FX is hidden during the dive and shown again on landing in OnGargFlyBack.
		mEliteFX.gameObject.SetActive(false);

		GameAudioManager.Instance.Play3DSound("GeneralGarg_FlyUp_SFX", transform.position);

		PlayEnemyFX(m_Data.m_DiveData.m_FXDiveTakeoff, transform.position);

		m_SubState = GENERAL_GARG_SUBSTATE.DIVE_IN;
	}

	protected void OnUpdateDive()
	{
		switch (m_SubState)
		{
			case GENERAL_GARG_SUBSTATE.DIVE_IN:
				OnGargFlyUp();
				break;

			case GENERAL_GARG_SUBSTATE.DIVE_WARNING:
				OnGargDiveWarning();
				break;

			case GENERAL_GARG_SUBSTATE.DIVING:
				OnGargDiving();
				break;

			case GENERAL_GARG_SUBSTATE.DIVE_OUT:
				OnGargFlyBack();
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Lerps the root's y from the take-off height up to m_TopHeight over m_FlyUpDuration. At the
	/// top the visual offset is dropped to 0, because the root itself is now high.
	/// </summary>
	protected void OnGargFlyUp()
	{
		m_AttackTimer += Time.deltaTime;
		if (m_AttackTimer <= m_Data.m_DiveData.m_FlyUpDuration)
		{
			float lTime = m_AttackTimer / m_Data.m_DiveData.m_FlyUpDuration;
			lTime = lTime < 1 ? lTime : 1;
			Vector3 lPos = transform.position;
			lPos.y = Mathf.Lerp(m_AttackStartingPosition.y, m_Data.m_TopHeight, lTime);
			transform.position = lPos;
		}
		else
		{
			m_AttackTimer = 0f;
			Vector3 lTransformPos = m_VisualReference.m_VisualParent.transform.localPosition;
			lTransformPos.y = 0;
			m_VisualReference.m_VisualParent.transform.localPosition = lTransformPos;
			mAnimator.SetInteger("DivingState", 2);
			m_SubState = GENERAL_GARG_SUBSTATE.DIVE_WARNING;
		}
	}

	protected void OnGargDiveWarning()
	{
		// Runs once per pass. The start is center x plus 37.5 when diving from the left, or plus
		// -35 otherwise, and the end takes the other value. z follows the target's z at this
		// moment, and y is fixed at 1. Example: a center x of 10 diving from the left goes from
		// 47.5 to -25.
		if (m_DiveTo == Vector3.zero && m_DiveFrom == Vector3.zero)
		{
			m_DiveFrom = new Vector3(m_CombatZone.m_Center.position.x + (m_DiveFromLeft ? DIVE_DISTANCE_LEFT : DIVE_DISTANCE_RIGHT), 1, m_Target.transform.position.z);
			m_DiveTo = new Vector3(m_CombatZone.m_Center.position.x + (m_DiveFromLeft ? DIVE_DISTANCE_RIGHT : DIVE_DISTANCE_LEFT), 1, m_Target.transform.position.z);

			StartCoroutine(ShowDiveWarning());
		}

		m_AttackTimer += Time.deltaTime;
		// After the warning the boss jumps to the start and gets a trail for the crossing.
		// OnDiveHit is subscribed here and removed when the pass ends, so each pass holds exactly
		// one subscription.
		if (m_AttackTimer > m_Data.m_DiveData.m_WarningDuration)
		{
			m_AttackTimer = 0f;
			transform.position = m_DiveFrom;
			LookAtTarget();

			PlayingFX lPlayingFX = PlayEnemyFX(m_Data.m_DiveData.m_FXDiveTrail, Vector3.zero, Vector3.zero, m_Data.m_DiveData.m_ScreenCrossDuration);
			lPlayingFX.transform.parent = m_VisualReference.m_DiveTrailParent;
			lPlayingFX.transform.localPosition = new Vector3(0, 1.3f, 0);
			lPlayingFX.transform.localEulerAngles = Vector3.zero;

			GameAudioManager.Instance.Play3DSoundWithParent("GeneralGarg_FlyAcrossScreen_SFX", transform, 1f);

			m_VisualReference.m_DiveHitDetection.OnCollisionStart += OnDiveHit;
			m_SubState = GENERAL_GARG_SUBSTATE.DIVING;
		}
	}

	/// <summary>
	/// Places a warning marker every 0.1 s, stepping 9.5 units from m_DiveFrom.x toward m_DiveTo.
	/// Indices 0 through ±7 give 8 markers over 0.8 s, spanning 66.5 units. The index sign follows
	/// m_DiveFromLeft, which matches the start sitting on the +x side when diving from the left.
	/// </summary>
	protected IEnumerator ShowDiveWarning()
	{
		int index = 0;
		bool isWarningLineComplete = false;

		WaitForSeconds waitingTime = new WaitForSeconds(0.1f);

		while (!isWarningLineComplete)
		{
			Vector3 warningPos = new Vector3(m_DiveFrom.x + DIVE_WARNING_DISTANCE * index, 0, m_DiveFrom.z);
			PlayEnemyFX(m_Data.m_DiveData.m_FXDiveWarning, warningPos, Vector3.zero, 1.5f);
			yield return waitingTime;
			index += m_DiveFromLeft ? -1 : 1;
			if (Mathf.Abs(index) > 7)
			{
				isWarningLineComplete = true;
			}
		}
	}

	/// <summary>
	/// Moves x and z linearly from m_DiveFrom to m_DiveTo over m_ScreenCrossDuration, with y pinned
	/// at 1.
	/// </summary>
	protected void OnGargDiving()
	{
		m_AttackTimer += Time.deltaTime;
		if (m_AttackTimer <= m_Data.m_DiveData.m_ScreenCrossDuration)
		{
			float lTime = m_AttackTimer / m_Data.m_DiveData.m_ScreenCrossDuration;
			lTime = lTime < 1 ? lTime : 1;
			Vector3 lPos = transform.position;
			lPos.x = Mathf.Lerp(m_DiveFrom.x, m_DiveTo.x, lTime);
			lPos.y = 1;
			lPos.z = Mathf.Lerp(m_DiveFrom.z, m_DiveTo.z, lTime);
			transform.position = lPos;
		}
		else
		{
			// The per-pass state is reset here: the hit list is cleared, the side flips, and the
			// endpoints are zeroed so the next warning recomputes them against the target's new z.
			++m_AttackCount;
			m_AttackTimer = 0f;
			m_HitKnight.Clear();
			m_DiveFromLeft = !m_DiveFromLeft;

			m_DiveTo = Vector3.zero;
			m_DiveFrom = Vector3.zero;

			m_VisualReference.m_DiveHitDetection.OnCollisionStart -= OnDiveHit;
			GameAudioManager.Instance.StopSound("GeneralGarg_FlyAcrossScreen_SFX", transform);
			
			// The number of passes equals the phase's integer value, with a minimum of one. If the
			// phase casts to 2, the first pass leaves a count of 1, so a second pass follows, and
			// a count of 2 ends the dive.
			if (m_AttackCount <= (int)m_CurrentBossPhase - 1)
			{
				m_SubState = GENERAL_GARG_SUBSTATE.DIVE_WARNING;
			}
			else
			{
				// The boss re-enters above the zone center at top height, and its visual gets the
				// flying offset back before descending.
				mAnimator.SetInteger("DivingState", 3);
				transform.position = new Vector3(m_CombatZone.m_Center.position.x, m_Data.m_TopHeight, m_CombatZone.m_Center.position.z);
				Vector3 lTransformPosition = m_VisualReference.m_VisualParent.transform.localPosition;
				lTransformPosition.y = m_FlyingHeight / transform.localScale.y;
				m_VisualReference.m_VisualParent.transform.localPosition = lTransformPosition;
				LookAtTarget();
				m_SubState = GENERAL_GARG_SUBSTATE.DIVE_OUT;
			}
		}
	}

	/// <summary>
	/// Each object is hit once per pass. A MechController also gets a FallOnBottomEffect lasting
	/// m_StunDuration, which is only set up if AddStatusEffect returned one.
	/// </summary>
	protected void OnDiveHit(GameObject aHitTarget)
	{
		if (!m_HitKnight.Contains(aHitTarget))
		{
			KnightController lKnight = aHitTarget.GetComponent<KnightController>();
			lKnight.ReceiveHit(m_DiveHitData);
			m_HitKnight.Add(aHitTarget);

			MechController lMechController = aHitTarget.GetComponent<MechController>();
			if(lMechController != null)
			{
				FallOnBottomEffect lFallOnBottomEffect = lMechController.AddStatusEffect<FallOnBottomEffect>();
				if (lFallOnBottomEffect)
				{
					StatusEffectData statusData = new StatusEffectData();
					statusData.m_StatusClass = typeof(FallOnBottomEffect);
					statusData.m_Duration = m_Data.m_DiveData.m_StunDuration;
					lFallOnBottomEffect.Init(statusData);
				}
			}
		}
	}

	/// <summary>
	/// Lowers the root from m_TopHeight to the zone center's y over m_ReturnDuration, then snaps
	/// exactly to the center and hands off to the attack sequence.
	/// </summary>
	protected void OnGargFlyBack()
	{
		m_AttackTimer += Time.deltaTime;
		if (m_AttackTimer <= m_Data.m_DiveData.m_ReturnDuration)
		{
			float lTime = m_AttackTimer / m_Data.m_DiveData.m_ReturnDuration;
			lTime = lTime < 1 ? lTime : 1;
			Vector3 lPos = transform.position;
			lPos.y = Mathf.Lerp(m_Data.m_TopHeight, m_CombatZone.m_Center.position.y, lTime);
			transform.position = lPos;
		}
		else
		{
			transform.position = m_CombatZone.m_Center.position;
			mAnimator.SetInteger("DivingState", 4);
			m_VisualReference.m_DiveHitDetection.GetComponent<Collider>().enabled = false;

			mEliteFX.gameObject.SetActive(true);

			GameAudioManager.Instance.Play3DSound("GeneralGarg_Land_SFX", transform.position);

			m_SubState = GENERAL_GARG_SUBSTATE.NOTHING;
			LookAtTarget();
			GoToNextAttackStep();
		}
	}

	protected void OnEnterStoneDrop()
	{
		m_AttackTimer = 0f;
		m_AttackCount = 0;

		// A fresh list for each stone drop, so stones left from an earlier drop are not counted.
		m_StoneProjectileList = new List<GenericFXStoneProjectile>();

		mAnimator.SetTrigger("StoneDrop");

		// With a duration of 0 the aura stays until it is faded explicitly, either after the last
		// stone or on an early hit in OnStoneHit.
		m_StoneDropAura = PlayEnemyFX(m_Data.m_StoneDropData.m_FXStoneAura, m_VisualReference.m_VisualParent.transform.position, Vector3.zero, 0f);
	}

	/// <summary>
	/// Spawns one stone every m_StoneInterval until the phase's count is reached, then waits for
	/// every stone to resolve. Example: a count of 3 at an interval of 0.5 spawns at 0.5, 1.0 and
	/// 1.5 s.
	/// </summary>
	protected void OnUpdateStoneDrop()
	{
		if (m_AttackCount < m_Data.m_StoneDropData.m_StoneCount[(int)m_CurrentBossPhase])
		{
			m_AttackTimer += Time.deltaTime;
			if(m_AttackTimer >= m_Data.m_StoneDropData.m_StoneInterval)
			{
				m_AttackTimer = 0f;
				SpawnStone();
				++m_AttackCount;

				if (m_AttackCount >= m_Data.m_StoneDropData.m_StoneCount[(int)m_CurrentBossPhase])
				{
					m_StoneDropAura.FadeAndAddToPool();
				}
			}			
		}
		else if (m_StoneProjectileList.Count == 0)
		{
			GoToNextAttackStep();
		}
	}

	private void SpawnStone()
	{
		// The stone starts ahead of the target along its facing, at a random 0 to
		// m_StoneSpawnRange units, and m_TopHeight above it.
		Vector3 projectileStartPos = m_Target.transform.position + m_Target.transform.forward * (Random.value * m_Data.m_StoneDropData.m_StoneSpawnRange);
		projectileStartPos.y += m_Data.m_TopHeight;

		PlayingFX stoneProjectile = PlayEnemyFX(m_Data.m_StoneDropData.m_FXStoneProjectile, projectileStartPos, Vector3.zero, 0f);

		SphereCollider stoneProjectileHitDetection = stoneProjectile.GetComponent<SphereCollider>();
		stoneProjectileHitDetection.radius = m_Data.m_StoneDropData.m_StoneHitRadius;

		GameAudioManager.Instance.Play3DSound("GeneralGarg_FallenRockSummon_SFX", projectileStartPos);

		GenericFXStoneProjectile lProjectileController = stoneProjectile.GetComponent<GenericFXStoneProjectile>();
		lProjectileController.m_Sound_RockFall = "GeneralGarg_FallenRockFall_SFX";
		lProjectileController.m_Sound_RockHit = "GeneralGarg_FallenRockHit_SFX";
		lProjectileController.OnStoneHit += OnStoneHit;
		lProjectileController.Shoot(m_Data.m_StoneDropData.m_FXStoneImpact, m_Data.m_StoneDropData.m_InitialVelocityl);

		m_StoneProjectileList.Add(lProjectileController);
	}

	private void OnStoneHit(GenericFXStoneProjectile aProjectile, CharacterController aCharacter)
	{
		// The stone always leaves the list, even when aCharacter is null, so OnUpdateStoneDrop can
		// finish.
		aProjectile.OnStoneHit -= OnStoneHit;
		m_StoneProjectileList.Remove(aProjectile);

		if(aCharacter != null)
		{
			SquishedEffect lSquishEffect = aCharacter.AddStatusEffect<SquishedEffect>(m_PowerColorAffiliation);
			if (lSquishEffect != null)
			{
				StatusEffectData statusData = new StatusEffectData();
				statusData.m_StatusClass = typeof(SquishedEffect);
				statusData.m_Duration = m_Data.m_StoneDropData.m_SquishDuration;
				lSquishEffect.Init(statusData);
			}

			aCharacter.ReceiveHit(m_StoneHitData);

			// A hit before all stones are spawned sets the count to the maximum, which cancels the
			// remaining stones and fades the aura once.
			if(m_AttackCount < m_Data.m_StoneDropData.m_StoneCount[(int)m_CurrentBossPhase])
			{
				m_StoneDropAura.FadeAndAddToPool();
				m_AttackCount = m_Data.m_StoneDropData.m_StoneCount[(int)m_CurrentBossPhase];
			}
		}
	}

	protected void OnEnterGeneral()
	{
		// The collider is made solid for the run to the pillar.
		m_Collider.enabled = true;
		m_Collider.isTrigger = false;

		m_SubState = GENERAL_GARG_SUBSTATE.GENERAL_MOVE_TO_PILLAR;
		mAnimator.SetBool("IsRunning", true);

		// May be null if no pillar is in range; MoveToPillar then does nothing.
		m_TargetPillar = FindRandomPillar();
		m_AttackTimer = 0f;
		m_AttackStartingPosition = transform.position;
	}

	protected void OnUpdateGeneral()
	{
		switch (m_SubState)
		{
			case GENERAL_GARG_SUBSTATE.GENERAL_MOVE_TO_PILLAR:
				MoveToPillar();
				break;

			case GENERAL_GARG_SUBSTATE.GENERAL_SUMMON:
				SummonEnnemy();
				break;

			case GENERAL_GARG_SUBSTATE.GENERAL_WAIT:
				WaitForSummonDeath();
				break;

			default:
				break;
		}
	}

	/// <summary>
	/// Runs on any exit from GENERAL, including the switch to REST or a fall, so the aura never
	/// outlives the state.
	/// </summary>
	private void OnExitGeneral()
	{
		EnableGeneralAura(false);
	}

	private void EnableGeneralAura(bool aEnable)
	{
		for (int i = 0; i < m_VisualReference.m_GeneralAura.Length; ++i)
		{
			m_VisualReference.m_GeneralAura[i].SetActive(aEnable);
		}
	}

	/// <summary>
	/// Collects destructibles within 30 units of the screen center, shuffles them, and drops
	/// non-pillars from the front. It returns the first pillar left, or null. The Unity bool check
	/// on lPillars[0] also rejects an object that has been destroyed.
	/// </summary>
	protected GeneralGargPillar FindRandomPillar()
	{
		List<DestructableGPI> lPillars = CombatEnemyUtil.GetDestructiblesInRange(GetScreenCenterPos(), 30f, null, (int)LayerMaskConstants.ENEMY);
		Shuffle(lPillars);

		while (lPillars.Count > 0 && !(lPillars[0] is GeneralGargPillar))
		{
			lPillars.Remove(lPillars[0]);
		}


		if (lPillars.Count > 0 && lPillars[0])
		{
			return lPillars[0] as GeneralGargPillar;
		}

		return null;
	}

	/// <summary>
	/// Forward Fisher-Yates shuffle. Random.Range(int, int) excludes its maximum, so slot i swaps
	/// with a random slot from i to Count-1.
	/// </summary>
	private void Shuffle(List<DestructableGPI> aGpi)
	{
		for(int i = 0;i<aGpi.Count;++i)
		{
			DestructableGPI lTemp = aGpi[i];
			int lRandom = Random.Range(i, aGpi.Count);
			aGpi[i] = aGpi[lRandom];
			aGpi[lRandom] = lTemp;
		}
	}

	/// <summary>
	/// The lerp fraction is move speed times elapsed time, so the run always takes 1/speed seconds
	/// whatever the distance: a speed of 0.5 arrives after 2 s. The boss snaps once it is within 1
	/// unit, since the squared distance is below 1. The ground is taken as y 0.
	/// </summary>
	protected void MoveToPillar()
	{
		if (m_TargetPillar)
		{
			Vector3 lTargetPosition = m_TargetPillar.SecureLocation;
			lTargetPosition.y = 0f;
			bool lHasReachTarget = lTargetPosition == transform.position;
			if (!lHasReachTarget)
			{
				m_AttackTimer += Time.deltaTime;
				float lLerpTime = GetMoveSpeed() * m_AttackTimer;
				lLerpTime = lLerpTime < 1 ? lLerpTime : 1;
				Vector3 lNewPosition = Vector3.Lerp(m_AttackStartingPosition, lTargetPosition, lLerpTime);
				transform.position = lNewPosition;
				float dist = Vector3.SqrMagnitude(transform.position - lTargetPosition);
				if(dist < 1.0f)
				{
					lHasReachTarget = true;
				}
			}

			if (lHasReachTarget)
			{
				transform.position = lTargetPosition;
				mAnimator.SetBool("IsRunning", false);

				m_SubState = GENERAL_GARG_SUBSTATE.GENERAL_SUMMON;

				LookAtTarget();

				// The flying offset moves from the visual to the root: the visual drops to 0 while
				// the root rises by m_FlyingHeight, so the model keeps its height but the root
				// sits on the pillar.
				Vector3 lTransformPos = m_VisualReference.m_VisualParent.transform.localPosition;
				lTransformPos.y = 0;
				m_VisualReference.m_VisualParent.transform.localPosition = lTransformPos;

				Vector3 lReceivePos = transform.position;
				lReceivePos.y += m_FlyingHeight;
				transform.position = lReceivePos;

				if (m_FlyingLoopSound != null)
				{
					m_FlyingLoopSound.Stop();
					m_FlyingLoopSound = null;
				}

				m_TargetPillar.SetPendingEnemyOnPillar();
			}
		}
	}

	/// <summary>
	/// Runs for a single frame, then waits. It spawns N enemies evenly on a circle around the
	/// pillar, with x from sin and z from cos. With N = 4 the angles are 0°, 90°, 180° and 270°,
	/// giving +z, +x, -z and -x at m_SpawnRadius.
	/// </summary>
	protected void SummonEnnemy()
	{
		mAnimator.SetBool("ArmyGeneral", true);
		EnableGeneralAura(true);

		// Any leftover pillar loop is stopped first, so only one plays.
		if (m_GeneralGardPillarAnimationLoopSFX != null)
		{
			m_GeneralGardPillarAnimationLoopSFX.Stop();
			m_GeneralGardPillarAnimationLoopSFX = null;
		}

		m_GeneralGardPillarAnimationLoopSFX = GameAudioManager.Instance.Play3DSound("GeneralGard_PillarAnimationLoop_SFX", transform.position);

		int lQuantityToSpawn = m_Data.m_ArmyGeneralData.m_QuantityToSpawn[(int)m_CurrentBossPhase];
		EEnemy lEnemyToSpawn = m_Data.m_ArmyGeneralData.m_EnemyToSpawn[(int)m_CurrentBossPhase];

		Vector3 lSpawnPosition;
		float lAngle = 0;
		float lIncrement = Mathf.PI * 2 / lQuantityToSpawn;
		for (int i = 0; i < lQuantityToSpawn; ++i)
		{
			lSpawnPosition = Vector3.zero;
			lSpawnPosition.x = m_TargetPillar.transform.position.x + m_Data.m_ArmyGeneralData.m_SpawnRadius * Mathf.Sin(lAngle);
			lSpawnPosition.z = m_TargetPillar.transform.position.z + m_Data.m_ArmyGeneralData.m_SpawnRadius * Mathf.Cos(lAngle);
			lSpawnPosition.y = CombatManager.Instance.GetPlayerSpawnPoint().y + 0.1f;

			EnemyController lEnemy = EnemySpawnManager.Instance.CreateEnemy(lEnemyToSpawn, lSpawnPosition, null);
			lEnemy.IsElite = false;

			lAngle += lIncrement;
		}

		m_SubState = GENERAL_GARG_SUBSTATE.GENERAL_WAIT;
	}

	protected void WaitForSummonDeath()
	{
		LookAtTarget();

		ReadOnlyCollection<CharacterController> lEnemyList = CombatManager.Instance.GetEnemyList();
		// The army counts as defeated when this boss is the only enemy in the combat list.
		if (lEnemyList.Count == 1 && lEnemyList[0] == this)
		{
			mAnimator.SetBool("ArmyGeneral", false);

			if (m_GeneralGardPillarAnimationLoopSFX != null)
			{
				m_GeneralGardPillarAnimationLoopSFX.Stop();
				m_GeneralGardPillarAnimationLoopSFX = null;
			}

			m_SubState = GENERAL_GARG_SUBSTATE.NOTHING;
			ChangeState(GENERAL_GARG_STATE.REST);
		}
	}

	protected void OnEnterRest()
	{
		m_TargetPillar.IsPillarVulnerable = true;
		m_AttackTimer = 0f;

		m_RestAura = PlayEnemyFX(m_Data.m_RestData.m_FXRestAura, m_VisualReference.m_VisualParent.transform.position, Vector3.zero, 0);
	}

	/// <summary>
	/// When the rest ends the pillar turns invulnerable again and is released. This calls the base
	/// RemoveFromPillar directly, because this class's override would force the FALL state.
	/// </summary>
	protected void OnUpdateRest()
	{
		m_AttackTimer += Time.deltaTime;
		if (m_AttackTimer > m_Data.m_RestData.m_Duration)
		{
			m_RestAura.FadeAndAddToPool();
			m_TargetPillar.IsPillarVulnerable = false;
			m_TargetPillar.ClearEnemyFromPillar();
			m_TargetPillar = null;

			base.RemoveFromPillar();

			DisablePhysics(true, true, true);

			// Reverses the swap done in MoveToPillar: the visual regains the flying offset and the
			// root drops by the same amount.
			Vector3 lTransformPos = m_VisualReference.m_VisualParent.transform.localPosition;
			lTransformPos.y = m_FlyingHeight / transform.localScale.y;
			m_VisualReference.m_VisualParent.transform.localPosition = lTransformPos;

			Vector3 lReceivePos = transform.position;
			lReceivePos.y -= m_FlyingHeight;
			transform.position = lReceivePos;

			mAnimator.SetTrigger("RestComplete");
			GoToNextAttackStep();
		}
	}

	/// <summary>
	/// Used when the boss is knocked off its pillar during the rest: the rest aura goes back to the
	/// pool, a short rest FX plays, the collider is disabled, and the boss falls.
	/// </summary>
	public override void RemoveFromPillar()
	{
		base.RemoveFromPillar();

		m_RestAura.AddToPool();

		PlayEnemyFX(m_Data.m_RestData.m_FXRestAura, m_VisualReference.m_VisualParent.transform.position, Vector3.zero);
		m_Collider.isTrigger = false;
		m_Collider.enabled = false;

		m_TargetPillar = null;

		ChangeState(ENEMY_STATE.FALL);
	}

	protected override void OnEnterFall()
	{
		mAnimator.SetTrigger("RestInterupted");
		EnablePhysics();
		
		IsUntouchable = false;
		IsImmuneToCrowdControl = false;
		// Damage that brings HP to the next phase's start fraction. Example: MaxHP 1000, HP 900
		// and a cap of 0.6 give ceil(900 - 600) = 300, leaving 600. m_PhaseHpStart needs an entry
		// for the phase after the current one.
		int lNextPhase = (int)m_CurrentBossPhase + 1;
		float lHpCap = m_Data.m_PhaseHpStart[lNextPhase];

		int lDamage = Mathf.CeilToInt(HP - (MaxHP * lHpCap));
		HitData lFallHitData = new HitData(lDamage);
		ReceiveHit(lFallHitData);

		SetUntouchable(false);

		// With no pillar left in range the boss stays in PHASE_FIVE from here on.
		if (FindRandomPillar() == null)
		{
			m_CurrentBossPhase = FORBIDDEN_BOSS_PHASE.PHASE_FIVE;
		}
	}

	protected override void OnUpdateFall()
	{
		if (IsGrounded(false))
		{
			// The animator keeps the flying pose unless the boss has reached PHASE_FIVE.
			mAnimator.SetBool("IsFlying", m_CurrentBossPhase != FORBIDDEN_BOSS_PHASE.PHASE_FIVE);
			mAnimator.SetTrigger("Landed");
		}
	}

	/// <summary>
	/// Advances the attack sequence the same way the end of an attack does.
	/// </summary>
	protected void OnBossReady()
	{
		GoToNextAttackStep();
	}

	protected void OnEnterManoamano()
	{
		// The melee sphere uses the MANOAMANO radius of 3.6; OnEnterPowerBehavior sets 5.25 on the
		// same collider.
		SphereCollider lSphereCollider = m_VisualReference.m_MeleeHitDetection.GetComponent<SphereCollider>();
		lSphereCollider.enabled = true;
		lSphereCollider.radius = MANOAMANO_HIT_RADIUS;
		m_VisualReference.m_LightningBladeFX.SetActive(true);

		PlayingFX lManoamanoFX = PlayEnemyFX(m_Data.m_ManoamanoData.m_FXManoamanoAura, Vector3.zero, Vector3.zero, 0f);
		lManoamanoFX.transform.parent = m_VisualReference.m_ManoamanoAuraParent;
		lManoamanoFX.transform.localPosition = Vector3.zero;

		m_SubState = GENERAL_GARG_SUBSTATE.MANOAMANO_FOLLOW;
	}

	protected void OnUpdateManoamano()
	{
		switch (m_SubState)
		{
			case GENERAL_GARG_SUBSTATE.MANOAMANO_FOLLOW:
				OnGargManoamanoFollow();
				break;

			case GENERAL_GARG_SUBSTATE.MANOAMANO_ATTACK:
				LookAtTarget();
				mAnimator.SetTrigger("Melee");
				// The sub-state stays NOTHING until OnMeleeAttackEnd sets it back to following.
				m_SubState = GENERAL_GARG_SUBSTATE.NOTHING;
				break;

			case GENERAL_GARG_SUBSTATE.MANOAMANO_HOP:
				OnGargHop();
				break;

			default:
				break;
		}
	}

	protected void OnGargManoamanoFollow()
	{
		// Guards the HP division in CheckHop.
		if (MaxHP == 0) { return; }

		LookAtTarget();

		// A pending hop takes priority over chasing or attacking.
		if (!CheckHop())
		{
			// The timer also runs while chasing, so an attack can start as soon as the boss gets
			// in range if m_AttackDelay has already passed.
			m_AttackTimer += Time.deltaTime;

			Vector3 lNext = m_Target.transform.position - transform.position;
			lNext.y = 0;

			if (lNext.sqrMagnitude < m_Data.m_ManoamanoData.m_FollowRange * m_Data.m_ManoamanoData.m_FollowRange)
			{
				mAnimator.SetBool("IsRunning", false);
				if (m_AttackTimer >= m_Data.m_ManoamanoData.m_AttackDelay)
				{
					m_AttackTimer = 0f;
					m_SubState = GENERAL_GARG_SUBSTATE.MANOAMANO_ATTACK;
				}
			}
			else
			{
				mAnimator.SetBool("IsRunning", true);
				MoveTowards(m_Target.transform.position, false, true);
			}
		}
	}

	/// <summary>
	/// Hops once the HP fraction falls below the threshold after m_CurrentHop, and skips every
	/// threshold already crossed so a single hop covers them. Example: thresholds [1.0, 0.75, 0.5,
	/// 0.25], hop 0 and HP 40%: the loop stops at index 3, because 0.4 is not below 0.25, so
	/// m_CurrentHop becomes 2 and the next check uses 0.25.
	/// </summary>
	protected bool CheckHop()
	{
		float lHpPercent = mHP / (float)MaxHP;
		
		int lNextHop = m_CurrentHop + 1;
		if (m_Data.m_ManoamanoData.m_HopAtHp.Length > lNextHop && lHpPercent < m_Data.m_ManoamanoData.m_HopAtHp[lNextHop])
		{			
			// Go iterate to the correct hop
			while (lNextHop < m_Data.m_ManoamanoData.m_HopAtHp.Length
				&& lHpPercent < m_Data.m_ManoamanoData.m_HopAtHp[lNextHop])
			{
				++lNextHop;
			}
			m_CurrentHop = lNextHop - 1;
			
			// Set hop data
			m_AttackCount = 0;

			Vector3 lHopAt = m_Target.transform.position - transform.position;
			lHopAt.y = 0;
			Vector3 lHopDirection = lHopAt.normalized;
			// The hop target is m_HopMoveDistance straight away from the target on the ground
			// plane.
			m_HopPosition = transform.position - lHopDirection * m_Data.m_ManoamanoData.m_HopMoveDistance;
			m_AttackStartingPosition = transform.position;
			mAnimator.SetBool("IsRunning", false);
			mAnimator.SetTrigger("JumpHop");
			// The extra speed is removed in OnGargHop when the hop ends.
			ChangeMoveSpeed(MANOAMANO_HOP_SPEED_ADDED);
			m_SubState = GENERAL_GARG_SUBSTATE.MANOAMANO_HOP;
			return true;
		}
		return false;
	}

	protected void OnMeleeAttack()
	{
		GameAudioManager.Instance.Play3DSound("GeneralGarg_SpecialAttack_SFX", transform.position);

		List<GameObject> lHit = m_VisualReference.m_MeleeHitDetection.GetCollisions(LayerMaskConstants.KNIGHT);
		foreach (GameObject lPlayer in lHit)
		{
			lPlayer.GetComponent<KnightController>().ReceiveHit(m_ManoamanoHitData);
		}
	}

	/// <summary>
	/// Puts the boss back into following; until then OnUpdateManoamano does nothing after a melee.
	/// </summary>
	protected void OnMeleeAttackEnd()
	{
		LookAtTarget();
		m_SubState = GENERAL_GARG_SUBSTATE.MANOAMANO_FOLLOW;
	}

	/// <summary>
	/// The hop lasts a fixed number of updates (m_HopFrameDuration) rather than a time. Each update
	/// moves toward the hop point's x and z while keeping the current y.
	/// </summary>
	protected void OnGargHop()
	{
		if (m_AttackCount < m_Data.m_ManoamanoData.m_HopFrameDuration)
		{
			m_AttackCount++;
			float lTime = (float)m_AttackCount / m_Data.m_ManoamanoData.m_HopFrameDuration;
			lTime = lTime < 1 ? lTime : 1;
			Vector3 lPos = transform.position;
			lPos.x = m_HopPosition.x;
			lPos.z = m_HopPosition.z;
			MoveTowards(lPos, false, false);
		}
		else
		{
			ChangeMoveSpeed(-MANOAMANO_HOP_SPEED_ADDED);
			m_SubState = GENERAL_GARG_SUBSTATE.MANOAMANO_FOLLOW;
		}
	}

	protected override void OnEnterPowerBehavior()
	{
		m_ForbiddenPowerFollowing = false;
		m_ForbiddenPowerMeleeAttack = false;
		m_BasicAttackCooldown = 0f;

		FreezeRotationY(true);

		SphereCollider lSphereCollider = m_VisualReference.m_MeleeHitDetection.GetComponent<SphereCollider>();
		lSphereCollider.enabled = true;
		lSphereCollider.radius = FORBIDDEN_POWER_HIT_RADIUS;
	}

	/// <summary>
	/// The chase has two distances: it starts beyond m_BasicAttackRange and continues until the
	/// target is within m_FollowRange. No movement or new attack happens while a melee is in
	/// progress.
	/// </summary>
	protected override void OnUpdatePowerBehavior()
	{
		LookAtTarget();

		if (m_CurrentBossPhase != FORBIDDEN_BOSS_PHASE.PHASE_FIVE)
		{
			m_BasicAttackCooldown += Time.deltaTime;

			if (m_ForbiddenPowerMeleeAttack) { return; }

			Vector3 lNext = m_Target.transform.position - transform.position;
			
			if ((!m_ForbiddenPowerFollowing && lNext.sqrMagnitude > m_Data.m_BasicAttackRange * m_Data.m_BasicAttackRange)
				|| (m_ForbiddenPowerFollowing && lNext.sqrMagnitude > m_Data.m_ManoamanoData.m_FollowRange * m_Data.m_ManoamanoData.m_FollowRange))
			{
				mAnimator.SetBool("IsRunning", true);
				m_ForbiddenPowerFollowing = true;

				// Each call moves a fixed distance, clamped per axis so it never passes the
				// target. Example: an offset of (2, 0, 0) at speed 5 becomes (5, 0, 0), clamped to
				// 2.
				Vector3 lMove = lNext.normalized * m_Data.m_ForbiddenPowerMoveSpeed;
				lMove.x = Mathf.Abs(lMove.x) > Mathf.Abs(lNext.x) ? lNext.x : lMove.x;
				lMove.y = Mathf.Abs(lMove.y) > Mathf.Abs(lNext.y) ? lNext.y : lMove.y;
				lMove.z = Mathf.Abs(lMove.z) > Mathf.Abs(lNext.z) ? lNext.z : lMove.z;
				transform.position += lMove;
			}
			else
			{
				mAnimator.SetBool("IsRunning", false);
				m_ForbiddenPowerFollowing = false;

				if (m_BasicAttackCooldown > m_Data.m_BasicAttackCooldown)
				{
					m_BasicAttackCooldown = 0f;
					m_ForbiddenPowerMeleeAttack = true;
					mAnimator.SetTrigger("Melee");
				}
			}
		}
		else
		{
			// In PHASE_FIVE the power behavior is cut short and the boss goes straight to melee.
			StopCoroutine("TerminatePowerDelayed");
			ChangeState(GENERAL_GARG_STATE.MANOAMANO);
		}
	}

	protected void OnAirbornMeleeAttack()
	{
		GameAudioManager.Instance.Play3DSound("GeneralGarg_Attack_SFX", transform.position);

		List<GameObject> lHit = m_VisualReference.m_MeleeHitDetection.GetCollisions(LayerMaskConstants.KNIGHT);
		foreach (GameObject lPlayer in lHit)
		{
			lPlayer.GetComponent<KnightController>().ReceiveHit(m_BasicAttackHitData);
		}

		// Clearing the flag lets OnUpdatePowerBehavior move and attack again.
		m_ForbiddenPowerMeleeAttack = false;
	}

    /// <summary>
    /// After the power's duration the step is marked complete and the boss goes idle, where the
    /// step's cooldown runs before the sequence advances.
    /// </summary>
    protected override IEnumerator TerminatePowerDelayed()
	{
		yield return new WaitForSeconds(m_ForbiddenPowerData.SpecificData.Duration);
		StopPower();
		m_VisualReference.m_MeleeHitDetection.GetComponent<SphereCollider>().enabled = false;
		m_IsStepCompleted = true;
		GoIdle();
	}

	/// <summary>
	/// Uses the cooldown of the step that just finished. A cooldown of 0 chains directly into the
	/// next attack, or into MANOAMANO in PHASE_FIVE. Any other value marks the step complete, and
	/// OnUpdateIdle advances once the cooldown elapses.
	/// </summary>
	private void GoToNextAttackStep()
	{
		if (m_Data.m_AttackSequence[(int)m_CurrentBossPhase].m_AttackOrders[m_CurrentAttackStep].m_AttackCooldown == 0)
		{
			if (m_CurrentBossPhase != FORBIDDEN_BOSS_PHASE.PHASE_FIVE)
			{
				m_CurrentAttackStep++;
				m_CurrentAttackStep = m_CurrentAttackStep >= m_Data.m_AttackSequence[(int)m_CurrentBossPhase].m_AttackOrders.Length ? 0 : m_CurrentAttackStep;				
				ChangeState((GENERAL_GARG_STATE)m_Data.m_AttackSequence[(int)m_CurrentBossPhase].m_AttackOrders[m_CurrentAttackStep].m_AttackType);
			}
			else
			{
				ChangeState(GENERAL_GARG_STATE.MANOAMANO);
			}
		}
		else
		{
			m_IsStepCompleted = true;
			GoIdle();
		}
	}

	private void SetUntouchable(bool aUntouchable)
	{
		// The three flags always change together; the boss is targetable exactly when it is not
		// untouchable.
		IsImmuneToCrowdControl = aUntouchable;
		IsUntouchable = aUntouchable;
		SetTargetable(!aUntouchable);
	}

	protected override bool CheckFall()
	{
		// The fall check always returns false; this class enters FALL itself from
		// RemoveFromPillar.
		return false;
	}

	private bool HasTarget()
	{
		return m_Target != null && !((m_Target as KnightController).IsDead());
	}

	/// <summary>
	/// The loops are stopped so the flying and pillar sounds don't keep playing through a cutscene
	/// or after destruction.
	/// </summary>
	protected override void CancelAttackForCutscene()
	{
		StopAllLoops();
		base.CancelAttackForCutscene();
	}

	protected void OnDestroy()
	{
		StopAllLoops();
		base.OnDestroy();
	}

	private void StopAllLoops()
	{
		if(m_FlyingLoopSound != null)
		{
			m_FlyingLoopSound.Stop();
			m_FlyingLoopSound = null;
		}

		if (m_GeneralGardPillarAnimationLoopSFX != null)
		{
			m_GeneralGardPillarAnimationLoopSFX.Stop();
			m_GeneralGardPillarAnimationLoopSFX = null;
		}
	}
}
