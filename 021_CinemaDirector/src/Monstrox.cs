/*
 * Runs a flying boss enemy as a state machine. It steps through a per-phase list of attacks from
 * MonstroxData and waits out a cooldown in idle between them. Enter and update handlers start each
 * attack by setting animator triggers. The methods named ...AnimEvent are not called anywhere in
 * this class; they run from outside it, and several of them advance an attack's substate or deal
 * its damage. Pooled FX handles and looping sounds are held in fields so that KO, disable and
 * attack ends can stop and release them, and any incoming hit may miss.
 */
using BelmeZa;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Monstrox : ForbiddenBoss
{
	/// <summary>
	/// Attack states start at 13 (LIGHTNING_BALL) and run consecutively to 18. SetNextState
	/// subtracts LIGHTNING_BALL to index m_AttackCooldown, so this order must match that array's
	/// order.
	/// </summary>
	public enum MONSTROX_STATE
	{
		MONSTROX_POWER_ACTIVATION = 10,
		MONSTROX_PHASE_CHANGE = 12,
		LIGHTNING_BALL,
		ELECTRIC_RAINFALL,
		HEED_MY_CALL,
		FOG_CLONES,
		ENGULF,
		RAGING_TORNADO
	}

	/// <summary>
	/// Sub-steps that share m_SubState. The first five belong to FOG_CLONES and the last two to
	/// ENGULF, and only the matching update handler reads them.
	/// </summary>
	private enum MONSTROX_SUBSTATE
	{
		FOG_CLONES_MOVE_TO_CENTER,
		FOG_CLONES_WAIT,
		FOG_CLONES_MOVE_AFTER_SPLIT,
		FOG_CLONES_TORNADO_ATTACK,
		FOG_CLONES_ENDING,
		ENGULF_MOVE_TO_DESTINATION,
		ENGULF_INHALE
	}

	private const string LIGHTNING_BALL_START = "LightningBallStart";

	private const string LIGHTNING_BALL_SHOOT = "LightningBallShoot";

	private const string ELECTRICRAINFALL_START = "ElectricRainfallStart";

	private const string ELECTRICRAINFALL_END = "ElectricRainfallEnd";

	private const string ELECTRICRAINFALL_THROW = "ElectricRainfallThrow";

	private const string HEED_MY_CALL_START = "HeedMyCall";

	private const string FOG_CLONES_START = "FogClonesStart";

	private const string FOG_CLONES_END = "FogClonesEnd";

	private const string FOG_CLONES_TORNADO = "FogClonesTornado";

	private const string ENGULF_BOOL = "Engulf";

	private const string ENGULF_EAT = "EngulfEat";

	private const string RAGING_TORNADO_START = "RagingTornado";

	private const string RAGING_TORNADO_END = "RagingTornadoEnd";

	private const string GO_IDLE = "GoIdle";

	/// <summary>
	/// The 1.7 s setup delay also appears as a literal in OnEnterElectricRainfall, in the FX
	/// lifetimes and in the wind-down check. Changing this constant alone changes none of them.
	/// </summary>
	private const float ELECTRIC_RAINFALL_SETUP_TIME = 1.7f;

	/// <summary>
	/// The same 10 is used as a literal in SetFogCloneMoveDestination (+10) and in the arrival step
	/// of OnUpdateFogClones (-10). Those two calls must cancel out.
	/// </summary>
	private const float MONSTROX_CLONE_MOVE_SPEED = 10f;

	/// <summary>
	/// Matches the literal 5f passed to IsTargetInhalable in the engulf inhale step.
	/// </summary>
	private const float ENGULF_BITE_RANGE = 5f;

	private const string SFX_FLYLOOP = "Monstrox_FlyLoop_SFX";

	private const string SFX_GASEOUSFORM = "Monstrox_GaseousForm_SFX";

	private const string SFX_LIGHTNING_SPIT = "Monstrox_Lightning_Spit_SFX";

	private const string SFX_LIGHTNING_MOVE_LOOP = "Monstrox_Lightning_MoveLoop_SFX";

	private const string SFX_LIGHTNING_EXPLODE = "Monstrox_Lightning_Explode_SFX";

	private const string SFX_ELECTRICRAINFALL_ACID_LOOP = "Monstrox_ElectricRainfall_AcidLoop_SFX";

	private const string SFX_ELECTRICRAINFALL_LIGHTNING = "Monstrox_ElectricRainfall_Lightning_SFX";

	private const string SFX_HEAD_MY_CALL = "Monstrox_HeedMyCall_SFX";

	private const string SFX_FOGCLONES_SPLIT = "Monstrox_FogClones_Split_SFX";

	private const string SFX_FOGCLONES_TORNADO = "Monstrox_FogClones_Tornado_SFX";

	private const string SFX_ENGULF_INHALE_LOOP = "Monstrox_Engulf_Inhale_Loop_SFX";

	private const string SFX_ENGULF_BITE = "Monstrox_Engulf_Bite_SFX";

	private const string SFX_RAGINGTORNADO_CAST = "Monstrox_RagingTornado_Cast_SFX";

	private const string SFX_TORNADO_LOOP = "Monstrox_Tornado_Loop_SFX";

	private const string SFX_FLOURISH = "Monstrox_Flourish_SFX";

	protected MonstroxVisualReference m_VisualReference;

	protected MonstroxData m_Data;

	private int m_BigLightningBallContactDamage;

	private int m_BigLightningBallExplosionDamage;

	private int m_SmallLightningBallContactDamage;

	private int m_ElectricRainfallAcidDamage;

	private int m_ElectricRainfallLightningDamage;

	private int m_FogCloneLightningDamage;

	private int m_EngulfBiteDamage;

	private int m_RagingTornadoDamage;

	private PlayingFX m_FXAcidRainfall;

	private PlayingFX m_FXLightningTarget;

	private PlayingFX m_EngulfFX;

	private PlayingFX m_ElectricLineFX;

	private PlayingFX m_DizzyFX;

	/// <summary>
	/// Seconds left before the big lightning ball is fired. The countdown only runs while a living
	/// target exists.
	/// </summary>
	private float m_LightningGraceTime;

	/// <summary>
	/// Rainfall chase time left. Once it goes negative it also times the 1.7 s wind-down, which
	/// ends at -1.7.
	/// </summary>
	private float m_ElectricRainfallRemainingDuration;

	private float m_ElectricRainfallSetupTime;

	/// <summary>
	/// Absolute Time.time of the next allowed lightning throw, not a countdown.
	/// </summary>
	private float m_ElectricRainfallLightningCooldown;

	private MONSTROX_SUBSTATE m_SubState;

	/// <summary>
	/// Four spots along the combat zone's back edge: the boss takes slot 0 after a shuffle and the
	/// three clones take slots 1 to 3.
	/// </summary>
	private Vector3[] m_ClonePosition;

	private Vector3 m_CurrentMoveToDestination;

	/// <summary>
	/// Holds two kinds of value: an absolute Time.time for the fog clone volleys, and a
	/// seconds-remaining countdown for the engulf inhale.
	/// </summary>
	private float m_DurationTimer;

	/// <summary>
	/// Fog clone tornado volleys still to fire in this attack, loaded from m_PhaseAttackNumber for
	/// the current phase.
	/// </summary>
	private int m_TornadoRemaining;

	/// <summary>
	/// Seconds of idle left before the next attack. It is set when an attack is chosen but only
	/// counted down in idle, so it acts as the pause after that attack.
	/// </summary>
	private float m_Cooldown;

	private float[] m_AttackCooldown;

	/// <summary>
	/// Seconds left before a move-to step gives up and acts as if it had arrived.
	/// </summary>
	private float m_MoveToTimeOut;

	private string m_LocalizedMissText;

	private bool m_IsEngulfAuthorized;

	private bool m_IsRagingTornadoAuthorized;

	private Vector3 m_LightningBallTarget;

	/// <summary>
	/// Position in the current phase's attack order. -1 means nothing has been picked yet, so the
	/// next pick is entry 0.
	/// </summary>
	private int m_CurrentAttackIndex = -1;

	/// <summary>
	/// Looping sounds keyed by clip name. Each name has at most one live AudioObject.
	/// </summary>
	private Dictionary<string, AudioObject> m_LoopingSFXs = new Dictionary<string, AudioObject>();

	/// <summary>
	/// Minions summoned by HEED_MY_CALL. Dead ones are pruned before each spawn and at most three
	/// are kept alive.
	/// </summary>
	private List<EnemyController> m_SpawnedEnemies = new List<EnemyController>();

	private List<EnemyController> m_SpawnedClones = new List<EnemyController>();

	/// <summary>
	/// Hides the renderers until the flourish entrance shows them. The clone spots are computed
	/// here, and again later on demand if the combat zone was missing at this point.
	/// </summary>
	protected override void Start()
	{
		m_MoveEpsilonSqr = base.GetComponent<CapsuleCollider>().radius;
		m_CurrentBossPhase = FORBIDDEN_BOSS_PHASE.PHASE_ONE;
		InitClonePosition();
		m_LocalizedMissText = LocalizationManager.GetTermTranslation("Combat/Miss");
		ShowMonstrox(aShow: false);
		InitAuthaurizedAttacks();
		base.Start();
	}

	protected override void InitStateMachine()
	{
		// Each attack gets an enter handler, an update handler, or both. RAGING_TORNADO has only
		// an enter handler, and its end comes from an Invoke timer.
		mStateMachine.AddState(MONSTROX_STATE.LIGHTNING_BALL, StateMachineGame.TypeActionState.OnEnter, OnEnterLightningBall);
		mStateMachine.AddState(MONSTROX_STATE.LIGHTNING_BALL, StateMachineGame.TypeActionState.Update, OnUpdateLightningBall);
		mStateMachine.AddState(MONSTROX_STATE.ELECTRIC_RAINFALL, StateMachineGame.TypeActionState.OnEnter, OnEnterElectricRainfall);
		mStateMachine.AddState(MONSTROX_STATE.ELECTRIC_RAINFALL, StateMachineGame.TypeActionState.Update, OnUpdateElectricRainfall);
		mStateMachine.AddState(MONSTROX_STATE.HEED_MY_CALL, StateMachineGame.TypeActionState.Update, OnEnterHeedMyCall);
		mStateMachine.AddState(MONSTROX_STATE.FOG_CLONES, StateMachineGame.TypeActionState.OnEnter, OnEnterFogClones);
		mStateMachine.AddState(MONSTROX_STATE.FOG_CLONES, StateMachineGame.TypeActionState.Update, OnUpdateFogClones);
		mStateMachine.AddState(MONSTROX_STATE.ENGULF, StateMachineGame.TypeActionState.OnEnter, OnEnterEngulf);
		mStateMachine.AddState(MONSTROX_STATE.ENGULF, StateMachineGame.TypeActionState.Update, OnUpdateEngulf);
		mStateMachine.AddState(MONSTROX_STATE.RAGING_TORNADO, StateMachineGame.TypeActionState.OnEnter, OnEnterRagingTornado);
		base.InitStateMachine();
		// Idle is entered right away only when no crowd control is active.
		if (!IsCrowdControlled())
		{
			GoIdle();
		}
	}

	/// <summary>
	/// Once the cooldown is spent, an attack is only chosen if there is a living target and the
	/// boss is not in its power activation state. Until then it keeps turning toward the target.
	/// </summary>
	protected override void OnUpdateIdle()
	{
		base.OnUpdateIdle();
		if (m_Cooldown <= 0f)
		{
			if (HasTarget() && !mStateMachine.CompareState(FORBIDDEN_BOSS_STATE.POWER_ACTIVATION))
			{
				SetNextState(m_CurrentAttackIndex);
			}
		}
		else
		{
			LookAtRotating();
			m_Cooldown -= Time.deltaTime;
		}
	}

	/// <summary>
	/// Turns at most 360 degrees per second and never past the target. At 60 fps the step is 6
	/// degrees, and a 4 degree gap is closed in one frame. The sign of the cross product's y picks
	/// the turn direction: forward +z with the target toward +x gives +1.
	/// </summary>
	private void LookAtRotating()
	{
		if (m_Target != null)
		{
			Vector3 toTarget = m_Target.transform.position - base.transform.position;
			toTarget.y = 0f;
			Vector3 forward = VisualTransform.forward;
			forward.y = 0f;
			float step = 360f * Time.deltaTime;
			float angleToTarget = Vector3.Angle(forward, toTarget);
			if (step > angleToTarget)
			{
				step = angleToTarget;
			}
			Vector3 rhs = Vector3.Cross(forward, toTarget);
			float turnSign = Mathf.Sign(Vector3.Dot(rhs, Vector3.up));
			base.transform.Rotate(0f, turnSign * step, 0f);
		}
	}

	/// <summary>
	/// m_Target is cast to KnightController, so a target that is not a knight makes the cast null
	/// and the IsDead call throws.
	/// </summary>
	private bool HasTarget()
	{
		if (m_Target != null && !(m_Target as KnightController).IsDead())
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Advances the attack index with wraparound and loads the idle cooldown for the chosen attack.
	/// If that attack is not allowed by mission order, it recurses to the next one. For example,
	/// with three orders and an index of 2, it wraps to 0.
	/// </summary>
	private void SetNextState(int aNextState)
	{
		// A pending phase change wins over any attack. Resetting the index makes the new phase
		// start at its first order.
		if (m_PhaseChanging)
		{
			m_CurrentAttackIndex = -1;
			ChangeState(FORBIDDEN_BOSS_STATE.PHASE_CHANGE);
			return;
		}
		m_CurrentAttackIndex = ((aNextState + 1 < m_Data.m_AttackPhases[(int)m_CurrentBossPhase].m_AttackOrders.Length) ? (aNextState + 1) : 0);
		MONSTROX_STATE nextAttack = m_Data.m_AttackPhases[(int)m_CurrentBossPhase].m_AttackOrders[m_CurrentAttackIndex];
		// Example: ENGULF is 17 and LIGHTNING_BALL is 13, giving index 4, which is
		// m_EngulfWaitTime. MONSTROX_POWER_ACTIVATION (10) gives -3, which falls back to a 1 s
		// cooldown.
		int cooldownIndex = (int)(nextAttack - MONSTROX_STATE.LIGHTNING_BALL);
		m_Cooldown = ((cooldownIndex >= 0 && cooldownIndex < m_AttackCooldown.Length) ? m_AttackCooldown[cooldownIndex] : 1f);
		if (IsAttackAuthorized(nextAttack))
		{
			ChangeState(nextAttack);
		}
		else
		{
			SetNextState(m_CurrentAttackIndex);
		}
	}

	/// <summary>
	/// Clearing the flag after the state change lets SetNextState resume attacks in the new phase.
	/// </summary>
	protected override void PhaseChange()
	{
		ChangeState(MONSTROX_STATE.MONSTROX_POWER_ACTIVATION);
		m_PhaseChanging = false;
	}

	private bool IsAttackAuthorized(MONSTROX_STATE aNextState)
	{
		if (aNextState == MONSTROX_STATE.ENGULF)
		{
			return m_IsEngulfAuthorized;
		}
		if (aNextState == MONSTROX_STATE.RAGING_TORNADO)
		{
			return m_IsRagingTornadoAuthorized;
		}
		return true;
	}

	/// <summary>
	/// Reads the mission order once at Start. ENGULF is allowed from order 45 and RAGING_TORNADO
	/// from order 63, so an earlier mission skips them in every phase.
	/// </summary>
	private void InitAuthaurizedAttacks()
	{
		int missionOrder = MonoSingleton<CombatTransitionManager>.Instance.CurrentMissionData.MissionOrder;
		m_IsEngulfAuthorized = (missionOrder >= 45);
		m_IsRagingTornadoAuthorized = (missionOrder >= 63);
	}

	/// <summary>
	/// CancelAttackForCutscene runs first so that attack FX, loops and summoned enemies are cleared
	/// before the blueprint spawns.
	/// </summary>
	protected override void OnEnterKO()
	{
		mAnimator.SetTrigger("KO");
		CancelAttackForCutscene();
		StopPower();
		SpawnBlueprint();
		if (base.gameObject.activeInHierarchy && mEliteFX != null)
		{
			mEliteFX.AddToPool();
			mEliteFX = null;
		}
	}

	/// <summary>
	/// The FX is parented to the overhead bone so that it follows the head while dizzy.
	/// </summary>
	private void StartDizzyAnimEvent()
	{
		m_DizzyFX = PlayEnemyFX(m_Data.m_FXDizzy, m_VisualReference.m_MonstroxOverhead.position, base.transform.forward, 0f);
		if (m_DizzyFX != null)
		{
			m_DizzyFX.transform.SetParent(m_VisualReference.m_MonstroxOverhead);
		}
	}

	private void StopDizzyAnimEvent()
	{
		if ((bool)m_DizzyFX)
		{
			m_DizzyFX.Stop();
			m_DizzyFX.AddToPool();
		}
	}

	private void EndDeathAnimEvent()
	{
		GoKO();
		// His KO skips the base one: the end of its clip takes him out of the fight and back to his pool, as a rock enemy's death does.
		StartCoroutine(PlayDeathRockFX());
	}

	/// <summary>
	/// Returns the shield line FX to its pool when the object is disabled.
	/// </summary>
	protected override void OnDisable()
	{
		if ((bool)m_ElectricLineFX)
		{
			m_ElectricLineFX.Stop();
			m_ElectricLineFX.AddToPool();
		}
		base.OnDisable();
	}

	/// <summary>
	/// Collision between the knight and enemy layers is a global physics setting. It is turned back
	/// on here in case an attack ended while SetUntouchable or ignoring was active. Each FX handle
	/// is stopped, pooled and nulled so that no later code touches an object that is back in its
	/// pool.
	/// </summary>
	protected override void CancelAttackForCutscene()
	{
		Physics.IgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.ENEMY, ignore: false);
		MonoSingleton<CombatManager>.Instance.KillAllEnemies();
		if (m_FXAcidRainfall != null)
		{
			m_FXAcidRainfall.Stop();
			m_FXAcidRainfall.AddToPool();
			m_FXAcidRainfall = null;
		}
		if (m_FXLightningTarget != null)
		{
			m_FXLightningTarget.Stop();
			m_FXLightningTarget.AddToPool();
			m_FXLightningTarget = null;
		}
		if (m_EngulfFX != null)
		{
			m_EngulfFX.Stop();
			m_EngulfFX.AddToPool();
			m_EngulfFX = null;
		}
		if ((bool)m_ElectricLineFX)
		{
			m_ElectricLineFX.Stop();
			m_ElectricLineFX.AddToPool();
			m_ElectricLineFX = null;
		}
		if (m_DizzyFX != null)
		{
			m_DizzyFX.Stop();
			m_DizzyFX.AddToPool();
			m_DizzyFX = null;
		}
		StopAllLoops();
		base.CancelAttackForCutscene();
	}

	/// <summary>
	/// Every attack that ends through GoIdle also removes the fog clones, so clones cannot outlive
	/// their attack.
	/// </summary>
	public override void GoIdle()
	{
		if (!IsDead())
		{
			RemoveClones();
			base.GoIdle();
			ClearAllAnimationTriggers();
		}
	}

	/// <summary>
	/// An animator trigger stays set until a transition consumes it. Resetting all attack triggers
	/// stops one set but unused from replaying an attack from idle.
	/// </summary>
	private void ClearAllAnimationTriggers()
	{
		mAnimator.ResetTrigger("StartPower");
		mAnimator.SetTrigger("GoIdle");
		mAnimator.ResetTrigger("LightningBallStart");
		mAnimator.ResetTrigger("LightningBallShoot");
		mAnimator.ResetTrigger("ElectricRainfallStart");
		mAnimator.ResetTrigger("ElectricRainfallEnd");
		mAnimator.ResetTrigger("ElectricRainfallThrow");
		mAnimator.ResetTrigger("HeedMyCall");
		mAnimator.ResetTrigger("FogClonesStart");
		mAnimator.ResetTrigger("FogClonesEnd");
		mAnimator.ResetTrigger("FogClonesTornado");
		mAnimator.SetBool("Engulf", value: false);
		mAnimator.ResetTrigger("EngulfEat");
		mAnimator.ResetTrigger("RagingTornado");
		mAnimator.ResetTrigger("RagingTornadoEnd");
	}

	private void SetupElectricShieldLineFX()
	{
		m_ElectricLineFX = PlayEnemyFX(m_Data.m_FXLightningLine, base.transform.position, base.transform.forward, 0f);
		if ((bool)m_ElectricLineFX)
		{
			m_ElectricLineFX.gameObject.SetActive(value: true);
			StartCoroutine(UpdateShieldLine());
		}
	}

	/// <summary>
	/// Each frame, stretches the lightning line from the body center to the shield bone until the
	/// boss dies, then releases the FX.
	/// </summary>
	private IEnumerator UpdateShieldLine()
	{
		TechTreeLightning lineFX = m_ElectricLineFX.GetComponentInChildren<TechTreeLightning>();
		if ((bool)lineFX)
		{
			while (!IsDead())
			{
				lineFX.m_Start.position = m_VisualReference.m_MonstroxCenter.position;
				lineFX.m_End.position = m_VisualReference.m_ShieldBone.position;
				yield return null;
			}
		}
		// The KO's CancelAttackForCutscene may have pooled the line already.
		if ((bool)m_ElectricLineFX)
		{
			m_ElectricLineFX.AddToPool();
			m_ElectricLineFX = null;
		}
	}

	public override bool IsEnemyEntranceSpecific()
	{
		return true;
	}

	/// <summary>
	/// When aOut is false, it waits 1 s and places the boss 0.8 units toward +x of aDestination,
	/// since subtracting Vector3.left adds to x. The shield line only starts after the 3 s wait, so
	/// it appears once the flourish is under way. StopFlourishAnimation is called by name through
	/// Invoke, so renaming that method silently breaks the call.
	/// </summary>
	public override IEnumerator ForbiddenFlourishEntrance(Vector3 aDestination, Vector3 aFacing, bool aOut)
	{
		if (!aOut)
		{
			yield return new WaitForSeconds(1f);
			base.transform.position = aDestination - Vector3.left * 0.8f;
		}
		ShowMonstrox(aShow: true);
		PlaySFX("Monstrox_Flourish_SFX");
		PlayFlourishAnimation(aOut ? 6.3f : 0f, "FlourishIn");
		SetPaused(true);
		VisualTransform.LookAt(base.transform.position + aFacing);
		yield return new WaitForSeconds(3f);
		SetupElectricShieldLineFX();
		if (aOut)
		{
			Invoke("StopFlourishAnimation", 6.3f);
		}
	}

	/// <summary>
	/// Toggles Renderer.enabled only. SetVisible instead deactivates the renderers' GameObjects,
	/// and the two are not interchangeable.
	/// </summary>
	private void ShowMonstrox(bool aShow)
	{
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].enabled = aShow;
		}
	}

	/// <summary>
	/// FetchComponents runs after the base setup so that GetEnemyData returns this enemy's
	/// MonstroxData.
	/// </summary>
	public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
	{
		base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
		FetchComponents();
	}

	/// <summary>
	/// Each damage field is read by its stat key. Note that the fog clone damage uses the
	/// "FogClonesTornado" key and the bite uses "InhaleOvercharge".
	/// </summary>
	protected override void InitEnemyStats()
	{
		base.InitEnemyStats();
		m_BigLightningBallContactDamage = GetEnemyStat("BigLightningBallContact");
		m_BigLightningBallExplosionDamage = GetEnemyStat("BigLightningBallExplosion");
		m_SmallLightningBallContactDamage = GetEnemyStat("SmallLightningBallContact");
		m_ElectricRainfallAcidDamage = GetEnemyStat("ElectricRainfallAcidDamage");
		m_ElectricRainfallLightningDamage = GetEnemyStat("ElectricRainfallLightningDamage");
		m_FogCloneLightningDamage = GetEnemyStat("FogClonesTornado");
		m_EngulfBiteDamage = GetEnemyStat("InhaleOvercharge");
		m_RagingTornadoDamage = GetEnemyStat("RagingTornado");
	}

	protected virtual void FetchComponents()
	{
		m_VisualReference = GetComponent<MonstroxVisualReference>();
		m_Data = (GetEnemyData() as MonstroxData);
		// The order must follow MONSTROX_STATE from LIGHTNING_BALL onward, because SetNextState
		// indexes it by (state - LIGHTNING_BALL).
		m_AttackCooldown = new float[6]
		{
			m_Data.m_LightningBallWaitTime,
			m_Data.m_ElectricRainfallWaitTime,
			m_Data.m_HeedMyCallWaitTime,
			m_Data.m_FogClonesWaitTime,
			m_Data.m_EngulfWaitTime,
			m_Data.m_RagingTornadoWaitTime
		};
	}

	/// <summary>
	/// Random.value lies in [0, 1]. With an m_MissChance of 0.25, about a quarter of hits are
	/// turned into a miss and the base hit handling is skipped entirely.
	/// </summary>
	public override void ReceiveHit(HitData aHitData)
	{
		if (UnityEngine.Random.value <= m_Data.m_MissChance)
		{
			GaseousFormMiss();
		}
		else
		{
			base.ReceiveHit(aHitData);
		}
	}

	private void GaseousFormMiss()
	{
		MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FXMiss, base.transform.position, base.transform.forward, 2f, "CombatSpecific", -1f, false, false);
		MonoSingleton<CombatManager>.Instance.ShowCombatText(VisualReference.OverheadTransform.transform.position, m_LocalizedMissText, Color.white, 0.02f);
		PlaySFX("Monstrox_GaseousForm_SFX");
	}

	/// <summary>
	/// The target's position is saved on entry, so the ball flies to where the knight stood, not to
	/// where it is when the grace time ends.
	/// </summary>
	private void OnEnterLightningBall()
	{
		mAnimator.SetTrigger("LightningBallStart");
		m_LightningGraceTime = m_Data.m_LightningShootGraceTime;
		PlaySFX("Monstrox_Lightning_Spit_SFX");
		LookAtTarget();
		m_LightningBallTarget = m_Target.transform.position;
	}

	private void OnUpdateLightningBall()
	{
		if (m_LightningGraceTime > 0f && HasTarget())
		{
			m_LightningGraceTime -= Time.deltaTime;
			if (m_LightningGraceTime <= 0f)
			{
				PlayLoop("Monstrox_Lightning_MoveLoop_SFX");
				mAnimator.SetTrigger("LightningBallShoot");
				// The big ball carries aExplode true, so its explosion calls
				// OnLightningBallExplode, which spawns the small orbs. The state goes straight to
				// idle while the ball is still flying.
				ShootLightning(m_Data.m_FXLightningBigBall, m_VisualReference.m_ProjectileHandle.transform.position, m_LightningBallTarget - base.transform.position, m_Data.m_BigLightningBallSpeed, m_BigLightningBallContactDamage, m_LightningBallTarget, aExplode: true);
				GoIdle();
			}
		}
	}

	/// <summary>
	/// Takes a projectile from the FX pool, gives it damage, destination and owner, and launches
	/// it. Only shots with aExplode subscribe to the explosion callback.
	/// </summary>
	private void ShootLightning(RData aFx, Vector3 aLaunchPosition, Vector3 aDirection, float aSpeed, int aDamage, Vector3 aDestination = default(Vector3), bool aExplode = false)
	{
		PlayingFX playingFX = PlayEnemyFX(aFx, aLaunchPosition, Vector3.forward, 0f);
		MonstroxLightningBallProjectile monstroxLightningBallProjectile = playingFX.GetComponent<MonstroxLightningBallProjectile>();
		monstroxLightningBallProjectile.Init(aDamage, aDestination, this);
		Vector3 direction = aDirection;
		direction.y = 0f;
		monstroxLightningBallProjectile.Shoot(aDirection, aSpeed);
		if (aExplode)
		{
			monstroxLightningBallProjectile.OnExplode += OnLightningBallExplode;
		}
	}

	/// <summary>
	/// Unsubscribes first so the handler runs once for this projectile. It then deals area damage
	/// and splits into small orbs that fly outward from the blast. Phase value 0 gives 2 orbs, 1
	/// gives 4, and 2 or more gives 8. A diagonal offset has length √2, so with a split distance of
	/// 2 those orbs start about 2.83 away.
	/// </summary>
	private void OnLightningBallExplode(MonstroxLightningBallProjectile aProjectile, Vector3 aPosition)
	{
		if ((bool)aProjectile)
		{
			aProjectile.OnExplode -= OnLightningBallExplode;
		}
		PlayEnemyFX(m_Data.m_FXLightningExplosion, aPosition, Vector3.forward, 2f);
		AreaDamage(m_BigLightningBallExplosionDamage, aPosition, m_Data.m_LightningExplositionRadius, LayerMaskConstants.KNIGHT);
		List<Vector3> splitOffsets = new List<Vector3>();
		if ((int)m_CurrentBossPhase >= 0)
		{
			splitOffsets.Add(Vector3.forward);
			splitOffsets.Add(Vector3.back);
		}
		if ((int)m_CurrentBossPhase >= 1)
		{
			splitOffsets.Add(Vector3.right);
			splitOffsets.Add(Vector3.left);
		}
		if ((int)m_CurrentBossPhase >= 2)
		{
			splitOffsets.Add(Vector3.left + Vector3.forward);
			splitOffsets.Add(Vector3.left + Vector3.back);
			splitOffsets.Add(Vector3.right + Vector3.forward);
			splitOffsets.Add(Vector3.right + Vector3.back);
		}
		PlayEnemyFX(m_Data.m_FXLightningSplit, aPosition, base.transform.forward, 2f);
		for (int i = 0; i < splitOffsets.Count; i++)
		{
			Vector3 spawnPosition = aPosition + splitOffsets[i] * m_Data.m_LightningSplitDistance;
			Vector3 aDirection = spawnPosition - aPosition;
			// Small orbs are shot without aExplode, so they do not split again.
			ShootLightning(m_Data.m_FXLightningSmallOrb, spawnPosition, aDirection, m_Data.m_SmallLightningBallSpeed, m_SmallLightningBallContactDamage);
		}
		PlaySFX("Monstrox_Lightning_Explode_SFX");
		StopLoop("Monstrox_Lightning_MoveLoop_SFX");
	}

	/// <summary>
	/// Damages only the first living character in the sphere that is not this boss, and returns
	/// true. It returns false if none is found. OnEngulfBiteAnimEvent uses that result to decide
	/// whether to play its hit FX.
	/// </summary>
	private bool AreaDamage(int aDamage, Vector3 aPosition, float aRadius, LayerMaskConstants aMask)
	{
		Collider[] colliders = Physics.OverlapSphere(aPosition, aRadius, (int)aMask);
		for (int i = 0; i < colliders.Length; i++)
		{
			CharacterController character = colliders[i].GetComponent<CharacterController>();
			if (character != null && character != GetComponent<CharacterController>() && !character.IsDead())
			{
				HitData hitData = new HitData(aDamage, null);
				hitData.HitFX = null;
				hitData.FxPoolName = "CombatSpecific";
				character.ReceiveHit(hitData);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Skipped, with a straight return to idle, while a combo power is active. Otherwise the boss
	/// becomes untouchable, faces +z and gains move speed for the chase.
	/// </summary>
	private void OnEnterElectricRainfall()
	{
		if (!MonoSingleton<ComboPowerManager>.Instance.IsComboPowerActive)
		{
			mAnimator.SetTrigger("ElectricRainfallStart");
			m_ElectricRainfallRemainingDuration = m_Data.m_ElectricRainfallDuration;
			m_ElectricRainfallSetupTime = 1.7f;
			SetUntouchable(aUntouchable: true);
			LookAtPosition(base.transform.position + Vector3.forward);
			ChangeMoveSpeed(m_Data.m_ElectricRainfallSpeedAdditive);
			PlayLoop("Monstrox_ElectricRainfall_AcidLoop_SFX");
		}
		else
		{
			GoIdle();
		}
	}

	/// <summary>
	/// Runs in three stages: 1.7 s of setup, then the chase for m_ElectricRainfallDuration, then a
	/// 1.7 s wind-down while the remaining time falls to -1.7. For a 6 s duration, the whole attack
	/// takes about 9.4 s.
	/// </summary>
	private void OnUpdateElectricRainfall()
	{
		if (m_ElectricRainfallSetupTime > 0f)
		{
			m_ElectricRainfallSetupTime -= Time.deltaTime;
			if (m_ElectricRainfallSetupTime <= 0f)
			{
				// The acid zone and the lightning marker both live for the duration plus 1.7 s,
				// long enough to cover the wind-down.
				m_FXAcidRainfall = PlayEnemyFX(m_Data.m_FXElectricRainfallAcid, base.transform.position, base.transform.forward, m_Data.m_ElectricRainfallDuration + 1.7f);
				m_FXAcidRainfall.GetComponent<MonstroxElectricRainfallAcidEffectZone>().Init(m_ElectricRainfallAcidDamage, m_Data.m_ElectricRainfallAcidRainInterval);
				m_ElectricRainfallLightningCooldown = Time.time + m_Data.m_ElectricRainfallLightningCooldown;
				Vector3 aPosition = AnticipateTargetPosition();
				aPosition.y = 0f;
				m_FXLightningTarget = PlayEnemyFX(m_Data.m_FXElectricRainfallLightningImpact, aPosition, base.transform.forward, m_Data.m_ElectricRainfallDuration + 1.7f, -1f, "CombatSpecific");
				m_FXLightningTarget.OnAddedToPool += OnLightningTargetPooled;
			}
		}
		else if (m_ElectricRainfallRemainingDuration > 0f && HasTarget())
		{
			m_ElectricRainfallRemainingDuration -= Time.deltaTime;
			MoveTowards(m_Target.transform.position, false, false);
			m_FXAcidRainfall.transform.position = base.transform.position;
			if (Time.time > m_ElectricRainfallLightningCooldown)
			{
				m_ElectricRainfallLightningCooldown = Time.time + m_Data.m_ElectricRainfallLightningCooldown;
				StartShootLightningAnim();
			}
			if (m_ElectricRainfallRemainingDuration <= 0f)
			{
				mAnimator.SetTrigger("ElectricRainfallEnd");
				mAnimator.ResetTrigger("ElectricRainfallThrow");
				// Removes the same speed bonus that was added on entry.
				ChangeMoveSpeed(0f - m_Data.m_ElectricRainfallSpeedAdditive);
				m_FXAcidRainfall = null;
			}
		}
		else
		{
			m_ElectricRainfallRemainingDuration -= Time.deltaTime;
			if (m_ElectricRainfallRemainingDuration <= -1.7f)
			{
				StopLoop("Monstrox_ElectricRainfall_AcidLoop_SFX");
				SetUntouchable(aUntouchable: false);
				GoIdle();
			}
		}
	}

	/// <summary>
	/// Clears the marker reference once the pool takes the FX back, so later strikes do not move a
	/// pooled object.
	/// </summary>
	private void OnLightningTargetPooled(PlayingFX aFX)
	{
		m_FXLightningTarget.OnAddedToPool -= OnLightningTargetPooled;
		m_FXLightningTarget = null;
	}

	/// <summary>
	/// Projects the target ahead along its facing by nine times its move speed. A speed of 0.5 puts
	/// the point 4.5 units in front.
	/// </summary>
	private Vector3 AnticipateTargetPosition()
	{
		Vector3 position = m_Target.transform.position;
		float moveSpeed = m_Target.GetComponent<CharacterController>().GetMoveSpeed();
		Vector3 forward = m_Target.transform.forward;
		return position + forward * moveSpeed * 9f;
	}

	private void StartShootLightningAnim()
	{
		mAnimator.SetTrigger("ElectricRainfallThrow");
	}

	/// <summary>
	/// Strikes at the marker's current spot with a 1-unit radius, then moves the marker to the next
	/// anticipated position. The marker shows where the following strike will land.
	/// </summary>
	private void OnShootLightningAnimEvent()
	{
		PlayEnemyFX(m_Data.m_FXElectricRainfallLightning, m_FXLightningTarget.transform.position, base.transform.forward, 1f);
		AreaDamage(m_ElectricRainfallLightningDamage, m_FXLightningTarget.transform.position, 1f, LayerMaskConstants.KNIGHT);
		Vector3 position = m_Target.transform.position;
		position.y = 0f;
		m_FXLightningTarget.transform.position = AnticipateTargetPosition();
		PlaySFX("Monstrox_ElectricRainfall_Lightning_SFX");
	}

	/// <summary>
	/// Flattens the direction to the ground plane before turning the visual, so the body never
	/// tilts.
	/// </summary>
	private void LookAtPosition(Vector3 aLookAtPosition)
	{
		Vector3 forward = aLookAtPosition - base.transform.position;
		forward.y = 0f;
		VisualTransform.forward = forward;
	}

	/// <summary>
	/// Ignoring the knight and enemy layers affects every enemy, not only this one. Each call with
	/// true needs a matching call with false, or a cutscene cancel.
	/// </summary>
	private void SetUntouchable(bool aUntouchable)
	{
		IsInvincible = aUntouchable;
		Physics.IgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.ENEMY, aUntouchable);
		SetTargetable(!aUntouchable);
	}

	private void OnEnterHeedMyCall()
	{
		mAnimator.SetTrigger("HeedMyCall");
	}

	/// <summary>
	/// The random roll picks minion entry 0 for values up to 0.3 (30%), entry 1 up to 0.5 (20%),
	/// and entry 2 otherwise (50%). With fewer than three entries, or a null one, nothing spawns,
	/// but the state still returns to idle.
	/// </summary>
	private void OnHeedMyCallAnimEvent()
	{
		if (m_Data.EnemiesToPreload.Count >= 3)
		{
			PlaySFX("Monstrox_HeedMyCall_SFX");
			float value = UnityEngine.Random.value;
			EEnemy aEnemyToSpawn = EEnemy.NONE;
			int spawnCount = 0;
			if (value <= 0.3f)
			{
				if (m_Data.EnemiesToPreload[0] != null)
				{
					aEnemyToSpawn = m_Data.EnemiesToPreload[0].Enemy;
					spawnCount = m_Data.EnemiesToPreload[0].Quantity;
				}
			}
			else if (value > 0.3f && value <= 0.5f)
			{
				if (m_Data.EnemiesToPreload[1] != null)
				{
					aEnemyToSpawn = m_Data.EnemiesToPreload[1].Enemy;
					spawnCount = m_Data.EnemiesToPreload[1].Quantity;
				}
			}
			else if (m_Data.EnemiesToPreload[2] != null)
			{
				aEnemyToSpawn = m_Data.EnemiesToPreload[2].Enemy;
				spawnCount = m_Data.EnemiesToPreload[2].Quantity;
			}
			for (int i = 0; i < spawnCount; i++)
			{
				SpawnEnemy(aEnemyToSpawn);
			}
		}
		GoIdle();
	}

	/// <summary>
	/// For example, with two living minions and a quantity of 3, only one more is spawned, because
	/// of the cap of three.
	/// </summary>
	private void SpawnEnemy(EEnemy aEnemy)
	{
		ManageEnemyList();
		if (m_SpawnedEnemies.Count < 3)
		{
			m_SpawnedEnemies.Add(MonoSingleton<EnemySpawnManager>.Instance.CreateEnemy(aEnemy, GetEnemyPosition(), null, EPowerColor.NONE, false, true, true, false));
			PlayEnemyFX(m_Data.m_FXLightningSpawn, m_SpawnedEnemies[m_SpawnedEnemies.Count - 1].transform.position, base.transform.forward, 4f);
		}
	}

	/// <summary>
	/// Iterates backwards so that RemoveAt does not skip the element that slides into the removed
	/// slot.
	/// </summary>
	private void ManageEnemyList()
	{
		if (m_SpawnedEnemies != null)
		{
			for (int i = m_SpawnedEnemies.Count - 1; i >= 0; i--)
			{
				if (m_SpawnedEnemies[i].IsDead())
				{
					m_SpawnedEnemies.RemoveAt(i);
				}
			}
		}
	}

	/// <summary>
	/// Takes a random point within 10 units of the zone center and hands it, with the center, to
	/// CombatEnemyUtil to get the spawn spot.
	/// </summary>
	private Vector3 GetEnemyPosition()
	{
		Vector3 randomPosition = CombatEnemyUtil.GetRandomPositionAroundPosition(MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.transform.position, 10f, 0f, 0f);
		return CombatEnemyUtil.GetOppositeOutScreenPos(randomPosition, MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.transform.position);
	}

	/// <summary>
	/// Heads for the middle of the zone's back edge with a 6 s timeout. The boss ignores collision
	/// with the target so it can fly through, and leftover clones are cleared first.
	/// </summary>
	private void OnEnterFogClones()
	{
		CombatZone currentCombatZone = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone();
		Vector3 position = currentCombatZone.m_Center.position;
		m_CurrentMoveToDestination = new Vector3(position.x, position.y, position.z - currentCombatZone.m_CollisionLimits.m_Back);
		m_SubState = MONSTROX_SUBSTATE.FOG_CLONES_MOVE_TO_CENTER;
		m_MoveToTimeOut = 6f;
		Physics.IgnoreCollision(m_Target.GetComponent<Collider>(), GetComponent<Collider>(), ignore: true);
		RemoveClones();
		PlayLoop("Monstrox_FlyLoop_SFX");
	}

	private void OnUpdateFogClones()
	{
		switch (m_SubState)
		{
		// Arrival or timeout both start the split animation. The electric aura is parented to the
		// visual root so that it moves with the boss.
		case MONSTROX_SUBSTATE.FOG_CLONES_MOVE_TO_CENTER:
			if (UpdateMoveTo(m_CurrentMoveToDestination) || m_MoveToTimeOut < 0f)
			{
				StopLoop("Monstrox_FlyLoop_SFX");
				LookAtPosition(base.transform.position + Vector3.forward);
				mAnimator.SetTrigger("FogClonesStart");
				m_SubState = MONSTROX_SUBSTATE.FOG_CLONES_WAIT;
				PlayingFX playingFX = PlayEnemyFX(m_Data.m_FXElectricAura, base.transform.position, base.transform.forward, 12f);
				playingFX.transform.SetParent(m_VisualReference.transform);
			}
			else
			{
				m_MoveToTimeOut -= Time.deltaTime;
			}
			break;
		case MONSTROX_SUBSTATE.FOG_CLONES_WAIT:
			// Stays in this step until the split animation event switches to MOVE_AFTER_SPLIT.
			// Clearing invincibility here is also what marks MOVE_AFTER_SPLIT's first frame.
			IsInvincible = false;
			break;
		case MONSTROX_SUBSTATE.FOG_CLONES_MOVE_AFTER_SPLIT:
			// A false flag means this is the first frame after the split. It starts the fly loop
			// and the 4 s timeout once, and then sets the flag.
			if (!IsInvincible)
			{
				PlayLoop("Monstrox_FlyLoop_SFX");
				IsInvincible = true;
				m_MoveToTimeOut = 4f;
			}
			if (UpdateMoveTo(m_CurrentMoveToDestination, aFaceDirection: false) || m_MoveToTimeOut < 0f)
			{
				StopLoop("Monstrox_FlyLoop_SFX");
				GetComponent<Rigidbody>().velocity = Vector3.zero;
				LookAtPosition(base.transform.position + Vector3.forward);
				// Cancels the +10 speed given in SetFogCloneMoveDestination.
				ChangeMoveSpeed(-10f, false);
				m_SubState = MONSTROX_SUBSTATE.FOG_CLONES_TORNADO_ATTACK;
				IsInvincible = false;
			}
			else
			{
				m_MoveToTimeOut -= Time.deltaTime;
			}
			break;
		case MONSTROX_SUBSTATE.FOG_CLONES_TORNADO_ATTACK:
			// The first volley waits until 3 s after the split, then one comes every
			// m_PhaseAttackCooldown for the phase. With a count of 3, three volleys fire and the
			// next expiry moves to ENDING.
			if (Time.time > m_DurationTimer)
			{
				if (m_TornadoRemaining <= 0)
				{
					m_SubState = MONSTROX_SUBSTATE.FOG_CLONES_ENDING;
					break;
				}
				m_DurationTimer = Time.time + m_Data.m_PhaseAttackCooldown[(int)m_CurrentBossPhase];
				m_TornadoRemaining--;
				FogClonesTornadoAttack();
			}
			break;
		case MONSTROX_SUBSTATE.FOG_CLONES_ENDING:
			// GoIdle removes the clones, and the shield that SpawnClones hid is shown again.
			IsInvincible = false;
			mAnimator.SetTrigger("FogClonesEnd");
			Physics.IgnoreCollision(m_Target.GetComponent<Collider>(), GetComponent<Collider>(), ignore: false);
			GoIdle();
			SetForbiddenShieldVisible(aVisible: true);
			break;
		}
	}

	/// <summary>
	/// Unsubscribes each clone's tornado event before returning it to the pool, so a reused clone
	/// cannot call SpawnTornado.
	/// </summary>
	private void RemoveClones()
	{
		for (int i = 0; i < m_SpawnedClones.Count; i++)
		{
			PlayEnemyFX(m_Data.m_FXNinjaPuff, m_SpawnedClones[i].transform.position, base.transform.forward, 1.5f);
			m_SpawnedClones[i].GetComponent<Monstrox_FogClone>().m_FogClonesTornado -= SpawnTornado;
			m_SpawnedClones[i].ReturnToPool();
		}
		m_SpawnedClones.Clear();
	}

	/// <summary>
	/// Counts as arrived when MoveTowards reports it or when within 1.25 units of the destination.
	/// </summary>
	private bool UpdateMoveTo(Vector3 aDestination, bool aFaceDirection = true)
	{
		if (!MoveTowards(aDestination, false, aFaceDirection))
		{
			return IsInRange(aDestination, 1.25f);
		}
		return true;
	}

	/// <summary>
	/// Compares squared lengths, so the threshold is squared as well: 1.25 becomes 1.5625.
	/// </summary>
	private bool IsInRange(Vector3 aTarget, float aDistanceTreshold)
	{
		if ((base.transform.position - aTarget).sqrMagnitude < aDistanceTreshold * aDistanceTreshold)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Clones are spawned before destinations are assigned, because SetFogCloneMoveDestination
	/// walks m_SpawnedClones.
	/// </summary>
	private void OnFogClonesSplitAnimEvent()
	{
		SpawnClones();
		PlaySFX("Monstrox_FogClones_Split_SFX");
		SetFogCloneMoveDestination();
		m_SubState = MONSTROX_SUBSTATE.FOG_CLONES_MOVE_AFTER_SPLIT;
	}

	/// <summary>
	/// Spawns three clones at the boss's position. Collision is turned off between the boss and
	/// each clone, the target and each clone, the target and the boss, and each pair of clones
	/// (three pairs for three clones), so the split does not push them apart.
	/// </summary>
	private void SpawnClones()
	{
		m_SpawnedClones.Clear();
		SetForbiddenShieldVisible(aVisible: false);
		PlayEnemyFX(m_Data.m_FXNinjaPuff, base.transform.position, base.transform.forward, 1.5f);
		for (int i = 0; i < 3; i++)
		{
			EnemyController enemyController = MonoSingleton<EnemySpawnManager>.Instance.CreateEnemy(EEnemy.MONSTROX_FOGCLONE, base.transform.position, null, EPowerColor.NONE, true, false, false, false);
			Physics.IgnoreCollision(GetComponent<Collider>(), enemyController.GetComponent<Collider>(), ignore: true);
			Physics.IgnoreCollision(m_Target.GetComponent<Collider>(), enemyController.GetComponent<Collider>(), ignore: true);
			m_SpawnedClones.Add(enemyController);
		}
		Physics.IgnoreCollision(m_Target.GetComponent<Collider>(), GetComponent<Collider>(), ignore: true);
		for (int j = 0; j < m_SpawnedClones.Count; j++)
		{
			for (int k = j + 1; k < m_SpawnedClones.Count; k++)
			{
				Physics.IgnoreCollision(m_SpawnedClones[j].GetComponent<Collider>(), m_SpawnedClones[k].GetComponent<Collider>());
			}
		}
	}

	/// <summary>
	/// Places four spots along the zone's back edge: at the full left limit, at 30% of the left
	/// limit, at 30% of the right limit, and at the full right limit. Without a current combat zone
	/// the array stays null.
	/// </summary>
	private void InitClonePosition()
	{
		CombatZone currentCombatZone = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone();
		if ((bool)currentCombatZone)
		{
			Vector3 position = currentCombatZone.m_Center.position;
			m_ClonePosition = new Vector3[4]
			{
				new Vector3(position.x - currentCombatZone.m_CollisionLimits.m_Left, 0f, position.z - currentCombatZone.m_CollisionLimits.m_Back),
				new Vector3(position.x - currentCombatZone.m_CollisionLimits.m_Left * 0.3f, 0f, position.z - currentCombatZone.m_CollisionLimits.m_Back),
				new Vector3(position.x + currentCombatZone.m_CollisionLimits.m_Right * 0.3f, 0f, position.z - currentCombatZone.m_CollisionLimits.m_Back),
				new Vector3(position.x + currentCombatZone.m_CollisionLimits.m_Right, 0f, position.z - currentCombatZone.m_CollisionLimits.m_Back)
			};
		}
	}

	private void SetFogCloneMoveDestination()
	{
		if (m_ClonePosition == null)
		{
			InitClonePosition();
		}
		// Shuffling gives the boss a random spot each time.
		Shuffle(m_ClonePosition);
		ChangeMoveSpeed(10f, false);
		m_CurrentMoveToDestination = m_ClonePosition[0];
		m_DurationTimer = Time.time + 3f;
		m_TornadoRemaining = m_Data.m_PhaseAttackNumber[(int)m_CurrentBossPhase];
		for (int i = 0; i < m_SpawnedClones.Count; i++)
		{
			// Clone i goes to spot i + 1, which fits the four spots because there are three
			// clones. Each clone's tornado event feeds into this boss's SpawnTornado.
			m_SpawnedClones[i].GetComponent<Monstrox_FogClone>().SetDestination(m_ClonePosition[i + 1]);
			m_SpawnedClones[i].GetComponent<Monstrox_FogClone>().SetAnimatorTrigger("FogClonesTornado");
			m_SpawnedClones[i].GetComponent<Monstrox_FogClone>().m_FogClonesTornado += SpawnTornado;
		}
	}

	/// <summary>
	/// Fisher-Yates shuffle in place. Each slot swaps with a random slot at or after it, so every
	/// order is equally likely.
	/// </summary>
	private void Shuffle(Vector3[] aPosition)
	{
		for (int i = 0; i < aPosition.Length; i++)
		{
			Vector3 current = aPosition[i];
			int swapIndex = UnityEngine.Random.Range(i, aPosition.Length);
			aPosition[i] = aPosition[swapIndex];
			aPosition[swapIndex] = current;
		}
	}

	private void FogClonesTornadoAttack()
	{
		int attackingCloneCount = m_Data.m_PhaseAttackingClones[(int)m_CurrentBossPhase];
		EnemyController[] closestMonstroxes = ClosestMonstroxes(attackingCloneCount);
		PlaySFX("Monstrox_FogClones_Tornado_SFX");
		// Uses the attackingCloneCount nearest of boss plus clones. That count must stay at or
		// below 4, the size of the returned array.
		for (int i = 0; i < attackingCloneCount; i++)
		{
			if (closestMonstroxes[i].GetComponent<Monstrox_FogClone>() != null)
			{
				closestMonstroxes[i].GetComponent<Monstrox_FogClone>().SetAnimatorTrigger("FogClonesTornado");
			}
			else
			{
				mAnimator.SetTrigger("FogClonesTornado");
			}
		}
	}

	/// <summary>
	/// The boss's own tornado comes from the handle at the moment of the animation event. Clones
	/// reach SpawnTornado through their event instead.
	/// </summary>
	private void OnFogClonesTornadoAnimEvent()
	{
		SpawnTornado(m_VisualReference.m_TornadoHandle.position);
	}

	/// <summary>
	/// Slot 0 is the boss and slots 1 to 3 are the clones. Array.Sort orders the distances
	/// ascending and moves the controllers with them. For squared distances of boss 25 and clones
	/// 4, 16 and 9, the order becomes clone 4, clone 9, clone 16, boss.
	/// </summary>
	private EnemyController[] ClosestMonstroxes(int aNumberOfMonstroxes)
	{
		float[] sqrDistances = new float[4];
		EnemyController[] monstroxes = new EnemyController[4];
		monstroxes[0] = this;
		sqrDistances[0] = Vector3.SqrMagnitude(base.transform.position - m_Target.transform.position);
		for (int i = 0; i < m_SpawnedClones.Count; i++)
		{
			monstroxes[i + 1] = m_SpawnedClones[i];
			sqrDistances[i + 1] = Vector3.SqrMagnitude(m_SpawnedClones[i].transform.position - m_Target.transform.position);
		}
		Array.Sort(sqrDistances, monstroxes);
		return monstroxes;
	}

	/// <summary>
	/// Every tornado travels along world +z at the current phase's speed, whichever unit spawned
	/// it.
	/// </summary>
	private void SpawnTornado(Vector3 aPosition)
	{
		PlayingFX playingFX = PlayEnemyFX(m_Data.m_FXFogClonesTornado, aPosition, Vector3.forward, 0f);
		playingFX.transform.position = aPosition;
		MonstroxFogClonesTornadoProjectile monstroxFogClonesTornadoProjectile = playingFX.GetComponent<MonstroxFogClonesTornadoProjectile>();
		monstroxFogClonesTornadoProjectile.Init(m_FogCloneLightningDamage, m_Data.m_FogClonesTornadoKnockbackStrenght, this);
		Vector3 forward = Vector3.forward;
		forward.y = 0f;
		monstroxFogClonesTornadoProjectile.Shoot(forward, m_Data.m_TornadoSpeed[(int)m_CurrentBossPhase]);
	}

	private void OnDrawGizmos()
	{
		if (m_ClonePosition != null)
		{
			for (int i = 0; i < m_ClonePosition.Length; i++)
			{
				Gizmos.color = new Color(0f, 1f, 0f, 0.5f);
				Gizmos.DrawSphere(m_ClonePosition[i], 0.25f);
			}
		}
	}

	/// <summary>
	/// The shield line and the shield mesh are hidden together while the clones are out.
	/// </summary>
	private void SetForbiddenShieldVisible(bool aVisible)
	{
		m_ElectricLineFX.gameObject.SetActive(aVisible);
		m_VisualReference.m_ForbiddenShieldRenderer.enabled = aVisible;
	}

	/// <summary>
	/// Here m_DurationTimer is a countdown of inhale seconds, not an absolute time as in the fog
	/// clone attack.
	/// </summary>
	private void OnEnterEngulf()
	{
		m_CurrentMoveToDestination = GetClosestEdge();
		m_SubState = MONSTROX_SUBSTATE.ENGULF_MOVE_TO_DESTINATION;
		m_DurationTimer = m_Data.m_InhaleDuration;
		m_MoveToTimeOut = 4f;
		Physics.IgnoreCollision(m_Target.GetComponent<Collider>(), GetComponent<Collider>(), ignore: true);
		PlayLoop("Monstrox_FlyLoop_SFX");
	}

	private void OnUpdateEngulf()
	{
		switch (m_SubState)
		{
		// Arrival or the 4 s timeout starts the inhale: the Engulf animator bool, the suction FX,
		// the loop sound and untouchable mode.
		case MONSTROX_SUBSTATE.ENGULF_MOVE_TO_DESTINATION:
			if (UpdateMoveTo(m_CurrentMoveToDestination) || m_MoveToTimeOut < 0f)
			{
				StopLoop("Monstrox_FlyLoop_SFX");
				mAnimator.SetBool("Engulf", value: true);
				m_SubState = MONSTROX_SUBSTATE.ENGULF_INHALE;
				PlayEngulfFX();
				PlayLoop("Monstrox_Engulf_Inhale_Loop_SFX");
				SetUntouchable(aUntouchable: true);
			}
			else
			{
				m_MoveToTimeOut -= Time.deltaTime;
			}
			break;
		case MONSTROX_SUBSTATE.ENGULF_INHALE:
			if (m_DurationTimer > 0f)
			{
				m_DurationTimer -= Time.deltaTime;
				LookAtTarget();
				// Within 5 units of a target that is not invincible, the target is swallowed and
				// the suction stops. Within 10 units, the knight's move destination is cleared so
				// that a queued move cannot carry it away.
				if (IsTargetInhalable(5f))
				{
					InhaleTarget();
					StopEngulfFX();
					StopLoop("Monstrox_Engulf_Inhale_Loop_SFX");
				}
				if (IsTargetInhalable(10f))
				{
					m_Target.GetComponent<KnightController>().HasMoveDest = false;
				}
				break;
			}
			// When the inhale time runs out, the collision and untouchable settings made on entry
			// are undone before returning to idle.
			Physics.IgnoreCollision(m_Target.GetComponent<Collider>(), GetComponent<Collider>(), ignore: false);
			SetUntouchable(aUntouchable: false);
			mAnimator.SetBool("Engulf", value: false);
			GoIdle();
			break;
		}
	}

	private bool IsTargetInhalable(float aRange)
	{
		if (IsInRange(m_Target.transform.position, aRange))
		{
			return !m_Target.GetComponent<CharacterController>().IsInvincible;
		}
		return false;
	}

	private void InhaleTarget()
	{
		mAnimator.SetTrigger("EngulfEat");
		CharacterController targetCharacter = m_Target.GetComponent<CharacterController>();
		if ((bool)targetCharacter)
		{
			targetCharacter.SetPaused(true);
			StartCoroutine(ScaleTarget(targetCharacter, m_VisualReference.m_ProjectileHandle.position));
		}
	}

	/// <summary>
	/// Over 0.5 s, shrinks the target's visual to zero and pulls it to the mouth handle. The
	/// percent is read before the timer grows, so the loop never reaches 1, and the final scale is
	/// set afterwards. After another 0.5 s the target is spat out.
	/// </summary>
	private IEnumerator ScaleTarget(CharacterController aTarget, Vector3 aInhalePosition)
	{
		Vector3 originalScale = aTarget.VisualTransform.localScale;
		Vector3 targetScale = Vector3.zero;
		Vector3 originalPosition = aTarget.transform.position;
		float timer = 0f;
		while (timer < 0.5f)
		{
			float percent = timer / 0.5f;
			timer += Time.deltaTime;
			aTarget.VisualTransform.localScale = Vector3.Lerp(originalScale, targetScale, percent);
			aTarget.transform.position = Vector3.Lerp(originalPosition, aInhalePosition, percent);
			yield return null;
		}
		aTarget.VisualTransform.localScale = targetScale;
		yield return new WaitForSeconds(0.5f);
		StartCoroutine(SpitTarget(m_Target.GetComponent<CharacterController>()));
	}

	/// <summary>
	/// Pushes the target 35 units per second away from the boss, then regrows it over 1 s. It ends
	/// at unit scale regardless of the scale it had before the inhale, and then unpauses it.
	/// </summary>
	private IEnumerator SpitTarget(CharacterController aTarget)
	{
		Vector3 originalScale = aTarget.VisualTransform.localScale;
		Vector3 targetScale = Vector3.one;
		float timer = 0f;
		aTarget.GetComponent<Rigidbody>().AddForce((aTarget.Position - base.transform.position).normalized * 35f, ForceMode.VelocityChange);
		while (timer < 1f)
		{
			float percent = timer / 1f;
			timer += Time.deltaTime;
			aTarget.VisualTransform.localScale = Vector3.Lerp(originalScale, targetScale, percent);
			yield return null;
		}
		aTarget.VisualTransform.localScale = targetScale;
		aTarget.SetPaused(false);
	}

	/// <summary>
	/// Picks the nearer of two points at 75% of the zone's left and right limits on the center
	/// line, with a tie going left. With the center at x=0 and both limits at 20, the points are
	/// -15 and 15, and a boss at x=5 picks 15. Without a zone it returns its own position and
	/// arrives at once.
	/// </summary>
	private Vector3 GetClosestEdge()
	{
		CombatZone currentCombatZone = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone();
		if ((bool)currentCombatZone)
		{
			Vector3 position = currentCombatZone.m_Center.position;
			Vector3 leftEdge = new Vector3(position.x - currentCombatZone.m_CollisionLimits.m_Left * 0.75f, 0f, position.z);
			Vector3 rightEdge = new Vector3(position.x + currentCombatZone.m_CollisionLimits.m_Right * 0.75f, 0f, position.z);
			if ((base.transform.position - leftEdge).sqrMagnitude > (base.transform.position - rightEdge).sqrMagnitude)
			{
				return rightEdge;
			}
			return leftEdge;
		}
		return base.transform.position;
	}

	private void OnEngulfBiteAnimEvent()
	{
		PlaySFX("Monstrox_Engulf_Bite_SFX");
		// The 50-unit radius reaches any knight in the arena. The after-eat FX only plays when the
		// bite actually damaged someone.
		if (AreaDamage(m_EngulfBiteDamage, base.transform.position, 50f, LayerMaskConstants.KNIGHT))
		{
			PlayingFX playingFX = PlayEnemyFX(m_Data.m_FXEngulfAterEat, m_Target.transform.position, m_Target.transform.forward, 3f);
			playingFX.transform.SetParent(m_Target.GetComponent<KnightController>().VisualTransform);
		}
	}

	private void PlayEngulfFX()
	{
		// Lasts the whole inhale and follows the mouth handle. The suction zone is given the
		// handle's position flattened to the ground.
		m_EngulfFX = PlayEnemyFX(m_Data.m_FXEngulf, m_VisualReference.m_ProjectileHandle.position, m_VisualReference.m_ProjectileHandle.forward, m_Data.m_InhaleDuration);
		m_EngulfFX.transform.SetParent(m_VisualReference.m_ProjectileHandle);
		Vector3 position = m_VisualReference.m_ProjectileHandle.position;
		position.y = 0f;
		m_EngulfFX.GetComponent<MonstroxEngulfEffectZone>().Init(position, m_Data.m_FXEngulfKnight, m_Data.m_InhaleStrenght, this);
		PlayEnemyFX(m_Data.m_FXEngulfEat, base.transform.position, base.transform.forward, m_Data.m_InhaleDuration);
	}

	private void StopEngulfFX()
	{
		if ((bool)m_EngulfFX)
		{
			m_EngulfFX.Stop();
			m_EngulfFX.AddToPool();
			m_EngulfFX = null;
		}
	}

	/// <summary>
	/// The end is scheduled by method name through Invoke, so the string must keep matching
	/// EndRagningTornado.
	/// </summary>
	private void OnEnterRagingTornado()
	{
		PlaySFX("Monstrox_RagingTornado_Cast_SFX");
		mAnimator.SetTrigger("RagingTornado");
		Invoke("EndRagningTornado", m_Data.m_RagingTornadoDuration);
	}

	private void EndRagningTornado()
	{
		mAnimator.SetTrigger("RagingTornadoEnd");
		SetVisible(aVisible: true);
		SetUntouchable(aUntouchable: false);
		StopLoop("Monstrox_Tornado_Loop_SFX");
	}

	/// <summary>
	/// Hides the body and makes the boss untouchable while the tornadoes run. EndRagningTornado
	/// undoes both.
	/// </summary>
	private void OnRagingTornadoStartAnimEvent()
	{
		PlayEnemyFX(m_Data.m_FXNinjaPuff, m_VisualReference.m_ProjectileHandle.position, base.transform.forward, 3f);
		SetVisible(aVisible: false);
		SetUntouchable(aUntouchable: true);
		SpawnRagingTornados(base.transform.position);
		PlayLoop("Monstrox_Tornado_Loop_SFX");
	}

	private void SpawnRagingTornados(Vector3 aPosition)
	{
		for (int i = 0; i < m_Data.m_RagingTornadoNumber; i++)
		{
			// All m_RagingTornadoNumber tornadoes start at the boss's current position.
			SpawnRagingTornado(base.transform.position);
		}
	}

	private void SpawnRagingTornado(Vector3 aPosition)
	{
		PlayingFX playingFX = PlayEnemyFX(m_Data.m_FXRagningTornado, aPosition, Vector3.forward, m_Data.m_RagingTornadoDuration);
		MonstroxRagingTornadoProjectile tornado = playingFX.GetComponent<MonstroxRagingTornadoProjectile>();
		tornado.Init(m_RagingTornadoDamage, m_Data.m_RagingTornadoSpeed, m_Data.m_RagingTornadoDuration, this);
	}

	/// <summary>
	/// Deactivates the renderers' GameObjects. Inactive children are included so that a later call
	/// with true can find the objects that a call with false turned off.
	/// </summary>
	private void SetVisible(bool aVisible)
	{
		Renderer[] renderers = GetComponentsInChildren<Renderer>(includeInactive: true);
		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].gameObject.SetActive(aVisible);
		}
	}

	private void PlaySFX(string aSFX)
	{
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(aSFX, base.transform.position, 0f, 500f);
	}

	/// <summary>
	/// Restarting a loop already playing under the same name stops the old one immediately, so each
	/// name has at most one instance. The new loop fades in over 1 s.
	/// </summary>
	private void PlayLoop(string aLoopSFX)
	{
		if (m_LoopingSFXs.ContainsKey(aLoopSFX))
		{
			StopLoopNow(aLoopSFX);
		}
		m_LoopingSFXs[aLoopSFX] = MonoSingleton<GameAudioManager>.Instance.Play3DSound(aLoopSFX, base.transform.position, 0f, 500f);
		m_LoopingSFXs[aLoopSFX].FadeIn(1f);
	}

	/// <summary>
	/// Fades out over 1 s in a coroutine, then stops the loop and drops it from the dictionary.
	/// </summary>
	private void StopLoop(string aLoopSFX)
	{
		if (m_LoopingSFXs.ContainsKey(aLoopSFX) && (bool)m_LoopingSFXs[aLoopSFX])
		{
			StartCoroutine(FadeOutAndStop(aLoopSFX));
		}
	}

	private IEnumerator FadeOutAndStop(string aLoopSFX)
	{
		if (m_LoopingSFXs.ContainsKey(aLoopSFX) && (bool)m_LoopingSFXs[aLoopSFX])
		{
			m_LoopingSFXs[aLoopSFX].FadeOut(1f);
			yield return new WaitForSeconds(1f);
			StopLoopNow(aLoopSFX);
		}
	}

	/// <summary>
	/// Nulls and removes the entry so that ContainsKey checks treat the loop as gone.
	/// </summary>
	private void StopLoopNow(string aLoopSFX)
	{
		if (m_LoopingSFXs.ContainsKey(aLoopSFX) && (bool)m_LoopingSFXs[aLoopSFX])
		{
			m_LoopingSFXs[aLoopSFX].Stop();
			m_LoopingSFXs[aLoopSFX] = null;
			m_LoopingSFXs.Remove(aLoopSFX);
		}
	}

	/// <summary>
	/// The keys are copied first because StopLoopNow removes entries, and changing a Dictionary
	/// while enumerating it throws.
	/// </summary>
	private void StopAllLoops()
	{
		List<string> sfxNames = new List<string>(m_LoopingSFXs.Keys);
		int count = sfxNames.Count;
		for (int i = 0; i < count; i++)
		{
			StopLoopNow(sfxNames[i]);
		}
	}

	protected void OnDestroy()
	{
		StopAllLoops();
		base.OnDestroy();
	}
}
