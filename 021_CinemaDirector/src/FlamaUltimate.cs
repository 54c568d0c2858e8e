/*
 * Runs a three-phase boss through a state machine: it waits for a combat zone, enters phase 0,
 * then idles while each action's countdown in the current phase runs. When a countdown expires, an
 * attack state starts. Animation events, coroutines or stun timers then hand control back to idle
 * or into a self-stun. Hit points dropping below a phase threshold start a flame wreck state,
 * whose animation event advances the phase and reloads the action timers. The current action, the
 * force-idle and stun timers, and references to spawned effects are shared across handlers so that
 * CancelAttackForCutscene can tear down whatever is live.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class FlamaUltimate : BossController
{
	/// <summary>
	/// Counted down toward zero by Update while positive; this class only decrements it.
	/// </summary>
	public float m_HammerDamageCooldown;

	public CollisionSampler m_MeleeHit;

	/// <summary>
	/// Gates GetHurt. It is cleared when an action launches, during flame wreck and on KO, and set
	/// again on entering phase idle.
	/// </summary>
	private bool mCanBeHurt = true;

	/// <summary>
	/// Refers to the action list held inside m_FlamaData, so the countdowns written into it change
	/// those data objects directly.
	/// </summary>
	private List<FlamaUltimateAction> m_CurrentPhaseActions;

	protected FlamaUltimateData m_FlamaData;

	protected FlamaUltimateVisualReference m_VisualReference;

	/// <summary>
	/// Used both as the lifetime of each fire hammer FX and as the force-idle time it imposes.
	/// </summary>
	private const float FIREHAMMER_FX_TIME = 2.5f;
	private const float FIRE_CYCLONE_DELAY_STUN = 0.5f;
	/// <summary>
	/// Attack power percent applied to both ice dragon hit datas.
	/// </summary>
	private const float ATT_POWER_PERCENT = 0.5f;
	/// <summary>
	/// Passed as both the speed and the attack modifier of the ice dragon trail.
	/// </summary>
	private const float SPD_MODIFIER = 0.5f;
	private const float FIRE_HAMMER_DAMAGE_COOLDOWN = 0.5f;

	/// <summary>
	/// The last action launched; OnAnimEvent_FireHammer reads it to choose one or three hammer
	/// lines.
	/// </summary>
	private EFLAMA_ULTIMATE_ACTION m_CurAction;
	/// <summary>
	/// Raw stat values read in InitEnemyStats; each is scaled by GetPhaseDamage at the moment an
	/// attack spawns.
	/// </summary>
	private int m_FireHammerDamage;
	private int m_IceDragonSpikeDamage;
	private int m_IceDragonShatterDamage;
	private int m_HammerBombDamage;
	private int m_FireCycloneDamage;
	private int m_SlimeBlastDamage;

	/// <summary>
	/// Forty offsets on a circle of m_IceDragonCircleRadius in the XZ plane, added to the target's
	/// position while circling.
	/// </summary>
	private List<Vector3> m_IceDragonCirclePositions;
	private int m_IceDragonCurTargetIndex;
	private IceDragonTrailEffect m_IceDragonTrailEffect;
	/// <summary>
	/// True steps the circle index downward, false upward; flipped when an arena limit lies ahead.
	/// </summary>
	private bool m_IceDragonDirection;
	/// <summary>
	/// Remembers the direction while no wall is ahead, so a wall that stays in the ray flips the
	/// direction once instead of every step.
	/// </summary>
	private bool m_IceDragonCheckNewDirection;
	/// <summary>
	/// Delay before the IceDragonOut trigger, computed on entering the ice dragon state.
	/// </summary>
	private float m_IceDragonTimer;
	private SlimeBlastRain m_SlimeRain;
	private PlayingFX m_FlameWreckSwordFX;
	private PlayingFX m_FlameWreckHammerFX;
	private FlamaUltimateHammerBomb m_HammerBombFX;
	private FlamaUltimateFireCyclone m_FireCycloneFX;

	/// <summary>
	/// Each flag lets its HP threshold start flame wreck only once, even though further hits arrive
	/// before the phase actually advances.
	/// </summary>
	private bool m_Phase1Available = true;
	private bool m_Phase2Available = true;

	private List<PlayingFX> m_FlyingFireFX = new List<PlayingFX>();
	private List<FlamaUltimateHammer> m_FireHammerFX = new List<FlamaUltimateHammer>();

	/// <summary>
	/// Set by hammer lines; while positive, phase idle neither turns to the target nor flees.
	/// </summary>
	private float m_RemainingForceIdleTime;
	/// <summary>
	/// Must be set before changing to STUNNED, which leaves once this reaches zero or below.
	/// </summary>
	private float m_RemainingStunTime;
	private float m_PreStunAnimatorSpeed;

	private PlayingFX m_StunnedFX;
	private AudioObject m_AmbienceSound;

	public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
	{
		base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

		// Phase -1 means no phase has started; WaitForCombatZone only calls GotoNextPhase in that
		// case.
		m_CurrentPhase = -1;
		m_FlamaData = GetData() as FlamaUltimateData;
		m_IceDragonCirclePositions = new List<Vector3>();
		int spawnResolution = 40;
		// 2π/40 radians, that is 9 degrees per step; for example, i = 10 gives π/2 and an offset
		// of (0, 0, radius).
		float angleStep = 2f * (float)(Math.PI / spawnResolution);
		for (int i = 0; i < spawnResolution; i++)
		{
			float angle = angleStep * i;
			float x = m_FlamaData.m_IceDragonCircleRadius * Mathf.Cos(angle);
			float z = m_FlamaData.m_IceDragonCircleRadius * Mathf.Sin(angle);
			Vector3 pos = new Vector3(x, 0f, z);
			m_IceDragonCirclePositions.Add(pos);
		}

		mUseHurtState = false;

		m_VisualReference = VisualReference as FlamaUltimateVisualReference;
		SetFlyingFireActive(true);
		m_AmbienceSound = GameAudioManager.Instance.Play2DSound("Flama_Ambience_SFX");
		if (m_AmbienceSound != null)
		{
			// The callback clears the field so that KO and OnDestroy do not stop a sound that has
			// already finished.
			m_AmbienceSound.SetPlayingCompleteCallback(SoundPlayingComplete);
		}
	}

	private void SoundPlayingComplete(IAudioObject aObj)
	{
		m_AmbienceSound = null;
	}

	/// <summary>
	/// Scales a raw damage stat by the current phase factor, for example 100 × 1.25 = 125. This
	/// requires m_CurrentPhase to be 0 or higher; at -1 the index is out of range.
	/// </summary>
	private int GetPhaseDamage(int aInDamage)
	{
		return Mathf.RoundToInt(aInDamage * m_FlamaData.m_Phases[m_CurrentPhase].m_DamageFactor);
	}

	protected override void InitStateMachine()
	{
		mStateMachine.AddState(FLAMA_ULTIMATE_STATE.WAIT_FOR_COMBATZONE, StateMachineGame.TypeActionState.OnEnter, OnStateEnterWaitForCombatZone);
		mStateMachine.AddState(FLAMA_ULTIMATE_STATE.PHASE_IDLE, StateMachineGame.TypeActionState.OnEnter, OnStateEnterPhaseIdle);
		mStateMachine.AddState(FLAMA_ULTIMATE_STATE.PHASE_IDLE, StateMachineGame.TypeActionState.Update, OnStateUpdatePhaseIdle);
		mStateMachine.AddState(FLAMA_ULTIMATE_STATE.FIRE_HAMMER, StateMachineGame.TypeActionState.FixedUpdate, OnStateUpdateFireHammer);
		mStateMachine.AddState(FLAMA_ULTIMATE_STATE.ICE_DRAGON, StateMachineGame.TypeActionState.OnEnter, OnStateEnterIceDragon);
		mStateMachine.AddState(FLAMA_ULTIMATE_STATE.ICE_DRAGON, StateMachineGame.TypeActionState.FixedUpdate, OnStateUpdateIceDragon);
		mStateMachine.AddState(FLAMA_ULTIMATE_STATE.HAMMER_BOMB, StateMachineGame.TypeActionState.OnEnter, OnStateEnterHammerBomb);
		mStateMachine.AddState(FLAMA_ULTIMATE_STATE.FLAME_WRECK, StateMachineGame.TypeActionState.OnEnter, OnStateEnterFlameWreck);
		mStateMachine.AddState(FLAMA_ULTIMATE_STATE.TARGET_SEARCH, StateMachineGame.TypeActionState.FixedUpdate, OnStateUpdateTargetSearch);
		mStateMachine.AddState(FLAMA_ULTIMATE_STATE.FIRE_CYCLONE, StateMachineGame.TypeActionState.OnEnter, OnStateEnterFireCyclone);
		mStateMachine.AddState(FLAMA_ULTIMATE_STATE.SLIME_BLAST, StateMachineGame.TypeActionState.OnEnter, OnStateEnterSlimeBlast);
		mStateMachine.AddState(FLAMA_ULTIMATE_STATE.STUNNED, StateMachineGame.TypeActionState.OnEnter, OnStateEnterStunned);
		mStateMachine.AddState(FLAMA_ULTIMATE_STATE.STUNNED, StateMachineGame.TypeActionState.Update, OnStateUpdateStunned);
		mStateMachine.AddState(FLAMA_ULTIMATE_STATE.STUNNED, StateMachineGame.TypeActionState.OnExit, OnStateExitStunned);

		base.InitStateMachine();

		// Starts in WAIT_FOR_COMBATZONE so that no action runs before a fight exists.
		ChangeState(FLAMA_ULTIMATE_STATE.WAIT_FOR_COMBATZONE);
	}

	private void OnStateEnterStunned()
	{
		// Places the stun FX two units above the head anchor and parents it so that it follows the
		// head.
		m_StunnedFX = FXManager.Instance.PlayFX(EFX.STUNNED_FX, m_VisualReference.m_FlyingFireHeadPosition.position + (Vector3.up * 2), m_VisualReference.m_FlyingFireHeadPosition.position + Vector3.forward, 0f, "CombatGeneric");
		m_StunnedFX.transform.parent = m_VisualReference.m_FlyingFireHeadPosition;

		// Saves the animator speed and sets it to zero to freeze the pose; OnStateExitStunned
		// restores it.
		m_PreStunAnimatorSpeed = mAnimator.speed;
		mAnimator.speed = 0f;
	}

	private void OnStateUpdateStunned()
	{
		// The check runs before the decrement, so STUNNED ends on the frame after the timer
		// reaches zero. For example, 1 s at 0.25 s frames reads 1, 0.75, 0.5, 0.25, then 0 and
		// changes state.
		if (m_RemainingStunTime <= 0f)
		{
			ChangeState(FLAMA_ULTIMATE_STATE.PHASE_IDLE);
		}
		m_RemainingStunTime -= Time.deltaTime;
	}

	private void OnStateExitStunned()
	{
		// Runs on any exit from STUNNED, so the animator speed is restored even if another state
		// change cuts the stun short.
		mAnimator.speed = m_PreStunAnimatorSpeed;
		if (m_StunnedFX != null)
		{
			m_StunnedFX.AddToPool();
			m_StunnedFX = null;
		}
	}

	protected override void InitEnemyStats()
	{
		base.InitEnemyStats();
		m_FireHammerDamage = GetEnemyStat("Fire_Hammer");
		m_IceDragonSpikeDamage = GetEnemyStat("Ice_Dragon_Spike");
		m_IceDragonShatterDamage = GetEnemyStat("Ice_Dragon_Shatter");
		m_HammerBombDamage = GetEnemyStat("Hammer_Bomb");
		m_FireCycloneDamage = GetEnemyStat("Fire_Cyclone");
		m_SlimeBlastDamage = GetEnemyStat("Slime_Blast");
	}

	/// <summary>
	/// Activating spawns the head and trail FX only when the list is empty, so repeated calls do
	/// not duplicate them. Deactivating returns each FX to the pool and empties the list.
	/// </summary>
	private void SetFlyingFireActive(bool aActive)
	{
		if (aActive)
		{
			if (m_FlyingFireFX.Count <= 0)
			{
				// Head
				PlayingFX fx = FXManager.Instance.PlayFX(m_FlamaData.m_FlyingFireHeadRData, m_VisualReference.m_FlyingFireHeadPosition.position, Vector3.forward, 0f, "CombatSpecific");
				fx.transform.parent = m_VisualReference.m_FlyingFireHeadPosition;
				m_FlyingFireFX.Add(fx);

				// Trail
				fx = FXManager.Instance.PlayFX(m_FlamaData.m_FlyingFireTrailRData, m_VisualReference.m_FlyingFireTrailPosition.position, Vector3.forward, 0f, "CombatSpecific");
				fx.transform.parent = m_VisualReference.m_FlyingFireTrailPosition;
				m_FlyingFireFX.Add(fx);
			}
		}
		else
		{
			for (int i = 0; i < m_FlyingFireFX.Count; ++i)
			{
				if (m_FlyingFireFX[i] != null)
				{
					m_FlyingFireFX[i].AddToPool();
					m_FlyingFireFX[i] = null;
				}
			}
			m_FlyingFireFX.Clear();
		}
	}

	private void GotoNextPhase()
	{
		// After the base SwitchPhase, the index is incremented and clamped to 0..2: from -1 it
		// becomes 0, and past 2 it stays 2 and reloads that phase's list.
		SwitchPhase();

		m_CurrentPhase++;
		m_CurrentPhase = Mathf.Clamp(m_CurrentPhase, 0, 2);
		m_CurrentPhaseActions = m_FlamaData.m_Phases[m_CurrentPhase].m_Actions;
		// Resets every countdown to its full interval, so no action fires before its first whole
		// interval has passed in the new phase.
		for (int i = 0; i < m_CurrentPhaseActions.Count; i++)
		{
			m_CurrentPhaseActions[i].m_RemainingTime = m_CurrentPhaseActions[i].m_TriggerInterval;
		}

		ChangeState(FLAMA_ULTIMATE_STATE.PHASE_IDLE);
	}

	public override void ReceiveHit(HitData aHitData)
	{
		base.ReceiveHit(aHitData);

		// The HP fraction is compared with the next phase's m_MaxHP. For example, 450 / 1000 =
		// 0.45, which is below a threshold of 0.5 and starts flame wreck.
		float hpRatio = mHP / (float)MaxHP;

		// Only phases 0 and 1 have a threshold to cross; in phase 2 hits change nothing here.
		switch (m_CurrentPhase)
		{
			case 0:
				if (hpRatio < m_FlamaData.m_Phases[1].m_MaxHP && m_Phase1Available)
				{				
					GameAudioManager.Instance.PlayVO("FlamaRandomQuote", VOType.SecondaryQueued);
					GameAudioManager.Instance.PlayKnightRandomQuote();
					// The phase index itself advances later, when the flame wreck animation fires
					// OnAnimEvent_NextPhase.
					ChangeState(FLAMA_ULTIMATE_STATE.FLAME_WRECK);
					m_Phase1Available = false;
				}
				break;
			case 1:
				if (hpRatio < m_FlamaData.m_Phases[2].m_MaxHP && m_Phase2Available)
				{
					GameAudioManager.Instance.PlayVO("FlamaRandomQuote", VOType.SecondaryQueued);
					GameAudioManager.Instance.PlayKnightRandomQuote();
					ChangeState(FLAMA_ULTIMATE_STATE.FLAME_WRECK);
					m_Phase2Available = false;
				}
				break;
		}
	}

	public override void GetHurt()
	{
		if (mCanBeHurt)
		{
			base.GetHurt();
		}
	}

	private bool IsAtSafeDistance()
	{
		KnightController knight = CombatManager.Instance.GetControlledKnight();
		// Strictly greater than m_MinDistToFlee; a knight at exactly that distance causes fleeing.
		return Vector3.Distance(knight.transform.position, transform.position) > m_FlamaData.m_MinDistToFlee;
	}

	protected override void OnEnterKO()
	{
		// Removes the flying fire, blocks further hurt reactions and stops the ambience loop
		// before the base KO handling.
		SetFlyingFireActive(false);
		mCanBeHurt = false;
		if (m_AmbienceSound != null)
		{
			m_AmbienceSound.Stop();
		}
		base.OnEnterKO();
	}

	/// <summary>
	/// Redirects the base flee and idle exits into this boss's own states.
	/// </summary>
	protected override void StopFleeing()
	{
		ChangeState(FLAMA_ULTIMATE_STATE.PHASE_IDLE);
	}

	protected override void OnEnterIdle()
	{
		ChangeState(FLAMA_ULTIMATE_STATE.WAIT_FOR_COMBATZONE);
	}

	private void OnAnimEvent_ActionDone()
	{
		ChangeState(FLAMA_ULTIMATE_STATE.PHASE_IDLE);
	}

	/// <summary>
	/// Counts down every action with a positive interval; an action with an interval of zero or
	/// less never fires. When several expire on the same frame, the one with the largest interval
	/// wins, and ties go to the later entry because of &gt;=. Every expired action restarts with
	/// the overshoot carried over: interval 5, remaining 0.01 and a frame of 0.03 give -0.02, so
	/// the new remaining time is 4.98.
	/// </summary>
	private void UpdateActions()
	{
		float remainingTime;
		float maxTimeTrigger = -1;
		EFLAMA_ULTIMATE_ACTION triggeredAction = EFLAMA_ULTIMATE_ACTION.NONE;

		for (int i = 0; i < m_CurrentPhaseActions.Count; ++i)
		{
			if (m_CurrentPhaseActions[i].m_TriggerInterval <= 0)
			{
				continue;
			}

			remainingTime = m_CurrentPhaseActions[i].m_RemainingTime - Time.deltaTime;

			if (remainingTime <= 0)
			{
				EFLAMA_ULTIMATE_ACTION actionToLaunch;
				// A non-empty random list replaces the fixed m_ActionType with one of its entries,
				// drawn uniformly.
				if (m_CurrentPhaseActions[i].m_RandomActionType.Count > 0)
				{
					actionToLaunch = m_CurrentPhaseActions[i].m_RandomActionType[UnityEngine.Random.Range(0, m_CurrentPhaseActions[i].m_RandomActionType.Count)];
				}
				else
				{
					actionToLaunch = m_CurrentPhaseActions[i].m_ActionType;
				}

				if (m_CurrentPhaseActions[i].m_TriggerInterval >= maxTimeTrigger)
				{
					triggeredAction = actionToLaunch;
					maxTimeTrigger = m_CurrentPhaseActions[i].m_TriggerInterval;
				}

				m_CurrentPhaseActions[i].m_RemainingTime = m_CurrentPhaseActions[i].m_TriggerInterval - Mathf.Abs(remainingTime);
			}
			else
			{
				m_CurrentPhaseActions[i].m_RemainingTime = remainingTime;
			}
		}

		if (triggeredAction == EFLAMA_ULTIMATE_ACTION.NONE)
		{
			return;
		}

		m_CurAction = triggeredAction;
		switch (m_CurAction)
		{
		case EFLAMA_ULTIMATE_ACTION.FIRE_HAMMER_1:
			ChangeState(FLAMA_ULTIMATE_STATE.FIRE_HAMMER);
			break;
		case EFLAMA_ULTIMATE_ACTION.FIRE_HAMMER_3:
			ChangeState(FLAMA_ULTIMATE_STATE.FIRE_HAMMER);
			break;
		case EFLAMA_ULTIMATE_ACTION.ICE_DRAGON:
			ChangeState(FLAMA_ULTIMATE_STATE.ICE_DRAGON);
			break;
		case EFLAMA_ULTIMATE_ACTION.HAMMER_BOMB:
			ChangeState(FLAMA_ULTIMATE_STATE.HAMMER_BOMB);
			break;
		case EFLAMA_ULTIMATE_ACTION.FIRE_CYCLONE:
			// The cyclone first goes through TARGET_SEARCH to close the distance before
			// FIRE_CYCLONE starts.
			ChangeState(FLAMA_ULTIMATE_STATE.TARGET_SEARCH);
			break;
		case EFLAMA_ULTIMATE_ACTION.SLIME_BLAST:
			ChangeState(FLAMA_ULTIMATE_STATE.SLIME_BLAST);
			break;
		}
		// Runs for any triggered action and makes the boss ignore hurt reactions until the next
		// phase idle entry.
		mCanBeHurt = false;
	}

	private void OnStateEnterWaitForCombatZone()
	{
		StartCoroutine(WaitForCombatZone());
	}

	/// <summary>
	/// Polls once per frame until a fight is ongoing and a zone is returned. Re-entering this state
	/// from OnEnterIdle later leaves the phase unchanged, because the phase is no longer -1.
	/// </summary>
	private IEnumerator WaitForCombatZone()
	{
		CombatZone zone = null;
		while (zone == null)
		{
			if (EnemySpawnManager.Instance.IsFightOngoing)
			{
				zone = EnemySpawnManager.Instance.GetCurrentCombatZone();
			}
			yield return null;
		}

		if (m_CurrentPhase == -1)
		{
			GotoNextPhase();
		}
	}

	private void OnStateEnterPhaseIdle()
	{
		mCanBeHurt = true;
	}

	/// <summary>
	/// Actions are updated before the distance check. Fleeing is skipped while hammer lines keep
	/// the force-idle timer positive.
	/// </summary>
	private void OnStateUpdatePhaseIdle()
	{
		if (m_RemainingForceIdleTime <= 0f)
		{
			LookAtTarget();
		}
		UpdateActions();

		if (!IsAtSafeDistance() && m_RemainingForceIdleTime <= 0f)//not for hammers
		{
			ChangeState(ENEMY_STATE.FLEE);
			return;
		}
	}

	protected override void OnEnterFlee()
	{
		mAvoidingObstacleCountdown = 0f;
		mIgnoreKnightCountdown = 0f;

		m_FleeCurrentTimer = m_FleeMaxDuration;

		// Paired with the removal in OnExitFlee, so each flee holds a single subscription.
		OnDestinationReached += OnFleeDone;

		FreezeRotationY(false);
	}

	protected override void OnUpdateFlee()
	{
		// Action countdowns keep running while fleeing, so an attack can start mid-flee.
		UpdateActions();
		base.OnUpdateFlee();
	}

	protected override void OnExitFlee()
	{
		KnightController knight = CombatManager.Instance.GetControlledKnight();
		// Restores collision between this collider and the knight's, and re-freezes Y rotation
		// once fleeing ends.
		Physics.IgnoreCollision(GetComponent<Collider>(), knight.GetComponent<Collider>(), false);
		FreezeRotationY(true);
		OnDestinationReached -= OnFleeDone;
	}

	protected override void OnFleeDone()
	{
		base.OnFleeDone();
		ChangeState(FLAMA_ULTIMATE_STATE.PHASE_IDLE);
	}

	/// <summary>
	/// Runs on FixedUpdate. It walks toward the target until within m_HammerMinDistFromKnight, then
	/// sets the FireHammer trigger on each step in range until another handler changes state.
	/// </summary>
	private void OnStateUpdateFireHammer()
	{
		if ((transform.position - m_Target.transform.position).magnitude > m_FlamaData.m_HammerMinDistFromKnight)
		{
			MoveTowards(m_Target.transform.position, false, true);
		}
		else
		{
			LookAtTarget();
			mAnimator.SetTrigger("FireHammer");
		}
	}

	private void OnAnimEvent_FireHammer()
	{
		LookAtTarget();

		// Ground
		Vector3 forward = VisualTransform.transform.forward;
		Vector3 groundPos = transform.position;
		// Casts straight down from one unit above onto the ground layer with no length limit;
		// without a hit, the lines start at the boss's own position.
		Ray ray = new Ray(transform.position + Vector3.up * 1, -Vector3.up);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << LayerConstants.GROUND))
		{
			groundPos = hit.point;
		}

		CreateFireHammerLine(groundPos, forward, m_FlamaData.m_HammerLineDist, m_FlamaData.m_HammerLineSpacing);
		// The triple variant adds two more lines rotated by plus and minus
		// m_HammerLineMultilineAngle around the up axis.
		if (m_CurAction == EFLAMA_ULTIMATE_ACTION.FIRE_HAMMER_3)
		{
			CreateFireHammerLine(groundPos, Quaternion.AngleAxis(-m_FlamaData.m_HammerLineMultilineAngle, Vector3.up) * forward, m_FlamaData.m_HammerLineDist, m_FlamaData.m_HammerLineSpacing);
			CreateFireHammerLine(groundPos, Quaternion.AngleAxis(m_FlamaData.m_HammerLineMultilineAngle, Vector3.up) * forward, m_FlamaData.m_HammerLineDist, m_FlamaData.m_HammerLineSpacing);
		}

		AudioManager.Instance.PlaySound("FlamaUltimate_FireHammer_SFX", transform);
	}

	/// <summary>
	/// The offset grows before each spawn, so the first FX sits one spacing out and the last may
	/// pass aDist. For example, dist 10 and spacing 3 give FX at 3, 6, 9 and 12. This needs a
	/// positive spacing; otherwise the offset never reaches aDist.
	/// </summary>
	private void CreateFireHammerLine(Vector3 aFrom, Vector3 aDir, float aDist, float aSpacing)
	{
		float offset = 0f;
		while (offset < aDist)
		{
			offset += aSpacing;
			PlayingFX fx = FXManager.Instance.PlayFX(m_FlamaData.m_FireHammerRData, aFrom + (aDir * offset), Vector3.forward, FIREHAMMER_FX_TIME, "CombatSpecific");
			// Each spawn resets the force-idle time to the FX lifetime, so idle stays quiet until
			// the newest hammers expire.
			m_RemainingForceIdleTime = FIREHAMMER_FX_TIME;
			fx.OnAddedToPool += OnFireHammerReturnedToPool;

			FlamaUltimateHammer hammer = fx.GetComponent<FlamaUltimateHammer>();
			hammer.Init(this, GetPhaseDamage(m_FireHammerDamage), m_FlamaData.m_HammerHitDelay, m_FlamaData);
			m_FireHammerFX.Add(hammer);
		}
	}

	/// <summary>
	/// Unsubscribes and drops the hammer, so that m_FireHammerFX holds only hammers still out of
	/// the pool.
	/// </summary>
	private void OnFireHammerReturnedToPool(PlayingFX aHammerFX)
	{
		aHammerFX.OnAddedToPool -= OnFireHammerReturnedToPool;
		FlamaUltimateHammer hammer = aHammerFX.GetComponent<FlamaUltimateHammer>();
		m_FireHammerFX.Remove(hammer);
	}

	private void OnStateEnterIceDragon()
	{
		LookAtTarget();
		mAnimator.SetTrigger("IceDragon");

		// Adds the trail status effect to the boss itself and listens for its final shatter, which
		// leads to the self-stun.
		m_IceDragonTrailEffect = AddStatusEffect<IceDragonTrailEffect>();
		m_IceDragonTrailEffect.OnFinalIceShatter += OnFinalIceDragonShatter;
		// Visual and collider assets come from the ICE_DRAGON power data, while timings and
		// phase-scaled damage come from this boss's data.
		IceDragonData data = PowerUtil.GetPowerData(EPower.ICE_DRAGON).SpecificData as IceDragonData;

		IceDragonTrailEffectData statusData = new IceDragonTrailEffectData();
		statusData.m_StatusClass = typeof(IceDragonTrailEffect);
		statusData.m_Duration = m_FlamaData.m_IceDragonCirclingDuration;
		statusData.m_MaxTrailSegmentLifetime = m_FlamaData.m_IceDragonTrailSegmentMaxLifetime;
		statusData.m_TimeBeforeEndOfFXToSpawnSpike = m_FlamaData.m_IceDragonTimeBeforeEndOfFXToSpawnSpike;
		statusData.m_ColliderRData = data.m_ColliderFX;
		statusData.m_TrailRData = data.m_TrailFX;
		statusData.m_TrailSingleFX = data.m_TrailFX_Single;
		statusData.m_HitLayer = LayerMaskConstants.KNIGHT;
		statusData.m_SpikeRiseDamage = new HitData(GetPhaseDamage(m_IceDragonSpikeDamage), this, data.GenericData.m_PowerElement) { AttackPowerPercent = ATT_POWER_PERCENT, PowerColor = data.GenericData.PowerColor };
		statusData.m_SpikeShatterDamage = new HitData(GetPhaseDamage(m_IceDragonShatterDamage), this, data.GenericData.m_PowerElement) { AttackPowerPercent = ATT_POWER_PERCENT, PowerColor = data.GenericData.PowerColor };
		statusData.m_SpeedModifier = SPD_MODIFIER;
		statusData.m_AttackModifier = SPD_MODIFIER;
		statusData.m_Caster = this;

		m_IceDragonTrailEffect.Init(statusData);

		// Setup circling
		float minDist = -1f;
		int closestIndex = -1;
		for (int i = 0; i < m_IceDragonCirclePositions.Count; i++)
		{
			float dist = (m_Target.transform.position + m_IceDragonCirclePositions[i] - this.transform.position).magnitude;
			if (dist < minDist || closestIndex < 0)
			{
				minDist = dist;
				closestIndex = i;
			}
		}
		m_IceDragonCurTargetIndex = closestIndex;
		m_IceDragonDirection = false;
		m_IceDragonCheckNewDirection = false;

		// For example, a duration of 8, a fade wait of 1 and a spike time of 0.5 trigger
		// IceDragonOut after 6.5 s.
		m_IceDragonTimer = statusData.m_Duration - data.m_WaitingTimeFadeParticules - statusData.m_TimeBeforeEndOfFXToSpawnSpike;
		StartCoroutine(IceDragonTimer());
	}

	private void OnStateUpdateIceDragon()
	{
		// Rotation Clock/CounterClockWise
		RaycastHit hit;
		// A ray forward from the overhead anchor that meets the arena limit flips the circling
		// direction.
		Ray ray = new Ray(VisualReference.OverheadTransform.position, VisualTransform.forward);
		if (Physics.Raycast(ray, out hit, m_FlamaData.m_IceDragonRayCastDistance, 1 << LayerConstants.ARENA_LIMIT))
		{
			m_IceDragonDirection = !m_IceDragonCheckNewDirection;
		}
		else
		{
			m_IceDragonCheckNewDirection = m_IceDragonDirection;
		}

		// Move trail
		Vector3 targetPosition = m_Target.transform.position + m_IceDragonCirclePositions[m_IceDragonCurTargetIndex];
		float dist = (transform.position - targetPosition).magnitude;
		if (dist < m_FlamaData.m_IceDragonSwitchTargetDistance)
		{
			SwitchPositionIndex();
		}
		MoveTowards(m_Target.transform.position + m_IceDragonCirclePositions[m_IceDragonCurTargetIndex], false, true);
	}

	/// <summary>
	/// Wraps both ways: stepping down from 0 gives -1, then 40 + (-1) = 39; stepping up from 39
	/// gives 0.
	/// </summary>
	private void SwitchPositionIndex()
	{
		if (m_IceDragonDirection)
		{
			m_IceDragonCurTargetIndex--;
			if (m_IceDragonCurTargetIndex < 0)
			{
				m_IceDragonCurTargetIndex = m_IceDragonCirclePositions.Count + m_IceDragonCurTargetIndex;
			}
		}
		else
		{
			m_IceDragonCurTargetIndex++;
			if (m_IceDragonCurTargetIndex > m_IceDragonCirclePositions.Count - 1)
			{
				m_IceDragonCurTargetIndex = 0;
			}
		}
	}

	private IEnumerator IceDragonTimer()
	{
		yield return new WaitForSeconds(m_IceDragonTimer);
		mAnimator.SetTrigger("IceDragonOut");
	}

	Coroutine m_StunCoroutine = null;
	private void OnFinalIceDragonShatter(IceDragonTrailEffect aIceDragonTrailEffect)
	{
		// A new shatter restarts any pending stun, so at most one stun coroutine runs at a time.
		if (m_StunCoroutine != null)
		{
			StopCoroutine(m_StunCoroutine);
		}

		m_StunCoroutine = StartCoroutine(StunCoroutine(aIceDragonTrailEffect));
	}

	private IEnumerator StunCoroutine(IceDragonTrailEffect aIceDragonTrailEffect)
	{
		// Stun
		yield return new WaitForSeconds(m_FlamaData.m_SelfStunIceDragonAdditionalDelay);

		// Unsubscribes only after the delay, so shatters during the delay still restart the
		// countdown.
		aIceDragonTrailEffect.OnFinalIceShatter -= OnFinalIceDragonShatter;

		m_RemainingStunTime = m_FlamaData.m_IceDragonSelfStunDuration;
		ChangeState(FLAMA_ULTIMATE_STATE.STUNNED);
		m_StunCoroutine = null;
	}

	private void OnStateEnterHammerBomb()
	{
		LookAtTarget();
		mAnimator.SetTrigger("HammerBomb");
	}

	private void OnAnimEvent_HammerBomb()
	{
		AudioManager.Instance.PlaySound("FlamaUltimate_HammerBomb_SFX", transform);

		// Launch hammer
		PlayingFX fx = FXManager.Instance.PlayFX(m_FlamaData.m_FireBombBombRData, m_VisualReference.m_HammerBombLaunchPos.position, Vector3.forward, m_FlamaData.m_HammerBombExploseDelay + 3f, "CombatSpecific");
		m_HammerBombFX = fx.GetComponent<FlamaUltimateHammerBomb>();
		m_HammerBombFX.Init(this, GetPhaseDamage(m_HammerBombDamage), m_FlamaData.m_HammerBombExploseDelay, m_FlamaData.m_FireBombTelegraphRData, m_FlamaData.m_FireBombRData);
		// Aims horizontally. When farther than m_HammerBombFallDistFromPlayer, the bomb lands that
		// far short of the target along the line; a target 10 units away with a fall distance of 3
		// gives a landing 7 units from the launch point.
		Vector3 shootDir = m_Target.transform.position - m_VisualReference.m_HammerBombLaunchPos.position;
		shootDir.y = 0;
		Vector3 targetShootPos;
		if (shootDir.magnitude > m_FlamaData.m_HammerBombFallDistFromPlayer)
		{
			targetShootPos = m_Target.transform.position - shootDir.normalized * m_FlamaData.m_HammerBombFallDistFromPlayer;
		}
		else
		{
			targetShootPos = m_Target.transform.position;
		}
		m_HammerBombFX.Shoot(targetShootPos, m_VisualReference.m_HammerBombLaunchPos.position);
	}

	private void OnStateEnterFlameWreck()
	{
		mCanBeHurt = false;

		LookAtTarget();
		mAnimator.SetTrigger("FlameWreck");

		AudioManager.Instance.PlaySound("FlamaUltimate_FlameWreck_SFX", transform);

		// Hammer and sword FX are attached only while more than 1 HP remains. Both are zeroed onto
		// their anchors in local space.
		if (mHP > 1)
		{
			m_FlameWreckHammerFX = FXManager.Instance.PlayFX(m_FlamaData.m_FlameWreckHammerRData, 0f, "CombatSpecific");
			m_FlameWreckHammerFX.transform.parent = m_VisualReference.m_HammerBombLaunchPos;
			m_FlameWreckHammerFX.transform.localPosition = Vector3.zero;
			m_FlameWreckHammerFX.transform.localRotation = Quaternion.identity;

			m_FlameWreckSwordFX = FXManager.Instance.PlayFX(m_FlamaData.m_FlameWreckSwordRData, 0f, "CombatSpecific");
			m_FlameWreckSwordFX.transform.parent = m_VisualReference.m_FlameWreckSword;
			m_FlameWreckSwordFX.transform.localPosition = Vector3.zero;
			m_FlameWreckSwordFX.transform.localRotation = Quaternion.identity;
		}
	}

	private void OnAnimEvent_NextPhase()
	{
		GotoNextPhase();
	}

	private void OnStateUpdateTargetSearch()
	{
		// Rush to knight
		if ((transform.position - m_Target.transform.position).magnitude >= m_FlamaData.m_CycloneMinDistFromKnight)
		{
			MoveTowards(m_Target.transform.position, false, true);
		}
		else
		{
			LookAtTarget();
			ChangeState(FLAMA_ULTIMATE_STATE.FIRE_CYCLONE);
		}
	}

	private void OnStateEnterFireCyclone()
	{
		mAnimator.SetTrigger("FireCyclone");
	}

	private void OnAnimEvent_FireCyclone()
	{
		StartCoroutine(FireCycloneSequence());
	}

	/// <summary>
	/// Spawns the cyclone aligned with the launch anchor and waits m_CycloneDuration. It then
	/// triggers the end animation and stops the cyclone with a 0.5 s delay.
	/// </summary>
	private IEnumerator FireCycloneSequence()
	{
		LookAtTarget();

		AudioManager.Instance.PlaySound("FlamaUltimate_FireCyclone_SFX", transform);

		// Spawn cyclone
		PlayingFX cycloneFX = FXManager.Instance.PlayFX(m_FlamaData.m_FireCycloneRData, m_VisualReference.m_FireCycloneLaunchPos.position, Vector3.forward, 0f, "CombatSpecific");
		cycloneFX.transform.forward = m_VisualReference.m_FireCycloneLaunchPos.forward;
		m_FireCycloneFX = cycloneFX.GetComponent<FlamaUltimateFireCyclone>();
		m_FireCycloneFX.Init(this, GetPhaseDamage(m_FireCycloneDamage), m_FlamaData.m_CycloneStunDuration);

		// Wait before anim end
		yield return new WaitForSeconds(m_FlamaData.m_CycloneDuration);

		// End
		mAnimator.SetTrigger("FireCycloneEnd");

		// Stop cyclone
		m_FireCycloneFX.StopCyclone(FIRE_CYCLONE_DELAY_STUN);
	}

	private void OnStateEnterSlimeBlast()
	{
		LookAtTarget();

		// Combatzone check
		CombatZone zone = EnemySpawnManager.Instance.GetCurrentCombatZone();
		// Without a combat zone the SlimeBlast trigger is never set, so the sequence that needs
		// the zone center never starts.
		if (zone == null)
		{
			return;
		}

		mAnimator.SetTrigger("SlimeBlast");
	}

	private void OnAnimEvent_SlimeBlast()
	{
		// Started by name; the StopAllCoroutines in CancelAttackForCutscene also ends it.
		StartCoroutine("SlimeBlastSequence");
	}

	private IEnumerator SlimeBlastSequence()
	{
		SlimeBlastData data = PowerUtil.GetPowerData(EPower.SLIME_BLAST).SpecificData as SlimeBlastData;
		// Overwrites m_FreezeDuration on the object returned for the SLIME_BLAST power before the
		// rain uses it.
		data.m_FreezeDuration = m_FlamaData.m_SlimeBlastStunDuration;

		// Spawn rain
		Vector3 zoneCenter = EnemySpawnManager.Instance.GetCurrentCombatZone().m_Center.transform.position;
		PlayingFX rainFX = FXManager.Instance.PlayFX(data.m_SlimeBlastRain, zoneCenter + data.m_OffsetFromCenter, Vector3.forward, data.Duration, "Power");
		m_SlimeRain = rainFX.GetComponentInChildren<SlimeBlastRain>();
		m_SlimeRain.Init(this, new HitData(GetPhaseDamage(m_SlimeBlastDamage), this, data.GenericData.m_PowerElement) { AttackPowerPercent = data.m_AttackPowerPercent, PowerColor = data.GenericData.PowerColor }, LayerMaskConstants.KNIGHT, m_FlamaData.m_SlimeBlastRadius);

		// Wait
		yield return new WaitForSeconds(data.Duration);
		// Cleared once the rain's lifetime has passed, so a later cancel does not touch it.
		m_SlimeRain = null;

		// End animation
		mAnimator.SetTrigger("SlimeBlastOut");
		yield return new WaitForSeconds(m_FlamaData.m_SlimeBlastLowerShieldTime);

		// Stun
		m_RemainingStunTime = m_FlamaData.m_SlimeBlastSelfStunDuration;
		ChangeState(FLAMA_ULTIMATE_STATE.STUNNED);
	}

	protected override void CancelAttackForCutscene()
	{
		// Stops pending sequences first, so none can spawn effects or change state after the
		// teardown below.
		StopAllCoroutines();

		SetFlyingFireActive(false);

		if (m_FlameWreckHammerFX != null)
		{
			m_FlameWreckHammerFX.AddToPool();
			m_FlameWreckHammerFX = null;
		}

		if (m_FlameWreckSwordFX != null)
		{
			m_FlameWreckSwordFX.AddToPool();
			m_FlameWreckSwordFX = null;
		}

		if (m_IceDragonTrailEffect != null)
		{
			m_IceDragonTrailEffect.EndEffect();
			m_IceDragonTrailEffect = null;
		}

		if (m_HammerBombFX != null)
		{
			m_HammerBombFX.Kill();
			m_HammerBombFX = null;
		}

		if (m_FireCycloneFX != null)
		{
			m_FireCycloneFX.Kill();
			m_FireCycloneFX = null;
		}

		if (m_SlimeRain != null)
		{
			m_SlimeRain.Cancel();
			m_SlimeRain = null;
		}

		for (int i = 0; i < m_FireHammerFX.Count; ++i)
		{
			// Unsubscribes before Kill, so the pool callback cannot remove entries from
			// m_FireHammerFX while this loop indexes it; the list is cleared afterward.
			m_FireHammerFX[i].GetComponent<PlayingFX>().OnAddedToPool -= OnFireHammerReturnedToPool;
			m_FireHammerFX[i].Kill();
		}
		m_FireHammerFX.Clear();
	}

	private void OnDestroy()
	{
		// Stops the ambience if its completion callback has not already cleared the reference.
		if (m_AmbienceSound != null)
		{
			m_AmbienceSound.Stop();
		}
	}

	protected override void Update()
	{
		// Both timers may end slightly below zero; every check uses <= 0 or > 0.
		if (m_RemainingForceIdleTime > 0f)
		{
			m_RemainingForceIdleTime -= Time.deltaTime;
		}
		if (m_HammerDamageCooldown > 0f)
		{
			m_HammerDamageCooldown -= Time.deltaTime;
		}
		base.Update();
	}

	/// <summary>
	/// Numbered 10 to 19. FIRE_CYCLONE is reached only through TARGET_SEARCH, and STUNNED only from
	/// the ice dragon and slime blast sequences.
	/// </summary>
	public enum FLAMA_ULTIMATE_STATE
	{
		WAIT_FOR_COMBATZONE = 10,
		PHASE_IDLE = 11,
		FIRE_HAMMER = 12,
		ICE_DRAGON = 13,
		HAMMER_BOMB = 14,
		FLAME_WRECK = 15,
		FIRE_CYCLONE = 16,
		SLIME_BLAST = 17,
		TARGET_SEARCH = 18,
		STUNNED = 19,
	}
}
