/*
 * Tracks a timed resource that becomes ready six hours after it was last generated, with time read
 * from UnbiasedTime. A coroutine started in Start sleeps until that moment and then sets the ready
 * flag. CollectRessource clears the flag, resets the timer and restarts the wait. TurnToStone
 * stops the coroutine and records when it happened. Unstone pushes the generation time forward by
 * the stoned span, so stoned time does not count. Init should run before Start, because the
 * coroutine's first pass runs inside Start and reads these fields.
 */
using UnityEngine;
using System;
using System.Collections;

public class LavaHippie : MonoBehaviour
{
    private DateTime m_LastRessourceGenerated;
    private DateTime m_LastTimeStoned;

    private bool m_ResourceReady = false;
    private bool m_IsStoned = false;

    private Coroutine m_UpdateRessourceCoroutine;

    /// <summary>
    /// Used as a number of hours in AddHours.
    /// </summary>
    private const double SIX_HOURS = 6.0;

    public void Init(DateTime aLastRessourceGenerated, bool aIsResourceReady, DateTime aLastTimeStoned, bool aIsStoned)
    {
        m_LastRessourceGenerated = aLastRessourceGenerated;
        m_ResourceReady = aIsResourceReady;
        m_LastTimeStoned = aLastTimeStoned;
        m_IsStoned = aIsStoned;
    }

    void Start ()
    {
        m_UpdateRessourceCoroutine = StartCoroutine(UpdateRessource());
    }

    private IEnumerator UpdateRessource()
    {
        // The loop ends once the creature is stoned or the resource is ready. After a wait it
        // checks again, finds the time has passed and sets the flag, which ends the loop.
        while (!IsStoned() && !IsResourceReady())
        {
            if (IsTimeToGenerateRessource())
            {
                GenerateRessource();
            }
            else
            {
                // Example: last generated at 10:00 and now 14:30 gives 16:00 − 14:30 = 5400
                // seconds to wait.
                float lSecondsRemaining = (float)(m_LastRessourceGenerated.AddHours(SIX_HOURS) - UnbiasedTime.Instance.Now()).TotalSeconds;
                yield return new WaitForSeconds(lSecondsRemaining);
            }
        }
    }

    private bool IsStoned()
    {
        return m_IsStoned;
    }

    private bool IsResourceReady()
    {
        return m_ResourceReady;
    }

    private bool IsTimeToGenerateRessource()
    {
        if (UnbiasedTime.Instance.Now() > m_LastRessourceGenerated.AddHours(SIX_HOURS))
        {
            return true;
        }
        return false;
    }

    private void GenerateRessource()
    {
        m_ResourceReady = true;
    }

    public void TurnToStone()
    {
        m_IsStoned = true;
        m_LastTimeStoned = UnbiasedTime.Instance.Now();
        if (m_UpdateRessourceCoroutine != null)
        {
            StopCoroutine(m_UpdateRessourceCoroutine);
            m_UpdateRessourceCoroutine = null;
        }
    }

    public void Unstone()
    {
        m_IsStoned = false;
        // Example: last generated at 10:00, stoned at 12:00 and unstoned at 13:00. The time moves
        // to 11:00, so the next resource is ready at 17:00 rather than 16:00.
        m_LastRessourceGenerated += UnbiasedTime.Instance.Now() - m_LastTimeStoned;
        m_UpdateRessourceCoroutine = StartCoroutine(UpdateRessource());
    }

    public void CollectRessource()
    {
        if (IsResourceReady() && !IsStoned())
        {
            m_LastRessourceGenerated = UnbiasedTime.Instance.Now();
            m_ResourceReady = false;
            m_UpdateRessourceCoroutine = StartCoroutine(UpdateRessource());
        }
    }
}
