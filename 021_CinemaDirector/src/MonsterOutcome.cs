using UnityEngine;
using BelmeZa;

/// <summary>
/// Monster wings outcome: a damage boost and immunity to status effects and cc for the phase, plus
/// wings fx that react to dashes.
/// </summary>
public class MonsterOutcome : ComboPowerOutcome
{
	#region Constants
	//Token for wings fx to be controlled at dash and phase-out
	public const string TRIGGER_DASH = "Dash";
	public const string TRIGGER_OUT = "Out";
	#endregion

    #region Private Data
	//optimize short values for knowledge of specific phase data
	private MonsterOutcomeData m_TypedData = null;

	//DamageModifier data class for monster outcome
	private DamageDealtModifier m_DamageEffect = null;

	//optimization for monster wings fx on dash control
	private PlayingFX m_WingsFx = null;

    private Animator m_WingsAnimator = null;

    // Loop sfx
    private AudioObject m_LoopSfx = null;

	//optimization for monster's trail fx
	private PlayingFX m_TrailFx = null;
	#endregion

	#region Behavior Methods

	/// <summary>
	///InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData).
	/// </summary> 
    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
		base.InitialisePhase(aPhaseData, aPowerData);

		//Set outcome type optimization
		m_TypedData = aPhaseData as MonsterOutcomeData;
	}

	/// <summary>
	///Enable outcome effects on the caster mech.
	/// </summary>
	public override void ActivateEffects ()
	{
        // Play looping sfx
        m_LoopSfx = (BelmeZa.MonoSingleton<GameAudioManager>.Instance as GameAudioManager).Play2DSound(m_TypedData.m_LoopSfx, 1f, 0f);
        // Play2DSound can return null; the callback clears the field once the sound finishes, so
        // Stop is never called on it afterward.
        if(m_LoopSfx != null)
        {
            m_LoopSfx.SetPlayingCompleteCallback((aAudioObject) => {
                m_LoopSfx = null;
            });
        }

		//make mech immune to status effects and crowd control
		m_Caster.IsImmuneToStatusEffect = true;
		// These flags are reset in ManagePhaseDone, so the phase must always end through it.
		m_Caster.IsImmuneToCrowdControl = true;

		//add damage modifier effect to mech character
		AddDamageEffect();

		//add wings fx on mech character's back
		AddWingsFx (m_Caster.VisualTransform);

		//add trail fx on mech character's back
		AddTrailFx (m_Caster.VisualTransform);

		//update mech dash animation fx
		m_Caster.AttachToStateMachine (MECH_STATE.DASH, StateMachineGame.TypeActionState.OnEnter, OnEnterDash);
	}

	/// <summary>
	///Add damage modifier effect for monster outcome
	/// </summary>
	private void AddDamageEffect()
	{
		// A modifier this caster applied earlier is ended first, so the boosts do not stack.
		m_DamageEffect = m_Caster.GetComponent<DamageDealtModifier>();
		// The owner is compared against the caster's gameObject here, while m_Caster itself is
		// passed to the effect data.
		if(m_DamageEffect != null && m_DamageEffect.Caster == m_Caster.gameObject)
		{
			m_DamageEffect.EndEffect();
		}

		// AddStatusEffect may return null, in which case no boost is applied.
		m_DamageEffect = m_Caster.AddStatusEffect<DamageDealtModifier>(m_PowerData.PowerColor, true);
		if(m_DamageEffect != null)
		{
			DamageDealtModifierEffectData damageData = new DamageDealtModifierEffectData();
			damageData.m_Caster = m_Caster;
			damageData.m_Duration = m_TypedData.m_Duration;
			// The multiplier is scaled by power color from m_AttackEffectRatio (default 0.3).
			damageData.DamageMultiplier = PowerUtil.GetEffect(m_TypedData.m_AttackEffectRatio, m_PowerData.PowerColor);
			damageData.m_StatusClass = typeof(DamageDealtModifier);
			damageData.m_PowerColor = m_PowerData.PowerColor;
			damageData.m_PowerElement = m_PowerData.m_PowerElement;

			//init damage modifier effect for monster
			m_DamageEffect.Init(damageData);
		}
	}

	/// <summary>
	///Add wings fx for monster outcome on target transform character
	///sets specialized child indexing at parent fx object.
	/// </summary>
	/// <param name="a_Transform">A transform.</param>
	private void AddWingsFx(Transform a_Transform)
	{
		//play wings fx
		m_WingsFx = PlayComboFX (m_TypedData.m_WingsFx, a_Transform.position, Vector3.zero, m_RemainingTime + 3, m_RemainingTime);	

		//*make initialize posiiton and rotation at mech
		m_WingsFx.transform.SetParent(a_Transform, true);
		// The fx is zeroed onto the mech after parenting, so it follows the mech's pose.
		m_WingsFx.transform.localPosition = Vector3.zero;
		m_WingsFx.transform.localEulerAngles = Vector3.zero;

		//cache FxReference at fx then can get 'patterned child' item as used animator
		GameObject refObject = m_WingsFx.gameObject.GetComponent<FXReference>().GetSpecificChild(0);
		m_WingsAnimator = refObject.GetComponent<Animator>();

		//reset state for wings animation
		m_WingsAnimator.ResetTrigger(TRIGGER_DASH);
		// Both triggers are reset in case a pooled fx still holds one from an earlier use.
		m_WingsAnimator.ResetTrigger(TRIGGER_OUT);
	}

	/// <summary>
	///Add trail fx for monster outcome
	/// </summary>
	/// <param name="a_Transform">A transform.</param>
	private void AddTrailFx(Transform a_Transform)
	{
		//play trail fx with controlling input
		m_TrailFx = PlayComboFX (m_TypedData.m_TrailFx, a_Transform.position, Vector3.zero, m_RemainingTime + 3, m_RemainingTime);	

		//*make initialize posiiton and rotation at mech
		m_TrailFx.transform.SetParent(a_Transform, true);
		// Same parenting and zeroing as the wings, so the trail follows the mech.
		m_TrailFx.transform.localPosition = Vector3.zero;
		m_TrailFx.transform.localEulerAngles = Vector3.zero;
	}

	/// <summary>
	///OnEnterDash() wait for dash-fx event-handle
	/// </summary>
	private void OnEnterDash() 
	{
		//set dash anim state
		m_WingsAnimator.SetTrigger(TRIGGER_DASH);
	}

	/// <summary>
	///	ManagePhaseDone(bool aIsPhaseCanceled).
	/// </summary>
	public override void ManagePhaseDone(bool aIsPhaseCanceled)
	{
		//stop all coroutines at power end
		StopAllCoroutines ();

		//release damage modifier
		if(m_DamageEffect != null)
		{
			// The boost ends at phase end, even though its own duration was also set.
			m_DamageEffect.EndEffect();
		}

		//update mech dash animation fx
		if (aIsPhaseCanceled == false) {
			//update mech dash animation fx for each state
			m_WingsAnimator.ResetTrigger (TRIGGER_DASH);
			// The dash trigger is cleared first so that only the out trigger plays.
			m_WingsAnimator.SetTrigger (TRIGGER_OUT);

            // Stop looping sfx with fade out
            if(m_LoopSfx != null)
                m_LoopSfx.Stop(m_TypedData.m_LoopSfxFadeOut);
		} 
		else //cancelled
		{
            // Stop looping sfx immediatly
            if(m_LoopSfx != null)
                m_LoopSfx.Stop();
		}

		//detach dash callback
		m_Caster.DetachFromStateMachine (MECH_STATE.DASH, StateMachineGame.TypeActionState.OnEnter, OnEnterDash);

		//Back to normal status
		m_Caster.IsImmuneToStatusEffect = false;
		// Immunity is cleared even on cancel, which undoes ActivateEffects.
		m_Caster.IsImmuneToCrowdControl = false;
	}

	#endregion
}
