using BelmeZa;
using System.Collections;
using UnityEngine;

/// <summary>
/// Behavior phase that counts down its duration and calls CoroutineUpdate every frame until time
/// runs out, then ends itself.
/// </summary>
public abstract class ComboPowerBehavior : ComboPowerPhase
{
    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);

        // Setting up timing data
        m_Duration = (aPhaseData as BehaviorPhaseData).m_Duration;
        m_RemainingTime = m_Duration;

        StartCoroutine(BehaviorTiming());
    }

    private IEnumerator BehaviorTiming()
    {
        // Waits for the end of the first frame so the countdown starts after initialisation is
        // done.
        yield return new WaitForEndOfFrame();

        // With a duration of zero or less the loop never runs and the phase ends straight away.
        while (m_RemainingTime > 0)
        {
            m_RemainingTime -= UnityEngine.Time.deltaTime;

            // Call child implementation, this callback is done for very frame when the powerBehavior is still active
            CoroutineUpdate();

            yield return null;
        }

        // Clamps the overshoot from the last frame so readers never see a negative remaining time.
        m_RemainingTime = 0;

        // Passing false ends the phase normally rather than as a cancel.
        TerminatePhase(false);
    }

    public abstract void ActivateEffects();
}
