/*
 * Drives a melee enemy that chases its target and strikes on contact while leaving a damaging fire
 * trail behind it. Idle and move updates switch to melee as soon as the visual's collision sampler
 * touches the target. The melee state waits out m_AttackCD and then fires the swing trigger once.
 * MeleeAttackDone returns the enemy to idle unless it is crowd controlled or knocked out.
 * SetupEnemy attaches two pooled effects, a trail carrying a DamageTrail and a fire on the body,
 * and both go back to the pool on knockout.
 */
using UnityEngine;
using BelmeZa;

public class FirechaserGloblin : EnemyController
{
	public enum GOBLIN_STATE
	{
		MELEE_ATTACK = 10
	}

	FirechaserGloblinVisualReference m_Ref;
	FirechaserGloblinData m_Data;

	protected PlayingFX m_Fire;
	protected PlayingFX m_SelfFire;

	/// <summary>
	/// Set when the swing starts. It stops the cooldown from counting down inside the melee state
	/// after that.
	/// </summary>
	private bool m_AttackTriggered;
	private int m_FireTrailDamage;
	/// <summary>
	/// This cooldown falls in idle, in move, and in melee before the swing. It starts at 0, so the
	/// first contact swings at once. Example: with a cooldown of 2 and contact reached after 0.5 s
	/// of moving, the melee state waits the remaining 1.5 s.
	/// </summary>
	private float m_AttackCD;

	override protected void CancelAttackForCutscene()
	{
	}

	protected override void InitStateMachine()
	{
		mStateMachine.AddState(GOBLIN_STATE.MELEE_ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterMeleeAttack);
		mStateMachine.AddState(GOBLIN_STATE.MELEE_ATTACK, StateMachineGame.TypeActionState.Update, OnUpdateMeleeAttack);

		base.InitStateMachine();
	}

	private void OnEnterMeleeAttack()
	{
		m_AttackTriggered = false;
	}

	public void SpawnDust()
	{
		MonoSingleton<FXManager>.Instance.PlayFX(EFX.GOBLIN_DUST, transform.position, Vector3.forward, 1f);
	}

	/// <summary>
	/// Turning the trail object off and back on runs its disable and enable handling again once
	/// spawning ends.
	/// </summary>
	override protected void OnExitSpawning()
	{
		base.OnExitSpawning();

		if (m_Fire != null)
		{
			m_Fire.gameObject.SetActive(false);
			m_Fire.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// With a target present, idle never lasts: the enemy goes to melee on contact and to move
	/// otherwise.
	/// </summary>
	protected override void OnUpdateIdle()
	{
		base.OnUpdateIdle();

		m_AttackCD -= Time.deltaTime;

		if (m_Target != null)
		{
			if (m_Ref.CollisionSampler.IsCollidingWith(m_Target.gameObject))
			{
				ChangeState(GOBLIN_STATE.MELEE_ATTACK);
			}
			else
			{
				ChangeState(CHARACTER_STATE.MOVE);
			}
		}
	}

	protected override void OnUpdateMoving()
	{
		base.OnUpdateMoving();

		m_AttackCD -= Time.deltaTime;

		if (m_Target != null && m_Ref.CollisionSampler.IsCollidingWith(m_Target.gameObject))
		{
			ChangeState(GOBLIN_STATE.MELEE_ATTACK);
		}
	}

	/// <summary>
	/// ResetAttackCD runs right after the trigger, so a second swing has to wait out the full data
	/// cooldown.
	/// </summary>
	protected void OnUpdateMeleeAttack()
	{
		if (m_AttackCD <= 0)
		{
			m_AttackTriggered = true;
			LookAtTarget();
			mAnimator.SetTrigger("MeleeAttack");
			ResetAttackCD();
		}
		else if (!m_AttackTriggered)
		{
			m_AttackCD -= Time.deltaTime;
		}
	}

	/// <summary>
	/// The return to idle is skipped under crowd control or knockout so that those states are not
	/// overridden.
	/// </summary>
	void MeleeAttackDone()
	{
		if (mStateMachine.CompareState(ENEMY_STATE.CROWD_CONTROLLED) || mStateMachine.CompareState(ENEMY_STATE.KO))
		{
			return;
		}
		ChangeState(CHARACTER_STATE.IDLE);
	}

	void ResetAttackCD()
	{
		m_AttackCD = m_Data.m_AttackCooldown;
	}

	/// <summary>
	/// The hit lands on whatever the same collision sampler touches, using the base Damage.
	/// </summary>
	void OnMeleeHit()
	{
		MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_Attack_SFX", transform);

		CollisionSampler sampler = m_Ref.CollisionSampler;
		MeleeHit(sampler, Damage, m_isCreatedByPower);
	}

	public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
	{
		base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
		m_Data = this.GetData() as FirechaserGloblinData;
		m_Ref = VisualReference as FirechaserGloblinVisualReference;

		// The trail takes its hit frequency from the data and its damage from the "FireTrail"
		// stat. It sits 0.1 units above the visual.
		m_Fire = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FireRdata, transform.position, Vector3.zero, 0f, "CombatSpecific");
		m_Fire.transform.parent = VisualTransform;
		m_Fire.transform.localPosition = new Vector3(0, 0.1f, 0);
		m_Fire.GetComponent<DamageTrail>().Init(m_Data.m_FireTrailHitFrequency, 0, m_FireTrailDamage, 1f, null, gameObject);

		m_SelfFire = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_SelfFireData, transform.position, Vector3.zero, 0f);
		m_SelfFire.transform.parent = VisualTransform;
		m_SelfFire.transform.localPosition = new Vector3(0, 0.3f, 0);
	}

	protected override void InitEnemyStats()
	{
		base.InitEnemyStats();
		m_FireTrailDamage = GetEnemyStat("FireTrail");
	}

	/// <summary>
	/// The body fire is detached from the visual before it is pooled. The trail is pooled as it is.
	/// </summary>
	protected override void OnEnterKO()
	{
		if(m_SelfFire != null)
		{
			m_SelfFire.transform.parent = null;

			m_SelfFire.AddToPool();
		}

		if (m_Fire != null)
		{
			m_Fire.AddToPool();
		}

		base.OnEnterKO();
	}
}
