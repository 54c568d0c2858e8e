#define ENABLE_ANALYTICS

using UnityEngine;
using System.Collections;

// This class handles the actual activation of powers
public class PowerActivationManager : BelmeZa.MonoSingleton<PowerActivationManager>
{
    #region Power Event Handling
    public bool m_PowerCurrentlyActive = false;
    private EPower mPowerActivated;
    private EPower mLastUsedPower;
    private bool mIsLastPowerActive;
    private bool mIsInstantChargingAttack = false;
    private bool mIsChargeAttackReady;
    private Coroutine mPowerDurationRoutine;

    // Power has finished
    public event System.Action<EPower> PowerDeactivated;

    // Power's duration is over. This is NOT the same as power having been 
    // deactivated, as certain powers simply expire when they run out of
    // duration (PowerDurationDone is called alongside PowerDeactivated)
    public event System.Action<EPower> PowerDurationDone;

    // Power duration has been decremented.
    public event System.Action<EPower, float> PowerDecrease;

    // New amount of time to add to the current power's duration.
    public event System.Action<float> PowerIncrease;

    // Power has been successfully activated (target chosen, effects applied)
    public event System.Action<EPower, bool> PowerActivationCompleted;

    // Called if player cancels a power in the middle of using it (e.g. deciding
    // not to pick a target)
    public event System.Action<EPower> PowerCanceled;

    // Called at the end of a combo power
    public event System.Action PowerCompleted;

    // Called at the start of either power or combo power cast
    public event System.Action PowerCastStarted;
    
    // Which power was activated immediately before the currently active one?
    public EPower LastUsedPower
    {
        get { return mLastUsedPower; }
        set { mLastUsedPower = value; }
    }

    public bool IsLastPowerActive
    {
        get { return mIsLastPowerActive; }
        set { mIsLastPowerActive = value; }
    }

    /// <summary>
    /// For cases like boss fight which need a way to bypass
    /// enemy CanReceiveDamage checks
    /// </summary>
    public bool PowerIsCurrentlyActive
    {
        get { return m_PowerCurrentlyActive; }
        set { m_PowerCurrentlyActive = value; }
    }
 
    public bool IsInstantChargingAttack
    {
        get { return mIsInstantChargingAttack; }
        set { mIsInstantChargingAttack = value; }
    }

    public bool IsChargeAttackReady
    {
        get { return mIsChargeAttackReady; }
        set 
        { 
            mIsChargeAttackReady = value; 
        }
    }

    protected override void Init()
    {
        // Both powers start as NONE and the duration is zeroed, so RemainingTime reads 0 before
        // any activation.
        mPowerActivated = EPower.NONE;
        mLastUsedPower = EPower.NONE;
        SetTimeDuration(0f);
    }

    // Called when a power's activation has begun.
    public void StartPowerCast(EPower aPower)
    {
        // The cast-started event fires before the activated power is recorded, so listeners still
        // see the previous value.
        if (PowerCastStarted != null)
        {
            PowerCastStarted();
        }
        mPowerActivated = aPower;
    }

    // Called when a combo power's activation has begun.
    public void StartComboCast()
    {
        if (PowerCastStarted != null)
        {
            PowerCastStarted();
        }
    }

    // Called when a power has been successfully activated.
    public void ActivationPowerDone(EPower aPower, bool aSuccess)
    {
        if (PowerActivationCompleted != null)
        {
            PowerActivationCompleted(aPower, aSuccess);
        }
    }

    //  Activates a power and begins its duration.
    public void ActivatePower(EPower aPower, float aDuration, bool aUseUnscaledDeltaTime = false)
    {
        // The duration runs as a coroutine on this singleton, so it only advances while this
        // object is active.
        mPowerDurationRoutine = StartCoroutine(ExecutePowerDuration(aPower, aDuration, aUseUnscaledDeltaTime));
    }

    //  Deactivates the currently-active power.
    private void DeactivatedPower(EPower aPower)
    {
        // The duration is zeroed before events fire, so listeners reading RemainingTime see 0.
        SetTimeDuration(0f);
        if (PowerDeactivated != null)
        {
            PowerDeactivated(aPower);
        }
        // The activated power is cleared after PowerDeactivated but before PowerDurationDone.
        // Deactivation listeners can still see it; duration-done listeners cannot.
        mPowerActivated = EPower.NONE;
        if (PowerDurationDone != null)
        {
            // When a previous power is flagged as still active, it receives its PowerDurationDone
            // first, then the current power receives its own. Both expire together.
            if (IsLastPowerActive)
            {
                PowerDurationDone(LastUsedPower);
            }

            PowerDurationDone(aPower);
        }
        BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound("PowerTime_Finish_SFX", 1f, 0, 0);

    }

    // Called when the end of a combo power is reached/
    public void ForcePowerDone(EPower aPower)
    {
        if (mPowerDurationRoutine != null)
        {
            StopCoroutine(mPowerDurationRoutine);
            mPowerDurationRoutine = null;
        }
        m_PowerCurrentlyActive = false;
        DeactivatedPower(aPower);
    }

    // Adds to the duration of the currently-active power.
    public void ChargePower(float aAmount)
    {
        // This only raises the event. The tracked duration fields are left unchanged here.
        if (PowerIncrease != null)
        {
            PowerIncrease(aAmount);
        }
    }

    //  Cancel the currently-active power.
    public void CancelAllPower()
    {
        // PowerCanceled fires before PowerDeactivated, and both receive the power before it is
        // reset to NONE. Unlike natural expiry, PowerDurationDone and the finish sound do not fire
        // here.
        if (mPowerDurationRoutine != null)
        {
            StopCoroutine(mPowerDurationRoutine);
            mPowerDurationRoutine = null;
        }
        m_PowerCurrentlyActive = false;
        if (PowerCanceled != null)
        {
            PowerCanceled(mPowerActivated);
        }
        if (PowerDeactivated != null)
        {
            PowerDeactivated(mPowerActivated);
        }
        SetTimeDuration(0f);
        mPowerActivated = EPower.NONE;
    }



    // Called after a power has been successfully activated.
    public void UpdateLastPower(EPower aPower)
    {
        // If the previous power is flagged active, this call only clears the flag and keeps the
        // old LastUsedPower. The power passed in is not recorded in that case.
        if (mIsLastPowerActive)
        {
            mIsLastPowerActive = false;
            return;
        }

        mLastUsedPower = aPower;
    }

    // Called at end of a combo power's duration.
    public void EndPower()
    {
        if (PowerCompleted != null)
        {
            PowerCompleted();
        }
    }

    #endregion

    #region Power Duration Execution

    // Remaining duration of the current power.
    public float RemainingTime
    {
        get
        {
            float remLeft = mCurrentTimeDuration - mCurrentTimeProgress;
            // Progress can pass the duration by up to one frame's delta before the loop ends. For
            // example, a duration of 5 and progress of 5.02 would give -0.02, so the value is
            // clamped to 0.
            return remLeft >= 0f ? remLeft : 0f;
        }
    }

    float mCurrentTimeDuration;
    float mCurrentTimeProgress;

    //  Sets the duration of the current power.
    public void SetTimeDuration(float a_Duration)
    {
        mCurrentTimeDuration = a_Duration;
        mCurrentTimeProgress = 0f;
    }

    //  Decreases the duration of the current power, firing
    //  an event if it expires.
    IEnumerator ExecutePowerDuration(EPower aPower, float aDuration, bool aUseUnscaledDeltaTime)
    {
        // This resets progress to 0. Calling ActivatePower again while a previous coroutine is
        // still running makes both loops add to the same shared progress counter.
        SetTimeDuration(aDuration);
        m_PowerCurrentlyActive = true;

        bool useUnscaledDeltaTime = aUseUnscaledDeltaTime;
        // This is a do-while loop, so at least one frame of progress and one PowerDecrease always
        // fire, even when aDuration is 0 or negative.
        do
        {
            // When the game is paused with timeScale 0, scaled deltaTime is 0. Switching to it
            // freezes even unscaled powers during a pause. Once time resumes, the caller's
            // original choice is restored on the next frame.
            if(Time.timeScale == 0)
            {
                aUseUnscaledDeltaTime = false;
            }
            else
            {
                aUseUnscaledDeltaTime = useUnscaledDeltaTime;
            }

            if (aUseUnscaledDeltaTime)
            {
                mCurrentTimeProgress += Time.unscaledDeltaTime;
            }
            else
            {
                mCurrentTimeProgress += Time.deltaTime;
            }

            if (PowerDecrease != null)
            {
                // Listeners receive elapsed progress, not remaining time. Use RemainingTime for
                // what is left.
                PowerDecrease(aPower, mCurrentTimeProgress);
            }
            // Yielding null advances one frame per iteration, so progress grows by one frame's
            // delta each step.
            yield return null;
        } while (mCurrentTimeProgress < mCurrentTimeDuration);

        // The flag is cleared before DeactivatedPower, so PowerDeactivated and PowerDurationDone
        // listeners already see no power as active.
        m_PowerCurrentlyActive = false;

        DeactivatedPower(aPower); 
    }
    #endregion
}
