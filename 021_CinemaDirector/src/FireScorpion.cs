/*
 * AI for a rotating enemy with three attacks chosen in Idle. Idle picks the fire beam when its
 * countdown runs out, then the tail bomb when its countdown runs out and the target is closer than
 * 15 units. Next comes the claws when the target is within 6 units and faced within 5 degrees, and
 * otherwise Move. Move falls back to Idle on arrival or as soon as any attack is available. The
 * beam goes PREPARE_BEAM, then OnBeamFired, then LAUNCH_BEAM, where it turns and deals tick damage
 * for 5 s. RECOVER_FROM_BEAM follows for 3 s before Idle. The tail bomb spawns a pooled TailBomb
 * aimed at 70% of the way to the target.
 */
using BelmeZa;
using UnityEngine;

public class FireScorpion : RotatingEnemy
{
	public enum FIRE_SCORPION_STATE
	{
		PREPARE_BEAM = 10,
		LAUNCH_BEAM,
		RECOVER_FROM_BEAM,
		THROW_BOMB,
		CLAWS_ATTACK
	}

	private FireScorpionData mData;
	private int m_TailBombDamage;
	private int m_BeamDamage;
	private float m_BeamCountdown;
	private float m_TailBombCountdown;
	private float m_CurrentBeamTimer;
	private float m_BeamDoTCooldown;
	private PlayingFX m_BeamFX;
	private PlayingFX m_TailBombFX;

	private const float TAIL_BOMB_RANGE = 15f;
	private const float	MELEE_RANGE = 6f;
	private const float BEAM_DURATION = 5f;
	private const float BEAM_RECOVERY_DURATION = 3f;
	private const float ANGLE_DELTA_TO_FACE = 5f;
	/// <summary>
	/// Length of the beam's damage raycast.
	/// </summary>
	private const float BEAM_DISTANCE = 12f;

	protected override void InitStateMachine() 
	{
		mStateMachine.AddState(FIRE_SCORPION_STATE.PREPARE_BEAM, StateMachineGame.TypeActionState.OnEnter, OnEnterPrepareBeam);
		mStateMachine.AddState(FIRE_SCORPION_STATE.LAUNCH_BEAM, StateMachineGame.TypeActionState.Update, OnUpdateLaunchBeam);
		mStateMachine.AddState(FIRE_SCORPION_STATE.LAUNCH_BEAM, StateMachineGame.TypeActionState.OnExit, OnExitLaunchBeam);
		mStateMachine.AddState(FIRE_SCORPION_STATE.RECOVER_FROM_BEAM, StateMachineGame.TypeActionState.Update, OnUpdateRecoverFromBeam);

		mStateMachine.AddState(FIRE_SCORPION_STATE.THROW_BOMB, StateMachineGame.TypeActionState.OnEnter, OnEnterThrowBomb);

		mStateMachine.AddState(FIRE_SCORPION_STATE.CLAWS_ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterClawsAttack);
		mStateMachine.AddState(FIRE_SCORPION_STATE.CLAWS_ATTACK, StateMachineGame.TypeActionState.Update, OnUpdateClawsAttack);

		base.InitStateMachine();
	}

	public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
	{
		base.SetupEnemy (aEnemyToSpawn, aVortexSpawning);

		mData = GetData() as FireScorpionData;
		m_BeamCountdown = mData.m_FireBeamCooldown;
		m_TailBombCountdown = mData.m_BombCooldown;
		m_MoveEpsilonSqr = 20f;
	}

	/// <summary>
	/// Both countdowns keep falling below zero until OnUpdateIdle picks the attack and resets them.
	/// </summary>
	protected override void UpdateCooldowns() {
		m_BeamCountdown -= Time.deltaTime;
		m_TailBombCountdown -= Time.deltaTime;
		base.UpdateCooldowns();
	}

	protected override void OnUpdateIdle() 
	{
		base.OnUpdateIdle();

		if (m_Target == null) {
			return;
		}
		
		float lTargetDistance = Vector3.Distance(transform.position, m_Target.transform.position);

		// The checks run in priority order: beam, then bomb, then claws. Countdowns reset when the
		// attack is chosen, so with the 20 s default the beam's own 5 s plus 3 s recovery count
		// toward the next beam.
		if (m_BeamCountdown <= 0) {
			ChangeState(FIRE_SCORPION_STATE.PREPARE_BEAM);
			m_BeamCountdown = mData.m_FireBeamCooldown;
		}
		else if (BombCanBeLaunched()) {
			ChangeState(FIRE_SCORPION_STATE.THROW_BOMB);
			m_TailBombCountdown = mData.m_BombCooldown;
		}
		else if (lTargetDistance <= MELEE_RANGE && IsFacingTarget()) {
			ChangeState(FIRE_SCORPION_STATE.CLAWS_ATTACK);
		}
		else {
			ChangeState(CHARACTER_STATE.MOVE);
		}
	}

	private bool IsFacingTarget() {
		Vector3 lVectToTarget = m_Target.transform.position - transform.position;
		// Heights are flattened so only the horizontal angle counts toward the 5-degree limit.
		lVectToTarget.y = 0;
		Vector3 lVectForward = VisualTransform.forward;
		lVectForward.y = 0;

		bool lIsFacingTarget = Vector3.Angle(lVectForward, lVectToTarget) <= ANGLE_DELTA_TO_FACE;
		return lIsFacingTarget;
	}

	protected override void OnUpdateMoving() 
	{
		base.OnUpdateMoving();

		float lTargetDistance = 0f;

		// An explicit move destination takes precedence over the target, and a true result from
		// MoveTowards returns to Idle.
		if (HasMoveDest)
		{
			if (MoveTowards(MoveDestination, false, false))
			{
				ChangeState(CHARACTER_STATE.IDLE);
				return;
			}
		}
		else if (m_Target != null && MoveTowards(m_Target.transform.position, false, false)) 
		{
			ChangeState(CHARACTER_STATE.IDLE);
			return;
		}

		if (m_Target != null)
		{
			lTargetDistance = Vector3.Distance(transform.position, m_Target.transform.position);

			// Leaving Move as soon as any attack condition holds lets OnUpdateIdle choose that
			// attack on its next update.
			if (lTargetDistance <= MELEE_RANGE ||
				m_BeamCountdown <= 0 ||
				BombCanBeLaunched()) {
				ChangeState(CHARACTER_STATE.IDLE);
			}
		}
	}

	protected override void OnEnterKO() 
	{
		// A KO in the middle of the beam returns the beam effect to its pool.
		if (m_BeamFX) {
			m_BeamFX.AddToPool();
			m_BeamFX = null;
		}

		base.OnEnterKO();
	}

	// Sync with animation
	protected virtual void OnClawsAttackSnap()
	{
		// Assumes the visual reference is a FireScorpionVisualReference; another type would make
		// this cast null.
		CollisionSampler lColSrc = (VisualReference as FireScorpionVisualReference).ClawCollisionSampler;
		MeleeHit(lColSrc, Damage, false);
		MonoSingleton<FXManager>.Instance.PlayFX(mData.m_AttackImpact, (VisualReference as FireScorpionVisualReference).Claws.gameObject.transform.position, Vector3.zero, 2f);
	}

	protected void OnEnterClawsAttack() 
	{
		mAnimator.SetTrigger("ClawsAttack");
		BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_Attack_SFX", transform);
	}

	protected void OnUpdateClawsAttack() 
	{
	}

	protected void OnEnterThrowBomb() 
	{
		mAnimator.SetTrigger("TailBombAttack");
		BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_SpecialAttack_SFX", transform);
	}
	
	private void OnThrowBomb()
	{
		LookAtTarget();
		// The bomb starts at the tail's position and is aimed from the scorpion's own position:
		// with a target 10 units away it lands about 7 units out.
		m_TailBombFX = MonoSingleton<FXManager>.Instance.PlayFX(mData.m_TailBombBall, (VisualReference as FireScorpionVisualReference).TailBomb.transform.position, Vector3.zero, 0f);
		TailBomb lTailBomb = m_TailBombFX.GetComponent<TailBomb>();
		// Dereferences m_Target, so a target must still be set when this runs.
		lTailBomb.Shoot(transform.position + (m_Target.transform.position-transform.position)*0.7f, m_TailBombDamage, this, mData);
	}

	protected void OnEnterPrepareBeam()
	{
		mAnimator.SetTrigger("BeamAttack");
		BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_SpecialAttack_01_SFX", transform);
		Vector3 lFXPos = (VisualReference as FireScorpionVisualReference).Eye.transform.position;
		MonoSingleton<FXManager>.Instance.PlayFX(mData.m_FireBeamCharge, lFXPos, transform.forward, 2f);
	}

	// Sync with Animation
	private void OnBeamFired() 
	{
		// Zeroing the damage cooldown makes the first LAUNCH_BEAM update apply damage at once.
		m_CurrentBeamTimer = 0;
		m_BeamDoTCooldown = 0f;

		Vector3 lFXPos = (VisualReference as FireScorpionVisualReference).Eye.transform.position;
		m_BeamFX = MonoSingleton<FXManager>.Instance.PlayFX(mData.m_FireBeam, lFXPos, transform.forward, 0);
		ChangeState(FIRE_SCORPION_STATE.LAUNCH_BEAM);
	}

	protected void OnUpdateLaunchBeam() 
	{
		RotateTowardsTarget();

		// Beam Alignement.
		Transform lEyeTr = (VisualReference as FireScorpionVisualReference).Eye.transform;
		m_BeamFX.transform.position = lEyeTr.position;
		// The vertical part of the eye's direction is dropped so the beam stays horizontal.
		m_BeamFX.transform.forward = new Vector3(lEyeTr.forward.x, 0, lEyeTr.forward.z);

		m_BeamDoTCooldown -= Time.deltaTime;

		// When the ray hits nothing the cooldown is not reset, so the raycast repeats every frame
		// until it finds a target.
		if (m_BeamDoTCooldown <= 0f) {
			ApplyBeamDamages();
		}

		m_CurrentBeamTimer += Time.deltaTime;

		// The timer is zeroed because RECOVER_FROM_BEAM reuses it to time its 3 seconds.
		if (m_CurrentBeamTimer > BEAM_DURATION) {
			mAnimator.SetTrigger("StopBeamAttack");
			ChangeState(FIRE_SCORPION_STATE.RECOVER_FROM_BEAM);
			m_CurrentBeamTimer = 0f;
		}
	}

	protected void OnExitLaunchBeam() 
	{
		// The effect is only pooled and released while still active; otherwise the reference is
		// kept.
		if (m_BeamFX && m_BeamFX.gameObject.activeSelf) {
			m_BeamFX.AddToPool();
			m_BeamFX = null;
		}
	}

	private void ApplyBeamDamages() {
		// DoT
		Ray lRay = new Ray(m_BeamFX.transform.position, m_BeamFX.transform.forward * 10f);
		RaycastHit[] hits;
		// Only the player layer is hit; the ray stops at BEAM_DISTANCE, as the direction length
		// does not matter.
		hits = Physics.RaycastAll(lRay, BEAM_DISTANCE, (int)LayerMaskConstants.KNIGHT);

		HitData lHitData = new HitData(m_BeamDamage, this, null);
		lHitData.HitStrength = EHitStrength.MEDIUM;

		for (int i = 0; i < hits.Length; ++i) {
			// The damage interval restarts only when something is hit, with the 0.2 s default
			// giving five ticks per second.
			m_BeamDoTCooldown = mData.m_BeamDmgInterval;
			
			RaycastHit hit = hits[i];
			HitableObject hitObject = hit.collider.GetComponent<HitableObject>();
			
			if (hitObject != null) {
				hitObject.ReceiveHit(lHitData);
			}
		}
	}

	private void RotateTowardsTarget() 
	{
		if (m_Target != null) {
			// Uses the full 3D direction, so height differences also tilt the visual transform.
			Quaternion lNewRotation = Quaternion.LookRotation((m_Target.transform.position - transform.position).normalized);
			// Slerp by deltaTime times speed eases the turn: at 60 fps with 2.5 it covers about 4%
			// of the remaining angle each frame.
			VisualTransform.transform.rotation = Quaternion.Slerp(VisualTransform.transform.rotation, lNewRotation, Time.deltaTime * mData.m_BeamAngularSpeed);
		}
	}

	protected void OnUpdateRecoverFromBeam() 
	{
		m_CurrentBeamTimer += Time.deltaTime;

		if (m_CurrentBeamTimer > BEAM_RECOVERY_DURATION) {
			ChangeState(CHARACTER_STATE.IDLE);
		}
	}

	private bool BombCanBeLaunched() {
		// A target must be set, since the distance check dereferences it; the range test is
		// strict, so exactly 15 units is too far.
		if (m_TailBombCountdown > 0) {
			return false;
		}

		float lTargetDist = Vector3.Distance(transform.position, m_Target.transform.position);

		return (lTargetDist < TAIL_BOMB_RANGE);
	}

	/// <summary>
	/// Overridden with no body, so the inherited cancel behaviour is not run.
	/// </summary>
	protected override void CancelAttackForCutscene ()
	{
	}

	#region implemented abstract methods
	
	protected override void InitEnemyStats ()
	{
		base.InitEnemyStats ();
		m_TailBombDamage =  GetEnemyStat("Tail_Bomb");
		m_BeamDamage = GetEnemyStat("Fire_Beam");
	}
	
	/// <summary>
	/// Gives the RotatingEnemy base the scorpion's data, which derives from RotatingEnemyData.
	/// </summary>
	protected override RotatingEnemyData RotatingEnemyData {
		get {
			return mData;
		}
	}
	
	#endregion
}
