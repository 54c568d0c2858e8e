/*
 * An exploding goblin that adds a melee attack state to the inherited state machine. Idle and Move
 * both count down the attack cooldown. They switch to MELEE_ATTACK while the collision sampler
 * touches the target, and otherwise Move walks toward it. The attack state fires the animator
 * trigger once the cooldown is spent and rolls a new one. OnMeleeHit applies the hit, and
 * MeleeAttackDone returns to Idle unless the goblin is crowd-controlled or KO. A fire effect is
 * attached when spawning ends and pooled again on KO.
 */
using UnityEngine;
using BelmeZa;

public class FieryGoblin : ExplodingGloblin {

	public enum FIERY_GOBLIN_STATE {
		MELEE_ATTACK = 10,
	}

	private FieryGoblinData mData;
	private FieryGoblinVisualReference m_VisualRef;
	private float mAttackCD = 0f;
	private bool mAttackTriggered = false;
	/// <summary>
	/// Filled from the "Explosion_Damage" stat in InitEnemyStats and handed to SetupExplosion in
	/// SetupEnemy.
	/// </summary>
	private int mExplosionDamage = 0;
	private PlayingFX m_Fire;

	protected override void InitStateMachine() {
		mStateMachine.AddState(FIERY_GOBLIN_STATE.MELEE_ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterMeleeAttack);
		mStateMachine.AddState(FIERY_GOBLIN_STATE.MELEE_ATTACK, StateMachineGame.TypeActionState.Update, OnUpdateMeleeAttack);

		base.InitStateMachine();
	}
 
	private void OnEnterMeleeAttack() {
		mAttackTriggered = false;
	}

	protected override void OnUpdateIdle() {
		base.OnUpdateIdle();

		// The cooldown also drains outside the attack state, so it may already be spent when
		// MELEE_ATTACK is entered.
		mAttackCD -= Time.deltaTime;

		if(m_Target != null) {
			if (m_VisualRef.CollisionSampler.IsCollidingWith(m_Target.gameObject)) {
				ChangeState(FIERY_GOBLIN_STATE.MELEE_ATTACK);
			}
			else {
				ChangeState(CHARACTER_STATE.MOVE);
			}
		}
	}

	protected override void OnUpdateMoving() {
		base.OnUpdateMoving();

		LookAtTarget();

		mAttackCD -= Time.deltaTime;
		
		if(m_Target != null) {
			if (m_VisualRef.CollisionSampler.IsCollidingWith(m_Target.gameObject)) {
				ChangeState(FIERY_GOBLIN_STATE.MELEE_ATTACK);
			}
			else {
				MoveTowards(m_Target.transform.position, false, true);
			}
		}
	}

	public void SpawnDust () {
		FXManager.Instance.PlayFX (EFX.GOBLIN_DUST, transform.position, Vector3.forward, 1f);
	}
 
	public override void SetupEnemy (EEnemy aEnemyToSpawn, bool aVortexSpawning)
	{
		base.SetupEnemy (aEnemyToSpawn, aVortexSpawning);

		mData = GetEnemyData() as FieryGoblinData;
		m_VisualRef = VisualReference as FieryGoblinVisualReference;
		
		// Uses the first renderer, so the visual reference's RendererList needs at least one
		// entry.
		SetupExplosion(mData.ExplosionDelay, mData.ExplosionRadius, mExplosionDamage, m_VisualRef.RendererList[0]);
	}

	protected override void OnExitSpawning() {
		base.OnExitSpawning();

		m_Fire = MonoSingleton<FXManager>.Instance.PlayFX(mData.m_GloblinFireFX, transform.position, Vector3.zero, 0);

		// Parenting to the fire origin with a zero local position makes the fire follow the
		// goblin.
		m_Fire.transform.parent = m_VisualRef.m_SelfFireOrigin;
		m_Fire.transform.localPosition = Vector3.zero;
	}

	protected void OnUpdateMeleeAttack() {
		// Once the attack is triggered, mAttackTriggered stays true until the state is entered
		// again, so the new cooldown does not drain here; it drains in Idle and Move.
		if(mAttackCD <= 0f) {
			mAttackTriggered = true;
			LookAtTarget();
			mAnimator.SetTrigger("MeleeAttack");
			RandomizeAttackCD();
		}
		else if (!(mAttackTriggered)) {
			mAttackCD -= Time.deltaTime;
		}
	}

	private void MeleeAttackDone() {

		// Crowd-control and KO states take priority, so the end of the attack must not overwrite
		// them with Idle.
		if (mStateMachine.CompareState(ENEMY_STATE.CROWD_CONTROLLED) || mStateMachine.CompareState(ENEMY_STATE.KO)) {
			return;
		}
		else
			ChangeState(CHARACTER_STATE.IDLE);
	}

	private void RandomizeAttackCD() {
		// Float Random.Range gives a delay of 0.5 to 2.5 seconds between swings.
		mAttackCD = Random.Range(0.5f, 2.5f);
	}

	void OnMeleeHit() {
		BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_Attack_SFX", transform);
		CollisionSampler lColSrc = m_VisualRef.CollisionSampler;

		MeleeHit(lColSrc, Damage, m_isCreatedByPower);
	}

	public override void OnExitPool ()
	{
		// Each goblin taken from the pool starts with a fresh random delay before its first swing.
		RandomizeAttackCD();
		base.OnExitPool ();
	}

	public override void ReceiveHit (HitData aHitData)
	{
		// The sound name is set before the base call so the base hit handling receives it.
		aHitData.HitSoundName = "Goblin_Hit_SFX";
		base.ReceiveHit (aHitData);

		if(aHitData.Hitter != null) {
			transform.LookAt(aHitData.Hitter.transform.position, Vector3.up);
		}
	}

	protected override void OnEnterKO ()
	{
		// The null check makes a repeated KO harmless once the fire is back in its pool.
		if (m_Fire != null) {
			m_Fire.AddToPool();
			m_Fire = null;
		}
		
		base.OnEnterKO ();
	}

	#region implemented abstract methods

	protected override void InitEnemyStats ()
	{
		base.InitEnemyStats ();
		mExplosionDamage = GetEnemyStat("Explosion_Damage");
	}
	
	#endregion
}
