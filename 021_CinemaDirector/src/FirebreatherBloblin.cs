/*
 * Drives an enemy with two ranged attacks: a lobbed fireball and a fire breath fired from three
 * mouths at once. Idle and move updates choose the next state from two countdowns and the distance
 * to the target. The breath takes priority, and the fireball is only chosen while the breath is
 * still cooling down. SetupEnemy must run before any update, because it loads the data, the visual
 * references and the breath emitters that the states use. The emitters are charged, fired and
 * stopped together, and each one reports its hits back through OnDragonBreathHit.
 */
using UnityEngine;
using BelmeZa;

public class FirebreatherBloblin : EnemyController
{
	public enum FIREBREATHER_BLOBLIN_STATE
	{
		RANGED_ATTACK = 10,
		DRAGON_BREATH = 11
	}

	protected FirebreatherBloblinData mData;
	protected FirebreatherBloblinVisualReference m_Visual;

	/// <summary>
	/// Seconds until the breath is allowed again. It goes negative once the breath is ready,
	/// because UpdateCooldowns subtracts with no floor. It is reset to the full data cooldown when
	/// the breath is chosen.
	/// </summary>
	protected float m_DragonBreathCountdown;
	protected float m_RangedAttackCountdown;

	/// <summary>
	/// There is one emitter per mouth in the visual reference. All three are always driven
	/// together.
	/// </summary>
	protected FireBreathAttack m_DragonBreathObject1;
	protected FireBreathAttack m_DragonBreathObject2;
	protected FireBreathAttack m_DragonBreathObject3;

	protected int m_DragonBreathDamage;
	protected int m_FireBallDamage;

	/// <summary>
	/// RANGED_ATTACK gets enter and update handlers, and DRAGON_BREATH gets enter and exit
	/// handlers. The breath has no update handler, so the emitters are only stopped when its state
	/// exits.
	/// </summary>
	protected override void InitStateMachine()
	{
		mStateMachine.AddState(FIREBREATHER_BLOBLIN_STATE.RANGED_ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterRangedAttack);
		mStateMachine.AddState(FIREBREATHER_BLOBLIN_STATE.RANGED_ATTACK, StateMachineGame.TypeActionState.Update, OnUpdateRangedAttack);

		mStateMachine.AddState(FIREBREATHER_BLOBLIN_STATE.DRAGON_BREATH, StateMachineGame.TypeActionState.OnEnter, OnEnterDragonBreath);
		mStateMachine.AddState(FIREBREATHER_BLOBLIN_STATE.DRAGON_BREATH, StateMachineGame.TypeActionState.OnExit, OnExitDragonBreath);

		base.InitStateMachine();
	}

	/// <summary>
	/// The data and the visual reference must be the Firebreather types, because every later use
	/// dereferences them. Both countdowns start at their full cooldown, so neither attack can
	/// happen in the first cooldown after spawning.
	/// </summary>
	public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
	{
		base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
		mData = GetData() as FirebreatherBloblinData;
		m_Visual = VisualReference as FirebreatherBloblinVisualReference;

		m_DragonBreathCountdown = mData.m_DragonBreathCooldown;
		m_RangedAttackCountdown = mData.m_RangedAttackCooldown;

		m_DragonBreathObject1 = m_Visual.m_FireBreathMouth1.GetComponent<FireBreathAttack>();
		// Each emitter sends its hits to OnDragonBreathHit and is told which enemy threw it.
		m_DragonBreathObject1.SetHitCallback(OnDragonBreathHit);
		m_DragonBreathObject2 = m_Visual.m_FireBreathMouth2.GetComponent<FireBreathAttack>();
		m_DragonBreathObject2.SetHitCallback(OnDragonBreathHit);
		m_DragonBreathObject3 = m_Visual.m_FireBreathMouth3.GetComponent<FireBreathAttack>();
		m_DragonBreathObject3.SetHitCallback(OnDragonBreathHit);

		m_DragonBreathObject1.SetThrower(this);
		m_DragonBreathObject2.SetThrower(this);
		m_DragonBreathObject3.SetThrower(this);
	}

	/// <summary>
	/// Both countdowns keep falling in every state, not only while idle.
	/// </summary>
	protected override void UpdateCooldowns()
	{
		m_DragonBreathCountdown -= Time.deltaTime;
		m_RangedAttackCountdown -= Time.deltaTime;
		base.UpdateCooldowns();
	}

	/// <summary>
	/// Example: with the breath countdown at -0.5, a target 3 units away and a start range of 4,
	/// the breath is cast. At 6 units the fireball is refused, because the breath is ready, so the
	/// enemy moves closer. With the breath countdown at 2, the ranged countdown at 0 and a ranged
	/// range of 8, a target at 5 units gets a fireball, and a target at 10 units makes the enemy
	/// move.
	/// </summary>
	protected override void OnUpdateIdle()
	{
		base.OnUpdateIdle();

		if (m_Target == null || mData == null)
		{
			return;
		}

		float distToTarget = Vector3.Distance(transform.position, m_Target.transform.position);

		if (DragonBreathCanBeCasted())
		{
			ChangeState(FIREBREATHER_BLOBLIN_STATE.DRAGON_BREATH);
			// Both cooldowns restart when an attack is chosen, not when it ends.
			m_DragonBreathCountdown = mData.m_DragonBreathCooldown;
		}
		else if (CanAttackRanged())
		{
			m_RangedAttackCountdown = mData.m_RangedAttackCooldown;
			ChangeState(FIREBREATHER_BLOBLIN_STATE.RANGED_ATTACK);
		}
		else if (m_DragonBreathCountdown < 0f)
		{
			if (distToTarget > mData.m_DragonBreathStartRange)
			{
				ChangeState(CHARACTER_STATE.MOVE);
			}
		}
		else if (distToTarget > mData.m_RangedAttackRange)
		{
			ChangeState(CHARACTER_STATE.MOVE);
		}
	}

	/// <summary>
	/// m_Target must not be null. Both callers check it before calling.
	/// </summary>
	private bool DragonBreathCanBeCasted()
	{
		if (m_DragonBreathCountdown > 0.0f)
		{
			return false;
		}

		float distToTarget = Vector3.Distance(transform.position, m_Target.transform.position);
		return distToTarget < mData.m_DragonBreathStartRange;
	}

	/// <summary>
	/// This refuses while the breath is ready, so once the breath has cooled down the enemy closes
	/// in for the breath instead of spitting fireballs.
	/// </summary>
	private bool CanAttackRanged()
	{
		if (m_DragonBreathCountdown <= 0f)
		{
			return false;
		}

		if (m_RangedAttackCountdown > 0f)
		{
			return false;
		}

		float distToTarget = Vector3.Distance(transform.position, m_Target.transform.position);
		return distToTarget < mData.m_RangedAttackRange;
	}

	/// <summary>
	/// Going back to idle lets OnUpdateIdle pick which attack to start and reset its cooldown.
	/// </summary>
	protected override void OnUpdateMoving()
	{
		base.OnUpdateMoving();

		if (m_Target == null)
		{
			return;
		}

		if (CanAttackRanged() || DragonBreathCanBeCasted())
		{
			ChangeState(CHARACTER_STATE.IDLE);
		}
	}

	/// <summary>
	/// Stopping all three emitters ends any breath in progress when the enemy is knocked out.
	/// </summary>
	protected override void OnEnterKO()
	{
		m_DragonBreathObject1.StopAttack();
		m_DragonBreathObject2.StopAttack();
		m_DragonBreathObject3.StopAttack();

		base.OnEnterKO();
	}

	/// <summary>
	/// Nothing happens without a target. The projectile is a pooled FIRE_SPIT effect placed at the
	/// fireball mouth, and it carries m_FireBallDamage. It is aimed at the target's position at
	/// launch time and arcs to the height set in the data.
	/// </summary>
	protected virtual void OnFireballLaunched()
	{
		if (!m_Target)
		{
			return;
		}

		MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_Attack_SFX", transform);

		PlayingFX fx = MonoSingleton<FXManager>.Instance.PlayFX(EFX.FIRE_SPIT, m_Visual.m_FireBallMouth.position, transform.forward, 0);
		FireBallProjectile ball = fx.GetComponent<FireBallProjectile>();
		ball.Init(this, m_FireBallDamage);

		ball.Shoot(m_Target.transform.position, 4f, mData.m_FireBallBallisticHeight);
	}

	protected void OnEnterRangedAttack()
	{
		LookAtTarget();
		mAnimator.SetTrigger("StartRangedAttack");
	}

	protected void OnUpdateRangedAttack()
	{
		LookAtTarget();
	}

	/// <summary>
	/// The glow effect is parented to the glow anchor so that it follows the head during the
	/// breath.
	/// </summary>
	protected void OnEnterDragonBreath()
	{
		LookAtTarget();
		mAnimator.SetTrigger("StartDragonBreath");

		MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_SpecialAttack", transform);

		PlayingFX fx = MonoSingleton<FXManager>.Instance.PlayFX(mData.m_DragonBreathGlow, m_Visual.m_GlowPos.position, Vector3.zero, 2);
		fx.transform.parent = m_Visual.m_GlowPos;
	}

	/// <summary>
	/// Each mouth shows the mouth light effect from the data while charging.
	/// </summary>
	protected void OnDragonBreathAnticipation()
	{
		m_DragonBreathObject1.StartCharge(mData.m_DragonBreathMouthLight, transform);
		m_DragonBreathObject2.StartCharge(mData.m_DragonBreathMouthLight, transform);
		m_DragonBreathObject3.StartCharge(mData.m_DragonBreathMouthLight, transform);
	}

	/// <summary>
	/// Each emitter gets the same fire effect and hit frequency from the data.
	/// </summary>
	protected void OnDragonBreathStart()
	{
		m_DragonBreathObject1.StartAttack(mData.m_DragonBreathFire, mData.m_DragonBreathHitFrequency, transform);
		m_DragonBreathObject2.StartAttack(mData.m_DragonBreathFire, mData.m_DragonBreathHitFrequency, transform);
		m_DragonBreathObject3.StartAttack(mData.m_DragonBreathFire, mData.m_DragonBreathHitFrequency, transform);
	}

	/// <summary>
	/// Every hit from any of the three emitters deals the same m_DragonBreathDamage.
	/// </summary>
	public void OnDragonBreathHit(CharacterController aCharacController)
	{
		HitData hit = new HitData(m_DragonBreathDamage, this, null);
		aCharacController.ReceiveHit(hit);
	}

	protected void OnExitDragonBreath()
	{
		m_DragonBreathObject1.StopAttack();
		m_DragonBreathObject2.StopAttack();
		m_DragonBreathObject3.StopAttack();
	}

	/// <summary>
	/// Both damage values come from the enemy stats named "Dragon_Breath" and "Fireball".
	/// </summary>
	protected override void InitEnemyStats()
	{
		base.InitEnemyStats();
		m_DragonBreathDamage = GetEnemyStat("Dragon_Breath");
		m_FireBallDamage = GetEnemyStat("Fireball");
	}

	override protected void CancelAttackForCutscene()
	{
	}
}
