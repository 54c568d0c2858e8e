/*
 * Conjures an hourglass at the world point under the centre of the combat camera. It then
 * paralyzes each enemy in range that is not already paralyzed. The enemies it paralyzed are
 * tracked, so a cancelled phase can end just those effects. After a normal end the paralysis runs
 * its own duration.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class TimeConjuration : ComboPowerConjuration
{
    #region private attributes
    private TimeConjurationData m_TypedData = null;
    private List<CharacterController> m_ImmobilizedEnemies = null;
    private ParalyzedEffectData m_ImmobilizedData = null;
    #endregion

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);

        m_TypedData = aPhaseData as TimeConjurationData;

        // (0.5, 0.5) is the centre of the camera's view.
        this.transform.position = CombatEnemyUtil.GetWorldPositionByRatio(MonoSingleton<CombatManager>.Instance.GetCamera, new Vector2(0.5f, 0.5f));

        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_ConjurationAppear_SFX);
        // With the defaults, the FX lives 3.5 s (2.5 + 1) and 2.5 s is the other timing argument.
        PlayComboFX(m_TypedData.m_HourGlass_FX, this.transform.position, Vector3.zero,
            m_TypedData.m_HourGlassDuration + m_TypedData.m_HourGlassFadeoutDuration, m_TypedData.m_HourGlassDuration);

        m_ImmobilizedEnemies = new List<CharacterController>();

        m_ImmobilizedData = new ParalyzedEffectData()
        {
            m_Duration = this.m_TypedData.m_ImmobilizedDuration,
            m_StatusClass = typeof(ParalyzedEffect),
            m_PowerColor = this.m_PowerData.PowerColor,
            m_PowerElement = m_PowerData.m_PowerElement,
            m_Color = m_TypedData.m_ImmobilizedEffectColor,
            m_CCBehaviorVisual = EFX.STUNNED_FX
        };
        FunctionUtil.uForEach(CombatEnemyUtil.FindEnemiesInRange(this.transform.position, this.m_TypedData.m_ImmobilizedRadius), AddImmobilizedEffect);
    }

    #region effects
    private void AddImmobilizedEffect(CharacterController aEnemy)
    {
        // Enemies that already have a paralysis are skipped and not tracked, so a cancel never
        // ends a paralysis that this conjuration did not add.
        if (aEnemy.GetComponent<ParalyzedEffect>() != null)
        {
            return;
        }

        ParalyzedEffect lFX = aEnemy.AddStatusEffect<ParalyzedEffect>(this.m_PowerData.PowerColor, false);

        if (lFX != null)
        {
            // Tracked only when the status was actually added.
            m_ImmobilizedEnemies.Add(aEnemy);
            lFX.Init(m_ImmobilizedData);
        }
    }

    private void RemoveImmobilizedEffect(CharacterController aEnemy)
    {
        // Tracked enemies may have been destroyed since they were paralyzed.
        if (aEnemy != null)
        {
            ParalyzedEffect lStatus = aEnemy.GetComponent<ParalyzedEffect>();
            if (lStatus != null)
            {
                lStatus.EndEffect();
            }
        }
    }
    #endregion

    protected override void CallConjurationDoneEvent()
    {
        // Reports the hourglass position, meaning this conjuration's own transform.
        this.ConjurationDone(this.transform, this);
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        if (aIsPhaseCanceled)
        {
            FunctionUtil.uForEach(m_ImmobilizedEnemies, RemoveImmobilizedEffect);
            m_ImmobilizedEnemies.Clear();
        }
    }
}
