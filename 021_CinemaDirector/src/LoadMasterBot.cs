/*
 * Drives a bot that hops toward enemies and squashes them on landing, a set number of times. Init
 * builds the hit, stun and squish data and starts InitiateJumpingSequence. Every 0.2 s, that
 * sequence starts JumpToNextTarget if m_CanJump is set. A jump clears m_CanJump and launches the
 * rigidbody. OnCollisionStarted sets it again on a ground landing, after the squash and a
 * decrement of the jump count. When the count reaches zero, the sequence invokes
 * m_OnBotSequenceDone. Kill stops everything.
 */
using System;
using System.Collections;
using UnityEngine;

public class LoadMasterBot : Projectile
{
	[HideInInspector]
	public Action m_OnBotSequenceDone;

	private const string APP = "Appear_SFX";

	private const string JUMP = "Jump_SFX";

	private const string LAND = "Land_SFX";

	private const string JUMP_TRIGGER = "Jump";

	private const float IMPACT_FX_DURATION = 2f;

	private const float ANGLE_EPSILON = 5f;

	private WaitForSeconds m_AvoidCheckAtEachFrame = new WaitForSeconds(0.2f);

	private WaitForSeconds m_WaitToBeAirborne = new WaitForSeconds(0.12f);

	public Animator m_Animator;

	public Rigidbody m_Body;

	public FakeGravity m_Gravity;

	private LoadMasterData m_Data;

	private KnightController m_Caster;

	private HitData m_HitData;

	private StatusEffectData m_StunData;

	private StatusEffectData m_SquishData;

	private WaitForSeconds m_JumpCooldownDelay;

	private CombatCamera m_Cam;

	private int m_NumOfJumps;

	private bool m_CanJump;

	public void Init(LoadMasterData aData, KnightController aCaster, Vector3 aSpawnPos)
	{
		BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play3DSound("Appear_SFX", base.transform.position);
		m_Data = aData;
		m_Caster = aCaster;
		base.transform.position = aSpawnPos;
		// Kept kinematic until the first jump, so physics does not move the bot while it waits.
		m_Body.isKinematic = true;
		base.transform.rotation = Quaternion.identity;
		m_JumpCooldownDelay = new WaitForSeconds(m_Data.m_JumpInterval);
		m_Gravity.Strength = m_Data.m_GravityStrength;
		m_StunData = new StatusEffectData
		{
			m_Caster = aCaster,
			m_Duration = PowerUtil.GetEffect(m_Data.m_StunDuration, aData.GenericData.PowerColor),
			m_PowerElement = m_Data.GenericData.m_PowerElement,
			m_PowerColor = m_Data.GenericData.PowerColor,
			m_StatusClass = typeof(StunnedEffect)
		};
		m_HitData = new HitData(m_Data.m_FlatDamage, aCaster, m_Data.GenericData.m_PowerElement)
		{
			AttackPowerPercent = m_Data.m_APPercent,
			PowerColor = m_Data.GenericData.PowerColor
		};
		if (!m_Cam)
		{
			m_Cam = BelmeZa.MonoSingleton<CombatManager>.Instance.GetCombatCamera;
		}
		m_SquishData = new StatusEffectData
		{
			m_Caster = aCaster,
			m_Duration = m_Data.m_SquishDuration,
			m_PowerElement = m_Data.GenericData.m_PowerElement,
			m_PowerColor = m_Data.GenericData.PowerColor,
			m_StatusClass = typeof(SquishedEffect)
		};
		m_CanJump = true;
		// Counts down once per landing. It equals m_MinNumberOfJumps only before the first
		// landing, which JumpToNextTarget uses to skip the cooldown on the first jump.
		m_NumOfJumps = m_Data.m_MinNumberOfJumps;
		StartCoroutine("InitiateJumpingSequence");
	}

	private void OnCollisionStarted(GameObject aOther)
	{
		if (aOther.layer == LayerConstants.ARENA_LIMIT)
		{
			Bounce(-base.transform.forward);
		}
		Vector3 position = base.transform.position;
		// Every contact pins the bot to a height of 0.2.
		position.y = 0.2f;
		base.transform.position = position;
		// Only a ground contact during a jump counts as a landing. Unsubscribing at once stops
		// later contacts from counting that landing again.
		if (aOther.layer == LayerConstants.GROUND && !m_CanJump)
		{
			m_CollisionSampler.OnCollisionStart -= OnCollisionStarted;
			BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play3DSound("Land_SFX", base.transform.position);
			m_Body.velocity = Vector3.zero;
			m_Body.angularVelocity = Vector3.zero;
			m_Body.isKinematic = true;
			SquishEnemiesInRange();
			m_NumOfJumps--;
			m_CanJump = true;
		}
	}

	protected override void OnHit(Collider aOther)
	{
	}

	private void SquishEnemiesInRange()
	{
		BelmeZa.MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_ImpactFX, base.transform.position, Vector3.zero, 2f, "Power");
		if ((bool)m_Cam)
		{
			m_Cam.AddCameraShake(m_Data.m_ImpactCamShake);
		}
		global::System.Collections.Generic.List<CharacterController> enemiesInRange = CombatEnemyUtil.GetEnemiesInRange(base.transform.position, m_Data.m_ImpactRange);
		CharacterController characterController = null;
		for (int i = 0; i < enemiesInRange.Count; i++)
		{
			characterController = enemiesInRange[i];
			characterController.ReceiveHit(m_HitData);
			// Enemies killed by the hit get no status effects.
			if (characterController.IsDead())
			{
				continue;
			}
			StunnedEffect stunnedEffect = characterController.GetComponent<StunnedEffect>();
			// An existing stun is left as it is and not refreshed, while an existing squish is
			// reset.
			if (!stunnedEffect)
			{
				stunnedEffect = characterController.AddStatusEffect<StunnedEffect>(m_Data.GenericData.PowerColor);
				if ((bool)stunnedEffect)
				{
					stunnedEffect.Init(m_StunData);
				}
			}
			SquishedEffect squishedEffect = characterController.GetComponent<SquishedEffect>();
			if (!squishedEffect)
			{
				squishedEffect = characterController.AddStatusEffect<SquishedEffect>(m_Data.GenericData.PowerColor);
				if ((bool)squishedEffect)
				{
					squishedEffect.Init(m_SquishData);
				}
			}
			else
			{
				squishedEffect.Reset();
			}
		}
		enemiesInRange.Clear();
		enemiesInRange = null;
	}

	private IEnumerator InitiateJumpingSequence()
	{
		yield return new WaitForSeconds(1f);
		// A jump starts only after the previous landing has set m_CanJump again. For example, with
		// three jumps, the third landing brings the count to zero and the done callback fires on
		// the next poll.
		while (m_NumOfJumps > 0)
		{
			if (m_CanJump)
			{
				m_CanJump = false;
				StartCoroutine("JumpToNextTarget");
			}
			yield return m_AvoidCheckAtEachFrame;
		}
		if (m_OnBotSequenceDone != null)
		{
			m_OnBotSequenceDone();
		}
	}

	private IEnumerator JumpToNextTarget()
	{
		if (m_NumOfJumps != m_Data.m_MinNumberOfJumps)
		{
			yield return m_JumpCooldownDelay;
		}
		yield return new WaitForSeconds(m_Data.m_StartJumpAnim);
		m_Body.isKinematic = false;
		Vector3 targetVec = ChooseNextTarget();
		BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play3DSound("Jump_SFX", base.transform.position);
		// A target within 1 unit of the bot is swapped for a point that
		// GetRandomPositionAroundPosition picks around it.
		if (Vector3.Distance(targetVec, base.transform.position) <= 1f)
		{
			targetVec = CombatEnemyUtil.GetRandomPositionAroundPosition(targetVec, 1f, 1f, 0.2f);
		}
		m_Body.velocity = BallisticVel(targetVec, base.transform.position, m_Data.m_BotJumpAngle);
		base.transform.LookAt(targetVec);
		// Waits 0.12 s before listening for collisions, so the ground contact at takeoff is not
		// taken as a landing.
		yield return m_WaitToBeAirborne;
		m_CollisionSampler.OnCollisionStart += OnCollisionStarted;
	}

	private Vector3 ChooseNextTarget()
	{
		CharacterController closestEnemy = CombatEnemyUtil.GetClosestEnemy(m_Caster.Position);
		// Aims at the enemy closest to the caster, not to the bot. With no enemy, it picks a point
		// from the caster's random jump range.
		return (!closestEnemy) ? CombatEnemyUtil.GetRandomPositionAround(m_Caster.transform, m_Data.m_MaxJumpRandomDistance, m_Data.m_MinJumpRandomDistance) : closestEnemy.Position;
	}

	private void RemoveEffectFromAllEnemies()
	{
		// Ends every stun on targetable enemies, not only the stuns this bot applied.
		global::System.Collections.Generic.List<CharacterController> targetableEnemyList = CombatEnemyUtil.GetTargetableEnemyList();
		for (int i = 0; i < targetableEnemyList.Count; i++)
		{
			StunnedEffect stunnedEffect = targetableEnemyList[i].GetComponent<StunnedEffect>();
			if ((bool)stunnedEffect)
			{
				stunnedEffect.EndEffect();
			}
		}
		targetableEnemyList.Clear();
		targetableEnemyList = null;
	}

	public override void Kill()
	{
		// Stops the jump coroutines, unhooks collisions, clears stuns and camera shake, and
		// freezes the body.
		StopAllCoroutines();
		m_CollisionSampler.OnCollisionStart -= OnCollisionStarted;
		RemoveEffectFromAllEnemies();
		if ((bool)m_Cam)
		{
			m_Cam.StopCamShake();
		}
		m_CollisionSampler.OnCollisionStart -= OnCollisionStarted;
		m_Body.velocity = Vector3.zero;
		m_Body.angularVelocity = Vector3.zero;
		m_Body.isKinematic = true;
	}
}
