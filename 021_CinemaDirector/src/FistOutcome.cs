/*
 * Runs a combo outcome in which a summoned fist keeps seeking enemies, winding up and striking
 * them. InitialisePhase builds one shared HitData, starts a looping 2D sound, attaches a casting
 * effect to the caster and spawns the fist near the caster, subscribing to its two events.
 * ActivateEffects starts the targeting cycle. GetNextTarget either sends the fist at a random
 * enemy and restarts a Cooldown that calls it again, or, with no targetable enemies, sends it to a
 * point inside the arena. The fist reports back through FistAttackReady, which applies impact,
 * knockback and hit, or FistTargetAlreadyDead, which retargets at once. ManagePhaseDone stops the
 * timer and sound and unhooks the events.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class FistOutcome : ComboPowerOutcome
{
	/// <summary>
	/// Serves two roles: the degrees in a full turn, and the cap on iterations in both
	/// position-search loops.
	/// </summary>
	private const float REVOLUTION = 360.0f;
	/// <summary>
	/// Step in degrees for the fake-position search in GetNextTarget.
	/// </summary>
	private const float ANGLE_INCREMENTATION = 5.0f;

	private FistOutcomeData m_TypedData;
	private FistOutcomeFist m_Fist;

	/// <summary>
	/// Built once in InitialisePhase and reused for every strike in FistAttackReady.
	/// </summary>
	private HitData m_HitData;
	/// <summary>
	/// The completion callback sets this to null, so ManagePhaseDone does not stop a sound that has
	/// already ended.
	/// </summary>
	private AudioObject m_LoopSfx;

	public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);

		// The following lines dereference m_TypedData, so the phase data must be a
		// FistOutcomeData.
		m_TypedData = aPhaseData as FistOutcomeData;

		// Init HitData
		m_HitData = CreateComboHitData(m_TypedData.m_FlatDamage, m_TypedData.m_AttackPowerPercent, m_TypedData.m_AttackColor, m_PowerData.PowerColor);
		m_HitData.HitFX = m_TypedData.m_ImpactFx;
		m_HitData.HitFXColors = m_TypedData.m_ImpactFxColors;
		m_HitData.HitSoundName = m_TypedData.m_AttackSfx;
		m_HitData.FxPoolName = "Power";

		// AddActivateFx assigns m_Fist. GetNextTarget needs it, so ActivateEffects must not run
		// before InitialisePhase.
		AddLoopSfx();
		AddCastingFx();
		AddActivateFx();
	}

	private void AddLoopSfx()
	{
		// Play2DSound can return null. In that case no callback is set and there is nothing to
		// stop later.
		m_LoopSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_LoopSfx, 1f, 0f);
		
		if(m_LoopSfx != null)
		{
			m_LoopSfx.SetPlayingCompleteCallback( delegate(IAudioObject aAudioObject){ m_LoopSfx = null;} );
		}
	}
	
	public override void ActivateEffects()
	{
		// Each move starts a follow-up. With an enemy, Cooldown calls GetNextTarget after the
		// delay. With no enemy, m_Target is null, so the fist raises OnTargetAlreadyDead when it
		// arrives, which also calls GetNextTarget. The cycle runs until ManagePhaseDone.
		GetNextTarget();
	}

	private void AddCastingFx()
	{
		// The effect lives for the remaining phase time plus 3 seconds and starts fading at
		// m_RemainingTime. It is parented with its world position kept, so it follows the caster.
		PlayingFX fx = PlayComboFX(m_TypedData.m_CastingFx, m_Caster.VisualTransform.position, Vector3.zero, m_RemainingTime + 3f, m_RemainingTime);
		
		fx.SetFxColor(m_TypedData.m_CastingFxColors);
		fx.transform.SetParent(m_Caster.VisualTransform, true);
	}

	private void AddActivateFx()
	{
		// Random angle in [0, 360).
		float randomStartingPoint = Random.value * REVOLUTION;
		float rotIncrementation = m_TypedData.m_ActivateFxRotIncrementation;
		float spawningDistance = m_TypedData.m_ActivateFxSpawningDistance;
		float nbOfIterations = 0.0f;

		Vector3 startingPos = m_Caster.VisualTransform.position;
		startingPos.x += Mathf.Cos(randomStartingPoint) * spawningDistance;
		startingPos.z += Mathf.Sin(randomStartingPoint) * spawningDistance;

		// Steps around the caster by m_ActivateFxRotIncrementation degrees while the candidate is
		// outside the arena and at least spawningDistance from this object. With the default step
		// of 2, the 360-iteration cap spans 720 degrees. If no point qualifies, the last candidate
		// is used.
		while(!BelmeZa.MonoSingleton<CombatManager>.Instance.IsPositionInsideArena(startingPos)
		      && Vector3.Distance(startingPos, transform.position) >= spawningDistance)
		{
			nbOfIterations++;

			randomStartingPoint += rotIncrementation;
			startingPos = m_Caster.VisualTransform.position;
			startingPos.x += Mathf.Cos(randomStartingPoint * Mathf.Deg2Rad) * spawningDistance;
			startingPos.z += Mathf.Sin(randomStartingPoint * Mathf.Deg2Rad) * spawningDistance;

			if(nbOfIterations >= REVOLUTION)
			{
				break;
			}
		}

		// The spawned effect must carry a FistOutcomeFist component, because Init is called on it
		// directly.
		PlayingFX fx = PlayComboFX(m_TypedData.m_ActivateFx, startingPos, Vector3.zero, m_RemainingTime + 3f, -1f);

		m_Fist = fx.gameObject.GetComponent<FistOutcomeFist>();
		m_Fist.Init(m_TypedData.m_ActivateFxAnimationCurve,
			m_TypedData.m_AttackDelayAnimationCurve,
			m_TypedData.m_AttackAnimationCurve,
			m_TypedData.m_ActivateFxMaxSeekDuration,
			m_TypedData.m_ActivateFxMaxRange,
			m_TypedData.m_ActivateAttackDelay,
			m_TypedData.m_ActivateAttackDuration,
			m_TypedData.m_AttackBaseRotation,
			m_TypedData.m_AttackOffsetRotation,
			m_TypedData.m_ActivateFxFade);
		// Both handlers are removed in ManagePhaseDone.
		m_Fist.OnTargetAlreadyDead += FistTargetAlreadyDead;
		m_Fist.OnAttackReady += FistAttackReady;
	}

	private void GetNextTarget()
	{
		if(CombatEnemyUtil.GetTargetableEnemyList().Count <= 0)
		{
			// With no targetable enemy, the fist wanders to a point m_ActivateFxFakePosDistance
			// from its own position, at a random angle.
			float randomFakePos = Random.value * REVOLUTION;
			Vector3 fakePos = new Vector3(m_Fist.transform.position.x + Mathf.Cos(randomFakePos * Mathf.Deg2Rad) * m_TypedData.m_ActivateFxFakePosDistance,
			                              m_Fist.transform.position.y,
			                              m_Fist.transform.position.z + Mathf.Sin(randomFakePos * Mathf.Deg2Rad) * m_TypedData.m_ActivateFxFakePosDistance);
			float nbOfIterations = 0.0f;

			// The angle turns 5 degrees per step until the point is inside the arena. After 360
			// steps the last candidate is used anyway.
			while(!BelmeZa.MonoSingleton<CombatManager>.Instance.IsPositionInsideArena(fakePos))
			{
				nbOfIterations++;

				randomFakePos += ANGLE_INCREMENTATION;
				// Restarting from the fist's position keeps the fist's own height for the fake
				// point.
				fakePos = m_Fist.transform.position;
				fakePos.x += Mathf.Cos(randomFakePos * Mathf.Deg2Rad) * m_TypedData.m_ActivateFxFakePosDistance;
				fakePos.z += Mathf.Sin(randomFakePos  * Mathf.Deg2Rad) * m_TypedData.m_ActivateFxFakePosDistance;

				if(nbOfIterations >= REVOLUTION)
				{
					break;
				}
			}
			
			m_Fist.MoveTo(fakePos);
		}
		else
		{
			// Cooldown is stopped and restarted by name, so only one timer runs. The timer is
			// started only when an enemy is targeted.
			m_Fist.MoveTo(CombatEnemyUtil.GetRandomEnemy(null));
			StopCoroutine("Cooldown");
			StartCoroutine("Cooldown");
		}
	}

	private IEnumerator Cooldown()
	{
		// Counts down using the frame delta. With the default of 3 seconds, the fist retargets
		// about 3 seconds after each targeting, even if the Seek before it is still running. The
		// restarted Seek replaces it.
		float time = m_TypedData.m_ActivateFxCooldown;

		while(time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}

		GetNextTarget();
	}

	private void FistTargetAlreadyDead()
	{
		GetNextTarget();
	}

	/// <summary>
	/// Plays a ground impact at the enemy, knocks it along the fist's facing direction, then
	/// applies the shared hit.
	/// </summary>
	private void FistAttackReady(CharacterController a_Enemy)
	{
		PlayComboFX(m_TypedData.m_GroundImpactFx, a_Enemy.VisualTransform.position, Vector3.zero, m_TypedData.m_GroundImpactFxDuration, -1f);
		a_Enemy.KnockBack(m_Fist.transform.forward, m_TypedData.m_KnockBackForce);
		a_Enemy.ReceiveHit(m_HitData);
	}

	public override void ManagePhaseDone(bool aIsPhaseCanceled)
	{
		// Stops the retarget timer so GetNextTarget is not called after the phase ends.
		StopCoroutine("Cooldown");
		
		// A cancel stops the loop at once. A normal end fades it over m_LoopSfxFadeOut seconds.
		if(aIsPhaseCanceled)
		{
			if(m_LoopSfx != null)
			{
				m_LoopSfx.Stop();
			}
		}
		else
		{
			if(m_LoopSfx != null)
			{
				m_LoopSfx.Stop(m_TypedData.m_LoopSfxFadeOut);
			}
		}
		
		if(m_Fist != null)
		{
			if(!aIsPhaseCanceled)
			{
				// PlayFadeOut stops all of the fist's coroutines, including any Seek in progress,
				// before fading it out.
				m_Fist.PlayFadeOut();
			}
			
			// After unsubscribing, a Seek that is still running can no longer call back into this
			// outcome.
			m_Fist.OnTargetAlreadyDead -= FistTargetAlreadyDead;
			m_Fist.OnAttackReady -= FistAttackReady;
		}
	}
}
