/*
 * Runs a boss enemy that cycles through three special attacks: a dash that throws spiders, six
 * corruption rays that end in explosions, and a webfall projectile behind a wall FX. It also
 * swings in melee whenever the target is within range. Idle and move updates count down a private
 * timer, and when it goes negative the state in m_NextAttackIndex starts. Each attack's OnEnter
 * then picks the next attack and its wait, which gives the order DASH, CORRUPTION, WEBFALL, DASH.
 * Hits, FX and launches happen in animation event methods, while the Update handlers only trigger
 * animations and time the endings; GoKO fades any wall or ray FX still alive.
 */
using System;
using BelmeZa;

using UnityEngine;
public class TechCritter : EnemyController
{
	/// <summary>
	/// Numbered from 10 and registered in the same state machine as the base character states,
	/// since ChangeState is given both kinds.
	/// </summary>
	public enum TECH_CRITTER_STATE
	{
		DASH = 10,

		CORRUPTION,

		WEBFALL,

		MELEE_ATTACK,
	}

	private TechCritterData m_Data;

	/// <summary>
	/// The attack started when the timer runs out; it starts at DASH and is moved on by each
	/// special attack's OnEnter.
	/// </summary>
	private TECH_CRITTER_STATE m_NextAttackIndex = TECH_CRITTER_STATE.DASH;

	/// <summary>
	/// Private and only decremented in the idle, move and melee updates, so a special attack's wait
	/// only runs outside the special attack states. It starts at 0, so the first idle or move frame
	/// with a target drives it negative and launches the dash.
	/// </summary>
	private float m_TimerBetweenAttack;

	private TechCritterVisualReference m_VisualReference;

	private PlayingFX m_AuraFX;

	private PlayingFX m_DashWallFX;

	private PlayingFX m_WebfallWallFX;

	private const string MELEE_ATTACK = "MeleeAttack";

	/// <summary>
	/// Spiders left in the current dash; the launch animation event lowers it, not the dash timer.
	/// </summary>
	private int m_NbSpiderRemaining;

	private float m_TimerBetweenSpidersLaunched;

	public HitData m_SpiderHitData;

	private const string DASH_IN = "DashIn";

	private const string DASH_LAUNCH = "DashLaunch";

	private const string DASH_OUT = "DashOut";

	/// <summary>
	/// One-shot guard so the out animation and ray explosions fire once per state entry, although
	/// StateTimer stays above the threshold on later frames.
	/// </summary>
	private bool m_CorruptionOutStarted;

	private HitData m_CorrutionRayHitData;

	private HitData m_CorrutionExplosionHitData;

	private const string CORRUPTION_IN = "CorruptionIn";

	private const string CORRUPTION_OUT = "CorruptionOut";

	private const int NB_CORRUPTION_RAYS = 6;

	/// <summary>
	/// One slot per ray, null when that ray is not active; CorruptionDoneAnimEvent fills the slots
	/// and the corruption ending or GoKO empties them.
	/// </summary>
	private PlayingFX[] m_CorrutionRayFX = new PlayingFX[NB_CORRUPTION_RAYS];

	private bool m_WebfallOutStarted;

	private HitData m_WebfallHitData;

	private const string WEBFALL_IN = "WebfallIn";

	private const string WEBFALL_OUT = "WebfallOut";

	/// <summary>
	/// Leaves rotation around Y free; it is restored when leaving dash, corruption and webfall, two
	/// of which freeze everything on entry.
	/// </summary>
	private const RigidbodyConstraints DEFAULT_ROTATION_CONSTRAINS = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;

	/// <summary>
	/// Each special attack gets enter, update and exit handlers; melee has no exit handler, and the
	/// base states are registered after these.
	/// </summary>
	protected override void InitStateMachine()
	{
		mStateMachine.AddState(TECH_CRITTER_STATE.DASH, StateMachineGame.TypeActionState.OnEnter, OnEnterDash);
		mStateMachine.AddState(TECH_CRITTER_STATE.DASH, StateMachineGame.TypeActionState.Update, OnUpdateDash);
		mStateMachine.AddState(TECH_CRITTER_STATE.DASH, StateMachineGame.TypeActionState.OnExit, OnExitDash);

		mStateMachine.AddState(TECH_CRITTER_STATE.CORRUPTION, StateMachineGame.TypeActionState.OnEnter, OnEnterCorruption);
		mStateMachine.AddState(TECH_CRITTER_STATE.CORRUPTION, StateMachineGame.TypeActionState.Update, OnUpdateCorrution);
		mStateMachine.AddState(TECH_CRITTER_STATE.CORRUPTION, StateMachineGame.TypeActionState.OnExit, OnExitCorruption);

		mStateMachine.AddState(TECH_CRITTER_STATE.WEBFALL, StateMachineGame.TypeActionState.OnEnter, OnEnterWebfall);
		mStateMachine.AddState(TECH_CRITTER_STATE.WEBFALL, StateMachineGame.TypeActionState.Update, UpdateWebfall);
		mStateMachine.AddState(TECH_CRITTER_STATE.WEBFALL, StateMachineGame.TypeActionState.OnExit, OnExitWebfall);

		mStateMachine.AddState(TECH_CRITTER_STATE.MELEE_ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterMeleeAttack);
		mStateMachine.AddState(TECH_CRITTER_STATE.MELEE_ATTACK, StateMachineGame.TypeActionState.Update, OnUpdateMeleeAttack);

		base.InitStateMachine();
	}

	public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
	{
		base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

		// GetEnemyData must return a TechCritterData, since m_Data is read right below without a
		// null check.
		m_Data = GetEnemyData() as TechCritterData;
		m_VisualReference = VisualReference as TechCritterVisualReference;
		// Hit data is rebuilt on every setup; the ray and webfall hits carry the receive-hit FX
		// from the data, while the spider and explosion hits do not.
		m_SpiderHitData = new HitData(10, this);
		m_CorrutionRayHitData = new HitData(10, this);
		m_CorrutionRayHitData.HitFX = m_Data.m_FXReceiveHit;
		m_CorrutionRayHitData.FxPoolName = "CombatSpecific";
		m_CorrutionExplosionHitData = new HitData(10, this);
		m_WebfallHitData = new HitData(10, this);
		m_WebfallHitData.HitFX = m_Data.m_FXReceiveHit;
		m_WebfallHitData.FxPoolName = "CombatSpecific";
		mUseHurtState = false;
		DamageDealtModifierEffectData damageDealtModifierEffectData = new DamageDealtModifierEffectData();
		damageDealtModifierEffectData.m_Caster = this;
		damageDealtModifierEffectData.m_Duration = m_Data.m_AuraDamageBuffDuration;
		damageDealtModifierEffectData.DamageMultiplier = m_Data.m_AuraDamageBuffMultiplier;
		damageDealtModifierEffectData.m_StatusClass = typeof(DamageDealtModifier);
		damageDealtModifierEffectData.m_StatusEffectFX = m_Data.m_FXAuraInfection_Buff;
		damageDealtModifierEffectData.m_PoolName = "CombatSpecific";
		// The aura FX carries an EffectZone that hands out the damage-dealt buff. Its statuses are
		// cleared first so the zone holds only this buff, and the FX is then parented to the boss
		// so it follows it.
		m_AuraFX = PlayEnemyFX(m_Data.m_FXAuraInfection, base.transform.position, Vector3.zero, -1f, -1f, "CombatSpecific");
		EffectZone auraZone = m_AuraFX.GetComponent<EffectZone>();
		auraZone.ClearAllStatuses();
		auraZone.AddStatus(damageDealtModifierEffectData);
		m_AuraFX.transform.parent = base.transform;
	}

	public override void GoKO()
	{
		// Walls fade over one second and the fields are nulled, so later null checks in the attack
		// handlers see no wall.
		if ((bool)m_WebfallWallFX)
		{
			m_WebfallWallFX.FadeAndAddToPool(1f);
			m_WebfallWallFX = null;
		}
		if ((bool)m_DashWallFX)
		{
			m_DashWallFX.FadeAndAddToPool(1f);
			m_DashWallFX = null;
		}
		for (int i = 0; i < NB_CORRUPTION_RAYS; i++)
		{
			// Rays are detached from their spawn points before fading, and their damage-over-time
			// status is removed so a fading ray stops hurting.
			if (m_CorrutionRayFX[i] != null)
			{
				m_CorrutionRayFX[i].transform.parent = null;
				m_CorrutionRayFX[i].GetComponent<EffectZone>().ClearAllStatuses();
				m_CorrutionRayFX[i].FadeAndAddToPool(1f);
				m_CorrutionRayFX[i] = null;
			}
		}
		base.GoKO();
	}

	protected override void Update()
	{
		base.Update();
		if (m_AuraFX != null)
		{
			// The aura is a child of the boss but is reset to identity rotation each frame, so it
			// does not turn with the body.
			m_AuraFX.transform.rotation = Quaternion.identity;
		}
	}

	protected override void OnUpdateIdle()
	{
		base.OnUpdateIdle();
		// Without a target the attack timer is frozen and no state change is made.
		if (!(m_Target == null))
		{
			m_TimerBetweenAttack -= Time.deltaTime;
			// If no attack starts, idle switches to MOVE; the move handler ignores the result
			// because it is already moving.
			if (!CheckForAttackConditions())
			{
				ChangeState(CHARACTER_STATE.MOVE);
			}
		}
	}

	protected override void OnUpdateMoving()
	{
		base.OnUpdateMoving();
		if (!(m_Target == null))
		{
			m_TimerBetweenAttack -= Time.deltaTime;
			CheckForAttackConditions();
		}
	}

	private bool CheckForAttackConditions()
	{
		float distanceToTarget = Vector3.Distance(base.transform.position, m_Target.transform.position);
		// Scheduled special attacks win over melee: with the timer at -0.1 and the target inside
		// melee range, the state goes to m_NextAttackIndex, not MELEE_ATTACK.
		if (m_TimerBetweenAttack < 0f)
		{
			ChangeState(m_NextAttackIndex);
			return true;
		}
		// Melee changes neither the timer nor the next attack, so the special cycle resumes where
		// it was.
		if (distanceToTarget <= m_Data.m_MeleeRange)
		{
			ChangeState(TECH_CRITTER_STATE.MELEE_ATTACK);
			return true;
		}
		return false;
	}

	private void OnEnterDash()
	{
		// Queues corruption with its wait and primes the first launch after one full delay. It
		// picks 1 to 3 spiders, because the int Random.Range excludes 4, and FreezeAll pins the
		// body for the dash.
		m_NextAttackIndex = TECH_CRITTER_STATE.CORRUPTION;
		m_TimerBetweenAttack = m_Data.m_CorruptionWaitTime;
		m_TimerBetweenSpidersLaunched = m_Data.m_DelayBetweenSpidersLaunched;
		m_NbSpiderRemaining = UnityEngine.Random.Range(1, 4);
		base.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
		mAnimator.SetTrigger(DASH_IN);
		MonoSingleton<GameAudioManager>.Instance.Play3DSound("TechCritter_Attack_01_SFX", base.transform.position);
	}

	private void OnUpdateDash()
	{
		// Each time the delay elapses it either triggers another launch or, once the launch events
		// have used up all spiders, plays DashOut and goes idle. With 2 spiders and a 1 s delay:
		// launch at 1 s, launch at 2 s, out at 3 s.
		m_TimerBetweenSpidersLaunched -= Time.deltaTime;
		if (m_TimerBetweenSpidersLaunched < 0f)
		{
			if (m_NbSpiderRemaining == 0)
			{
				mAnimator.SetTrigger(DASH_OUT);
				GoIdle();
				return;
			}
			m_TimerBetweenSpidersLaunched = m_Data.m_DelayBetweenSpidersLaunched;
			mAnimator.SetTrigger(DASH_LAUNCH);
		}
	}

	private void OnExitDash()
	{
		base.GetComponent<Rigidbody>().constraints = DEFAULT_ROTATION_CONSTRAINS;
	}

	private void DashFormationDoneAnimEvent()
	{
		// Spawns the dash wall along the visual's forward direction; nothing is spawned once the
		// boss is dead.
		if (!IsDead())
		{
			m_DashWallFX = PlayEnemyFX(m_Data.m_FXDash, base.transform.position, VisualTransform.forward, -1f, -1f, "CombatSpecific");
		}
	}

	private void SpiderLaunchedAnimEvent()
	{
		// This decrement is what lets OnUpdateDash reach zero and end the dash.
		m_NbSpiderRemaining--;
		StickyProjectile spiderProjectile = PlayEnemyFX(m_Data.m_FXSpiderProjectile, m_VisualReference.m_SpiderProjectileStart.position, Vector3.zero, -1f, -1f, "CombatSpecific").gameObject.GetComponent<StickyProjectile>();
		// Aimed at the target's position at throw time; the fear duration is passed to Shoot, and
		// the stick callback below applies the fear itself.
		spiderProjectile.gameObject.transform.forward = m_Target.transform.position - base.transform.position;
		spiderProjectile.Shoot(m_Target.transform.position, m_SpiderHitData, null, null, m_Data.m_FXSpiderExplosion, true, m_Data.m_FearEffectData.m_Duration, "TechCritter_Explode_SFX");
		spiderProjectile.SetStickedCallback(OnSpiderStickedOnKnight);
		MonoSingleton<GameAudioManager>.Instance.Play3DSound("TechCritter_Attack_01_Throw_SFX", base.transform.position);
		// The wall fades after the last spider is thrown rather than at DashOut.
		if (m_NbSpiderRemaining == 0 && m_DashWallFX != null)
		{
			m_DashWallFX.FadeAndAddToPool(1f);
			m_DashWallFX = null;
		}
	}

	private void OnSpiderStickedOnKnight(CharacterController aCharacter)
	{
		// The confuse FX lives for the fear duration and is parented to the overhead anchor so it
		// follows the knight. If AddStatusEffect returns null, only the FX plays.
		Transform confuseFXTransform = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FXConfuseOverHead, aCharacter.VisualReference.OverheadTransform.position, Quaternion.identity.eulerAngles, m_Data.m_FearEffectData.m_Duration, "CombatSpecific", -1f).gameObject.transform;
		confuseFXTransform.SetParent(aCharacter.VisualReference.OverheadTransform);
		FearEffect fearEffect = aCharacter.AddStatusEffect<FearEffect>();
		if (fearEffect != null)
		{
			fearEffect.Init(m_Data.m_FearEffectData);
		}
	}

	private void OnEnterCorruption()
	{
		// Queues webfall and makes the boss immune to crowd control until OnExitCorruption.
		m_NextAttackIndex = TECH_CRITTER_STATE.WEBFALL;
		m_TimerBetweenAttack = m_Data.m_WebfallWaitTime;
		mAnimator.SetTrigger(CORRUPTION_IN);
		m_CorruptionOutStarted = false;
		MonoSingleton<GameAudioManager>.Instance.Play3DSound("TechCritter_Attack_02_SFX", base.transform.position);
		IsImmuneToCrowdControl = true;
	}

	private void OnUpdateCorrution()
	{
		// After CorruptionRayDuration seconds in the state, ends every live ray once: it is
		// detached, faded and loses its damage status, and an explosion is placed beyond its spawn
		// point. Slots whose ray was never spawned are null and skipped.
		if (mStateMachine.StateTimer > m_Data.m_CorruptionRayDuration && !m_CorruptionOutStarted)
		{
			m_CorruptionOutStarted = true;
			mAnimator.SetTrigger(CORRUPTION_OUT);
			for (int i = 0; i < NB_CORRUPTION_RAYS; i++)
			{
				if (!(m_CorrutionRayFX[i] == null))
				{
					m_CorrutionRayFX[i].transform.parent = null;
					m_CorrutionRayFX[i].FadeAndAddToPool(1f);
					Vector3 rayDirection = m_VisualReference.m_RaySpawnPosition[i].position - base.transform.position;
					rayDirection.Normalize();
					// The direction runs from the boss centre through the spawn point; for
					// example, a point 1 unit to the right with range 5 explodes 6 units to the
					// right.
					Vector3 explosionPosition = m_VisualReference.m_RaySpawnPosition[i].position + rayDirection * m_Data.m_CorruptionRayRange;
					PlayEnemyFX(m_Data.m_FXRayExplosion, explosionPosition, Vector3.zero, 2f, -1f, "CombatSpecific");
					CreateExplosion(explosionPosition, m_CorrutionExplosionHitData, m_Data.m_CorruptionExplosionRadius, m_Data.m_CorruptionExplosionKnockback);
					MonoSingleton<GameAudioManager>.Instance.Play3DSound("TechCritter_Explode_SFX", base.transform.position);
					EffectZone rayZone = m_CorrutionRayFX[i].GetComponent<EffectZone>();
					rayZone.ClearAllStatuses();
					m_CorrutionRayFX[i] = null;
				}
			}
		}
	}

	private void OnExitCorruption()
	{
		IsImmuneToCrowdControl = false;
		base.GetComponent<Rigidbody>().constraints = DEFAULT_ROTATION_CONSTRAINS;
	}

	private void CorruptionDoneAnimEvent()
	{
		// Spawns one ray per spawn point with zero local offset and rotation, so the rays turn
		// with the visual. Each ray's zone gets its own damage-over-time status sharing the ray
		// hit data, and m_RaySpawnPosition needs at least six entries.
		for (int i = 0; i < NB_CORRUPTION_RAYS; i++)
		{
			m_CorrutionRayFX[i] = PlayEnemyFX(m_Data.m_FXRayOfCorruption, m_VisualReference.m_RaySpawnPosition[i].position, Vector3.zero, -1f, -1f, "CombatSpecific");
			m_CorrutionRayFX[i].transform.parent = m_VisualReference.m_RaySpawnPosition[i];
			m_CorrutionRayFX[i].transform.localPosition = Vector3.zero;
			m_CorrutionRayFX[i].transform.localRotation = Quaternion.identity;
			DamageOverTimeData statusEffectData = new DamageOverTimeData
			{
				HitFrequency = m_Data.m_CorruptionRayHitFrequency,
				m_HitData = m_CorrutionRayHitData,
				m_StatusClass = typeof(DamageOverTimeEffect)
			};
			EffectZone rayZone = m_CorrutionRayFX[i].GetComponent<EffectZone>();
			rayZone.AddStatus(statusEffectData);
		}
	}

	private void OnEnterWebfall()
	{
		// Closes the cycle by queuing the dash again; the body stays frozen until OnExitWebfall.
		m_NextAttackIndex = TECH_CRITTER_STATE.DASH;
		m_TimerBetweenAttack = m_Data.m_DashWaitTime;
		m_WebfallOutStarted = false;
		mAnimator.SetTrigger(WEBFALL_IN);
		base.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
		MonoSingleton<GameAudioManager>.Instance.Play3DSound("TechCritter_Attack_03_SFX", base.transform.position);
	}

	private void OnWebfallInDoneAnimEvent()
	{
		// When alive, launches the web projectile from the spider point toward the target's
		// current position and raises the wall FX facing the visual's forward direction.
		if (!IsDead())
		{
			PlayingFX projectileFX = PlayEnemyFX(m_Data.m_FXWebfallProjectile, m_VisualReference.m_SpiderProjectileStart.position, base.transform.forward, -1f, -1f, "CombatSpecific");
			WebfallProjectile webfallProjectile = projectileFX.GetComponent<WebfallProjectile>();
			webfallProjectile.Init(this, m_Data.m_WebRadius, m_Data.m_WebStunDuration, m_WebfallHitData, m_Data.m_FXFloorWeb);
			webfallProjectile.Shoot(m_Target.transform.position, base.transform.position, 2f);
			m_WebfallWallFX = PlayEnemyFX(m_Data.m_FXWebfallWall, base.transform.position, VisualTransform.forward, -1f, -1f, "CombatSpecific");
		}
	}

	private void UpdateWebfall()
	{
		// Once the wall duration has passed, plays WebfallOut and fades the wall, a single time
		// per entry.
		if (mStateMachine.StateTimer > m_Data.m_WebfallWallDuration && !m_WebfallOutStarted)
		{
			m_WebfallOutStarted = true;
			mAnimator.SetTrigger(WEBFALL_OUT);
			if (m_WebfallWallFX != null)
			{
				m_WebfallWallFX.FadeAndAddToPool(1f);
				m_WebfallWallFX = null;
			}
		}
	}

	private void OnExitWebfall()
	{
		base.GetComponent<Rigidbody>().constraints = DEFAULT_ROTATION_CONSTRAINS;
	}

	private void OnEnterMeleeAttack()
	{
		mAnimator.SetTrigger(MELEE_ATTACK);
		MonoSingleton<GameAudioManager>.Instance.Play3DSound("TechCritter_Attack_04_SFX", base.transform.position);
	}

	private void OnUpdateMeleeAttack()
	{
		// Keeps the special-attack countdown running during melee while turning toward the target.
		m_TimerBetweenAttack -= Time.deltaTime;
		RotateTowardsTarget();
	}

	private void RotateTowardsTarget()
	{
		if (!(m_Target == null))
		{
			// Slerp with t = deltaTime turns the visual a fraction of the remaining angle each
			// frame, about 1.7% at 60 fps; only the visual transform turns, not the rigidbody.
			Quaternion targetRotation = Quaternion.LookRotation((m_Target.transform.position - base.transform.position).normalized);
			VisualTransform.transform.rotation = Quaternion.Slerp(VisualTransform.transform.rotation, targetRotation, Time.deltaTime);
		}
	}

	private void MeleeAttackAnimEvent()
	{
		// The hit shape comes from the visual reference sampler, and the damage is the character's
		// Damage value rather than any hit data built in setup.
		MeleeHit(m_VisualReference.m_MeleeColisionSample, Damage, false, m_Data.m_FXReceiveHit);
	}

	protected override void CancelAttackForCutscene()
	{
	}

	/// <summary>
	/// Hits only knights on the LayerMaskConstants.KNIGHT mask inside the radius and pushes them directly away from
	/// the boss, not from the explosion point.
	/// </summary>
	private void CreateExplosion(Vector3 aPosition, HitData aHitData, float aRadius, float aKnockback)
	{
		Collider[] hitColliders = Physics.OverlapSphere(aPosition, aRadius, (int)LayerMaskConstants.KNIGHT);
		for (int i = 0; i < hitColliders.Length; i++)
		{
			// Colliders on the knight layer that have no KnightController are ignored.
			KnightController knight = hitColliders[i].GetComponent<KnightController>();
			if (!(knight != null))
			{
				continue;
			}
			knight.ReceiveHit(aHitData);
			Vector3 knockbackDirection = knight.transform.position - base.transform.position;
			knight.KnockBack(knockbackDirection.normalized, aKnockback);
		}
	}
}
