/*
 * Extends Whiparella with two attacks, whip strike and venom bite, added as extra state-machine
 * states numbered after the base enum. Each frame UpdateStateCooldowns runs the condition checks
 * for the current phase. A ready attack writes m_PriorityState, and the state machine then runs
 * the matching enter, update and exit handlers. DelayAnticipation, OnWhipStrikeHit,
 * OnWhipStrikeDone and OnStartVenomBite carry each attack's later steps. CancelAttackForCutscene
 * stops every coroutine, returns the live effects to their pools and drops the venom component.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using BelmeZa;
using ObreVik;

public class WhiparellaSOA : Whiparella {

	public enum WHIPARELLA_STATE_SOA
	{
		/// <summary>
		/// Starting at the base COUNT keeps the new states from colliding with base values.
		/// WHIP_STRIKE equals COUNT and VENOM_BITE equals COUNT + 1.
		/// </summary>
		WHIP_STRIKE = WHIPARELLA_STATE.COUNT,
		VENOM_BITE,
	}

	private WhiparellaSOAVisualReference m_SOAVisualReference;
	private WhiparellaSOAData m_SOAData;
	private int m_WhipStrikeDamage;
	private int m_VenomBiteExplosionDamage;
	private int m_VenomBitePoisonDamage;
	private float m_WhipStrikeCooldown;
	private float m_VenomBiteCooldown;
    private PlayingFX m_WhipStrikeFX;
    private PlayingFX m_WhipAnticipationFX;
    private PlayingFX m_WhipImpactFX;


	private VenomBite m_VenomBiteComponent;
	private Coroutine m_VenomBiteRoutine;

	private PlayingFX m_ShieldOfAbsorbtion;

	private const string WHIP_STRIKE = "IsWhipStrike";
	private const string VENOM_BITE = "IsVenomBite";
	private const string VENOM_BITE_OVER = "IsVenomBiteOver";
	private const string SOA_WHIP_CRACK_SFX = "WhiparellaSOA_WhipCrack_SFX";

	protected override void InitStateMachine()
	{
		mStateMachine.AddState (WHIPARELLA_STATE_SOA.WHIP_STRIKE, StateMachineGame.TypeActionState.OnEnter, OnEnterWhipStrike);
		mStateMachine.AddState (WHIPARELLA_STATE_SOA.WHIP_STRIKE, StateMachineGame.TypeActionState.OnExit, OnExitWhipStrike);

		mStateMachine.AddState (WHIPARELLA_STATE_SOA.VENOM_BITE, StateMachineGame.TypeActionState.OnEnter, OnEnterVenomBite);
		mStateMachine.AddState (WHIPARELLA_STATE_SOA.VENOM_BITE, StateMachineGame.TypeActionState.Update, UpdateVenomBite);
		mStateMachine.AddState (WHIPARELLA_STATE_SOA.VENOM_BITE, StateMachineGame.TypeActionState.OnExit, OnExitVenomBite);

		base.InitStateMachine ();
	}

	protected override void FetchComponents()
	{
		base.FetchComponents ();

		m_SOAVisualReference = m_VisualReference as WhiparellaSOAVisualReference;
		m_SOAData = m_Data as WhiparellaSOAData;
		// Set after the base fetch, so this is the value in place once fetching finishes.
		m_ShowDeathFX = false;
	}

	/// <summary>
	/// Fills both inherited and new damage fields from enemy stat keys without calling the base
	/// version.
	/// </summary>
	protected override void SetStats()
	{
		m_ToxicPerfumeDamage = GetEnemyStat("Toxic_Perfume");
		m_WhipStrikeDamage = GetEnemyStat("Whip_Strike");
		m_OrbsOfFearDamage = GetEnemyStat("Orbs_Of_Fear");
		m_WallsOfFear_OrbDamage = GetEnemyStat("Walls_Of_Fear_Orb");
		m_WallOfFearDamage = GetEnemyStat("Wall_Of_Fear_Damage");
		m_FearStormArrowDamage = GetEnemyStat("Fear_Storm_Arrow");
		m_FearStormEnergyBallDamage = GetEnemyStat("Fear_Storm_Energy_Ball");
		m_VenomBiteExplosionDamage = GetEnemyStat("Venom_Bite_Explosion");
		m_VenomBitePoisonDamage = GetEnemyStat("Venom_Bite_Poison");
	}

	#region WhipStrike
	private void ResetWhipStrikeCooldown()
	{
		m_WhipStrikeCooldown = m_SOAData.m_WhipStrikeCooldownTime;
	}

	/// <summary>
	/// Once the cooldown reaches zero, the strike is requested on every frame the target is inside
	/// both samplers. The cooldown is only refilled by OnWhipStrikeDone, so with 3 seconds of
	/// cooldown the request starts 3 seconds after the previous strike ended.
	/// </summary>
	private void WhipStrikeConditions()
	{
		if (m_WhipStrikeCooldown > 0) {
			
			m_WhipStrikeCooldown -= Time.deltaTime;
			
		} else if (m_VisualReference.m_DistanceCollisionSampler.IsCollidingWith (m_Target.gameObject)
			&& m_SOAVisualReference.m_WhipStrikeCollisionSampler.IsCollidingWith (m_Target.gameObject)) {
			
			// COUNT is the same value as WHIP_STRIKE, so this requests the whip strike state.
			m_PriorityState = WHIPARELLA_STATE.COUNT;
		}
	}

	private void OnEnterWhipStrike()
	{
		SetUnStaggerable();
		// The strike effect is parented to the whip joint so it follows the whip during the
		// animation.
		m_WhipStrikeFX = MonoSingleton<FXManager>.Instance.PlayFX (m_SOAData.m_WhipStrike, m_SOAVisualReference.m_WhipJoint.position, Quaternion.identity.eulerAngles, 0.0f, "CombatSpecific");
		m_WhipStrikeFX.transform.SetParent (m_SOAVisualReference.m_WhipJoint);
		mAnimator.SetTrigger(WHIP_STRIKE);
		StartCoroutine ("PrepareWhipStrike");
	}

	private void OnExitWhipStrike()
	{
		StopCoroutine ("PrepareWhipStrike");
	}

	/// <summary>
	/// Turns toward the target each frame until DelayAnticipation or leaving the state stops it.
	/// This fixes the aim once the anticipation begins.
	/// </summary>
	private IEnumerator PrepareWhipStrike()
	{
		while(true)
		{
			LookAtTarget();
			yield return null;
		}
	}

    protected virtual void DelayAnticipation()
    {
        StopCoroutine("PrepareWhipStrike");
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(SOA_WHIP_CRACK_SFX, transform.position);
		// The anticipation effect plays for 10 seconds at the spawn point and is parented to the
		// boss, so it moves with it.
		m_WhipAnticipationFX = MonoSingleton<FXManager>.Instance.PlayFX (m_SOAData.m_WhipStrikeAnticipation, m_SOAVisualReference.m_AnticipationSpawn.position, Quaternion.identity.eulerAngles, 10.0f, "CombatSpecific");
		m_WhipAnticipationFX.transform.SetParent (transform);
    }

	/// <summary>
	/// Damages only if the target is still inside the whip sampler at this moment. Otherwise the
	/// strike misses without damage or impact effect.
	/// </summary>
	protected virtual void OnWhipStrikeHit()
	{
		if (m_SOAVisualReference.m_WhipStrikeCollisionSampler.IsCollidingWith (m_Target.gameObject)) {

			m_Target.ReceiveHit(new HitData(m_WhipStrikeDamage, this));
			m_WhipImpactFX = MonoSingleton<FXManager>.Instance.PlayFX (m_SOAData.m_WhipStrikeImpact, m_Target.transform.position + Vector3.up, Quaternion.identity.eulerAngles, m_SOAData.m_WhipStrikeFXDuration, "CombatSpecific");
		}
	}

	/// <summary>
	/// Returns the strike effect to its pool, restores staggering, and starts the cooldown before
	/// going idle.
	/// </summary>
	protected virtual void OnWhipStrikeDone()
	{
		SetStaggerable();
		if(m_WhipStrikeFX != null)
		{
			m_WhipStrikeFX.AddToPool ();
			m_WhipStrikeFX = null;
		}

		ResetWhipStrikeCooldown ();
		GoIdle ();
	}
	#endregion
	#region VenomBite

	private void ResetVenomBiteCooldown()
	{
		m_VenomBiteCooldown = m_SOAData.m_VenomBiteCooldownTime;
	}

	/// <summary>
	/// Unlike the whip strike, there is no range check. The bite is requested every frame once the
	/// cooldown has run out.
	/// </summary>
	private void VenomBiteConditions()
	{
		if(m_VenomBiteCooldown > 0)
		{
			m_VenomBiteCooldown -= Time.deltaTime;
		}
		else
		{
			m_PriorityState = (WHIPARELLA_STATE)WHIPARELLA_STATE_SOA.VENOM_BITE;
		}
	}

	private void OnEnterVenomBite()
	{
		SetUnStaggerable();

		mAnimator.SetTrigger(VENOM_BITE);

		// The component is added once and then reused. Init runs on every entry with the current
		// target and fresh damage data.
		if(m_VenomBiteComponent == null)
		{
			m_VenomBiteComponent = gameObject.AddComponent<VenomBite> ();
		}

		m_VenomBiteComponent.Init (m_Target, m_SOAData.m_VenomBiteData, new HitData (m_VenomBiteExplosionDamage, this), new HitData (m_VenomBitePoisonDamage, this), this);
	}

	protected virtual void OnStartVenomBite()
	{
		// The routine handle is kept so OnExitVenomBite can stop just this coroutine.
		m_VenomBiteRoutine = StartCoroutine (VenomBite ());
		m_ShieldOfAbsorbtion = MonoSingleton<FXManager>.Instance.PlayFX (m_SOAData.m_ShieldOfAbsorbtionFX, m_SOAVisualReference.m_ShieldOfAbsorbtionFxSpawn.position, Quaternion.identity.eulerAngles, 8.0f, "CombatSpecific");
		m_ShieldOfAbsorbtion.transform.SetParent(m_SOAVisualReference.m_ShieldOfAbsorbtionFxSpawn);
		m_ShieldOfAbsorbtion.GetComponent<ShieldOfAbsorbtionFX> ().Activate ();
	}

	/// <summary>
	/// Fires m_VenomBallsPerWave balls at once, waits, and repeats for m_VenomBiteWaveCount waves.
	/// With 3 waves, 4 balls and a 1-second delay, that makes 12 balls over about 3 seconds,
	/// including a wait after the last wave, before going idle.
	/// </summary>
	private IEnumerator VenomBite()
	{
		int lPasses = 0;
		while (lPasses < m_SOAData.m_VenomBiteData.m_VenomBiteWaveCount) {
			for (int i = 0; i < m_SOAData.m_VenomBiteData.m_VenomBallsPerWave; i++) {

				// Shooting is skipped while no venom component exists.
				if (m_VenomBiteComponent != null) {
					m_VenomBiteComponent.ShootVenomBall ();
				} 
			}
			yield return new WaitForSeconds (m_SOAData.m_VenomBiteData.m_DelayBetweenAttacks);
			++lPasses;
		}
		GoIdle ();
	}

	private void UpdateVenomBite()
	{
		LookAtTarget();
	}

	/// <summary>
	/// The cooldown restarts when the bite ends, not when it begins, so its length adds to the time
	/// between bites.
	/// </summary>
	private void OnExitVenomBite()
	{
		if (m_VenomBiteRoutine != null)
		{
			StopCoroutine (m_VenomBiteRoutine);
			m_VenomBiteRoutine = null;
		}
		mAnimator.SetTrigger(VENOM_BITE_OVER);
		SetStaggerable();
		ResetVenomBiteCooldown();
	}

	#endregion

	protected override void StartFearStorm()
	{
		m_FearStormCoroutine = StartCoroutine (FearStorm (true));
	}

	/// <summary>
	/// Resets this class's two cooldowns before the inherited ones.
	/// </summary>
	protected override void ResetAllCooldowns()
	{
		ResetWhipStrikeCooldown ();
		ResetVenomBiteCooldown ();
		base.ResetAllCooldowns ();
	}

	/// <summary>
	/// Does nothing without a target or once the target is dead. Phase 0 checks whip, orb and
	/// venom, phase 1 whip, orb and wall, and phase 2 wall, orb, venom and storm. Any other phase
	/// checks nothing. Between the two checks shown here, venom runs after whip, so if both are
	/// ready in phase 0 the venom request overwrites the whip one.
	/// </summary>
	protected override void UpdateStateCooldowns ()
	{
		if (m_Target == null) {
			return;
		}
		if (!(m_Target as KnightController).IsDead ()) {
			GoChase ();
			switch (m_CurrentPhase) {
			case 0:
				WhipStrikeConditions ();
				OrbOfFearConditions ();
				VenomBiteConditions ();
				break;
			case 1:
				WhipStrikeConditions ();
				OrbOfFearConditions ();
				WallOfFearConditions ();
				break;
			case 2:
				WallOfFearConditions ();
				OrbOfFearConditions ();
				VenomBiteConditions ();
				FearStormConditions ();
				break;
			default:
				break;
			}
		}
	}

    /// <summary>
    /// Runs base cancellation first, then stops every coroutine of this component, including the
    /// whip tracking and venom waves. Each live effect goes back to its pool and its field is
    /// cleared.
    /// </summary>
    protected override void CancelAttackForCutscene()
    {
        base.CancelAttackForCutscene();

        StopAllCoroutines();

        if (m_WhipStrikeFX != null)
        {
            m_WhipStrikeFX.AddToPool();
            m_WhipStrikeFX = null;
        }

        if (m_WhipAnticipationFX != null)
        {
            m_WhipAnticipationFX.AddToPool();
            m_WhipAnticipationFX = null;
        }

        if (m_WhipImpactFX != null)
        {
            m_WhipImpactFX.AddToPool();
            m_WhipImpactFX = null;
        }

        // The shield is only killed and pooled while its object is active. Otherwise the reference
        // is left as it is.
        if (m_ShieldOfAbsorbtion != null && m_ShieldOfAbsorbtion.gameObject.activeSelf)
        {
            m_ShieldOfAbsorbtion.GetComponent<ShieldOfAbsorbtionFX>().Kill();
            m_ShieldOfAbsorbtion.AddToPool();
            m_ShieldOfAbsorbtion = null;
        }

        if (m_VenomBiteComponent != null)
        {
            m_VenomBiteComponent.Kill();
            // Clearing the reference makes the next OnEnterVenomBite add a fresh VenomBite
            // component.
            m_VenomBiteComponent = null;
        }

        // Removes the combat-specific pool of each preloaded entry in the boss data.
        for (int i = 0; i < m_SOAData.ToPreload.Count; ++i)
        {
            MonoSingleton<FXManager>.Instance.RemoveCombatSpecificPool(m_SOAData.ToPreload[i].Object);
        }
    }
}
