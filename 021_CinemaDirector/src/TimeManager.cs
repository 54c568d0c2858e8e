/*
 * Polls registered pairs of PersistentTimer and callback every frame. When a timer is ongoing and
 * complete, it calls Complete on the timer and then fires the callback. Listeners can be one-shot
 * or kept. It also measures session length in real time since startup, counted from the last
 * reset, and returns two localized short time-unit strings.
 */
using System;
using System.Collections.Generic;
using BelmeZa;
using I2.Loc;
using UnityEngine;

/// <summary>
/// Watches persistent timers each frame and calls their listener once a running timer is
/// complete; keeps the current game session duration.
/// </summary>
public class TimeManager : MonoSingleton<TimeManager>
{
    private class TimerListener
    {
        public PersistentTimer m_Timer;
        public Action<PersistentTimer> m_Callback;
        public bool m_KeepListening;
    }

    private readonly List<TimerListener> m_Listeners = new List<TimerListener>();
    /// <summary>
    /// Zero until ResetCurrentGameSessionDuration is called, so at first the duration counts from
    /// application start.
    /// </summary>
    private float m_SessionStartTime;

    public float CurrentGameSessionDuration
    {
        get { return Time.realtimeSinceStartup - m_SessionStartTime; }
    }

    public void ResetCurrentGameSessionDuration()
    {
        m_SessionStartTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Without aKeepListening the listener is removed once its timer completes.
    /// </summary>
    public void RegisterTimerListener(PersistentTimer aTimer, Action<PersistentTimer> aCallback, bool aKeepListening = true)
    {
        // Duplicates are allowed: registering the same pair twice makes the callback run twice per
        // completion.
        m_Listeners.Add(new TimerListener { m_Timer = aTimer, m_Callback = aCallback, m_KeepListening = aKeepListening });
    }

    public void UnregisterTimerListener(PersistentTimer aTimer, Action<PersistentTimer> aCallback)
    {
        // Removes every entry whose timer Equals aTimer and whose delegate equals aCallback; other
        // callbacks on the same timer stay registered.
        m_Listeners.RemoveAll(x => x.m_Timer.Equals(aTimer) && x.m_Callback == aCallback);
    }

    public bool IsTimerListenerRegistered(PersistentTimer aTimer)
    {
        return m_Listeners.Exists(x => x.m_Timer.Equals(aTimer));
    }

    public string GetHourLocalized()
    {
        return LocalizationManager.GetTermTranslation("Time/HourShort");
    }

    public string GetMinuteLocalized()
    {
        return LocalizationManager.GetTermTranslation("Time/MinuteShort");
    }

    private void Update()
    {
        // Iterating a copy lets callbacks register or unregister listeners during the loop, and
        // the Contains check skips any listener removed earlier in the same pass.
        foreach (TimerListener vListener in m_Listeners.ToArray())
        {
            if (vListener.m_Timer.Ongoing && vListener.m_Timer.IsComplete && m_Listeners.Contains(vListener))
            {
                // The timer's Complete and the one-shot removal both happen before the callback
                // runs, so the callback sees their effects.
                vListener.m_Timer.Complete();
                if (!vListener.m_KeepListening)
                {
                    m_Listeners.Remove(vListener);
                }
                vListener.m_Callback(vListener.m_Timer);
            }
        }
    }
}
