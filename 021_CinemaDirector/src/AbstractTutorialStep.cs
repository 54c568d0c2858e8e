/*
 * Sub-step playback is a loop of callbacks. PlayNextSubStep clears the previous sub-step and loads
 * the next RData in a coroutine. LoadCurrentSubStep then subscribes to the loaded step and calls
 * its Init, OnSubStepInitialized begins it, and its completion calls PlayNextSubStep again until
 * the list runs out and this step completes. Sub-steps are themselves AbstractTutorialSteps, so
 * steps nest and the current-step queries walk down that chain. Init must be called before
 * PlayNextSubStep, since it sets the index and the count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

/// <summary>
/// A tutorial step (a data asset). Init prepares it and raises OnTutorialStepInitialized; Begin
/// starts it; its sub-steps (SubStepList) then play one after the other, each begun once
/// initialized; Complete raises OnTutorialStepCompleted. Coroutines run on the CoroutineManager.
/// </summary>
public abstract class AbstractTutorialStep : ScriptableObject
{
    public ETutorialStep TutorialStep;
    public bool SkipInNormalProgression;
    public bool PreloadAllSubsteps;
    public RData[] SubStepList = new RData[0];
    public List<DialogTextData> mDialogList = new List<DialogTextData>();
    public EDialogDirection m_DialogDirection = EDialogDirection.Left;

    public event Action OnTutorialStepInitialized;
    public event Action OnTutorialStepCompleted;
    public event Action OnTutorialStepReset;

    /// <summary>
    /// -1 means no sub-step has played yet. NonSerialized keeps this run state out of the saved
    /// asset.
    /// </summary>
    [NonSerialized] public int mNextSubStepIndex = -1;
    protected int mTotalSubStep;
    protected RData mCurrentSubStepData;
    protected AbstractTutorialStep mCurrentSubStep;
    private bool m_HasBegun;
    private bool m_IsCompleted;

    public AbstractTutorialStep CurrentSubStep
    {
        get { return mCurrentSubStep; }
    }

    public bool HasBegun
    {
        get { return m_HasBegun; }
    }

    public bool IsCompleted
    {
        get { return m_IsCompleted; }
    }

    public virtual EScreen CurrentMonitoredScreen
    {
        // Follows nested sub-steps down to the deepest one playing. With none playing, the result
        // is the default EScreen.
        get { return mCurrentSubStep != null ? mCurrentSubStep.CurrentMonitoredScreen : default(EScreen); }
    }

    public ETutorialStep GetCurrentMainStep()
    {
        return TutorialStep;
    }

    /// <summary>
    /// The playing sub-step's step, or this step's.
    /// </summary>
    public ETutorialStep GetCurrentSubStep()
    {
        return mCurrentSubStep != null ? mCurrentSubStep.GetCurrentSubStep() : TutorialStep;
    }

    public virtual MissionData GetCurrentMissionData()
    {
        return mCurrentSubStep != null ? mCurrentSubStep.GetCurrentMissionData() : null;
    }

    public virtual void Init()
    {
        mNextSubStepIndex = -1;
        mTotalSubStep = SubStepList.Length;
        m_HasBegun = false;
        m_IsCompleted = false;
        // With preloading, initialization is reported only after every sub-step has loaded, one
        // after another. Otherwise it is reported at once and each sub-step loads when it is
        // reached.
        if (PreloadAllSubsteps)
        {
            MonoSingleton<CoroutineManager>.Instance.StartCoroutine(LoadAllTutorialSubStep());
        }
        else
        {
            OnInitializationCompleted();
        }
    }

    protected IEnumerator LoadAllTutorialSubStep()
    {
        foreach (RData vSubStep in SubStepList)
        {
            // Empty references and sub-steps that are already loaded are skipped.
            if (!RData.IsNullOrEmpty(vSubStep) && !vSubStep.IsLoaded)
            {
                yield return vSubStep.Load();
            }
        }
        OnInitializationCompleted();
    }

    protected void OnInitializationCompleted()
    {
        if (OnTutorialStepInitialized != null)
        {
            OnTutorialStepInitialized();
        }
    }

    public virtual void Begin(bool aReset = false)
    {
        // Only marks the step as begun; subclasses start their own behaviour here.
        m_HasBegun = true;
    }

    protected void ShowDialog()
    {
        // OnDialogCompleted and OnDialogDisplayCompleted are the callbacks DialogManager calls for
        // this step's dialog list.
        MonoSingleton<DialogManager>.Instance.ShowDialog(mDialogList, OnDialogCompleted, OnDialogDisplayCompleted, true, m_DialogDirection);
    }

    /// <summary>
    /// By default a step whose dialog is over is complete.
    /// </summary>
    protected virtual void OnDialogCompleted()
    {
        Complete();
    }

    protected virtual void OnDialogDisplayCompleted()
    {
    }

    /// <summary>
    /// Plays the next sub-step, or completes this step after the last one.
    /// </summary>
    public virtual void PlayNextSubStep()
    {
        ClearLastSubStep();
        // Example with three sub-steps: the index goes -1, 0, 1, 2, and at 2 the test 2 < 2 fails
        // so the step completes. With an empty list, -1 < -1 fails, so the first call completes
        // the step.
        if (mNextSubStepIndex < mTotalSubStep - 1)
        {
            mNextSubStepIndex++;
            mCurrentSubStepData = SubStepList[mNextSubStepIndex];
            // Loading may take several frames, so it runs as a coroutine on the shared
            // CoroutineManager, because a ScriptableObject cannot start coroutines itself.
            MonoSingleton<CoroutineManager>.Instance.StartCoroutine(LoadCurrentSubStep());
        }
        else
        {
            Complete();
        }
    }

    protected virtual void ClearLastSubStep()
    {
        if (mCurrentSubStep != null)
        {
            mCurrentSubStep.OnTutorialStepInitialized -= OnSubStepInitialized;
            mCurrentSubStep.OnTutorialStepCompleted -= OnSubStepCompleted;
            // Disposing the old sub-step also clears its own current sub-step, so the whole nested
            // chain is released.
            mCurrentSubStep.Dispose();
            mCurrentSubStep = null;
        }
    }

    protected virtual IEnumerator LoadCurrentSubStep()
    {
        if (!mCurrentSubStepData.IsLoaded)
        {
            yield return mCurrentSubStepData.Load();
        }
        // Each sub-step asset must load to an AbstractTutorialStep, because 'as' gives null for
        // any other type.
        mCurrentSubStep = mCurrentSubStepData.target as AbstractTutorialStep;
        // Subscribed before Init, because Init raises OnTutorialStepInitialized at once when the
        // sub-step does not preload.
        mCurrentSubStep.OnTutorialStepInitialized += OnSubStepInitialized;
        mCurrentSubStep.OnTutorialStepCompleted += OnSubStepCompleted;
        mCurrentSubStep.Init();
    }

    private void OnSubStepInitialized()
    {
        // Handled once: unsubscribing keeps a later initialization of the same asset from
        // beginning it here again.
        mCurrentSubStep.OnTutorialStepInitialized -= OnSubStepInitialized;
        mCurrentSubStep.Begin(false);
    }

    protected virtual void OnSubStepCompleted()
    {
        PlayNextSubStep();
    }

    public virtual void Complete()
    {
        OnStepCompleted();
    }

    protected void OnStepCompleted()
    {
        // The flag is set before listeners run, so they already see IsCompleted as true.
        m_IsCompleted = true;
        if (OnTutorialStepCompleted != null)
        {
            OnTutorialStepCompleted();
        }
    }

    public virtual void Dispose()
    {
        ClearLastSubStep();
    }

    /// <summary>
    /// Clears the flags only. The sub-step index and the current sub-step stay until Init or
    /// Dispose.
    /// </summary>
    public virtual void Reset()
    {
        m_HasBegun = false;
        m_IsCompleted = false;
        if (OnTutorialStepReset != null)
        {
            OnTutorialStepReset();
        }
    }
}
