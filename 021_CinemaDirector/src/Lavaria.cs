/*
 * Runs a boss fight on a state machine, adding fire breath, backstab, summon and fire wheel states
 * to the base idle and move cycle. Update counts down per-attack cooldowns and, whenever
 * m_NextAttack is None (set on entering idle), picks a ready attack from the current phase. Moving
 * then closes in on the knight and dispatches to that attack's first state. Parameterless methods
 * such as SetFireBreathLoop, BackStabScreamStun or SummonEnemy advance the machine or spawn
 * effects between those states, using shared fields: m_NextAttack picks the beam layout,
 * m_RotSpeed drives turning, m_CurKnight links the stun to the teleport and hit, and
 * m_RandomArenaPos links the aura spots to the spawn spots. Hits advance the phase by health
 * threshold, and CancelAttackForCutscene tears down the tracked effects, sounds and summoned
 * enemies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BelmeZa;
using UnityEngine;

public class Lavaria : BossController
{
	/// <summary>
	/// Values start at 10; each attack runs as an in, loop, out chain of these states.
	/// </summary>
	public enum LAVARIA_STATE
	{
		FIREBREATHIN = 10,
		FIREBREATHLOOP = 11,
		FIREBREATHOUT = 12,
		SUMMONENEMY = 13,
		BACKSTABIN = 14,
		BACKSTABLOOP = 15,
		BACKSTABOUT = 16,
		FIREWHEELWALKTOCENTER = 17,
		FIREWHEELIN = 18,
		FIREWHEELLOOP = 19,
		STUNIN = 20,
		STUNLOOP = 21,
		STUNOUT = 22,
		COUNT
	}

	private const int SPAWNPOINTCOUNT = 8;
	private const int SPAWNPOINTDIST = 7;
	private const float SPAWNPOINTANGLE = 45f;
	private const string DOME_SFX = "Lavaria_Dome_SFX";
	private const string ATTACK_SFX = "Lavaria_Attack_SFX";
	private const string SUMMON_MONSTER_SFX = "Lavaria_SummonMonster_SFX";
	private const string FLAMEBREATH_SFX = "Lavaria_Flamebreath_SFX";
	private const string FIRE_SHIELD_SFX = "Lavaria_Fireshield_SFX";
	private const string FLAMEBREATHIN_SFX = "Lavaria_FlameBreath_In_SFX";
	private const string PHASE_CHANGE_SFX = "Lavaria_PhaseChange_SFX";

	protected LavariaVisualReference m_VisualReference;

	private LavariaData m_Data;
	private LavariaAttack m_NextAttack;
	private List<PlayingFX> m_VenomBall = new List<PlayingFX>();
	private List<PlayingFX> m_FireBreathIn = new List<PlayingFX>();
	private List<PlayingFX> m_FireBreathLoop = new List<PlayingFX>();
	private List<PlayingFX> m_SummonEnemyAura = new List<PlayingFX>();
	private List<EnemyController> m_SpawnedEnemyAlive = new List<EnemyController>();
	private PlayingFX m_FireWheelShield;
	private PlayingFX m_StunnedFX;
	private AudioObject m_FireBreathLoopSFX;
	private AudioObject m_FireShieldSFX;
	private PlayingFX m_PhaseChangeFX;
	private PlayingFX m_EnemyChargeFX;
	private PlayingFX m_StabChargeFX;
	private PlayingFX m_StabAuraFX;
	private CharacterController m_CurKnight;
	private List<Vector3> m_RandomArenaPos = new List<Vector3>();
	/// <summary>
	/// Remaining cooldown per attack, indexed by (int)LavariaAttack; values fall below zero once an
	/// attack is ready.
	/// </summary>
	private float[] m_Cooldown = new float[6];
	private int m_CurPhase;
	/// <summary>
	/// Degrees per second used by both the breath tracking and the wheel spin; it is set by
	/// StartFireBeamFX and FireWheelShieldFX.
	/// </summary>
	private float m_RotSpeed;
	private Transform m_MoveTarget;
	/// <summary>
	/// Set by ReceiveHit and consumed once by OnUpdateIdle, which plays the phase change effect and
	/// lengthens the idle.
	/// </summary>
	private bool m_PhaseChanged;
	private float m_IdleDuration;

	/// <summary>
	/// Each attack state registers only the callbacks it needs; FIREBREATHOUT registers none, so
	/// leaving it depends on a SetState call from outside its callbacks, such as SetIdle.
	/// </summary>
	protected override void InitStateMachine()
	{
		base.InitStateMachine();
		mStateMachine.AddState(LAVARIA_STATE.FIREBREATHIN, StateMachineGame.TypeActionState.OnEnter, EnterFireBreathIn);
		mStateMachine.AddState(LAVARIA_STATE.FIREBREATHIN, StateMachineGame.TypeActionState.Update, UpdateFireBreathIn);
		mStateMachine.AddState(LAVARIA_STATE.FIREBREATHIN, StateMachineGame.TypeActionState.OnExit, ExitFireBreathIn);
		mStateMachine.AddState(LAVARIA_STATE.FIREBREATHLOOP, StateMachineGame.TypeActionState.Update, UpdateFireBreathLoop);
		mStateMachine.AddState(LAVARIA_STATE.FIREBREATHLOOP, StateMachineGame.TypeActionState.OnExit, ExitFireBreathLoop);
		mStateMachine.AddState(LAVARIA_STATE.FIREBREATHOUT);
		mStateMachine.AddState(LAVARIA_STATE.BACKSTABIN, StateMachineGame.TypeActionState.OnEnter, EnterBackStabIn);
		mStateMachine.AddState(LAVARIA_STATE.BACKSTABIN, StateMachineGame.TypeActionState.OnExit, ExitBackStabIn);
		mStateMachine.AddState(LAVARIA_STATE.BACKSTABLOOP, StateMachineGame.TypeActionState.OnEnter, EnterBackStabLoop);
		mStateMachine.AddState(LAVARIA_STATE.BACKSTABLOOP, StateMachineGame.TypeActionState.Update, UpdateBackStabLoop);
		mStateMachine.AddState(LAVARIA_STATE.BACKSTABLOOP, StateMachineGame.TypeActionState.OnExit, ExitBackStabLoop);
		mStateMachine.AddState(LAVARIA_STATE.BACKSTABOUT, StateMachineGame.TypeActionState.OnEnter, EnterBackStabOut);
		mStateMachine.AddState(LAVARIA_STATE.BACKSTABOUT, StateMachineGame.TypeActionState.OnExit, ExitBackStabOut);
		mStateMachine.AddState(LAVARIA_STATE.SUMMONENEMY, StateMachineGame.TypeActionState.OnEnter, EnterSummonEnemy);
		mStateMachine.AddState(LAVARIA_STATE.SUMMONENEMY, StateMachineGame.TypeActionState.OnExit, ExitSummonEnemy);
		mStateMachine.AddState(LAVARIA_STATE.FIREWHEELWALKTOCENTER, StateMachineGame.TypeActionState.OnEnter, EnterFireWheelWalkToCenter);
		mStateMachine.AddState(LAVARIA_STATE.FIREWHEELWALKTOCENTER, StateMachineGame.TypeActionState.Update, UpdateFireWheelWalkToCenter);
		mStateMachine.AddState(LAVARIA_STATE.FIREWHEELWALKTOCENTER, StateMachineGame.TypeActionState.OnExit, ExitFireWheelWalkToCenter);
		mStateMachine.AddState(LAVARIA_STATE.FIREWHEELIN, StateMachineGame.TypeActionState.OnEnter, EnterFireWheelIn);
		mStateMachine.AddState(LAVARIA_STATE.FIREWHEELIN, StateMachineGame.TypeActionState.Update, UpdateFireWheelIn);
		mStateMachine.AddState(LAVARIA_STATE.FIREWHEELIN, StateMachineGame.TypeActionState.OnExit, ExitFireWheelIn);
		mStateMachine.AddState(LAVARIA_STATE.FIREWHEELLOOP, StateMachineGame.TypeActionState.OnEnter, EnterFireWheelLoop);
		mStateMachine.AddState(LAVARIA_STATE.FIREWHEELLOOP, StateMachineGame.TypeActionState.Update, UpdateFireWheelLoop);
		mStateMachine.AddState(LAVARIA_STATE.FIREWHEELLOOP, StateMachineGame.TypeActionState.OnExit, ExitFireWheelLoop);
		mStateMachine.AddState(LAVARIA_STATE.STUNIN, StateMachineGame.TypeActionState.OnEnter, EnterStunIn);
		mStateMachine.AddState(LAVARIA_STATE.STUNIN, StateMachineGame.TypeActionState.Update, UpdateStunIn);
		mStateMachine.AddState(LAVARIA_STATE.STUNIN, StateMachineGame.TypeActionState.OnExit, ExitStunIn);
		mStateMachine.AddState(LAVARIA_STATE.STUNLOOP, StateMachineGame.TypeActionState.OnEnter, EnterStunLoop);
		mStateMachine.AddState(LAVARIA_STATE.STUNLOOP, StateMachineGame.TypeActionState.Update, UpdateStunLoop);
		mStateMachine.AddState(LAVARIA_STATE.STUNLOOP, StateMachineGame.TypeActionState.OnExit, ExitStunLoop);
		mStateMachine.AddState(LAVARIA_STATE.STUNOUT, StateMachineGame.TypeActionState.OnEnter, EnterStunOut);
		mStateMachine.AddState(LAVARIA_STATE.STUNOUT, StateMachineGame.TypeActionState.Update, UpdateStunOut);
		mStateMachine.AddState(LAVARIA_STATE.STUNOUT, StateMachineGame.TypeActionState.OnExit, ExitStunOut);
	}

	/// <summary>
	/// Data must be loaded and sorted before ResetCooldown, because cooldowns are read by attack
	/// index.
	/// </summary>
	public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
	{
		base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
		m_VisualReference = GetComponent<LavariaVisualReference>();
		m_Data = (LavariaData)GetEnemyData();
		UpdateTarget();
		// Sorting by m_Attack ascending makes m_AttackLavaria[(int)attack] the entry for that
		// attack, which every cooldown and distance lookup relies on.
		m_Data.m_AttackLavaria.Sort(delegate(LavariaAttackData a, LavariaAttackData b)
		{
			if (a.m_Attack < b.m_Attack)
			{
				return -1;
			}
			return 1;
		});
		// Every attack starts on its full cooldown, so none can be picked until its own timer runs
		// out.
		ResetCooldown();
		m_CurPhase = 0;
		mStateMachine.SetState(ENEMY_STATE.SPAWNING);
	}

	/// <summary>
	/// Clearing m_NextAttack here makes the next Update pick a fresh attack; a phase change gives a
	/// 4 second idle instead of 1.
	/// </summary>
	protected override void OnEnterIdle()
	{
		if (m_PhaseChanged)
		{
			m_IdleDuration = 4f;
		}
		else
		{
			m_IdleDuration = 1f;
		}
		m_NextAttack = LavariaAttack.None;
		mAnimator.SetBool("Idle", true);
	}

	/// <summary>
	/// After a phase change the idle lasts 4 seconds, with the phase effect and sound at the 2
	/// second mark.
	/// </summary>
	protected override void OnUpdateIdle()
	{
		base.OnUpdateIdle();
		if (m_PhaseChanged && mStateMachine.StateTimer > 2f)
		{
			// m_CurPhase was already advanced by ReceiveHit, so entering phase 1 plays entry 0 of
			// m_FXPhaseChange.
			if (!RData.IsNullOrEmpty(m_Data.m_FXPhaseChange[m_CurPhase - 1]))
			{
				m_PhaseChangeFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FXPhaseChange[m_CurPhase - 1], base.transform.position, base.transform.position + Vector3.forward, 3f, "CombatSpecific");
			}
			MonoSingleton<GameAudioManager>.Instance.Play3DSound(PHASE_CHANGE_SFX, base.transform.position, 0f, 500f);
			m_PhaseChanged = false;
		}
		if (mStateMachine.StateTimer > m_IdleDuration)
		{
			mStateMachine.SetState(CHARACTER_STATE.MOVE);
		}
	}

	protected override void OnExitIdle()
	{
		mAnimator.SetBool("Idle", false);
	}

	protected override void OnEnterMoving()
	{
		base.OnEnterMoving();
		// The weakness screen's preview walks to its podium with no target and no knight in the fight.
		if (m_Target != null)
		{
			m_MoveTarget = MonoSingleton<CombatManager>.Instance.GetControlledKnight().transform;
		}
	}

	/// <summary>
	/// Distance is measured to m_MoveTarget, the controlled knight. Example: with
	/// m_MaxDistanceLength 6, a knight 8 units away keeps the boss moving, while at 5 units it
	/// switches to the attack's first state.
	/// </summary>
	protected override void OnUpdateMoving()
	{
		base.OnUpdateMoving();
		if (m_Target != null && !(Vector3.Distance(base.transform.position, m_MoveTarget.position) > m_Data.m_AttackLavaria[(int)m_NextAttack].m_MaxDistanceLength))
		{
			LAVARIA_STATE state = LAVARIA_STATE.COUNT;
			// Both breath variants share one state chain and both summon variants share another;
			// StartFireBeamFX and PreSummonEnemy tell them apart by m_NextAttack.
			switch (m_NextAttack)
			{
			case LavariaAttack.FireBreathSingle:
				state = LAVARIA_STATE.FIREBREATHIN;
				break;
			case LavariaAttack.FireBreathTriple:
				state = LAVARIA_STATE.FIREBREATHIN;
				break;
			case LavariaAttack.FireWheel:
				state = LAVARIA_STATE.FIREWHEELWALKTOCENTER;
				break;
			case LavariaAttack.SummonSpider1:
				state = LAVARIA_STATE.SUMMONENEMY;
				break;
			case LavariaAttack.SummonSpider2:
				state = LAVARIA_STATE.SUMMONENEMY;
				break;
			case LavariaAttack.ShriekAndStab:
				state = LAVARIA_STATE.BACKSTABIN;
				break;
			}
			mStateMachine.SetState(state);
		}
	}

	private void EnterFireBreathIn()
	{
		mAnimator.SetBool("FireBreath", true);
	}

	/// <summary>
	/// m_RotSpeed here still holds the value the last beam or wheel left; StartFireBeamFX sets the
	/// breath speed only when this state exits.
	/// </summary>
	private void UpdateFireBreathIn()
	{
		base.transform.rotation = Quaternion.RotateTowards(base.transform.rotation, Quaternion.LookRotation(m_Target.GetPosOnFloor() - base.transform.position), m_RotSpeed * Time.deltaTime);
	}

	/// <summary>
	/// Leaving the wind-up swaps its charge effects for the beams.
	/// </summary>
	private void ExitFireBreathIn()
	{
		StopFireBreathInFX();
	}

	/// <summary>
	/// Keeps turning toward the target at the speed chosen for this breath variant until
	/// m_FireBreathDuration has passed.
	/// </summary>
	private void UpdateFireBreathLoop()
	{
		base.transform.rotation = Quaternion.RotateTowards(base.transform.rotation, Quaternion.LookRotation(m_Target.GetPosOnFloor() - base.transform.position), m_RotSpeed * Time.deltaTime);
		if (mStateMachine.StateTimer > m_Data.m_FireBreathDuration)
		{
			mStateMachine.SetState(LAVARIA_STATE.FIREBREATHOUT);
		}
	}

	/// <summary>
	/// Beams are returned with the fading sound, and the animator leaves the breath pose.
	/// </summary>
	private void ExitFireBreathLoop()
	{
		StopFireBeamFX(true);
		mAnimator.SetBool("FireBreath", false);
	}

	/// <summary>
	/// Moves from the breath wind-up into the sustained beam.
	/// </summary>
	private void SetFireBreathLoop()
	{
		mStateMachine.SetState(LAVARIA_STATE.FIREBREATHLOOP);
	}

	private void StartFireBreathInFX()
	{
		PlayFireBreathInFX(m_VisualReference.m_FireBreathBoneFront);
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(FLAMEBREATHIN_SFX, base.transform.position, 0f, 500f);
	}

	/// <summary>
	/// Returns every charge effect to its pool without starting beams, for paths that must not
	/// fire.
	/// </summary>
	private void CancelFireBreathInFX()
	{
		for (int i = 0; i < m_FireBreathIn.Count; i++)
		{
			m_FireBreathIn[i].AddToPool();
		}
		m_FireBreathIn.Clear();
	}

	private void StopFireBreathInFX()
	{
		CancelFireBreathInFX();
		StartFireBeamFX();
	}

	/// <summary>
	/// The early return keeps beams from starting twice for one attack; StopFireBeamFX empties the
	/// list again.
	/// </summary>
	private void StartFireBeamFX()
	{
		if (m_FireBreathLoop.Count > 0)
		{
			return;
		}
		m_FireBreathLoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSound(FLAMEBREATH_SFX, base.transform.position, 0f, 500f);
		List<Transform> beamBones = new List<Transform>();
		RData aFX = null;
		// The attack decides which bones emit beams, which effect they use and how fast the boss
		// turns: one front beam for the single breath, three front beams for the triple and three
		// wheel beams for the fire wheel.
		switch (m_NextAttack)
		{
		case LavariaAttack.FireBreathSingle:
			beamBones.Add(m_VisualReference.m_FireBreathBoneFront);
			m_RotSpeed = m_Data.m_FireBreathSingleRotSpeed;
			aFX = m_Data.m_FXFireBreathBeam;
			break;
		case LavariaAttack.FireBreathTriple:
			beamBones.Add(m_VisualReference.m_FireBreathBoneFront);
			beamBones.Add(m_VisualReference.m_FireBreathBoneFrontLeft);
			beamBones.Add(m_VisualReference.m_FireBreathBoneFrontRight);
			aFX = m_Data.m_FXFireBreathBeam;
			m_RotSpeed = m_Data.m_FireBreathTripleRotSpeed;
			break;
		case LavariaAttack.FireWheel:
			beamBones.Add(m_VisualReference.m_FireWheelBackLeft);
			beamBones.Add(m_VisualReference.m_FireWheelBackRight);
			beamBones.Add(m_VisualReference.m_FireWheelFront);
			aFX = m_Data.m_FXFireWheelBeam;
			m_RotSpeed = m_Data.m_FireWheelRotSpeed;
			break;
		}
		for (int i = 0; i < beamBones.Count; i++)
		{
			PlayFireBreathLoopFX(aFX, beamBones[i]);
		}
	}

	/// <summary>
	/// The charge effect is played at the origin and then parented with worldPositionStays false,
	/// so it sits exactly on the bone.
	/// </summary>
	private void PlayFireBreathInFX(Transform aParent)
	{
		PlayingFX playingFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FXFireBreathCharge, Vector3.zero, Quaternion.identity.eulerAngles, 0f, "CombatSpecific");
		playingFX.transform.SetParent(aParent, false);
		m_FireBreathIn.Add(playingFX);
	}

	/// <summary>
	/// Each beam carries an EffectZone that applies damage over time, using the FireBreathDmg stat
	/// with a hit frequency of 0.5 and a face effect on the knight.
	/// </summary>
	private void PlayFireBreathLoopFX(RData aFX, Transform aParent)
	{
		PlayingFX playingFX = MonoSingleton<FXManager>.Instance.PlayFX(aFX, Vector3.zero, Quaternion.identity.eulerAngles, 0f, "CombatSpecific");
		playingFX.transform.SetParent(aParent, false);
		m_FireBreathLoop.Add(playingFX);
		EffectZone effectZone = playingFX.GetComponent<EffectZone>();
		HitData aDamageData = new HitData(GetEnemyStat("FireBreathDmg"), this, null);
		DamageOverTimeData statusData = new DamageOverTimeData
		{
			HitFrequency = 0.5f,
			m_HitData = aDamageData,
			m_KnightEffectFX = m_Data.m_FXFireBreathFace,
			m_EffectFXPoolName = "CombatSpecific",
			m_Caster = this,
			m_StatusClass = typeof(DamageOverTimeEffect)
		};
		effectZone.AddStatus(statusData);
	}

	/// <summary>
	/// Does nothing when no beams are active. The default fades the loop sound out; passing false
	/// stops it at once.
	/// </summary>
	private void StopFireBeamFX(bool aFadeFirebreathSound = true)
	{
		if (m_FireBreathLoop.Count != 0)
		{
			for (int i = 0; i < m_FireBreathLoop.Count; i++)
			{
				m_FireBreathLoop[i].AddToPool();
			}
			m_FireBreathLoop.Clear();
			if (aFadeFirebreathSound)
			{
				StartCoroutine(StopFirebreathSound());
			}
			else if (m_FireBreathLoopSFX != null)
			{
				m_FireBreathLoopSFX.Stop();
			}
		}
	}

	/// <summary>
	/// Volume drops by the frame time each frame, so a sound at volume 1 fades out in about one
	/// second before being stopped.
	/// </summary>
	private IEnumerator StopFirebreathSound()
	{
		if (m_FireBreathLoopSFX != null)
		{
			while (m_FireBreathLoopSFX.volume > 0f)
			{
				m_FireBreathLoopSFX.volume -= Time.deltaTime;
				yield return null;
			}
			m_FireBreathLoopSFX.Stop();
		}
	}

	/// <summary>
	/// The aura follows the boss body and the charge follows the front breath bone, since both are
	/// parented after spawning.
	/// </summary>
	private void EnterBackStabIn()
	{
		m_StabAuraFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FXStabAura, base.transform.position, Quaternion.identity.eulerAngles, 2f, "CombatSpecific");
		m_StabAuraFX.transform.SetParent(base.transform);
		m_StabChargeFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FXStabCharge, m_VisualReference.m_FireBreathBoneFront.position, m_VisualReference.m_FireBreathBoneFront.rotation.eulerAngles, 2f, "CombatSpecific");
		m_StabChargeFX.transform.SetParent(m_VisualReference.m_FireBreathBoneFront);
		mAnimator.SetBool("BackStabIn", true);
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(DOME_SFX);
	}

	private void ExitBackStabIn()
	{
		mAnimator.SetBool("BackStabIn", false);
	}

	/// <summary>
	/// Hiding every renderer makes the boss invisible while the knight is stunned.
	/// </summary>
	private void EnterBackStabLoop()
	{
		mAnimator.SetBool("BackStabLoop", true);
		for (int i = 0; i < m_VisualReference.RendererList.Count; i++)
		{
			m_VisualReference.RendererList[i].enabled = false;
		}
	}

	private void UpdateBackStabLoop()
	{
		if (mStateMachine.StateTimer > m_Data.m_BackStabInvisibleDuration)
		{
			mStateMachine.SetState(LAVARIA_STATE.BACKSTABOUT);
		}
	}

	/// <summary>
	/// Teleports the boss one unit behind the knight, facing the same way. m_CurKnight must have
	/// been set by BackStabScreamStun before this runs.
	/// </summary>
	private void ExitBackStabLoop()
	{
		base.transform.position = m_CurKnight.transform.position - m_CurKnight.transform.forward;
		base.transform.rotation = m_CurKnight.transform.rotation;
		for (int i = 0; i < m_VisualReference.RendererList.Count; i++)
		{
			m_VisualReference.RendererList[i].enabled = true;
		}
		mAnimator.SetBool("BackStabLoop", false);
	}

	private void EnterBackStabOut()
	{
		mAnimator.SetBool("BackStabOut", true);
	}

	/// <summary>
	/// Ends the knight's stun once the strike animation is over.
	/// </summary>
	private void ExitBackStabOut()
	{
		m_CurKnight.RemoveStun();
		mAnimator.SetBool("BackStabOut", false);
	}

	/// <summary>
	/// Stuns the closest targetable knight within m_BackStabRadius. Only if the stun takes does the
	/// attack go on to the invisible loop; otherwise it falls back to state 0.
	/// </summary>
	private void BackStabScreamStun()
	{
		int nextState = 0;
		m_CurKnight = CombatEnemyUtil.GetClosestCharacterInRange(base.transform.position, m_Data.m_BackStabRadius, (int)LayerMaskConstants.KNIGHT);
		if (m_CurKnight != null && m_CurKnight.IsTargetable() && m_CurKnight.GoStun(m_Data.m_StunDuration))
		{
			nextState = (int)LAVARIA_STATE.BACKSTABLOOP;
		}
		mStateMachine.SetState(nextState, false);
	}

	private void BackStabScreamFX()
	{
		MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FXStabScream, m_VisualReference.m_FireBreathBoneFront.position, m_VisualReference.m_FireBreathBoneFront.forward, 1f, "CombatSpecific");
	}

	private void BackStabSwipeLeftFX()
	{
		MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FXStabSwipeGreen, m_VisualReference.m_LeftWeapon.position + base.transform.forward, base.transform.forward, 1f, "CombatSpecific");
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(ATTACK_SFX);
	}

	private void BackStabSwipeRightFX()
	{
		MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FXStabSwipeOrange, m_VisualReference.m_RightWeapon.position + base.transform.forward, base.transform.forward, 1f, "CombatSpecific");
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(ATTACK_SFX);
	}

	/// <summary>
	/// Deals the BackStabDmg stat to the knight picked by BackStabScreamStun.
	/// </summary>
	private void BackStabHit()
	{
		HitData aHitData = new HitData(GetEnemyStat("BackStabDmg"), this, null);
		m_CurKnight.ReceiveHit(aHitData);
	}

	private void EnterSummonEnemy()
	{
		mAnimator.SetBool("SummonEnemy", true);
	}

	private void ExitSummonEnemy()
	{
		mAnimator.SetBool("SummonEnemy", false);
	}

	/// <summary>
	/// Removes the summoned enemy from the alive list, which lets summon attacks be chosen again
	/// once the list is empty.
	/// </summary>
	private void EnemyDead(CharacterController aEnemy)
	{
		aEnemy.DeathReached -= EnemyDead;
		m_SpawnedEnemyAlive.Remove((EnemyController)aEnemy);
	}

	private void SummonEnemyFX()
	{
		m_EnemyChargeFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FXSummonEnemyCharge, base.transform.position, base.transform.position + Vector3.forward, 2f, "CombatSpecific", 0.5f);
		m_EnemyChargeFX.transform.SetParent(base.transform);
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(SUMMON_MONSTER_SFX, base.transform.position, 0f, 500f);
	}

	/// <summary>
	/// Count is drawn from min to max inclusive, because the integer Random.Range excludes its
	/// upper bound. Positions are unjittered and sorted farthest from the knight first, and an aura
	/// marks each one.
	/// </summary>
	private void PreSummonEnemy()
	{
		int minCount = ((m_NextAttack == LavariaAttack.SummonSpider1) ? m_Data.m_SummonSpider1MinCount : m_Data.m_SummonSpider2MinCount);
		int maxCount = ((m_NextAttack == LavariaAttack.SummonSpider1) ? m_Data.m_SummonSpider1MaxCount : m_Data.m_SummonSpider2MaxCount);
		SetRandomArenaPos(UnityEngine.Random.Range(minCount, maxCount + 1), true, 0f, 0f);
		for (int i = 0; i < m_RandomArenaPos.Count; i++)
		{
			PlayingFX playingFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FXSummonEnemyAura, m_RandomArenaPos[i], m_RandomArenaPos[i] + Vector3.forward, 7f, "CombatSpecific");
			playingFX.OnAddedToPool += OnEnemyAuraReturnedToPool;
			m_SummonEnemyAura.Add(playingFX);
		}
	}

	/// <summary>
	/// Keeps m_SummonEnemyAura in step with auras that expire on their own.
	/// </summary>
	private void OnEnemyAuraReturnedToPool(PlayingFX aAuraFX)
	{
		aAuraFX.OnAddedToPool -= OnEnemyAuraReturnedToPool;
		m_SummonEnemyAura.Remove(aAuraFX);
	}

	/// <summary>
	/// Spawns at the same m_RandomArenaPos that PreSummonEnemy marked, so PreSummonEnemy must run
	/// first; nothing spawns if the boss has died in between.
	/// </summary>
	private void SummonEnemy()
	{
		if (IsDead())
		{
			return;
		}
		for (int i = 0; i < m_RandomArenaPos.Count; i++)
		{
			// Always spawns the first preloaded enemy type, and tracks its death so
			// ChooseNextAttack can block further summons while any are alive.
			EnemyController enemyController = MonoSingleton<EnemySpawnManager>.Instance.CreateEnemy(m_Data.EnemiesToPreload[0].Enemy, m_RandomArenaPos[i], null, EPowerColor.NONE, true, false, false, false);
			enemyController.DeathReached += EnemyDead;
			enemyController.transform.position = m_RandomArenaPos[i];
			m_SpawnedEnemyAlive.Add(enemyController);
		}
	}

	/// <summary>
	/// Y rotation is unfrozen only for the walk and frozen again on exit, so the boss can turn
	/// while running to the combat zone center.
	/// </summary>
	private void EnterFireWheelWalkToCenter()
	{
		FreezeRotationY(false);
		mAnimator.SetBool("IsRunning", true);
		m_MoveTarget = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center;
	}

	private void UpdateFireWheelWalkToCenter()
	{
		MoveTowards(m_MoveTarget.position, false, true);
		// A squared distance under 2 means within about 1.41 units; the 10 second limit starts the
		// wheel even if the center is never reached.
		if (Vector3.SqrMagnitude(base.transform.position - m_MoveTarget.position) < 2f || mStateMachine.StateTimer > 10f)
		{
			mStateMachine.SetState(LAVARIA_STATE.FIREWHEELIN);
		}
	}

	private void ExitFireWheelWalkToCenter()
	{
		FreezeRotationY(true);
		mAnimator.SetBool("IsRunning", false);
	}

	/// <summary>
	/// Zeroing m_RotSpeed keeps the boss still until FireWheelShieldFX sets the spin speed.
	/// </summary>
	private void EnterFireWheelIn()
	{
		m_RotSpeed = 0f;
		mAnimator.SetBool("FireWheel", true);
	}

	private void UpdateFireWheelIn()
	{
		// Rotates about the local Y axis by minus m_RotSpeed degrees per second.
		base.transform.rotation *= Quaternion.Euler(new Vector3(0f, 0f - m_RotSpeed, 0f) * Time.deltaTime);
	}

	private void ExitFireWheelIn()
	{
		mAnimator.SetBool("FireWheel", false);
	}

	/// <summary>
	/// Swaps the wheel charge effects for three wheel beams, because m_NextAttack is FireWheel at
	/// this point.
	/// </summary>
	private void EnterFireWheelLoop()
	{
		StopFireBreathInFX();
	}

	/// <summary>
	/// Spins until m_FireWheelDuration has passed, then goes into the boss's own stun.
	/// </summary>
	private void UpdateFireWheelLoop()
	{
		base.transform.rotation *= Quaternion.Euler(new Vector3(0f, 0f - m_RotSpeed, 0f) * Time.deltaTime);
		if (mStateMachine.StateTimer > m_Data.m_FireWheelDuration)
		{
			mStateMachine.SetState(LAVARIA_STATE.STUNIN);
		}
	}

	/// <summary>
	/// Shield particles stop emitting but the shield object stays until ExitStunLoop returns it to
	/// the pool.
	/// </summary>
	private void ExitFireWheelLoop()
	{
		MonoSingleton<FXManager>.Instance.StopParticleEmitters(m_FireWheelShield.gameObject);
		StopFireBeamFX();
	}

	private void EnterStunIn()
	{
		mAnimator.SetBool("StunIn", true);
	}

	private void UpdateStunIn()
	{
	}

	private void ExitStunIn()
	{
		mAnimator.SetBool("StunIn", false);
	}

	/// <summary>
	/// The boss is open to damage only during its stun; disabling the shield collider lets attacks
	/// reach it.
	/// </summary>
	private void EnterStunLoop()
	{
		IsInvincible = false;
		m_FireWheelShield.GetComponent<SphereCollider>().enabled = false;
		m_StunnedFX = MonoSingleton<FXManager>.Instance.PlayFX(EFX.STUNNED_FX, m_VisualReference.m_Head.position, m_VisualReference.m_Head.position + Vector3.forward, 0f, "CombatGeneric");
	}

	/// <summary>
	/// Shares m_StunDuration with the knight stun that the backstab applies.
	/// </summary>
	private void UpdateStunLoop()
	{
		if (mStateMachine.StateTimer > m_Data.m_StunDuration)
		{
			mStateMachine.SetState(LAVARIA_STATE.STUNOUT);
		}
	}

	/// <summary>
	/// Null checks let CancelAttackForCutscene call this at any time, even with no stun or shield
	/// active.
	/// </summary>
	private void ExitStunLoop()
	{
		if (m_StunnedFX != null)
		{
			m_StunnedFX.AddToPool();
			m_StunnedFX = null;
		}
		if (m_FireWheelShield != null)
		{
			m_FireWheelShield.AddToPool();
			m_FireWheelShield = null;
		}
	}

	private void EnterStunOut()
	{
		mAnimator.SetBool("StunOut", true);
	}

	private void UpdateStunOut()
	{
	}

	private void ExitStunOut()
	{
		mAnimator.SetBool("StunOut", false);
	}

	private void SetFireWheelLoop()
	{
		mStateMachine.SetState(LAVARIA_STATE.FIREWHEELLOOP);
	}

	private void SetStunLoop()
	{
		mStateMachine.SetState(LAVARIA_STATE.STUNLOOP);
	}

	/// <summary>
	/// Makes the boss invincible and starts the spin, charges the three wheel bones, and raises a
	/// shield collider that ignores the boss's own capsule.
	/// </summary>
	private void FireWheelShieldFX()
	{
		IsInvincible = true;
		m_RotSpeed = m_Data.m_FireWheelRotSpeed;
		PlayFireBreathInFX(m_VisualReference.m_FireWheelBackLeft);
		PlayFireBreathInFX(m_VisualReference.m_FireWheelBackRight);
		PlayFireBreathInFX(m_VisualReference.m_FireWheelFront);
		m_FireWheelShield = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FXFireWheelShield, base.transform.position, base.transform.position + Vector3.forward, 0f, "CombatSpecific");
		m_FireWheelShield.transform.SetParent(base.transform, true);
		m_FireShieldSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSound(FIRE_SHIELD_SFX, base.transform.position, 0f, 500f);
		SphereCollider shieldCollider = m_FireWheelShield.GetComponent<SphereCollider>();
		shieldCollider.enabled = true;
		Physics.IgnoreCollision(shieldCollider, GetComponent<CapsuleCollider>());
	}

	/// <summary>
	/// Drops a shuffled, random number of venom balls from 50 units above points jittered up to 9
	/// units around the ring; their collision sampler only reacts to the ground layer.
	/// </summary>
	private void SpawnGoo()
	{
		SetRandomArenaPos(UnityEngine.Random.Range(m_Data.m_MinVenomBallCount, m_Data.m_MaxVenomBallCount + 1), false, 0f, 9f);
		for (int i = 0; i < m_RandomArenaPos.Count; i++)
		{
			PlayingFX playingFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FXVenomBall, m_RandomArenaPos[i] + new Vector3(0f, 50f, 0f), Quaternion.identity.eulerAngles, 10f, "CombatSpecific");
			playingFX.OnAddedToPool += OnVenomBallReturnedToPool;
			m_VenomBall.Add(playingFX);
			VenomBall venomBall = playingFX.GetComponent<VenomBall>();
			// Both hit data entries carry zero damage.
			venomBall.Init(m_Data.m_VenomBallData, new HitData(0, this, null), new HitData(0, this, null), this, "CombatGeneric");
			venomBall.GetComponent<CollisionSampler>().m_LayerMask = 1 << LayerConstants.GROUND;
		}
	}

	private void OnVenomBallReturnedToPool(PlayingFX aBallFX)
	{
		aBallFX.OnAddedToPool -= OnVenomBallReturnedToPool;
		m_VenomBall.Remove(aBallFX);
	}

	/// <summary>
	/// Returns to idle, which clears m_NextAttack and starts the next attack choice.
	/// </summary>
	private void SetIdle()
	{
		mStateMachine.SetState(CHARACTER_STATE.IDLE);
	}

	/// <summary>
	/// Builds up to 8 candidate points 7 units from the boss, 45 degrees apart, starting 45 degrees
	/// off its forward axis, and drops any point whose ray from the boss hits the arena limit
	/// within 7 units.
	/// </summary>
	private void SetRandomArenaPos(int aPosCount, bool aSortByDistance, float aOffsetMin, float aOffsetMax)
	{
		m_RandomArenaPos.Clear();
		Vector3 offset = base.transform.forward * 7f;
		for (int i = 0; i < 8; i++)
		{
			offset = Quaternion.Euler(new Vector3(0f, 45f, 0f)) * offset;
			Vector2 randomRange = UnityEngine.Random.insideUnitCircle * UnityEngine.Random.Range(aOffsetMin, aOffsetMax);
			Vector3 pos = base.transform.position + offset + new Vector3(randomRange.x, 0f, randomRange.y);
			if (!Physics.Raycast(base.transform.position, pos - base.transform.position, offset.magnitude, (int)LayerMaskConstants.ARENA_LIMIT))
			{
				m_RandomArenaPos.Add(pos);
			}
		}
		if (aSortByDistance)
		{
			Vector3 knightPos = MonoSingleton<CombatManager>.Instance.GetControlledKnight().transform.position;
			// Farther points sort first. Example: with aPosCount 3 and 6 points surviving the
			// raycast, the 3 points farthest from the knight are kept.
			m_RandomArenaPos.Sort(delegate(Vector3 x, Vector3 y)
			{
				if (Vector3.SqrMagnitude(x - knightPos) > Vector3.SqrMagnitude(y - knightPos))
				{
					return -1;
				}
				return 1;
			});
		}
		else
		{
			Shuffle(m_RandomArenaPos);
		}
		// Asking for more points than survived returns all survivors; the list is empty if all 8
		// are blocked.
		m_RandomArenaPos = m_RandomArenaPos.GetRange(0, Mathf.Min(aPosCount, m_RandomArenaPos.Count));
	}

	/// <summary>
	/// Fisher–Yates shuffle. The modulo is a no-op because Next(0, count) already returns a value
	/// below count.
	/// </summary>
	private void Shuffle(IList<Vector3> list)
	{
		int count = list.Count;
		System.Random random = new System.Random();
		while (count > 1)
		{
			int index = random.Next(0, count) % count;
			count--;
			Vector3 value = list[index];
			list[index] = list[count];
			list[count] = value;
		}
	}

	/// <summary>
	/// Cooldowns keep falling during every state, so an attack's cooldown also runs while it is
	/// being used.
	/// </summary>
	protected override void Update()
	{
		base.Update();
		for (int i = 0; i < m_Cooldown.Length; i++)
		{
			m_Cooldown[i] -= Time.deltaTime;
		}
		// A new attack is chosen only after idle has cleared m_NextAttack, and the chosen attack's
		// cooldown is reset at that moment.
		if (m_NextAttack == LavariaAttack.None)
		{
			m_NextAttack = ChooseNextAttack();
			m_Cooldown[(int)m_NextAttack] = m_Data.m_AttackLavaria[(int)m_NextAttack].m_CoolDown;
		}
	}

	/// <summary>
	/// Among the current phase's attacks that are off cooldown, picks the one with the longest
	/// configured cooldown; ties go to the later entry. Example: A (5, ready), B (12, ready) and C
	/// (20, cooling) gives B. Returns None if nothing is ready.
	/// </summary>
	private LavariaAttack ChooseNextAttack()
	{
		LavariaAttack result = LavariaAttack.None;
		float longestCooldown = 0f;
		List<LavariaAttack> attacks = m_Data.m_LavariaPhase[m_CurPhase].m_Attack.ToList();
		// Summons are left out while any summoned enemy is still alive.
		if (m_SpawnedEnemyAlive.Count > 0)
		{
			attacks.Remove(LavariaAttack.SummonSpider1);
			attacks.Remove(LavariaAttack.SummonSpider2);
		}
		for (int i = 0; i < attacks.Count; i++)
		{
			LavariaAttack lavariaAttack = attacks[i];
			if (!(m_Cooldown[(int)lavariaAttack] > 0f))
			{
				float cooldown = m_Data.m_AttackLavaria[(int)lavariaAttack].m_CoolDown;
				if (!(cooldown < longestCooldown))
				{
					longestCooldown = cooldown;
					result = lavariaAttack;
				}
			}
		}
		return result;
	}

	private void ResetCooldown()
	{
		for (int i = 0; i < m_Cooldown.Length; i++)
		{
			m_Cooldown[i] = m_Data.m_AttackLavaria[i].m_CoolDown;
		}
	}

	/// <summary>
	/// When health reaches the current phase's end threshold, plays the quotes, flags the phase
	/// change for idle and advances the phase.
	/// </summary>
	public override void ReceiveHit(HitData aHitData)
	{
		base.ReceiveHit(aHitData);
		if (HPPercentage <= m_Data.m_LavariaPhase[m_CurPhase].m_HealthPercPhaseEnd)
		{
			MonoSingleton<GameAudioManager>.Instance.PlayVO("LavariaRandomQuote", VOType.SecondaryQueued);
			MonoSingleton<GameAudioManager>.Instance.PlayKnightRandomQuote(EKnightType.None);
			m_PhaseChanged = true;
			m_CurPhase++;
			// The clamp holds m_CurPhase at the last phase, so later hits at or below that phase's
			// threshold repeat this branch.
			m_CurPhase = Mathf.Clamp(m_CurPhase, 0, m_Data.m_LavariaPhase.Length - 1);
			SwitchPhase();
		}
	}

	/// <summary>
	/// Sounds are stopped first so the beam teardown below finds no loop sound to fade, and every
	/// tracked effect is returned before its field is cleared.
	/// </summary>
	protected override void CancelAttackForCutscene()
	{
		StopSounds();
		CancelFireBreathInFX();
		StopFireBeamFX(false);
		ExitStunLoop();
		if (m_PhaseChangeFX != null)
		{
			m_PhaseChangeFX.AddToPool();
			m_PhaseChangeFX = null;
		}
		if (m_EnemyChargeFX != null)
		{
			m_EnemyChargeFX.AddToPool();
			m_EnemyChargeFX = null;
		}
		if (m_StabChargeFX != null)
		{
			m_StabChargeFX.AddToPool();
			m_StabChargeFX = null;
		}
		if (m_StabAuraFX != null)
		{
			m_StabAuraFX.AddToPool();
			m_StabAuraFX = null;
		}
		// Handlers are detached first so pool callbacks cannot remove items from a list while this
		// loop walks it by index.
		for (int i = 0; i < m_VenomBall.Count; i++)
		{
			m_VenomBall[i].OnAddedToPool -= OnVenomBallReturnedToPool;
			m_VenomBall[i].GetComponent<VenomBall>().Kill();
		}
		m_VenomBall.Clear();
		for (int j = 0; j < m_SummonEnemyAura.Count; j++)
		{
			m_SummonEnemyAura[j].OnAddedToPool -= OnEnemyAuraReturnedToPool;
			m_SummonEnemyAura[j].AddToPool();
		}
		m_SummonEnemyAura.Clear();
		// Summoned enemies are sent back to their pool.
		for (int k = 0; k < m_SpawnedEnemyAlive.Count; k++)
		{
			m_SpawnedEnemyAlive[k].ReturnToPool();
		}
		m_SpawnedEnemyAlive.Clear();
	}

	/// <summary>
	/// Stops both looping sounds at once and clears their fields.
	/// </summary>
	private void StopSounds()
	{
		if (m_FireBreathLoopSFX != null)
		{
			m_FireBreathLoopSFX.Stop();
			m_FireBreathLoopSFX = null;
		}
		if (m_FireShieldSFX != null)
		{
			m_FireShieldSFX.Stop();
			m_FireShieldSFX = null;
		}
	}
}
