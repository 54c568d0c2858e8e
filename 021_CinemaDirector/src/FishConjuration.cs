/*
 * Places the conjuration at the current combat zone's center or, when there is none, at a point
 * derived from the camera at screen ratio (0.5, 0.5). It then plays its sound and fin-circle FX
 * and builds a fear zone. The zone confuses every enemy found within the fear radius. The targets
 * are gathered once at initialisation, and cancellation is the only path here that releases them
 * early.
 */
using UnityEngine;

public class FishConjuration : ComboPowerConjuration
{
    private const string FISH_FEAR_CC = "FISH_FEAR_CC";

    private FishConjurationData m_TypedData;
	private TargetHelper m_FearZone;

    public FishConjuration()
    {
    }

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        m_TypedData = aPhaseData as FishConjurationData;
        var currentCombatZone = BelmeZa.MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone();
        transform.position = currentCombatZone != null 
                                ? currentCombatZone.m_Center.position 
                                : CombatEnemyUtil.GetWorldPositionByRatio(BelmeZa.MonoSingleton<CombatManager>.Instance.GetCamera, new Vector2(0.5f, 0.5f), 100.0f);
		
		BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_ConjurationAppear_SFX);
        // The fin circle lives for its duration plus fadeout; the last argument is the duration
        // alone.
        PlayComboFX(m_TypedData.m_SharkFinsCircleFX, transform.position, Vector3.zero, m_TypedData.m_SharkFinsCircleDuration + m_TypedData.m_SharkFinsCircleFadeoutDuration, m_TypedData.m_SharkFinsCircleDuration);
		m_FearZone = SetupFearZone();
		// UpdateTargets is only called here, so the feared set is the enemies in range at
		// initialisation; enemies entering later are not affected.
		m_FearZone.UpdateTargets();
    }

	private TargetHelper SetupFearZone()
    {
		// The info is built once, with the fear duration and the confused icon as parameters. Each
		// added character gets its own copy through the copy constructor.
		CrowdControlledInfo fearCCInfo = new CrowdControlledInfo(FISH_FEAR_CC, typeof(ConfusedBehaviour), ECrowdControlPriority.FEARED, m_PowerData.PowerColor, new object[] { m_TypedData.m_FearDuration, EFX.CONFUSED_ICON });
        return new TargetHelper
        {
            OnCharacterAdded = aCharacter => aCharacter.GetCrowdControlled(new CrowdControlledInfo(fearCCInfo)),
            OnCharacterRemoved = aCharacter => aCharacter.ReleaseCrowdControl(FISH_FEAR_CC),
            RefreshTargetRule = () => CombatEnemyUtil.FindEnemiesInRange(transform.position, m_TypedData.m_FearRadius),
        };
	}

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
		// On a normal finish the targets are left as they are; only a cancel clears them through
		// the helper's removal callback.
		if (aIsPhaseCanceled && m_FearZone != null)
        {
			m_FearZone.ClearTargets();
        }
    }

	protected override void CallConjurationDoneEvent()
	{
		ConjurationDone(this.transform, this);
	}
}
