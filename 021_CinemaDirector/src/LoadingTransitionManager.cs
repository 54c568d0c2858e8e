/*
 * Shows and hides the fade transition screen and picks loading tips for it. Showing starts the
 * screen through UnityScreenManagerGame, marks it visible and listens for destroyed screens;
 * hiding acts only when marked visible. The tips flag stays set until a LoadingTransitionScreen is
 * destroyed, which also stops the listening.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class LoadingTransitionManager : MonoSingleton<LoadingTransitionManager>
{
    public List<LoadingTipsInfo>
        m_LoadingTipsInfo = new List<LoadingTipsInfo>();

    bool
        mIsTransitionVisible;
    bool
        mShowLoadingTipsOnNextLoadingTransition;

    protected override void Init()
    {
        mIsTransitionVisible = false;
    }

    public void ShowTransition()
    {
        // StartCoroutine runs the coroutine up to its first yield before the flag is set below, so
        // a first call still sees it hidden and shows the screen.
        StartCoroutine(ShowTransitionCoroutine());
        mIsTransitionVisible = true;
        ScreenManager.OnScreenDestroyed += OnTransitionDone;
    }

    public void ShowTransitionWithLoadingTips()
    {
        mShowLoadingTipsOnNextLoadingTransition = true;
        ShowTransition();
    }

    public IEnumerator ShowTransitionCoroutine()
    {
        RData
            transitionScreenRData = EScreenMap.Value[EScreen.FadeTransition].m_Screen;

        if(!mIsTransitionVisible)
        {
            yield return UnityScreenManagerGame.Instance.ShowTransitionScreen(transitionScreenRData, new object());
        }
    }

    public void HideTransition()
    {
        if(mIsTransitionVisible)
        {
            UnityScreenManagerGame.Instance.HideTransitiontScreen();
            mIsTransitionVisible = false;
        }
    }

    void OnTransitionDone(RData aScreenData, UIScreen aScreen)
    {
        if(aScreen is LoadingTransitionScreen)
        {
            mShowLoadingTipsOnNextLoadingTransition = false;
            ScreenManager.OnScreenDestroyed -= OnTransitionDone;
        }
    }

    public bool ShowLoadingTips
    {
        get
        {
            return mShowLoadingTipsOnNextLoadingTransition;
        }
    }

    public string GetRandomLoadingTip()
    {
        List<string>
            loadingTipsAvailable = new List<string>();

        for(int i = 0; i < m_LoadingTipsInfo.Count; i++)
        {
            // Skips tips unlocked later than the current onboarding step, e.g. a tip requiring
            // step 3 while the player is at step 2.
            if((int)m_LoadingTipsInfo[i].m_TutorialStepRequired > (int)OnboardingManager.Instance.CurrentOnboardingStep)
            {
                continue;
            }

            loadingTipsAvailable.Add(m_LoadingTipsInfo[i].m_Text.Text);
        }

        // Random.Range with ints excludes the upper bound; with no unlocked tip the list is empty
        // and indexing throws.
        return loadingTipsAvailable[Random.Range(0, loadingTipsAvailable.Count)];
    }

    public bool IsTransitionVisible
    {
        get
        {
            return mIsTransitionVisible;
        }
    }
}
