/*
 * Tutorial step that moves the game to LevelToLoad and then runs its dialog or sub-steps. Init
 * completes at once if m_SkipIfSingleTutoStepDone is already done. Otherwise it resets the
 * sub-step counters and, when WaitForPreviousLoadingToComplete is set, defers initialization until
 * the pending level load finishes and WaitForUIToBeReady sees WaitForScreenToBeReady close. Begin
 * picks how to leave the current scene: ending combat, a splash-screen change, a normal change, or
 * no load when the world map is already active. OnLevelLoaded then shows the dialog or plays the
 * next sub-step, and Dispose unhooks both load handlers.
 */
using System.Collections;
using UnityEngine;

public class ChangeLevelTutorialStep : AbstractTutorialStep
{
    private const string WORLD_MAP_LEVEL = "WorldMap";
    private const string WORLD_MAP_LEVEL_SD = "SD_WorldMap";
    public EScene LevelToLoad;

    public bool WaitForPreviousLoadingToComplete;
    public bool IsFromSplashScreen;

    public EScreen UiToBlock;


    /// <summary>
    /// TutorialArrow serves as the "nothing to wait for" value in WaitForUIToBeReady.
    /// </summary>
    public EScreen WaitForScreenToBeReady = EScreen.TutorialArrow;

    public bool m_NavigationCanBack = true;
    public ETutorialStep m_SkipIfSingleTutoStepDone;

    public ChangeLevelTutorialStep()
	{

	}

    public override void Init()
    {
        if (BelmeZa.MonoSingleton<TutorialManager>.Instance.CompletedSingleTutorialStep.Contains(m_SkipIfSingleTutoStepDone))
        {
            Complete();
            return;

        }
        mNextSubStepIndex = -1;
        mTotalSubStep = SubStepList.Length;

        if (WaitForPreviousLoadingToComplete)
        {
            BelmeZa.MonoSingleton<UnityScreenManagerGame>.Instance.OnLevelLoadDone += OnWaitForPreviousLevelLoadDone;
        }
        else
        {
            OnInitializationCompleted();
        }
    }

    public override void Dispose()
    {
        // Both handlers can be removed even if one was never added, because removing an absent
        // delegate does nothing.
        BelmeZa.MonoSingleton<UnityScreenManagerGame>.Instance.OnLevelLoadDone -= OnWaitForPreviousLevelLoadDone;
        BelmeZa.MonoSingleton<UnityScreenManagerGame>.Instance.OnLevelLoadDone -= OnLevelLoaded;
        base.Dispose();
    }

    private void OnWaitForPreviousLevelLoadDone(int aLevelId)
    {
        // Unsubscribes itself so that later level loads do not start the wait again.
        BelmeZa.MonoSingleton<UnityScreenManagerGame>.Instance.OnLevelLoadDone -= OnWaitForPreviousLevelLoadDone;

        BelmeZa.MonoSingleton<CoroutineManager>.Instance.StartCoroutine(WaitForUIToBeReady());
    }

    private IEnumerator WaitForUIToBeReady()
    {
        if (WaitForScreenToBeReady != EScreen.TutorialArrow)
        {
            BelmeZa.UIScreen screen = BelmeZa.ScreenManager.Instance.GetScreen(EScreenMap.Value[WaitForScreenToBeReady].m_Screen);
            // Waits while the screen still exists, checking at the end of each frame, then waits a
            // further half second.
            while (screen != null)
            {
                yield return new WaitForEndOfFrame();
                screen = BelmeZa.ScreenManager.Instance.GetScreen(EScreenMap.Value[WaitForScreenToBeReady].m_Screen);
            }
        }

        yield return new WaitForSeconds(0.5f);

        OnInitializationCompleted();
    }

    #region Overrides



    public override void Begin(bool aReset = false)
    {
        string activeSceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        DebugNex.Log(activeSceneName);
        // BIG HACK!
        // Since we have to rename the worldmap scene to SD_Worlmap for the SD version
        // and that it's always refered by he tutorial xml with Worldmap
        // we need to make sure it's not doing anything anything by loading twice the worldmap
        if (activeSceneName == WORLD_MAP_LEVEL || activeSceneName == WORLD_MAP_LEVEL_SD)
        {
            // When either world map scene is already active and WorldMap is requested, nothing is
            // reloaded. Sub-steps start at once and the rest of Begin is skipped.
            if (LevelToLoad == EScene.WorldMap)
            {
                base.Begin();

                PlayNextSubStep();
                return;

            }
        }

        ScreenInfo origin = null;

        // Subscribed before any load call so that the done event raised by ChangeLevel or
        // EndCombat reaches OnLevelLoaded.
        BelmeZa.MonoSingleton<UnityScreenManagerGame>.Instance.OnLevelLoadDone += OnLevelLoaded;
        // We want to load the power collection screen
        if(LevelToLoad == EScene.PowerCollection)
        {
            // Only PowerCollection and MainMenu get an origin screen; every other level passes
            // null.
            origin = new ScreenInfo(EScreen.PowerCollectionScreen, null);
        }
        else if(LevelToLoad == EScene.MainMenu)
        {
            origin = new ScreenInfo(EScreen.MainMenu, null);
        }

        // These fight scenes are left through the combat transition instead of ChangeLevel.
        if(   activeSceneName == "AvaloniaFight" 
           || activeSceneName == "AvaloniaFight_2" 
           || activeSceneName == "ForestFight")
        {
            BelmeZa.MonoSingleton<CombatTransitionManager>.Instance.EndCombat(LevelToLoad, true, null);
        }
        else if (IsFromSplashScreen)
        {
            BelmeZa.MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(LevelToLoad, true, null, false, IsFromSplashScreen, true);
        }
        else if (LevelToLoad != EScene.WorldMap || (LevelToLoad == EScene.WorldMap && activeSceneName != WORLD_MAP_LEVEL && activeSceneName != WORLD_MAP_LEVEL_SD))
            {
            BelmeZa.MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(LevelToLoad, true, origin, m_NavigationCanBack, false, true);
        }
        else if(LevelToLoad == EScene.WorldMap)
        {
            if(activeSceneName == WORLD_MAP_LEVEL || activeSceneName == WORLD_MAP_LEVEL_SD)
            {
                OnLevelLoaded(-1);
            }
        }

        base.Begin();
    }

    private void OnLevelLoaded(int aLevelID)
    {
        BelmeZa.MonoSingleton<UnityScreenManagerGame>.Instance.OnLevelLoadDone -= OnLevelLoaded;

        // A dialog takes priority over sub-steps; OnDialogCompleted plays the next sub-step once
        // the dialog closes.
        if (mDialogList != null && mDialogList.Count > 0)
        {
            ShowDialog();
        }
        else
        {
            PlayNextSubStep();
        }
    }

    protected override void OnDialogCompleted()
    {
        PlayNextSubStep();
    }
    #endregion 

}
