using System.Collections.Generic;

using UnityEngine;
using BelmeZa;


/// <summary>
/// Tentacle phase of the monster combo: applies a damage-over-time effect to every enemy within
/// m_TentacleRange and removes it when they leave or the phase ends.
/// </summary>
public class MonsterBehavior : ComboPowerBehavior
{
	#region Constants
	//Animator trigger for tentacle out state
	private const string TENTACLE_OUT_ID = "out";
	#endregion

	#region Private Data

	//optimize short values for knowledge of specific phase data
	private MonsterBehaviorData m_TypedData = null;

	//helper for monster tentacle target list
	private TargetHelper m_TentacleTargetHelper = null;

    // Audio data
    private AudioObject m_TentacleLoopSfx = null;

	//DOT effect data for all targets
	private DamageOverTimeData m_TentacleDOTEffectData = null;

	//optimize list for all monsters' tentacle that affects enemies
	private List<DamageOverTimeEffect> m_TentacleDOTEffectList = null;

	//optimize animator of monster's tentacle visual
	private Animator m_TentacleAnimator = null;
	#endregion

	#region Behavior Methods

	/// <summary>
	///InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData).
	/// </summary> 
    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
		// Base setup must run first; m_Caster, m_Duration, m_RemainingTime and m_PowerData used
		// below are read after it.
		base.InitialisePhase(aPhaseData, aPowerData);

		// Set data optimization
        m_TypedData = aPhaseData as MonsterBehaviorData;

        // Start loop sfx
        m_TentacleLoopSfx = (BelmeZa.MonoSingleton<GameAudioManager>.Instance as GameAudioManager).Play2DSound(m_TypedData.m_TentacleIdleSfx, 1f, 0f);
        // Play2DSound can return null, so the completion callback is bound only when a sound
        // object exists.
        if(m_TentacleLoopSfx != null)
        {
            m_TentacleLoopSfx.SetPlayingCompleteCallback((aAudioObject) => {
                // Clearing the field on completion keeps ManagePhaseDone from stopping a sound
                // object that has already finished.
                m_TentacleLoopSfx = null;
            });
        }

		//create optimized list for all monsters' tentacle that affects enemies
		m_TentacleDOTEffectList = new List<DamageOverTimeEffect>();

		// Create all data used
		CreateTentacleDOTEffectData();

		// Create all FXs used
		AddTentacleFx ();
	}

    /// <summary>
    ///	CoroutineUpdate() updates the tentacle targets.
    /// </summary>
	protected override void CoroutineUpdate()
	{
		//update target list for monster tentacle dot effect
		if (m_TentacleTargetHelper != null) 
			m_TentacleTargetHelper.UpdateTargets ();
	}

	/// <summary>
	///Enable behavior effect on phase enter
	///Create monsters tentacle target helper.
	/// </summary>
    public override void ActivateEffects()
    {
		// The helper is built here rather than in InitialisePhase, so CoroutineUpdate finds no
		// targets until the effects are activated.
		CreateTentacleTargetHelper ();
    }
	#endregion

	#region Behavior Member Methods

	/// <summary>
	///Create all DOT effect data used in tentacle.
	/// </summary>
	private void CreateTentacleDOTEffectData()
	{
		// Damage inputs
		HitData hitData = CreateComboHitData (m_TypedData.m_FlatDamage, m_TypedData.m_AttackPowerPercent, m_TypedData.m_TentacleAttackColor, m_PowerData.PowerColor);
		// Every tick of the DOT shares this one HitData, so the hit sound is set once for all
		// targets.
		hitData.HitSoundName = m_TypedData.m_HitSfx;

		// DOT Effect Inputs
		m_TentacleDOTEffectData = new DamageOverTimeData ()
		{
			m_Caster = this.m_Caster,
			m_Duration = this.m_Duration,
			m_HitData = hitData,
			m_PowerColor = m_PowerData.PowerColor,
			m_PowerElement = m_PowerData.m_PowerElement,
			HitFrequency = m_TypedData.m_TentacleDOTThick,
			m_StatusClass = typeof(DamageOverTimeEffect)
		};
	}

	/// <summary>
	///Delete target helper for monster tentacle.
	/// </summary>
	private void DeleteTentacleTargetHelper()
	{
		//invalidate helper used
		if (m_TentacleTargetHelper != null)
		{
			// Callbacks are cut before dropping the helper so it can no longer add or remove
			// effects through this behavior.
			m_TentacleTargetHelper.OnCharacterAdded = null;
			m_TentacleTargetHelper.OnCharacterRemoved = null;
			m_TentacleTargetHelper.RefreshTargetRule = null;
			m_TentacleTargetHelper = null;
		}
	}

	/// <summary>
	///Create new target helper for monsters' tentacle
	///	and bind callbacks.
	/// </summary>
	private void CreateTentacleTargetHelper()
	{
		// The helper calls OnCharacterAdded for enemies entering the RefreshTentacleTarget result
		// and OnCharacterRemoved for those leaving it.
		m_TentacleTargetHelper = new TargetHelper () 
		{ 
			OnCharacterAdded = this.OnCharacterAdded,
			OnCharacterRemoved = this.OnCharacterRemoved, 
			RefreshTargetRule = RefreshTentacleTarget 
		};
	}

	/// <summary>
	///	Add DOT effect on Target character called by helper.
	/// </summary>
	private void OnCharacterAdded(CharacterController a_Enemy)
	{
		// Enemies are passed straight through; duplicate handling lives in AddDOTEffect.
		AddDOTEffect (a_Enemy);
	}

	/// <summary>
	///	Add DOT effect on target character function called from callback.
	/// </summary>
	private void AddDOTEffect(CharacterController a_Enemy)
	{
		// Only one DamageOverTimeEffect component is checked, so an effect from another caster
		// does not block this one.
		DamageOverTimeEffect stfxAffect = a_Enemy.GetComponent<DamageOverTimeEffect>();
		if (stfxAffect != null && stfxAffect.Caster == m_Caster) //skip when already applied by same caster
		{
			return;
		}

		// AddStatusEffect may return null, for example when the enemy refuses the effect.
		stfxAffect = a_Enemy.AddStatusEffect<DamageOverTimeEffect>(m_PowerData.PowerColor);
		if (stfxAffect != null) 
		{
			// All targets share m_TentacleDOTEffectData, so changing it affects every active DOT.
			stfxAffect.Init (m_TentacleDOTEffectData);

			//Add to list as handled by tentacle_list
			m_TentacleDOTEffectList.Add (stfxAffect);
		} 
		else 
		{
			// A target that could not take the effect is dropped from the helper so it can be
			// picked up again on a later update.
			m_TentacleTargetHelper.RemoveTarget (a_Enemy);
		}
	}

	/// <summary>
	///	Remove DOT effect data on target character called by helper.
	/// </summary>
	private void OnCharacterRemoved(CharacterController a_Enemy)
	{
		// Only the DamageOverTimeEffect that this behavior applied and tracks is ended.
		DamageOverTimeEffect affectedChara = null;
		foreach (DamageOverTimeEffect effect in a_Enemy.GetComponents<DamageOverTimeEffect>())
		{
			if (m_TentacleDOTEffectList.Contains(effect))
			{
				affectedChara = effect;
				break;
			}
		}
		if(affectedChara != null)
		{
			affectedChara.EndEffect();
			m_TentacleDOTEffectList.Remove (affectedChara);
		}
	}

	/// <summary>
	///Refresh target list to be affected by tentacle of monsters.
	/// Finds enemies in tentacle range.
	/// </summary>
	private List<CharacterController> RefreshTentacleTarget() 
	{
		// Range is measured from the behavior's own position, which is the point where the
		// tentacle fx is spawned.
		return CombatEnemyUtil.FindEnemiesInRange (transform.position, m_TypedData.m_TentacleRange);
	}

	/// <summary>
	///Add fx for monster tentacle target zone area.
	///sets specialized child indexing at parent fx object.
	/// </summary>
	private void AddTentacleFx()
	{
		// The fx outlives the phase by m_TentacleFadeOut so the tentacle out animation can finish.
		PlayingFX visual = PlayComboFX (m_TypedData.m_TentacleFx, transform.position, Vector3.zero, m_RemainingTime + m_TypedData.m_TentacleFadeOut);
		FXReference visualRef = visual.gameObject.GetComponent<FXReference>();

		//get tentacle animator
		m_TentacleAnimator = visualRef.GetSpecificChild (0).GetComponent<Animator>();
		// Clears any leftover out trigger on a pooled fx so the tentacle does not leave at once.
		m_TentacleAnimator.ResetTrigger (TENTACLE_OUT_ID);

		//calc delta fade time of crack fx
		float deltaFadeTime = 1 - m_TypedData.m_TentacleCrackFadeOutRatio;

		//create base tentacle crack fx
		PlayComboFX (m_TypedData.m_TentacleCrackFx, transform.position, Vector3.zero, 
			m_RemainingTime + m_TypedData.m_TentacleFadeOut * m_TypedData.m_TentacleCrackFadeOutRatio, 
			m_RemainingTime - m_TypedData.m_TentacleFadeOut * deltaFadeTime);
	}

	/// <summary>
	///	ManagePhaseDone(bool aIsPhaseCanceled).
	/// </summary>
	public override void ManagePhaseDone(bool aIsPhaseCanceled)
	{
		//Destroy tentacle target helper on phase done
		DeleteTentacleTargetHelper ();

		//Stop loop sfx
		if(aIsPhaseCanceled)
		{
			// A cancel stops the loop at once, with no fade.
			if(m_TentacleLoopSfx != null)
				m_TentacleLoopSfx.Stop();
		}
		else
		{
			// A normal end fades the loop over m_TentacleIdleSfxFadeOut seconds.
			if(m_TentacleLoopSfx != null)
				m_TentacleLoopSfx.Stop(m_TypedData.m_TentacleIdleSfxFadeOut);
		}

		//Set animator at tentacle monster
		if (m_TentacleAnimator != null) 
		{
			// The animator is dropped after triggering, so a second ManagePhaseDone does not fire
			// the out trigger again.
			m_TentacleAnimator.SetTrigger(TENTACLE_OUT_ID);
			m_TentacleAnimator = null;
		}

		//Remove tentacle affected list
		//Explicitly call to safeguard remove timing
		if(m_TentacleDOTEffectList != null) 
		{
			// The count is cached because EndEffect must not change the list during this loop.
			int listCount = m_TentacleDOTEffectList.Count;
			//Release all dot effect affected as monster tentacle
			for(int i = 0; i < listCount; ++ i) 
			{
				if (m_TentacleDOTEffectList [i] != null) 
				{
					m_TentacleDOTEffectList [i].EndEffect ();
				}
			}
			//terminate optimized monster tentacle char list
			m_TentacleDOTEffectList.Clear ();
			// Setting the list to null makes a second call skip this block. OnCharacterRemoved
			// would then hit a null list, but the helper is already unbound.
			m_TentacleDOTEffectList = null;
		}
    }
	#endregion
}
