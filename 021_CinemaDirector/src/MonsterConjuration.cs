using System.Collections.Generic;

using UnityEngine;
using BelmeZa;

/// <summary>
/// Monster vortex phase: stuns and spins enemies near the vortex and drags every other targetable
/// enemy toward it.
/// </summary>
public class MonsterConjuration : ComboPowerConjuration
{
	#region Private Data

	/// <summary>
	/// These ids let the cc be released again by name.
	/// </summary>
	private const string VORTEX_CC = "MONSTER_CONJURATION_VORTEX";
	private const string PULL_CC = "MONSTER_CONJURATION_PULL";

	// This phase type optimization
	private MonsterConjurationData m_TypedData = null;

	//cc info for monsters' conjuration
	private CrowdControlledInfo m_VortexCCInfo = null;
	private CrowdControlledInfo m_PullCCInfo = null;

	// target helper instances for monsters' conjuration
	private TargetHelper m_VortexZone = null;
	private TargetHelper m_PullZone = null;

	// Simple vfx used, and control
	private PlayingFX m_VortexFX = null;
	private Transform m_VortexTransform = null;

	//Instance for applying stun effect to enemies
	private StatusEffectData m_StatusEffectData = null;
	private List<CharacterController> m_AffectedEnemyList = null;
	#endregion

	#region Behavior Methods
	/// <summary>
	///InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData).
	/// </summary> 
	public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);

		// Set data optimization
		m_TypedData = aPhaseData as MonsterConjurationData;

		//set spawn position at current combat zone center if exist, or pre-calc position 
		CombatZone leadCombatZone = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone ();
		// With no active combat zone, the vortex sits 100 units along the view through the
		// camera's screen center.
		transform.position = leadCombatZone != null ? leadCombatZone.m_Center.position : CombatEnemyUtil.GetWorldPositionByRatio (
			MonoSingleton<CombatManager>.Instance.GetCamera, new Vector2(0.5f, 0.5f), 100f);

		//create instance of affected enemy list
		m_AffectedEnemyList = new List<CharacterController> ();

		// Appear sound
		(BelmeZa.MonoSingleton<GameAudioManager>.Instance as GameAudioManager).Play2DSound(m_TypedData.m_AppearSfx, 1f, 0f);

		//create stun effect data for monsters' conjuration
		m_StatusEffectData = new StunnedEffectData ()
		{
			m_Duration = PowerUtil.GetEffect (m_TypedData.m_EffectDuration, m_PowerData.PowerColor),
			m_StatusClass = typeof(StunnedEffect),
			m_PowerColor = m_PowerData.PowerColor,
			m_PowerElement = m_PowerData.m_PowerElement,
			m_PoolName = "Power",
			m_Icon = EFX.STUNNED_FX
		}; 

		//make all fx
		AddAuraFx (m_Caster.VisualTransform);
		// The vortex fx must exist before the zones are set up, because both cc params take
		// m_VortexTransform as their center.
		AddVortexFx ();

		//setup target zones
		SetupVortexZone ();
		SetupPullZone ();
	}

	/// <summary>
	///Add fx for monsters conjuration applied at character.
	/// generates fx at mech character.
	/// </summary>
	private void AddAuraFx(Transform a_Transform)
	{
		var playingFx = PlayComboFX (m_TypedData.m_AuraFx, a_Transform.position, Vector3.zero, m_RemainingTime + 3, m_RemainingTime);

		//Cache positioning reference check each set reference
		var follower =  playingFx.gameObject.GetComponent<SimpleFollow>();

		//specify mech as o target
		follower.m_Target = a_Transform;
	}

	/// <summary>
	///Add vortex fx at monsters' conjuration at pre-calc position.
	/// </summary>
	private void AddVortexFx()
	{
		m_VortexFX = PlayComboFX (m_TypedData.m_VortexFx, transform.position, Vector3.zero, m_RemainingTime + 3, m_RemainingTime);
		//cache transform
		m_VortexTransform = m_VortexFX.transform;
	}

	/// <summary>
	///CoroutineUpdate() updates the pull and vortex targets.
	/// </summary>
	protected override void CoroutineUpdate()
	{
		//update two target list for monsters when pulling or spinning 
		if (m_PullZone != null)
			m_PullZone.UpdateTargets ();
		if (m_VortexZone != null) 
			m_VortexZone.UpdateTargets ();
	}

	/// <summary>
	/// Reports the vortex transform, not the caster, as the place where the conjuration ends.
	/// </summary>
	protected override void CallConjurationDoneEvent()
	{
		ConjurationDone (transform, this);
	}

	/// <summary>
	///	Add effect on enemy target.
	/// </summary>
	private void AddEffect(CharacterController a_Enemy)
	{
		//check if enemy is already targeted
		//break on exist
		if (m_AffectedEnemyList.Contains (a_Enemy) == true) {					
			// Each enemy is stunned at most once per conjuration, even if it leaves the vortex and
			// comes back.
			return;
		}

		var effDupCheck = a_Enemy.GetComponent<StunnedEffect> ();
		// An existing stun from any source is left alone and the enemy is not recorded, so
		// cancelling never ends a stun this conjuration did not apply.
		if (effDupCheck != null) {
			//discard already applied enemy
			return;
		}

		// The enemy is recorded even when AddStatusEffect returns null, so no retry is made.
		StunnedEffect stfxAffect = a_Enemy.AddStatusEffect<StunnedEffect>(m_PowerData.PowerColor);
		if (stfxAffect != null) {
			stfxAffect.Init (m_StatusEffectData);
		}

		//Add to affected enemy list
		m_AffectedEnemyList.Add (a_Enemy);
	}

	/// <summary>
	///SetupZoneHelper for monsters conjuration.
	///	Vortex gets all characters cc-ed as spinning phase.
	/// </summary>
	private void SetupVortexZone()
	{
		//make CCInfo just once
		if (m_VortexCCInfo == null) {
			// The params are copied from the data asset, so the shared asset is not changed by
			// setting the spin center.
			var param = new TwisterSpinBehavior.Params (m_TypedData.m_VortexParameters) {
				m_SpinCenter = m_VortexTransform,
				GetSpinRemainingTime = GetVortexRemainingTime
			};

			// Each character gets its own copy of this template (see ApplyVortexCC).
			m_VortexCCInfo = new CrowdControlledInfo (VORTEX_CC, typeof(TwisterSpinBehavior), ECrowdControlPriority.TRAPPED_IN_TORNADO, m_PowerData.PowerColor,
				param);
		}

		//create zone of nearby enemies' characters to be spinned by monsters' vortex
		m_VortexZone = new TargetHelper () {
			OnCharacterAdded = ApplyVortexCC,
			OnCharacterRemoved = RemoveVortexCC,
			RefreshTargetRule = RefreshVortexTargets
		};
	}

	/// <summary>
	///	Apply vortex cc on target characters.
	/// </summary>
	private void ApplyVortexCC(CharacterController aCharacter)
	{
		AddEffect (aCharacter);
		// The stun is added before the spin cc is applied.
		aCharacter.GetCrowdControlled (new CrowdControlledInfo (m_VortexCCInfo));
	}

	/// <summary>
	///	Remove vortex cc from target characters.
	/// </summary>
	private void RemoveVortexCC(CharacterController aCharacter)
	{
		//make control release
		aCharacter.ReleaseCrowdControl (VORTEX_CC);
	}

	/// <summary>
	///Refreshes the vortex targets.
	/// </summary>
	private List<CharacterController> RefreshVortexTargets()
	{
		//find targets in range
		return CombatEnemyUtil.FindEnemiesInRange (m_VortexTransform.position, m_TypedData.m_VortexRadius);
	}

	/// <summary>
	///SetupZoneHelper for monsters conjuration.
	///	Pull gets all characters cc-ed as draggin phase.
	/// </summary>
	private void SetupPullZone()
	{
		//make CCInfo just once
		if (m_PullCCInfo == null) {
			// Pulled enemies are dragged toward the vortex, and the drag lasts only as long as the
			// vortex remains.
			var param = new DraggedBehavior.Params (m_TypedData.m_DragParameters) { m_DragSource = m_VortexTransform, 
				GetDragRemainingTime = this.GetVortexRemainingTime};
			m_PullCCInfo = new CrowdControlledInfo (PULL_CC, typeof(DraggedBehavior), ECrowdControlPriority.MAGNETIZED, m_PowerData.PowerColor, param);

		}

		//create zone of nearby enemies' characters
		m_PullZone = new TargetHelper () {
			OnCharacterAdded = ApplyPullCC,
			OnCharacterRemoved = RemovePullCC,
			RefreshTargetRule = RefreshPullTargets
		};
	}

	/// <summary>
	///	Apply pull cc on target characters.
	/// </summary>
	private void ApplyPullCC(CharacterController aCharacter)
	{
		// Each pulled character gets its own copy of the template.
		aCharacter.GetCrowdControlled (new CrowdControlledInfo (m_PullCCInfo));
	}

	/// <summary>
	///	Remove pull cc on target characters.
	/// </summary>
	private void RemovePullCC(CharacterController aCharacter)
	{
		aCharacter.ReleaseCrowdControl (PULL_CC);
	}

	/// <summary>
	///Refreshes the drag targets.
	/// excludes all vortex targeted enemies from this list
	/// </summary>
	private List<CharacterController> RefreshPullTargets()
	{
		//all targetable characters are about to be dragged, but spinned chars is excluded
		return CombatEnemyUtil.FilterExceptions (
			CombatEnemyUtil.GetTargetableEnemyList(), RefreshVortexTargets());
	}

	/// <summary>
	///Gives the crowd control the vortex remaining time.
	/// </summary>
	private float GetVortexRemainingTime()
	{
		// Both cc behaviors query this live value, so they end when the phase timer ends.
		return m_RemainingTime;
	}

	/// <summary>
	///	ManagePhaseDone(bool aIsPhaseCanceled).
	/// </summary>
	public override void ManagePhaseDone(bool aIsPhaseCanceled)
	{
		//stop all coroutines at power end
		StopAllCoroutines ();

		//release cc for all pull zone targets
		if (m_PullZone != null) {
			// The zones are released by id rather than through OnCharacterRemoved, then cleared so
			// no callback fires again.
			for (int i = 0; i < m_PullZone.m_Targets.Count; ++ i ) {
				m_PullZone.m_Targets [i].ReleaseCrowdControl (PULL_CC);
			}
			m_PullZone.ClearTargets ();
		}

		//release cc for all vortex zone targets
		if (m_VortexZone != null)
		{
			for ( int i = 0; i < m_VortexZone.m_Targets.Count; ++ i ) {
				m_VortexZone.m_Targets [i].ReleaseCrowdControl (VORTEX_CC);
			}
			m_VortexZone.ClearTargets ();
		}

		//Remove affected list
		//Explicitly call to safeguard remove timing
		if(aIsPhaseCanceled == true && m_AffectedEnemyList != null) 
		{
			// Stuns are ended only on cancel; a normal end lets them run their own duration.
			int listCount = m_AffectedEnemyList.Count;
			//Release all stun effects applied by this conjuration
			for(int i = 0; i < listCount; ++ i) 
			{
				if (m_AffectedEnemyList [i] != null) 
				{
					StunnedEffect stunned = m_AffectedEnemyList [i].GetComponent<StunnedEffect> ();
					if (stunned != null)
					{
						stunned.EndEffect ();
					}
				}
			}
			//clear affected enemy list
			m_AffectedEnemyList.Clear ();
			// This runs only on cancel, so after a normal end the list stays allocated.
			m_AffectedEnemyList = null;
		}
	}

	#endregion
}
