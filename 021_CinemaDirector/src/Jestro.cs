/*
 * Runs a boss in several phases on top of BossController, along with a small reflection-based
 * condition and cooldown helper for timing its actions. The boss's phase object is created when
 * the spawn manager reports a new battle zone. Update drives that phase object while it is set,
 * and UpdatePhase swaps it as health falls past 80% and then 50%. Each swap teleports the boss and
 * starts a charged nova that player hits can break. The states registered in InitStateMachine
 * mostly set animator triggers, and the public On... callbacks then spawn projectiles, clones,
 * slow zones or summons and return to idle. FX handles and clones are kept in fields so
 * CancelAttackForCutscene can tear them all down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

/// <summary>
/// Compares one named property of a target object, read by reflection when tested, against a fixed
/// expected value.
/// </summary>
public class ActionCondition
{
	private object	mObject		= null;
	private string	mProperty	= null;
	private object	mValue		= null;

	public ActionCondition(object aObject, string aPropertyName, object aValue)
	{
		mObject		= aObject;
		mProperty	= aPropertyName;
		mValue		= aValue;
	}

	public bool TestCondition()
	{
		// The property is looked up by name on the object's runtime type at every call, so the
		// test sees the current value, not the value at construction.
		System.Reflection.PropertyInfo propertyInfo	= mObject.GetType().GetProperty(mProperty);
		object value								= propertyInfo.GetValue(mObject, null);

		// Equals is called on the expected value, so a boxed int 3 matches an int property holding
		// 3 but not a float property holding 3.0f, because the boxed types must match.
		return mValue.Equals(value);
	}

}

/// <summary>
/// Tracks the countdown for one JESTRO_STATE action: TimeLeft starts at Cooldown and is lowered by
/// RunCooldown.
/// </summary>
public class JestroActionData
{
	public JESTRO_STATE State;
	public float		Cooldown		= 0.0f;
	public float		TimeLeft		= 0.0f;
	/// <summary>
	/// Sets how ProcessConditionList combines each list: true means one passing condition is
	/// enough, false means every condition must pass.
	/// </summary>
	public bool			ConditionsAreOR	= true;

	public List<ActionCondition> CooldownConditionList		= new List<ActionCondition>();
	public List<ActionCondition> DoActionConditionList		= new List<ActionCondition>();

	public JestroActionData(JESTRO_STATE aState, float aCooldown)
	{
		State		= aState;
		Cooldown	= aCooldown;
		TimeLeft	= aCooldown;
	}

	/// <summary>
	/// Meant to run once per frame. Time runs down only while the cooldown conditions pass, and a
	/// non-empty do-action list that passes forces TimeLeft to zero at once. TimeLeft is never
	/// restored to Cooldown here.
	/// </summary>
	public void RunCooldown()
	{
		if(ProcessConditionList(CooldownConditionList) == true)
		{
			TimeLeft -= Time.deltaTime;
		}


		// The count check matters because ProcessConditionList returns true for an empty list,
		// which would zero TimeLeft every frame.
		if(DoActionConditionList.Count != 0)
		{
			if(ProcessConditionList(DoActionConditionList) == true)
			{
				TimeLeft = 0.0f;
			}
		}
	}

	/// <summary>
	/// An empty list passes. The scan runs from the end of the list. Example with the list [false,
	/// true]: in OR mode the true entry is seen first, sets the result to true and stops. In AND
	/// mode the same true entry is passed over, then the false entry makes the result false.
	/// </summary>
	public bool ProcessConditionList(List<ActionCondition> aConditionList)
	{
		if(aConditionList.Count == 0)
		{
			return true;
		}

		// The starting value is the answer when no condition breaks the loop: false for OR
		// (nothing passed) and true for AND (nothing failed).
		bool conditionsAreMet = ConditionsAreOR == true ? false : true;
		for (int i = aConditionList.Count - 1; i >= 0; i--) 
		{
			bool conditionRespected = aConditionList[i].TestCondition();

			if(conditionRespected == true && ConditionsAreOR == true)
			{
				conditionsAreMet = true;
				break;
			}
			else if(conditionRespected == false && ConditionsAreOR == false)
			{
				conditionsAreMet = false;
				break;
			}
		}

		return conditionsAreMet;
	}

	public void AddCooldownCondition(ActionCondition aCondition)
	{
		CooldownConditionList.Add(aCondition);
	}

	public void AddDoActionCondition(ActionCondition aCondition)
	{
		DoActionConditionList.Add(aCondition);
	}

}

public class Jestro : BossController 
{
	/// <summary>
	/// Raised on each entry into idle, before the base idle handling runs.
	/// </summary>
	public 	event Action EnterIdle;

	/// <summary>
	/// Lets GoKO hold off the KO once for the onboarding outro. DelayGoKO clears it so that the
	/// second GoKO call goes through.
	/// </summary>
	private	bool						m_NeedDelayOutro				= true;
	private	JestroVisualReference		m_VisualReference				= null;
	/// <summary>
	/// While true, Update forces the idle state every frame, so the boss holds still during the
	/// delayed KO.
	/// </summary>
	private bool						m_StateMustBeStun				= false;
	protected JestroPhase				mCurrentPhase					= null;

	protected JestroData mJestroData								= null;
	/// <summary>
	/// Live clones. Entries leave through OnCloneDisabled or are dropped in
	/// CancelAttackForCutscene.
	/// </summary>
	protected List<JestroClone>			mCloneList						= new List<JestroClone>();
	/// <summary>
	/// Aim direction, captured during the first two seconds of a throw state and used when the
	/// projectile is released.
	/// </summary>
	private Vector3						m_ProjectileDirection			= Vector3.zero;
	/// <summary>
	/// Hits still needed to break the nova charge. ReceiveHit lowers it only while m_ChargingNovaFX
	/// is set.
	/// </summary>
	private int							m_FireNovaHitCount				= 0;
	private float						m_FleeCooldown					= 0.0f;

	private int							mFireNovaDamage					= 0;
	private int							mFireProjectileDamage			= 0;
	private int							mFireProjectileBurnDamageTick	= 0;
	private int							mDarkEnergyBallDamage			= 0;
	private int							mCloneDamage					= 0;
	private int							mVortexDamage					= 0;
	
	private JestroLifeLeechProjectile	m_DarkEnergyBall				= null;
	private JestroFireProjectile		m_FireBall						= null;

	private PlayingFX					m_TeleportSmokeStartFX			= null;
	private PlayingFX					m_TeleportSmokeEndFX			= null;
	private PlayingFX					m_HitGroundImpactFX				= null;
	private PlayingFX					m_ChargingNovaFX				= null;
	private PlayingFX					m_NovaFX						= null;
	private PlayingFX					m_BookGlowFX					= null;

	private JestroCloneFX				m_CloneFX						= null;
	private JestroSlowZoneSpawner		m_SlowZoneFX					= null;

	public	bool CanSpawnEnemy
	{
		get { return (CombatEnemyUtil.GetEnemyCount() < 4); }
	}
	public	bool CanSpawnClone
	{
		// A new clone wave is allowed only once every clone of the last wave has left the list.
		get { return (mCloneList.Count == 0); }
	}

	protected override void Start()
	{
		mJestroData			= GetData() as JestroData;
		m_VisualReference	= VisualReference as JestroVisualReference;
		m_FleeCooldown		= mJestroData.m_FleeCooldown;

		// The phase is not created here. It waits for the battle zone event handled by
		// OnReachedBattleZone.
		MonoSingleton<EnemySpawnManager>.Instance.ReachNewBattleZone += OnReachedBattleZone;
		EnablePhysics();
		base.Start();
	}

	protected virtual void OnReachedBattleZone(int aTileIndex)
	{
		// While the collider is disabled the subscription stays, so a later zone event can still
		// start phase 1. Once phase 1 starts, the handler unsubscribes so that later zones don't
		// reset the phase.
		if(GetComponent<Collider>().enabled == true)
		{
			mCurrentPhase = new JestroPhase1();
			mCurrentPhase.Init(this);
			MonoSingleton<EnemySpawnManager>.Instance.ReachNewBattleZone -= OnReachedBattleZone;
		}
	}

	protected void OnDestroy()
	{
		// The singleton may already be gone during teardown, hence the null check before
		// unsubscribing.
		if(MonoSingleton<EnemySpawnManager>.Instance != null)
		{
			MonoSingleton<EnemySpawnManager>.Instance.ReachNewBattleZone -= OnReachedBattleZone;
		}

		base.OnDestroy();
	}

	protected override void Update()
	{
		if(mCurrentPhase != null)
		{
			mCurrentPhase.Update();
		}

		if(m_StateMustBeStun == true)
		{
			ChangeState(CHARACTER_STATE.IDLE);
		}

		base.Update();
	}

	protected override void OnUpdateMoving()
	{
		base.OnUpdateMoving();

		if(m_Target == null )
		{
			return;
		}

		float distance = Vector3.Distance(transform.position, m_Target.transform.position);

		// Moving ends as soon as the target is within projectile range. This is how the
		// out-of-range branches of the throw states get back to idle.
		if(distance <= mJestroData.m_ProjectileRange)
		{
			ChangeState(CHARACTER_STATE.IDLE);
		}
	}

	protected override void OnUpdateIdle()
	{
		base.OnUpdateIdle();

		LookAtTarget();
		KnightController knight	= MonoSingleton<CombatManager>.Instance.GetControlledKnight();

		// Fleeing is only considered on frames with no phase change. Example: with m_FleeCooldown
		// at 3, the knight must be within 6 units and the boss must have spent more than 3 seconds
		// in idle.
		if(UpdatePhase() == false)
		{
			m_FleeCooldown -= Time.deltaTime;

			if(Vector3.Distance(knight.transform.position, transform.position) <= 6.0f && m_FleeCooldown < 0.0f)
			{
				ChangeState(ENEMY_STATE.FLEE);
			}
		}
	}

	protected override void OnExitFlee()
	{
		// Resetting on exit means the next flee again needs a full cooldown of idle time.
		m_FleeCooldown = mJestroData.m_FleeCooldown;
		base.OnExitFlee();
	}

	protected override void InitStateMachine()
	{
		// Both projectile states share OnUpdateProjectileLaunch for aiming. Their exit handlers
		// discard a projectile that was never released.
		mStateMachine.AddState(JESTRO_STATE.THROW_LIFE_LEECH, StateMachineGame.TypeActionState.OnEnter,	OnEnterLifeLeech);
		mStateMachine.AddState(JESTRO_STATE.THROW_LIFE_LEECH, StateMachineGame.TypeActionState.Update,		OnUpdateProjectileLaunch);
		mStateMachine.AddState(JESTRO_STATE.THROW_LIFE_LEECH, StateMachineGame.TypeActionState.OnExit,		OnExitLifeLeech);

		mStateMachine.AddState(JESTRO_STATE.SUMMON_ENEMIES, StateMachineGame.TypeActionState.OnEnter,		OnEnterSummonEnemies);

		mStateMachine.AddState(JESTRO_STATE.CHANGE_PHASE, StateMachineGame.TypeActionState.OnEnter,			OnEnterChangePhase);

		mStateMachine.AddState(JESTRO_STATE.THROW_FIRE, StateMachineGame.TypeActionState.OnEnter,			OnEnterThrowFire);
		mStateMachine.AddState(JESTRO_STATE.THROW_FIRE, StateMachineGame.TypeActionState.Update,			OnUpdateProjectileLaunch);
		mStateMachine.AddState(JESTRO_STATE.THROW_FIRE, StateMachineGame.TypeActionState.OnExit,			OnExitThrowFire);

		mStateMachine.AddState(JESTRO_STATE.CAST_SLOW_ZONE, StateMachineGame.TypeActionState.OnEnter,		OnEnterCastSlowZone);

		mStateMachine.AddState(JESTRO_STATE.SUMMON_CLONES, StateMachineGame.TypeActionState.OnEnter,		OnEnterSummonClones);

		base.InitStateMachine();
	}

	protected override void OnEnterKO()
	{
		// Dropping the phase stops Update from running any more phase logic after the KO.
		if(mCurrentPhase != null)
		{
			mCurrentPhase.Destroy();
			mCurrentPhase = null;
		}
		base.OnEnterKO();
	}

	protected virtual void OnEnterChangePhase()
	{
		MonoSingleton<AudioManager>.Instance.PlaySound("Jestro_FireNova_SFX", transform.position, null, 1.0f);

		StartCoroutine(Teleport()) ;
	}

	/// <summary>
	/// Hides every child renderer and moves the boss to the screen centre, with a smoke puff. It
	/// waits 0.25 s, then shows the renderers again with a second puff and fires the UltimateAttack
	/// trigger.
	/// </summary>
	private IEnumerator Teleport()
	{
		m_TeleportSmokeStartFX = MonoSingleton<FXManager>.Instance.PlayFX(mJestroData.m_DarkSmokePuffFX, transform.position, Vector3.forward, 2, "CombatSpecific");
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		for (int i = renderers.Length - 1; i >= 0; i--) 
		{
			renderers[i].enabled = false;
		}

		transform.position = GetScreenCenterPos();

		yield return new WaitForSeconds(0.25f);

		m_TeleportSmokeEndFX = MonoSingleton<FXManager>.Instance.PlayFX(mJestroData.m_DarkSmokePuffFX, transform.position, Vector3.forward, 2, "CombatSpecific");
		for (int i = renderers.Length - 1; i >= 0; i--) 
		{
			renderers[i].enabled = true;
		}
		mAnimator.SetTrigger("UltimateAttack");
	}

	/// <summary>
	/// Starts the nova charge at the staff impact. The charge FX reference it sets is what lets
	/// ReceiveHit count hits against the charge.
	/// </summary>
	private void OnStaffHitGround()
	{
		m_HitGroundImpactFX = MonoSingleton<FXManager>.Instance.PlayFX(mJestroData.m_HitGroundImpact, m_VisualReference.StaffTransform.position, Vector3.zero, 2, "CombatSpecific");

		StartCoroutine(ChargeNova());
	}

	public override void ReceiveHit(HitData aHitData)
	{
		// Base handling runs first. The counting below applies only during a nova charge and skips
		// hits the boss ignores: while KO, while invincible, or a colourless hit while immune to
		// normal attacks. A charged hit counts as five.
		base.ReceiveHit(aHitData);

		if(m_ChargingNovaFX != null)
		{
			if(CompareState(ENEMY_STATE.KO))
			{
				return;
			}

			if(IsInvincible == true)
			{
				return;
			}

			if(IsImmuneToNormalAttack == true && aHitData.PowerColor == EPowerColor.NONE)
			{
				return ;
			}

			if(aHitData.IsCharged == true)
			{
				m_FireNovaHitCount -= 5;
			}
			else
			{
				m_FireNovaHitCount -= 1;
			}
		}
	}

	/// <summary>
	/// The loop ends when hits use up the counter, the charge time runs out, or the boss dies.
	/// Example: with FireNovaHitToStop 10 and FireNovaChargeTime 5, two charged hits within 5 s
	/// break the charge and stun the boss; otherwise the nova explodes.
	/// </summary>
	private IEnumerator ChargeNova()
	{
		m_ChargingNovaFX = MonoSingleton<FXManager>.Instance.PlayFX(mJestroData.m_ChargingNovaFX, m_VisualReference.StaffTransform.position, Vector3.zero, 0, "CombatSpecific");
		m_ChargingNovaFX.transform.SetParent(m_VisualReference.StaffTransform);
		m_ChargingNovaFX.transform.localRotation  = Quaternion.identity;

		float novaTimer		= 0.0f;
		m_FireNovaHitCount	= mJestroData.FireNovaHitToStop;
		float novaDuration	= mJestroData.FireNovaChargeTime;
		while(m_FireNovaHitCount > 0 && novaTimer < novaDuration && IsDead() == false)
		{
			novaTimer += Time.deltaTime;
            yield return null;			
		}

		// The FX is unparented from the staff before it goes back to the pool. Clearing the field
		// also stops ReceiveHit from counting further hits.
		if(m_ChargingNovaFX != null)
		{
			m_ChargingNovaFX.transform.parent = null;
			m_ChargingNovaFX.AddToPool();
			m_ChargingNovaFX		= null;
		}

		if(IsDead() == false)
		{
			// A timer below the duration means the loop ended on hits (or death, which is excluded
			// above), so the boss is stunned. Reaching the duration means the charge completed.
			if(novaTimer < novaDuration)
			{
				AddIcon(EFX.STUNNED_FX, "CombatSpecific");
				mAnimator.SetBool("Stunned", true);
				// Stunned waits FireNovaFailedStunTime, then clears the icon and the animator flag
				// and returns to idle.
				StartCoroutine("Stunned");
			}
			else
			{
				ExplodeNova();
			}
		}
	}

	private void ExplodeNova()
	{
		mAnimator.SetTrigger("UltimateAttackChargeDone");

		MonoSingleton<AudioManager>.Instance.PlaySound("Jestro_FireNova_Explode_SFX", transform.position, null, 1.0f);

		m_NovaFX		= MonoSingleton<FXManager>.Instance.PlayFX(mJestroData.m_NovaFX, transform.position, Vector3.forward, 2, "CombatSpecific");
		// The nova is aimed at the controlled knight, with no distance test in this method.
		HitData data	= new HitData(mFireNovaDamage, this);
		data.HitStrength = EHitStrength.STRONG;
		Attack(MonoSingleton<CombatManager>.Instance.GetControlledKnight(), data);

		ChangeState(CHARACTER_STATE.IDLE);
	}

	private IEnumerator Stunned()
	{
		yield return new WaitForSeconds(mJestroData.FireNovaFailedStunTime);
		RemoveIcon(EFX.STUNNED_FX, "CombatSpecific");
		mAnimator.SetBool("Stunned", false);
		ChangeState(CHARACTER_STATE.IDLE);
	}

	protected virtual void OnEnterSummonClones()
	{
		// Random.Range with int arguments excludes the upper bound, so ClonePose is 0, 1 or 2.
		mAnimator.SetInteger("ClonePose", UnityEngine.Random.Range(0, 3));
		mAnimator.SetTrigger("Clone");
	}

	public void OnClonePose()
	{
		SpawnClones();
		MonoSingleton<AudioManager>.Instance.PlaySound("Jestro_SplitPersonality_SFX", transform.position, null, 1.0f);
		// Returns to idle one second after the clones are set up, firing CloneOut.
		StartCoroutine(WaitAndGoIdle(1.0f));
	}

	private IEnumerator WaitAndGoIdle(float aWaitTime)
	{
        yield return new WaitForSeconds(aWaitTime);
		mAnimator.SetTrigger("CloneOut");
		ChangeState(CHARACTER_STATE.IDLE);
	}

	private void SpawnClones()
	{
		// Builds four points at radius 5 around the boss, starting at angle 1.5π and stepping by
		// -π/2. Sin and cos give the offsets x-5, z-5, x+5 and z+5 in that order. Each point is
		// moved to the closest valid arena spot for this collider.
		float		radius		= 5.0f;
		float		angle		= (float)Math.PI * 1.5f;
		List<Vector3> posList	= new List<Vector3>();
		for (int i = 0; i < 4; i++)
		{
			Vector3 pos		= transform.position;
			pos.x			= transform.position.x + Mathf.Sin(angle) * radius;
			pos.z			= transform.position.z + Mathf.Cos(angle) * radius;

			pos				= MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(GetComponent<Collider>(), pos);

			posList.Add(pos);

	        angle -= (float)Math.PI * 0.5f;
		}

		Vector3 fxstartPos	= transform.position;
		// The FX sits just above the ground instead of at the boss's height.
		fxstartPos.y		= 0.1f;
		m_CloneFX = MonoSingleton<FXManager>.Instance.PlayFX(mJestroData.m_CloneFX, fxstartPos, Vector3.forward, 0).GetComponent<JestroCloneFX>();
		m_CloneFX.Init(posList, this);
	}

	public void SpawnCloneAt(Vector3 aSpawnPos)
	{
		float vanishTimer	= 0.0f;
		int hitToVanish		= 0;
		float shootCooldown	= 0.0f;

		// Phase 2 uses Phase2Data; any other phase falls to Phase3Data.
		if(mCurrentPhase is JestroPhase2)
		{
			vanishTimer		= mJestroData.Phase2Data.CloneProjectileSpeed;
			hitToVanish		= mJestroData.Phase2Data.CloneHitToVanish;
			shootCooldown	= mJestroData.Phase2Data.CloneShootCooldown;
		}
		else
		{
			vanishTimer		= mJestroData.Phase3Data.CloneProjectileSpeed;
			hitToVanish		= mJestroData.Phase3Data.CloneHitToVanish;
			shootCooldown	= mJestroData.Phase3Data.CloneShootCooldown;
		}

		// Caps live clones at four; any further spawn request is ignored.
		if(mCloneList.Count < 4)
		{
			JestroClone clone = MonoSingleton<EnemySpawnManager>.Instance.CreateEnemy(EEnemy.JESTRO_CLONE, aSpawnPos) as JestroClone;
			clone.Init(shootCooldown, hitToVanish, mCloneDamage, vanishTimer, mJestroData.m_ProjectileRange);
			// This subscription is what removes the clone from mCloneList when the clone is
			// disabled.
			clone.OnDisabled += OnCloneDisabled;
			mCloneList.Add(clone);
		}
	}

	public void OnCloneDisabled(GameObject aClone)
	{
		JestroClone clone = aClone.GetComponent<JestroClone>();
		// Unsubscribing means a later disable of the same object won't call this handler again.
		clone.OnDisabled -= OnCloneDisabled;
		mCloneList.Remove(clone);
	}

	protected virtual void OnEnterSummonEnemies()
	{
		// With 11 or more enemies already in combat, the summon is skipped and the boss goes
		// straight back to idle.
		if(MonoSingleton<CombatManager>.Instance.GetEnemyList().Count >= 11)
		{
			ChangeState(CHARACTER_STATE.IDLE);
			return;
		}
		mAnimator.SetTrigger("SummonPortal");
	}

	protected virtual void OnEnterCastSlowZone()
	{
		mAnimator.SetTrigger("SummonSlowZone");
	}

	public void OnSummonSlowZone()
	{
		LookAtTarget();
		MonoSingleton<AudioManager>.Instance.PlaySound("Jestro_SummonVortex_SFX", transform.position, null, 1.0f);

		Vector3 spawnPos	= transform.position;
		spawnPos.y			= 0.1f;

		// The vortex FX lasts Phase3Data.VortexDuration. Its spawner is set up from the boss
		// position toward the knight's position at cast time.
		PlayingFX fx		= MonoSingleton<FXManager>.Instance.PlayFX(mJestroData.m_SlowVortex, spawnPos, Vector3.forward, mJestroData.Phase3Data.VortexDuration);

		m_SlowZoneFX	= fx.GetComponent<JestroSlowZoneSpawner>();
		m_SlowZoneFX.Init(transform.position, MonoSingleton<CombatManager>.Instance.GetControlledKnight().transform.position, mJestroData.Phase3Data, mVortexDamage);
	}

	public void OnSlowZoneCastDone()
	{
		ChangeState(CHARACTER_STATE.IDLE);
	}

	public virtual void OnSummon()
	{
		m_BookGlowFX = MonoSingleton<FXManager>.Instance.PlayFX(mJestroData.m_BookGlowFX, m_VisualReference.ProjectileTransform.position, Vector3.forward, 2, "CombatSpecific");
		// The current phase decides what is summoned at the book position, so mCurrentPhase must
		// be set by this point.
		mCurrentPhase.SummonEnemies(m_VisualReference.ProjectileTransform.position);
	}

	public virtual void OnSummonDone()
	{
		ChangeState(CHARACTER_STATE.IDLE);
	}

	private PlayingFX CreateProjectile(RData aData)
	{
		Transform spawnTransform	= m_VisualReference.ProjectileTransform;
		Vector3 projectileSpawnPos	= spawnTransform.position;
		PlayingFX project			= MonoSingleton<FXManager>.Instance.PlayFX(aData, projectileSpawnPos, Vector3.zero, 0f, "CombatSpecific");
		// Parenting makes a held projectile follow the projectile transform. OnThrowProjectile
		// unparents it on release.
		project.transform.parent	= m_VisualReference.ProjectileTransform;
		return project;
	}

	protected virtual void OnEnterThrowFire()
	{
		LookAtTarget();

		float distance = Vector3.Distance(transform.position, m_Target.transform.position);

		// When the target is out of range, the state machine is set straight to MOVE and no
		// projectile is made. OnUpdateMoving brings the boss back to idle once in range.
		if(distance > mJestroData.m_ProjectileRange)
		{
			mStateMachine.SetState(CHARACTER_STATE.MOVE);
			return;
		}

		m_FireBall	= CreateProjectile(mJestroData.m_FlameProjectileFX).GetComponent<JestroFireProjectile>();
		m_FireBall.Init(true, mFireProjectileDamage, mFireProjectileBurnDamageTick, mJestroData.Phase1Data.FireProjectileBurnDuration, mJestroData.Phase1Data.FireProjectileBurnFrequency, this);
		mAnimator.SetTrigger("ShootProjectile");
	}

	private void OnExitThrowFire()
	{
		if(m_FireBall != null)
		{
			// Only an unreleased fireball is killed here. A fireball already shot keeps flying and
			// the reference is kept.
			if(m_FireBall.HasBeenShot == false)
			{
				m_FireBall.Kill();
				m_FireBall = null;
			}
		}
	}

	protected virtual void OnEnterLifeLeech()
	{
		LookAtTarget();

		float distance = Vector3.Distance(transform.position, m_Target.transform.position);

		if(distance > mJestroData.m_ProjectileRange)
		{
			mStateMachine.SetState(CHARACTER_STATE.MOVE);
			return;
		}

		m_DarkEnergyBall = CreateProjectile(FXToRDataMapper.Value[EFX.JESTRO_PROJECTILE]).GetComponent<JestroLifeLeechProjectile>();
		m_DarkEnergyBall.Init(this, mDarkEnergyBallDamage);
		mAnimator.SetTrigger("ShootProjectile");
	}

	private void OnExitLifeLeech()
	{
		if(m_DarkEnergyBall != null)
		{
			if(m_DarkEnergyBall.HasBeenShot == false)
			{
				m_DarkEnergyBall.Kill();
				m_DarkEnergyBall = null;
			}
		}
	}

	private void OnUpdateProjectileLaunch()
	{
		// Aim follows the target for the first two seconds of the state and then freezes, so a
		// late release uses the last aimed direction. Y is zeroed to keep the shot level.
		if(mStateMachine.StateTimer < 2.0f)
		{
			LookAtTarget();
			m_ProjectileDirection	= VisualTransform.forward;
			m_ProjectileDirection.y = 0.0f;
		}
	}

	public virtual void OnThrowProjectile()
	{
		if(mStateMachine.CompareState(JESTRO_STATE.THROW_LIFE_LEECH))
		{
			MonoSingleton<AudioManager>.Instance.PlaySound("Jestro_DarkEnergyBall_SFX", transform.position, null, 1.0f);
			// Life-leech speed comes from Phase2Data in phase 2 and from Phase3Data otherwise. The
			// fireball below always uses Phase1Data.
			if(mCurrentPhase is JestroPhase2)
			{
				m_DarkEnergyBall.Shoot(m_ProjectileDirection, mJestroData.Phase2Data.LifeLeechProjectileSpeed);
			}
			else
			{
				m_DarkEnergyBall.Shoot(m_ProjectileDirection, mJestroData.Phase3Data.LifeLeechProjectileSpeed);
			}
			m_DarkEnergyBall.transform.parent = null;
		}
		else if(mStateMachine.CompareState(JESTRO_STATE.THROW_FIRE))
		{
			MonoSingleton<AudioManager>.Instance.PlaySound("Jestro_Fireball_SFX", transform.position, null, 1.0f);
			m_FireBall.Shoot(m_ProjectileDirection, mJestroData.Phase1Data.FireProjectileSpeed);
			m_FireBall.transform.parent = null;
		}
	}

	protected virtual bool UpdatePhase()
	{
		// The float cast makes the ratio a floating-point division. Example with MaxHP 1000: at
		// mHP 800 (0.8) phase 1 becomes phase 2, and at mHP 500 (0.5) phase 2 becomes phase 3. A
		// call moves at most one step, so a big hit during phase 1 reaches phase 3 only on a later
		// idle check.
		if((mHP / (float)MaxHP) <= 0.8f && mCurrentPhase is JestroPhase1)
		{

			MonoSingleton<GameAudioManager>.Instance.PlayVO("JestroRandomQuote", VOType.SecondaryQueued);
			MonoSingleton<GameAudioManager>.Instance.PlayKnightRandomQuote(EKnightType.None);
			mCurrentPhase.Destroy();
			mCurrentPhase = new JestroPhase2();
			mCurrentPhase.Init(this);
			ChangeState(JESTRO_STATE.CHANGE_PHASE);
			SwitchPhase();
			// Returning true tells OnUpdateIdle to skip the flee check this frame.
			return true;
		}
		else if((mHP / (float)MaxHP) <= 0.5f && mCurrentPhase is JestroPhase2)
		{
			MonoSingleton<GameAudioManager>.Instance.PlayVO("JestroRandomQuote", VOType.SecondaryQueued);
			MonoSingleton<GameAudioManager>.Instance.PlayKnightRandomQuote(EKnightType.None);
			mCurrentPhase.Destroy();
			mCurrentPhase = new JestroPhase3();
			mCurrentPhase.Init(this);
			ChangeState(JESTRO_STATE.CHANGE_PHASE);
			SwitchPhase();
			return true;
		}

		return false;
	}

	public virtual void OnThrowProjectileDone()
	{
		ChangeState(CHARACTER_STATE.IDLE);
	}

	protected override void OnEnterIdle()
	{
		if(EnterIdle != null)
		{
			EnterIdle();
		}
		base.OnEnterIdle();
	}

	public virtual void SetState(Enum aState)
	{
		// Public wrapper that lets other objects drive this boss through ChangeState.
		ChangeState(aState);
	}

	protected override void InitEnemyStats()
	{
		base.InitEnemyStats();

		// Damage values are read from the enemy stats by key and handed to projectiles, clones and
		// the vortex when those are created.
		mFireNovaDamage					= GetEnemyStat("Fire_Nova_Damage");
		mFireProjectileDamage			= GetEnemyStat("Fireball_Damage");
		mFireProjectileBurnDamageTick	= GetEnemyStat("Fireball_Burning_Damage_Tick");
		mDarkEnergyBallDamage			= GetEnemyStat("Dark_Energy_Ball_Damage");
		mCloneDamage					= GetEnemyStat("Jestro_Clones_Damage");
		mVortexDamage					= GetEnemyStat("Vortex_Darkness_Damage");
	}

	public override void GoKO() 
	{
		// Only the onboarding outro cutscene gets the delay, and only while m_NeedDelayOutro is
		// still true. Any other outro cutscene KOs at once.
		if((m_NeedDelayOutro == false && GetEnemyData().m_OutroCutscene == ECutscene.Jestro_OnBoarding_Outro)
			|| (GetEnemyData().m_OutroCutscene != ECutscene.Jestro_OnBoarding_Outro))
		{
			base.GoKO();
			m_StateMustBeStun = false;
			MonoSingleton<CombatManager>.Instance.CombatHUD.PowerHUD.SetPowerButtonsLocked(false);
		}
		else
		{
			// The power buttons stay locked and the boss is held in idle until DelayGoKO calls
			// GoKO again 1.5 s later.
			m_StateMustBeStun = true;
			MonoSingleton<CombatManager>.Instance.CombatHUD.PowerHUD.SetPowerButtonsLocked(true);
			StartCoroutine(DelayGoKO());
		}
	}

	/// <summary>
	/// Shows the stun for 1.5 s, then clears the delay flag so the repeated GoKO takes the base
	/// path and unlocks the buttons.
	/// </summary>
	private IEnumerator DelayGoKO() 
	{
		AddIcon(EFX.STUNNED_FX, "CombatSpecific");
		mAnimator.SetBool("Stunned", true);
		yield return new WaitForSeconds(1.5f);
		m_NeedDelayOutro = false;

		GoKO();
	}

	/// <summary>
	/// Tears down what this boss started: its projectiles, pooled FX, the slow zone and clone FX,
	/// and the clone list. Last, it calls GoKO on every other enemy in the combat list.
	/// </summary>
	protected override void CancelAttackForCutscene()
	{
		if(m_DarkEnergyBall != null)
		{
			m_DarkEnergyBall.Kill();
			m_DarkEnergyBall = null;
		}
		if(m_FireBall != null)
		{
			m_FireBall.Kill();
			m_FireBall = null;
		}
		if(m_TeleportSmokeStartFX != null)
		{
			m_TeleportSmokeStartFX.AddToPool();
			m_TeleportSmokeStartFX		= null;
		}
		if(m_TeleportSmokeEndFX != null)
		{
			m_TeleportSmokeEndFX.AddToPool();
			m_TeleportSmokeEndFX		= null;
		}
		if(m_HitGroundImpactFX != null)
		{
			m_HitGroundImpactFX.AddToPool();
			m_HitGroundImpactFX			= null;
		}
		if(m_ChargingNovaFX != null)
		{
			m_ChargingNovaFX.AddToPool();
			m_ChargingNovaFX			= null;
		}
		if(m_NovaFX != null)
		{
			m_NovaFX.AddToPool();
			m_NovaFX					= null;
		}
		if(m_BookGlowFX != null)
		{
			m_BookGlowFX.AddToPool();
			m_BookGlowFX				= null;
		}
		if(m_SlowZoneFX != null)
		{
			m_SlowZoneFX.Kill();
			m_SlowZoneFX				= null;
		}

		if(m_CloneFX != null)
		{
			m_CloneFX.Kill();
			m_CloneFX					= null;
		}
		if(mCloneList.Count > 0)
		{
			// Handlers are removed before the clear, so later clone disables don't call
			// OnCloneDisabled against the emptied list.
			for (int i = 0; i < mCloneList.Count; i++) 
			{
				mCloneList[i].OnDisabled	-= OnCloneDisabled;
			}
			mCloneList.Clear();
		}

		for (int i = 0; i < MonoSingleton<CombatManager>.Instance.GetEnemyList().Count; i++) 
		{
			if(MonoSingleton<CombatManager>.Instance.GetEnemyList()[i] != this)
			{
				MonoSingleton<CombatManager>.Instance.GetEnemyList()[i].GoKO();
			}
		}
	}
}
