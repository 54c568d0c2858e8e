/*
 * Drives level and screen changes on top of the shared screen manager. A level change shows a
 * transition screen, hides open screens, loads an empty scene and frees unused assets. It then
 * loads the target scene, choosing the low-quality scene table when quality is 0, and opens any
 * requested screen. A navigation stack mixes level entries and screen entries, so GoBack can
 * reload an earlier level with its additive scenes or reopen an earlier screen. The
 * m_IsTransitioning flag blocks a second level change until the running one ends, and additive
 * scene loads wait on it so they start after the base scene.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using BelmeZa;

public class UnityScreenManagerGame : MonoSingleton<UnityScreenManagerGame>
{
    public ScreenManager.Layer m_PopupLayer; // DO NOT USE FOR LOADING!!! This layer is used to display pop-up.
    public bool m_OpenVideoHub;
    /// <summary>
    /// Set only when the world map is loaded with a transition.
    /// </summary>
    public DateTime m_LoadingStartTime;
    DateTime m_LoadingCurrentTime;

    /// <summary>
    /// Each read returns the time stored by the previous read, or by the world map load start, then
    /// restamps it to now, so two successive reads bracket the interval between them.
    /// </summary>
    public DateTime LoadingCurrentTime
    {
        get
        {
            DateTime time = m_LoadingCurrentTime;
            m_LoadingCurrentTime = System.DateTime.Now;

            return time;
        }
    }

    /// <summary>
    /// Overwritten as soon as ChangeLevel starts, before the scene has loaded; NONE stops
    /// AddCurrentLevelToStack from pushing anything.
    /// </summary>
    EScene mCurrentLevel = EScene.NONE;
    bool m_IsInWorldMap = false;

    /// <summary>
    /// Holds LevelInfo and ScreenInfo entries, newest last; GoBack pops from the end and treats
    /// anything that is not a ScreenInfo as a LevelInfo.
    /// </summary>
    List<object> mNavigationStack = new List<object>();

    /// <summary>
    /// Screens shown through ShowWidgetScreen, kept apart from the single current main screen;
    /// HideAllWidgets and HideAllScreens empty it.
    /// </summary>
    List<UIScreen> mWidgetScreenList = new List<UIScreen>();

    UIScreen mCurrentScreenInstance;

    UIScreen mCurrentTransitionScreenInstance;

    /// <summary>
    /// FadeTransition stands for "no main screen" after each reset.
    /// </summary>
    EScreen mCurrentScreenType = EScreen.FadeTransition;

    object[] mCurrentScreenParams = null;

    /// <summary>
    /// True while ChangeScreen waits for its screen to load; GoBack returns without acting while it
    /// is set.
    /// </summary>
    bool mCurrentlyNavigating = false;

    /// <summary>
    /// Screen to open when a transitioned level load ends; ShowScreenWhenLevelLoadDone opens it and
    /// sets it back to null.
    /// </summary>
    ScreenInfo mScreenToShowOnTransitionDone = null;

    MemoryProfiler m_MemoryProfiler = null;

    private const int EMPTY_SCENE_LEVEL_ID = 2;

    bool m_IsTransitioning = false;

    public event Action OnTransitionScreenDisplayed;
    public event Action<int> OnLevelLoadDone;

    /// <summary>
    /// Additive scenes requested with the current base level, rebuilt by each AddScenesAsync so
    /// GoBack can reload them together with an earlier level.
    /// </summary>
    List<EScene> m_AdditivesScenes = null;

    /// <summary>
    /// Creates the list that AddScenesAsync clears and fills, and caches the application's memory
    /// profiler.
    /// </summary>
    protected override void Init()
    {
        m_MemoryProfiler = ApplicationManager.Instance.MemoryProfiler;
        m_AdditivesScenes = new List<EScene>();
    }

    public bool IsTransitioning { get { return m_IsTransitioning; } }

    public bool IsInWorldMap
    {
        get
        {
            return m_IsInWorldMap;
        }
    }

    public EScene CurrentLevel
    {
        get
        {
            return mCurrentLevel;
        }
    }

    /// <summary>
    /// Ignored while another level change runs. The stack is updated before mCurrentLevel is
    /// overwritten because AddCurrentLevelToStack pushes the level being left, and frame-rate
    /// samples are reported under that old level's name. The transition path opens
    /// aOpenedScreenInfo only when aSaveMainScreen is true; the direct path opens it whenever it is
    /// given.
    /// </summary>
    public void ChangeLevel(EScene aLevel, bool aUseTransition = true, ScreenInfo aOpenedScreenInfo = null, bool aCanBack = false, bool aHideOnlyWidgets = false, bool aSaveMainScreen = true)
    {
        if (m_IsTransitioning)
            return;

        m_IsTransitioning = true;

        if (FrameRateProfiler.IsInstantiated)
        {
            FrameRateProfiler.Instance.ReportSampledData(mCurrentLevel.ToString());
        }

        ManageNavigationStack(aLevel, aCanBack, aOpenedScreenInfo);

        mCurrentLevel = aLevel;

        CutsceneManager.Instance.ClearCutsceneDictionary();

        if (aUseTransition)
        {       
            StartCoroutine(ChangeLevelWithTransitionAsync(aLevel, aOpenedScreenInfo, aHideOnlyWidgets, aSaveMainScreen));
        }
        else
        {
            StartCoroutine(ChangeLevelWithoutTransitionAsync(aLevel, aOpenedScreenInfo));
        }
    }
    /// <summary>
    /// Going to the world map or main menu makes that level the fallback for GoBack and empties the
    /// stack. With aCanBack the level being left is pushed. A LevelInfo for aLevel on top is then
    /// dropped; e.g. stack [LevelB, LevelA] and a change to LevelA leaves [LevelB].
    /// </summary>
    public void ManageNavigationStack(EScene aLevel, bool aCanBack, ScreenInfo aScreenInfo)
    {
        if (aLevel == EScene.WorldMap || aLevel == EScene.MainMenu)
        {
            SetDefaultScreen(aLevel, aScreenInfo);
            ClearNavigationStack();
        }
        {
            if (aCanBack)
            {
                AddCurrentLevelToStack();
            }

            if (mNavigationStack.Count > 0)
            {
                int stackID = mNavigationStack.Count - 1;
                object info = mNavigationStack[stackID];

                if (info is LevelInfo)
                {
                    LevelInfo levelInfo = info as LevelInfo;

                    if (levelInfo.Level == aLevel)
                    {
                        mNavigationStack.RemoveAt(stackID);
                    }
                }
            }
        }
    }

    // Bugfix - Fix background audio that getting played even when closing game on lost connection
    public bool ContainsActiveScreen(RData aScreenRdata)
    {
        // True only when the manager holds the screen and its game object is active.
        return ScreenManager.Instance.ContainsScreen(aScreenRdata) && (ScreenManager.Instance.GetScreen(aScreenRdata).gameObject.activeSelf);
    }


    public void ClearNavigationStack()
    {
        mNavigationStack.Clear();

    }

    /// <summary>
    /// Starts the level change and the additive loader together; the loader waits for
    /// m_IsTransitioning to clear before loading each extra scene.
    /// </summary>
    public void ChangeLevelAdditive(EScene aBaseScene, params EScene[] aAdditiveScenes)
    {
        ChangeLevel(aBaseScene, aUseTransition: true, aOpenedScreenInfo: null, aCanBack: false, aHideOnlyWidgets: false, aSaveMainScreen: true);

        StartCoroutine(AddScenesAsync(aBaseScene, aAdditiveScenes));
    }

    public void ChangeLevelAdditive(EScene aBaseScene, bool aUseTransition = true, ScreenInfo aOpenedScreenInfo = null, bool aCanBack = false, bool aHideOnlyWidgets = false, bool aSaveMainScreen = true, params EScene[] aAdditiveScenes)
    {
        ChangeLevel(aBaseScene, aUseTransition, aOpenedScreenInfo, aCanBack, aHideOnlyWidgets, aSaveMainScreen);

        StartCoroutine(AddScenesAsync(aBaseScene, aAdditiveScenes));
    }

    /// <summary>
    /// List overload used by GoBack to replay the additive scenes saved with a level.
    /// </summary>
    void ChangeLevelAdditive(EScene aBaseScene, bool aUseTransition = true, ScreenInfo aOpenedScreenInfo = null, bool aCanBack = false, bool aHideOnlyWidgets = false, bool aSaveMainScreen = true, List<EScene> aAdditiveScenes = null)
    {
        ChangeLevel(aBaseScene, aUseTransition, aOpenedScreenInfo, aCanBack, aHideOnlyWidgets, aSaveMainScreen);
		StartCoroutine(AddScenesAsync(aBaseScene, aAdditiveScenes));
	}
    /// <summary>
    /// Copies the array into a list and runs the list version to completion.
    /// </summary>
    IEnumerator AddScenesAsync(EScene aBaseScene, params EScene[] aAdditiveScenes)
    {
        List<EScene> scenes = new List<EScene>();

        for (int i = 0; i < aAdditiveScenes.Length; ++i)
        {
            scenes.Add(aAdditiveScenes[i]);
        }

        yield return StartCoroutine(AddScenesAsync(aBaseScene, scenes));
    }

	/// <summary>
	/// Clears the record first, so only the scenes of the latest call are kept. A scene equal to
	/// the base scene, without RData or with an empty name is skipped. Each load is started but not
	/// awaited, and the scene is recorded as soon as its load begins.
	/// </summary>
	IEnumerator AddScenesAsync(EScene aBaseScene, List<EScene> aAdditiveScenes)
    {
        m_AdditivesScenes.Clear();
        if (aAdditiveScenes != null)
        {
            for (int i = 0; i < aAdditiveScenes.Count; ++i)
            {
                if (aBaseScene == aAdditiveScenes[i])
                        continue;

                RData sceneRdata = GetSceneRData(aAdditiveScenes[i]);
                if (sceneRdata == null)
                    continue;

                string sceneName = sceneRdata.name;

                if (sceneName.Length <= 0)
                    continue;

                // Waits for the base level change to finish, so the extra scene is added on top of
                // the new base scene rather than the one being replaced.
                while (m_IsTransitioning)
                {
                    yield return null;
                }

                UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName, UnityEngine.SceneManagement.LoadSceneMode.Additive);
                m_AdditivesScenes.Add(aAdditiveScenes[i]);
            }
        }
    }

    /// <summary>
    /// Passes through an empty scene so the old level's assets can be unloaded before the new level
    /// loads.
    /// </summary>
    IEnumerator ChangeLevelWithTransitionAsync(EScene aLevel, ScreenInfo aOpenedScreenInfo, bool aHideOnlyWidgets, bool aSaveMainScreen)
    {
        if (aLevel == EScene.WorldMap)
        {
            m_LoadingStartTime = DateTime.Now;
            m_LoadingCurrentTime = DateTime.Now;
        }

        yield return StartCoroutine(ShowTransitionScreen());

        yield return StartCoroutine(RemoveUnusedScreenAndPooledData(aHideOnlyWidgets));

        // With only the empty scene loaded, the old level's objects are gone when unused assets
        // are freed next.
        yield return ScreenManager.Instance.ChangeLevelWithoutTransition(GetSceneRData(EScene.EmptyScene));

        yield return null;

        yield return StartCoroutine(ApplicationManager.UnloadUnusedAssets());

        if (aLevel == EScene.WorldMap)
        {

            // Map effects are prepared before the world map scene loads; m_IsInWorldMap tells the
            // next level change to remove those pools.
            yield return StartCoroutine(FXManager.Instance.PrePoolMapFX());

            m_IsInWorldMap = true;
        }

        yield return ScreenManager.Instance.ChangeLevelWithoutTransition(GetSceneRData(aLevel));

        yield return StartCoroutine(ApplicationManager.UnloadUnusedAssets());

        // The requested screen is only started here, not awaited, and is skipped entirely when
        // aSaveMainScreen is false.
        if (aOpenedScreenInfo != null && aSaveMainScreen)
        {
            mScreenToShowOnTransitionDone = aOpenedScreenInfo;
            ShowScreenWhenLevelLoadDone(0);
        }
        if (FrameRateProfiler.IsInstantiated)
        {
            FrameRateProfiler.Instance.StartSampling();
        }
        // The flag clears before OnLevelLoadDone fires, so a handler may start another
        // ChangeLevel.
        m_IsTransitioning = false;
        if (OnLevelLoadDone != null) OnLevelLoadDone((int)aLevel);
    }

    /// <summary>
    /// Raises OnTransitionScreenDisplayed only after the default transition screen's show call has
    /// been yielded.
    /// </summary>
    public IEnumerator ShowTransitionScreen()
    {
        yield return ScreenManager.Instance.ShowScreen(ScreenManager.Instance.m_DefaultTransitionScreen);
        if (OnTransitionScreenDisplayed != null)
        {
            OnTransitionScreenDisplayed.Invoke();
        }
    }

    /// <summary>
    /// With aHideOnlyWidgets the main screen stays visible, yet its stored info is still reset, so
    /// this class stops tracking it.
    /// </summary>
    IEnumerator RemoveUnusedScreenAndPooledData(bool aHideOnlyWidgets)
    {
        if (m_IsInWorldMap)
        {
            m_IsInWorldMap = false;
            FXManager.Instance.RemoveMapFXPools();
        }

        if (aHideOnlyWidgets)
        {
            yield return StartCoroutine(HideAllWidgets());
        }
        else
        {
            yield return StartCoroutine(HideAllScreens());
        }

        ResetCurrentScreenInfo();
    }

    /// <summary>
    /// Same sequence as the transition path minus the transition screen and the extra frame; it
    /// always hides every screen, always takes the empty scene from the standard table and awaits
    /// the requested screen.
    /// </summary>
    IEnumerator ChangeLevelWithoutTransitionAsync(EScene aLevel, ScreenInfo aOpenedScreenInfo)
    {
        yield return StartCoroutine(HideAllScreens());
        ResetCurrentScreenInfo();

        if (m_IsInWorldMap)
        {
            m_IsInWorldMap = false;
            FXManager.Instance.RemoveMapFXPools();
        }

        yield return ScreenManager.Instance.ChangeLevelWithoutTransition(ESceneMap.Value[EScene.EmptyScene]);
        yield return StartCoroutine(ApplicationManager.UnloadUnusedAssets());

        if (aLevel == EScene.WorldMap)
        {
            yield return StartCoroutine(FXManager.Instance.PrePoolMapFX());
            m_IsInWorldMap = true;
        }

        yield return ScreenManager.Instance.ChangeLevelWithoutTransition(GetSceneRData(aLevel));
        yield return StartCoroutine(ApplicationManager.UnloadUnusedAssets());

        if (aOpenedScreenInfo != null)
        {
            yield return ChangeScreen(aOpenedScreenInfo.ScreenType, aOpenedScreenInfo.ScreenParams);
        }
        if (FrameRateProfiler.IsInstantiated)
        {
            FrameRateProfiler.Instance.StartSampling();
        }
        m_IsTransitioning = false;
        if (OnLevelLoadDone != null) OnLevelLoadDone((int)aLevel);
    }

    /// <summary>
    /// Hides the default transition screen if the manager holds it, and resets the frame-rate
    /// samples gathered so far.
    /// </summary>
    public void HideTransition()
    {
        if (ScreenManager.Instance.ContainsScreen(ScreenManager.Instance.m_DefaultTransitionScreen))
        {
            ScreenManager.Instance.HideScreen(ScreenManager.Instance.m_DefaultTransitionScreen);
        }

        if (FrameRateProfiler.IsInstantiated)
        {
            FrameRateProfiler.Instance.SampledData.ResetSampledData();
        }
    }

    void ShowScreenWhenLevelLoadDone(int aLevelID)
    {
        ChangeScreen(mScreenToShowOnTransitionDone.ScreenType, mScreenToShowOnTransitionDone.ScreenParams);
        mScreenToShowOnTransitionDone = null;
    }

    /// <summary>
    /// Looks up the screen's RData in EScreenMap; the returned coroutine yields the loaded screen.
    /// </summary>
    public Coroutine<UIScreen> ChangeScreen(EScreen aScreen, object aParams = null, bool aCanBack = false)
    {
        // Get screen RData
        RData screen = EScreenMap.Value[aScreen].m_Screen;
        return ChangeScreen(screen, aScreen, aParams, aCanBack);
    }

    /// <summary>
    /// Sets mCurrentlyNavigating before the load starts; WaitAndStoreScreen clears it once the new
    /// screen is stored.
    /// </summary>
    Coroutine<UIScreen> ChangeScreen(RData aScreen, EScreen aScreenType, object aParams = null, bool aCanBack = false)
    {
        mCurrentlyNavigating = true;

        Coroutine<UIScreen> loader = ScreenManager.Instance.ShowAndGetScreen(aScreen, aParams);
        loader = this.StartCoroutine<UIScreen>(WaitAndStoreScreen(loader, aScreenType, aParams, aCanBack));

        return loader;
    }

    /// <summary>
    /// The previous main screen is hidden only after the new one has loaded, and is pushed first
    /// when aCanBack is set. aParams must be null or an object array, since it is cast to object[].
    /// </summary>
    IEnumerator WaitAndStoreScreen(Coroutine<UIScreen> aScreenLoader, EScreen aScreenType, object aParams = null, bool aCanBack = false)
    {
        yield return aScreenLoader.coroutine;

        if (mCurrentScreenInstance != null)
        {
            if (aCanBack)
            {
                AddCurrentScreenToStack();
            }
            ScreenManager.Instance.HideScreen(mCurrentScreenInstance);
        }

        mCurrentScreenType = aScreenType;
        mCurrentScreenInstance = aScreenLoader.Value;
        mCurrentScreenParams = (object[])aParams;
        mCurrentlyNavigating = false;

        yield return aScreenLoader.Value;
    }

    /// <summary>
    /// Pushes the current level with its open main screen, or with a null screen when none is
    /// shown.
    /// </summary>
    void AddCurrentLevelToStack()
    {
        if (mCurrentLevel != EScene.NONE)
        {
            ScreenInfo screenInfo = null;

            if (mCurrentScreenInstance != null)
            {
                screenInfo = new ScreenInfo(mCurrentScreenType, mCurrentScreenParams);
            }

            LevelInfo level = new LevelInfo(mCurrentLevel, screenInfo);
            mNavigationStack.Add(level);
        }
    }

    void AddCurrentScreenToStack()
    {
        if (mCurrentScreenInstance != null)
        {
            ScreenInfo screenInfo = new ScreenInfo(mCurrentScreenType, mCurrentScreenParams);
            mNavigationStack.Add(screenInfo);
        }
    }

    public void AddSceneToStack(EScene aScene, ScreenInfo aScreenInfo)
    {
        LevelInfo level = new LevelInfo(aScene, aScreenInfo);
        mNavigationStack.Add(level);
    }

    /// <summary>
    /// Resetting the level to NONE keeps the next ChangeLevel with aCanBack from pushing the old
    /// level.
    /// </summary>
    public void ResetAllInfo()
    {
        ResetCurrentScreenInfo();
        mCurrentLevel = EScene.NONE;
    }

    public void ResetCurrentScreenInfo()
    {
        mCurrentScreenType = EScreen.FadeTransition;
        mCurrentScreenParams = null;
        mCurrentScreenInstance = null;
    }

    /// <summary>
    /// Hides the current main screen, then loads the default level with its saved screen; until
    /// SetDefaultScreen runs this is the world map with no screen.
    /// </summary>
    void GotoDefaultScreen()
    {
        if (mCurrentScreenInstance)
        {
            HideCurrentScreen();
        }
        ChangeLevel(m_DefaultScreen, aOpenedScreenInfo: m_DefaultScreenInfo, aCanBack: false, aHideOnlyWidgets: false, aSaveMainScreen: true);
    }

    /// <summary>
    /// Does nothing while a screen change is loading. The top entry is popped: a ScreenInfo reopens
    /// that screen; a LevelInfo reloads its level when it differs from the current one, reopens its
    /// screen when only the screen differs, and otherwise falls back to the default level. An empty
    /// stack or aGotoDefaultScreen goes straight to the default level.
    /// </summary>
    public void GoBack(bool aGotoDefaultScreen = false)
    {
        if (mCurrentlyNavigating)
            return;

        
        if (!aGotoDefaultScreen && mNavigationStack.Count > 0)
        {
            int stackID = mNavigationStack.Count - 1;
            object info = mNavigationStack[stackID];

            if (info is ScreenInfo)
            {
                mNavigationStack.RemoveAt(stackID);

                ScreenInfo screenInfo = info as ScreenInfo;

                ChangeScreen(screenInfo.ScreenType, screenInfo.ScreenParams);
            }
            else
            {
                mNavigationStack.RemoveAt(stackID);
                LevelInfo levelInfo = info as LevelInfo;

                if (levelInfo.Level != mCurrentLevel)
                {
                    // The list is copied because AddScenesAsync clears m_AdditivesScenes before it
                    // reads its argument.
                    ChangeLevelAdditive(levelInfo.Level, aUseTransition: true, aOpenedScreenInfo: levelInfo.OpenedScreenInfo, aCanBack: false, aHideOnlyWidgets: false, aSaveMainScreen: true, aAdditiveScenes: new List<EScene>(m_AdditivesScenes));
                }
                else if (levelInfo.OpenedScreenInfo.ScreenType != mCurrentScreenType)
                {
                    ChangeScreen(levelInfo.OpenedScreenInfo.ScreenType, levelInfo.OpenedScreenInfo.ScreenParams);
                }
                else
                {
                    GotoDefaultScreen();
                }
            }
        }
        else
        {
            GotoDefaultScreen();
        }
    }
	
    public Coroutine<UIScreen> ShowWidgetScreen(EScreen aScreen, object aParams = null)
    {
        // Get screen RData
        RData screen = EScreenMap.Value[aScreen].m_Screen;

        return ShowWidgetScreen(screen, aParams);
    }

    public UIScreen GetScreen(EScreen aScreen)
    {
        // Get screen RData
        RData screen = EScreenMap.Value[aScreen].m_Screen;

        return ScreenManager.Instance.GetScreen(screen);
    }

    /// <summary>
    /// Widget screens leave the current main screen in place; the loaded screen is added to
    /// mWidgetScreenList.
    /// </summary>
    public Coroutine<UIScreen> ShowWidgetScreen(RData aScreen, object aParams = null)
    {
        Coroutine<UIScreen> loader = ScreenManager.Instance.ShowAndGetScreen(aScreen, aParams);
        return this.StartCoroutine<UIScreen>(WaitAndStoreWidgetScreen(loader));
    }

    /// <summary>
    /// Stores the loaded screen as the one HideTransitiontScreen will close.
    /// </summary>
    public Coroutine<UIScreen> ShowTransitionScreen(RData aScreen, object aParams = null)
    {
        Coroutine<UIScreen> loader = ScreenManager.Instance.ShowAndGetScreen(aScreen, aParams);
        return this.StartCoroutine<UIScreen>(WaitAndStoreTransitionScreen(loader));
    }

    IEnumerator WaitAndStoreWidgetScreen(Coroutine<UIScreen> aScreenLoader)
    {
        yield return aScreenLoader.coroutine;
        // A null result is not tracked and the coroutine yields no screen.
        if(aScreenLoader.Value!=null)
        {
            mWidgetScreenList.Add(aScreenLoader.Value);
            yield return aScreenLoader.Value;
        }

    }

    IEnumerator WaitAndStoreTransitionScreen(Coroutine<UIScreen> aScreenLoader)
    {
        yield return aScreenLoader.coroutine;
        mCurrentTransitionScreenInstance = aScreenLoader.Value;
    }

    public void HideWidgetScreen(EScreen aScreen)
    {
        UIScreen screen = ScreenManager.Instance.GetScreen(EScreenMap.Value[aScreen].m_Screen);

        if (screen != null)
        {
            HideWidgetScreen(screen);
        }
    }
    public void HideWidgetScreen(RData aScreen)
    {
        UIScreen screen = ScreenManager.Instance.GetScreen(aScreen);

        if (screen != null)
        {
            HideWidgetScreen(screen);
        }
    }

    /// <summary>
    /// The screen leaves the tracked list at once, even when its out animation is still playing and
    /// OnAnimationOutDone does the actual hide later.
    /// </summary>
    public void HideWidgetScreen(UIScreen aScreen)
    {
        if (aScreen == null)
        {
            return;
        }

        LegoNexScreenAnimator nexScreenAnimator = aScreen.gameObject.GetComponent<LegoNexScreenAnimator>();

        if (nexScreenAnimator != null && nexScreenAnimator.m_AnimationOut != null)
        {
            nexScreenAnimator.PlayAnimOut(OnAnimationOutDone);
        }
        else
        {
            ScreenManager.Instance.HideScreen(aScreen);
        }

        mWidgetScreenList.Remove(aScreen);
    }

    /// <summary>
    /// The reference is cleared immediately, whether the screen hides now or after its out
    /// animation.
    /// </summary>
    public void HideTransitiontScreen()
    {
        if (mCurrentTransitionScreenInstance != null)
        {
            LegoNexScreenAnimator nexScreenAnimator = mCurrentTransitionScreenInstance.gameObject.GetComponent<LegoNexScreenAnimator>();

            if (nexScreenAnimator != null && nexScreenAnimator.m_AnimationOut != null)
            {
                nexScreenAnimator.PlayAnimOut(OnAnimationOutDone);
            }
            else
            {
                ScreenManager.Instance.HideScreen(mCurrentTransitionScreenInstance);
            }

            mCurrentTransitionScreenInstance = null;
        }
    }

    void OnAnimationOutDone(UIScreen aScreen)
    {
        ScreenManager.Instance.HideScreen(aScreen);
    }

    public void HideCurrentScreen()
    {
        ScreenManager.Instance.HideScreen(mCurrentScreenInstance);
        mCurrentScreenType = EScreen.FadeTransition;
        mCurrentScreenParams = null;
        mCurrentScreenInstance = null;
    }

    /// <summary>
    /// Hides widgets one at a time from the front, waiting on each; null entries are just removed.
    /// The main screen is left alone.
    /// </summary>
    public IEnumerator HideAllWidgets()
    {
        while (mWidgetScreenList.Count > 0)
        {
            if (mWidgetScreenList[0] != null)
            {
                yield return ScreenManager.Instance.HideScreen(mWidgetScreenList[0]);
            }
            mWidgetScreenList.RemoveAt(0);
        }
    }

    /// <summary>
    /// Runs the same widget loop, then hides the current main screen and resets its stored type,
    /// parameters and instance.
    /// </summary>
    public IEnumerator HideAllScreens()
    {
        while (mWidgetScreenList.Count > 0)
        {
            if (mWidgetScreenList[0] != null)
            {
                yield return ScreenManager.Instance.HideScreen(mWidgetScreenList[0]);
            }
            mWidgetScreenList.Remove(mWidgetScreenList[0]);
        }

        if (mCurrentScreenInstance != null)
        {
            yield return ScreenManager.Instance.HideScreen(mCurrentScreenInstance);
            mCurrentScreenType = EScreen.FadeTransition;
            mCurrentScreenParams = null;
            mCurrentScreenInstance = null;
        }
    }

    /// <summary>
    /// Any quality value other than 0 uses the standard scene table.
    /// </summary>
    RData GetSceneRData(EScene aScene)
    {
        if(QualityManager.Instance.CurrentQuality == 0)         // low quality
        {
        	return ESceneMapSD.Value[aScene];
        }
        else
        {
            return ESceneMap.Value[aScene];
        }
    }

    /// <summary>
    /// False for an empty stack or when the top entry is a screen rather than a level.
    /// </summary>
    public bool IsTopOfNavigationStackWorldMap()
    {
        int stackID = mNavigationStack.Count - 1;
        object info = null;
        LevelInfo levelInfo = null;
        if (stackID >= 0)
        {
            info = mNavigationStack[stackID];
            levelInfo = info as LevelInfo;
        }

        return (stackID >= 0 && levelInfo != null && levelInfo.Level == EScene.WorldMap);
    }

    /// <summary>
    /// Level GoBack falls back to when there is no history; ManageNavigationStack updates it on
    /// every world map or main menu change.
    /// </summary>
    EScene m_DefaultScreen = EScene.WorldMap;
    ScreenInfo m_DefaultScreenInfo = null;

    public void SetDefaultScreen(EScene aScreen, ScreenInfo aScreenInfo)
    {
        m_DefaultScreen = aScreen;
        m_DefaultScreenInfo = aScreenInfo;
    }


}
