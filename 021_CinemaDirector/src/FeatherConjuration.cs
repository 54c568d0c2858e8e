/*
 * Places a feather vortex at the centre of the screen and splits enemies into two zones, refreshed
 * on each CoroutineUpdate. Enemies within the vortex radius are put to sleep and spun around it,
 * and every other targetable enemy is dragged toward it. Each zone is a TargetHelper whose add and
 * remove callbacks grant and release a named crowd control, so an enemy pulled inside the radius
 * moves from the pull zone to the vortex zone. When the phase ends both zones are cleared, and a
 * cancel also ends the sleep effects recorded here.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FeatherConjuration : ComboPowerConjuration
{
	/// <summary>
	/// Keys used to release the crowd control each zone granted.
	/// </summary>
	private const string VORTEX_CC = "FEATHER_VORTEX_CC";
	private const string PULL_CC = "FEATHER_PULL_CC";

	private FeatherConjurationData m_TypedData;

	private PlayingFX m_FeatherVortexFX;

	private Transform m_FeatherVortexTransform;

	private TargetHelper m_FeatherVortexZone;

	private TargetHelper m_FeatherPullZone;

	private CrowdControlledInfo m_FeatherVortexCCInfo;

	private CrowdControlledInfo m_FeatherPullCCInfo;

	private StatusEffectData m_SleepStatus;

	/// <summary>
	/// Enemies put to sleep by Fadeout, kept so a canceled phase can wake them.
	/// </summary>
	private List<CharacterController> m_AsleepEnemies = new List<CharacterController>();

	public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);
		m_TypedData = (aPhaseData as FeatherConjurationData);
		// Ratio (0.5, 0.5) is the viewport centre; the vortex is placed 100 units from the camera
		// there.
		base.transform.position = CombatEnemyUtil.GetWorldPositionByRatio(CombatManager.Instance.GetCamera, new Vector2(0.5f, 0.5f), 100f);
		GameAudioManager.Instance.Play2DSound(m_TypedData.m_VortexAppear_SFX);
		m_FeatherVortexFX = PlayComboFX(m_TypedData.m_FeatherConjurationFX, base.transform.position, Vector3.zero, m_Duration + m_TypedData.m_VortexFadeoutDuration, m_Duration);
		// The vortex transform must be set before the zones are built, because the crowd-control
		// templates capture it as spin centre and drag source.
		m_FeatherVortexTransform = m_FeatherVortexFX.transform;
		m_FeatherVortexZone = SetupVortexZone();
		m_FeatherPullZone = SetupPullZone();
		m_SleepStatus = new StunnedEffectData
		{
			m_Duration = m_TypedData.m_SleepDuration,
			m_StatusClass = typeof(StunnedEffect),
			m_PowerColor = m_PowerData.PowerColor,
			m_PowerElement = m_PowerData.m_PowerElement,
			m_Icon = EFX.SLEEP_ICON,
			m_PoolName = "Power"
		};
	}

	protected override void CoroutineUpdate()
	{
		if (m_FeatherPullZone != null)
		{
			m_FeatherPullZone.UpdateTargets();
		}
		if (m_FeatherVortexZone != null)
		{
			m_FeatherVortexZone.UpdateTargets();
		}
	}

	protected override void CallConjurationDoneEvent()
	{
		ConjurationDone(base.transform, this);
	}

	private IEnumerator Fadeout()
	{
		// After m_VortexDuration the vortex effect fades, and every targetable enemy at that
		// moment is put to sleep and recorded.
		yield return new WaitForSeconds(m_TypedData.m_VortexDuration);
		m_FeatherVortexFX.FadeAndAddToPool(m_TypedData.m_VortexFadeoutDuration);
		List<CharacterController> enemies = CombatEnemyUtil.GetTargetableEnemyList();
		for (int i = 0; i < enemies.Count; i++)
		{
			m_AsleepEnemies.Add(enemies[i]);
			AddSleepEffect(enemies[i]);
		}
	}

	private void AddSleepEffect(CharacterController a_Enemy)
	{
		// An enemy that already has a StunnedEffect is left as it is, so a second call adds no
		// further sleep effect.
		StunnedEffect stunnedEffect = a_Enemy.GetComponent<StunnedEffect>();
		if (stunnedEffect != null)
		{
			return;
		}
		stunnedEffect = a_Enemy.AddStatusEffect<StunnedEffect>(m_PowerData.PowerColor, false);
		if (stunnedEffect != null)
		{
			stunnedEffect.Init(m_SleepStatus);
		}
	}

	public override void ManagePhaseDone(bool aIsPhaseCanceled)
	{
		StopAllCoroutines();
		if (m_FeatherPullZone != null)
		{
			m_FeatherPullZone.ClearTargets();
		}
		if (m_FeatherVortexZone != null)
		{
			m_FeatherVortexZone.ClearTargets();
		}
		// Sleep is cut short only on cancel; after a normal finish the recorded enemies keep their
		// sleep effect.
		if (aIsPhaseCanceled)
		{
			for (int i = 0; i < m_AsleepEnemies.Count; i++)
			{
				if (!(m_AsleepEnemies[i] == null))
				{
					StunnedEffect stun = m_AsleepEnemies[i].GetComponent<StunnedEffect>();
					if (stun != null)
					{
						stun.EndEffect();
					}
				}
			}
			m_AsleepEnemies.Clear();
		}
	}

	private TargetHelper SetupVortexZone()
	{
		// The template is built once, and each character receives its own CrowdControlledInfo
		// constructed from it.
		if (m_FeatherVortexCCInfo == null)
		{
			m_FeatherVortexCCInfo = GenerateVortexCCInfo();
		}
		TargetHelper targetHelper = new TargetHelper();
		targetHelper.OnCharacterAdded = ApplyVortexCC;
		targetHelper.OnCharacterRemoved = RemoveVortexCC;
		targetHelper.RefreshTargetRule = RefreshVortexTargets;
		return targetHelper;
	}

	private CrowdControlledInfo GenerateVortexCCInfo()
	{
		return new CrowdControlledInfo(VORTEX_CC, typeof(TwisterSpinBehavior), ECrowdControlPriority.TRAPPED_IN_TORNADO, m_PowerData.PowerColor, new TwisterSpinBehavior.Params(m_TypedData.m_VortexParameters)
		{
			m_SpinCenter = m_FeatherVortexTransform,
			GetSpinRemainingTime = GetVortexRemainingTime
		});
	}

	private void ApplyVortexCC(CharacterController aCharacter)
	{
		// Entering the vortex also puts the enemy to sleep, unless it already carries a
		// StunnedEffect.
		AddSleepEffect(aCharacter);
		aCharacter.GetCrowdControlled(new CrowdControlledInfo(m_FeatherVortexCCInfo));
	}

	private void RemoveVortexCC(CharacterController aCharacter)
	{
		aCharacter.ReleaseCrowdControl(VORTEX_CC);
	}

	private List<CharacterController> RefreshVortexTargets()
	{
		return CombatEnemyUtil.FindEnemiesInRange(m_FeatherVortexTransform.position, m_TypedData.m_VortexRadius);
	}

	private TargetHelper SetupPullZone()
	{
		if (m_FeatherPullCCInfo == null)
		{
			m_FeatherPullCCInfo = GeneratePullCCInfo();
		}
		TargetHelper targetHelper = new TargetHelper();
		targetHelper.OnCharacterAdded = ApplyPullCC;
		targetHelper.OnCharacterRemoved = RemovePullCC;
		targetHelper.RefreshTargetRule = RefreshPullTargets;
		return targetHelper;
	}

	private CrowdControlledInfo GeneratePullCCInfo()
	{
		return new CrowdControlledInfo(PULL_CC, typeof(DraggedBehavior), ECrowdControlPriority.MAGNETIZED, m_PowerData.PowerColor, new DraggedBehavior.Params(m_TypedData.m_DragParameters)
		{
			m_DragSource = m_FeatherVortexTransform,
			GetDragRemainingTime = GetVortexRemainingTime
		});
	}

	private void ApplyPullCC(CharacterController aCharacter)
	{
		aCharacter.GetCrowdControlled(new CrowdControlledInfo(m_FeatherPullCCInfo));
	}

	private void RemovePullCC(CharacterController aCharacter)
	{
		aCharacter.ReleaseCrowdControl(PULL_CC);
	}

	private List<CharacterController> RefreshPullTargets()
	{
		// Pull targets are every targetable enemy except those the vortex rule returns, so enemies
		// inside the radius are spun rather than dragged.
		return CombatEnemyUtil.FilterExceptions(CombatEnemyUtil.GetTargetableEnemyList(), RefreshVortexTargets());
	}

	private float GetVortexRemainingTime()
	{
		// Both crowd controls read their remaining time from this phase's timer.
		return m_RemainingTime;
	}
}
