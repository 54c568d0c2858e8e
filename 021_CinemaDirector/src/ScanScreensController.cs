/*
 * Runs the pre-combat scan scene. Start clears the try-room fight state, activates two Vuforia
 * image-target datasets from persistent storage and starts LoadScreen. LoadScreen loads the sound
 * banks, creates and hides each widget screen, pools enemy and knight effects and creates the scan
 * effects, then goes either to knight selection or straight to the mission presentation. From then
 * on the scene is driven by events: as each screen is shown or hidden, handlers are subscribed or
 * removed and the hardware back button moves between OnForbiddenBack and that screen's handler.
 * Update respawns try-room enemy waves around the mech, and GoBackFromScan, GoToFight and
 * GoToCollection each call UnloadFight before leaving.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

using BelmeZa;

public class ScanScreensController : MonoBehaviour
{
    public Camera m_ARCamera;

    /// <summary>
    /// Scanner that takes most of the flow calls. UnloadFight checks that it is set before
    /// releasing anything, so once OnDestroy has cleared it, UnloadFight does nothing.
    /// </summary>
    public Scanner m_Scanner;
    /// <summary>
    /// Renderer that DisableScanPlanes turns off while the try room is shown and EnableScanPlanes
    /// turns back on. Its GameObject stays active.
    /// </summary>
    public MeshRenderer m_PixelWallMeshRenderer;
    /// <summary>
    /// Only its MeshRenderer is used, and it is toggled together with the pixel wall renderer.
    /// </summary>
    public BackgroundPlaneBehaviour m_BackgroundPlaneBehaviour;

    /// <summary>
    /// Crafting backdrop. ShowCraftingScreen turns it on, and HideCraftingScreen and the UI-pool
    /// callback turn it off.
    /// </summary>
    public GameObject m_CraftMenuScene;

    /// <summary>
    /// Both scan-room lights go off while the equip-gem screen is shown and come back on when that
    /// screen is left with back.
    /// </summary>
    public GameObject m_ScanRoomLight;
    public GameObject m_ScanRoomLight2;

    /// <summary>
    /// Loaded one by one as SFX banks in LoadSoundBank and unloaded in OnDestroy. Both loops read
    /// Length, so the array must be assigned in the scene.
    /// </summary>
    public RData[] m_SoundBanks;

    /// <summary>
    /// Its target is cast to MissionData and passed to CombatManager.SetMissionData in
    /// InitialiseCombatManagers, before any enemy pooling.
    /// </summary>
    public RData m_TryRoomMissionData;

    MechMissionPresentation mPresentationScreen;
    /// <summary>
    /// Each screen's GraphicRaycaster is enabled and disabled together with the screen's
    /// GameObject, so a hidden screen takes no UI raycasts.
    /// </summary>
    GraphicRaycaster mPresentationRaycaster;

    /// <summary>
    /// Scan UI. Its events are subscribed in ShowScanUIScreen and removed in HideScanScreen.
    /// </summary>
    ShieldScannerUI m_ComboScanUI;

    WeaknessEvaluationScreen mEvaluationScreen;
    GraphicRaycaster mEvaluationRaycaster;

    MechMissionTryRoom mTryRoomScreen;
    GraphicRaycaster mTryRoomRaycaster;
    /// <summary>
    /// Set only while the saved-combos widget is open from ShowSavedCombosScreen.
    /// TrySavedComboPower removes its three handlers and clears it.
    /// </summary>
    MechMissionComboSaved m_SavedCombosScreen;

    /// <summary>
    /// Set only between the selector branch of LoadMechSelector and OnKnightSelectionCanceled,
    /// which removes its handlers and clears it.
    /// </summary>
    KnightSelectorScreen m_KnightSelector;
    /// <summary>
    /// Stays null unless the scan type is MechMissionIntro, because LoadGemScreens runs only on
    /// that branch. HideEquipGem treats null as nothing to hide.
    /// </summary>
    EquipGemScreen m_EquipGemScreen;
    CraftGemScreen m_CraftingScreen;

    /// <summary>
    /// The effect instances below are created, and most are left inactive, during loading. They are
    /// exposed through the read-only properties at the end of the class.
    /// </summary>
    FXReference m_FxForbidenEnemyReveal;

    FXReference m_FxForbiddenEnemyElectricity;

    FXScanDetected m_FxForbiddenScanDetected;
    FXScanDetected m_FxMerlokScanDetected;

    FXReference m_FxSingleScanStart;

    FXReference m_FxSingleScanDetected;

    FXReference m_FxComboDetected;

    public RData m_FXScanDetectedToLoad;
    public RData m_MerlokScanDetectedToLoad;
    public RData m_ForbiddenFXScanDetectedToLoad;

    public RData m_ForbiddenEnemyRevealFXToLoad;

    public RData m_ForbiddenEnemyElectricityFXToLoad;

    public RData m_SingleScanStartFXToLoad;

    public RData m_SingleScanDetectedFXToLoad;

    public RData m_ComboScanDetectedFXToLoad;

    /// <summary>
    /// Most recent voice-over bank loaded by LoadPowerVO. OnDestroy unloads it when it is not
    /// empty.
    /// </summary>
    RData m_PowerVO;

    /// <summary>
    /// Every knight and enemy bank loaded through CombatTransitionManager goes into this list,
    /// including the knight voice-over banks. OnDestroy passes the whole list back for unloading.
    /// </summary>
    List<RData> m_CharacterSoundbanks = new List<RData>();
    /// <summary>
    /// Enemy and progression-table data loaded for pooling. UnloadFight disposes each entry and
    /// then clears the list, so a second UnloadFight disposes nothing again.
    /// </summary>
    List<RData> m_RDataToUnload = new List<RData>();


    /// <summary>
    /// Only the character dataset is kept here. The shield dataset is activated but its DataSet is
    /// not stored.
    /// </summary>
    DataSet m_Dataset = null;

    Coroutine m_StartLoadPowerCoroutine;
    /// <summary>
    /// Handle of the running CheckStartLoadingComboPower wrapper, so a new StartLoadComboPower call
    /// can stop it first.
    /// </summary>
    Coroutine m_LoadPowerCoroutine;
    /// <summary>
    /// Handle of the inner LoadComboPowerCoroutine that the wrapper waits on.
    /// </summary>
    Coroutine m_LoadRDataPowerCoroutine;

    const float VS_SCREEN_DURATION = 4.5f;

    /// <summary>
    /// Set when the try room is left with back, or with continue when there is no mission. Also
    /// exposed through BackButtonFromTry.
    /// </summary>
    public bool m_BackButtonFromTry = false;

    /// <summary>
    /// Enemies of the current try-room wave. SpawnWaveAroundPlayer replaces it with a fresh list,
    /// Update polls it and KillSpawnedEnemys empties it.
    /// </summary>
    List<EnemyController> m_EnemySpawnedList = new List<EnemyController>();
    /// <summary>
    /// True from the moment Update starts a wave until SpawnWaveAroundPlayer finishes spawning it.
    /// This stops Update from starting overlapping waves during the spawn delay.
    /// </summary>
    bool m_IsWaitingToSpawnEnemies = false;

    bool m_EvalScreenShown = false;

    /// <summary>
    /// Index of the next wave in the first combat zone's wave list. It wraps back to 0 after the
    /// last wave.
    /// </summary>
    int m_CurrentEnemyWaveIndex;

    public DefaultTrackableEventHandler m_DefaultTrackableEventHandler = null;

    #region Startup

    /// -----------------------------------------------------------------------
    /// Start
    /// -----------------------------------------------------------------------
    void Start()
    {
		// Pre-combat music plays only when there is mission data. A null mission is the same case
		// IsFromScanScreenButton reports.
		if (CombatTransitionManager.Instance.CurrentMissionData != null)
		{
			MonoSingleton<GameAudioManager>.Instance.PlayPreCombatSelectorMusic(CombatTransitionManager.Instance.CurrentMissionData.m_PreCombatMusic);
		}

        // Turning the fight off before loading keeps Update from spawning waves until StartFight
        // turns it on.
        MonoSingleton< EnemySpawnManager >.Instance.IsFightOngoing = false;
        MonoSingleton< EnemySpawnManager >.Instance.ClearCurrentCombatZone();

        // Dataset activation is synchronous and finishes before any coroutine-based loading
        // starts.
        LoadDataSet();

        StartCoroutine(LoadScreen());
    }

    /// -----------------------------------------------------------------------
    /// OnDestroy
    /// -----------------------------------------------------------------------
    void OnDestroy()
    {
		// Removes the default back handler, which several steps register again as screens close.
		InputManager.Instance.UnregisterBackButton(OnForbiddenBack);

        // Banks are unloaded only when an AudioManager exists. The references are cleared below
        // either way.
        if(AudioManager.IsInstantiated)
        {

            for (int i = 0; i < m_SoundBanks.Length; i++)
            {
                AudioManager.Instance.UnloadSoundBank(m_SoundBanks[i]);
            }

            if(!RData.IsNullOrEmpty(m_PowerVO))
            {
                AudioManager.Instance.UnloadSoundBank(m_PowerVO);
            }
            
            // Hands back every character and enemy bank collected during loading.
            CombatTransitionManager.Instance.UnloadSoundBank(m_CharacterSoundbanks);
        }

        // Clearing m_Scanner here means any later UnloadFight call returns without touching the
        // pools.
        m_ARCamera = null;
        
        m_Scanner = null;
        m_PixelWallMeshRenderer = null;
        m_BackgroundPlaneBehaviour = null;
        
        m_CraftMenuScene = null;

        m_ScanRoomLight = null;
        m_ScanRoomLight2 = null;

        m_SoundBanks = null;

        m_TryRoomMissionData = null;

        mPresentationScreen = null;
        mPresentationRaycaster = null;

        m_ComboScanUI = null;
        
        mEvaluationScreen = null;
        mEvaluationRaycaster = null;
        
        mTryRoomScreen = null;
        mTryRoomRaycaster = null;
        m_SavedCombosScreen = null;
        
        m_KnightSelector = null;
        m_EquipGemScreen = null;
        m_CraftingScreen = null;
        
        m_FxComboDetected = null;
        
        m_FxForbidenEnemyReveal = null;
        m_FxForbiddenScanDetected = null;

        m_FxForbiddenEnemyElectricity = null;
        
        m_ForbiddenFXScanDetectedToLoad = null;
        m_ForbiddenEnemyRevealFXToLoad = null;
        m_ForbiddenEnemyElectricityFXToLoad = null;
        
        m_MerlokScanDetectedToLoad = null;

        m_ComboScanDetectedFXToLoad = null;
        m_SingleScanDetectedFXToLoad = null;
        m_SingleScanStartFXToLoad = null;

        m_PowerVO = null;

        // Only the lists are cleared here. m_RDataToUnload is left as it is and is emptied by
        // UnloadFight.
        m_CharacterSoundbanks.Clear();
        
        m_EnemySpawnedList.Clear();
        
    }

    /// <summary>
    /// Loads everything in a fixed order. InitialiseCombatManagers gives CombatManager its mission
    /// data before LoadCombatStuff reads the wave list. LoadEvaluation must finish before
    /// LoadGemScreens and LoadMechSelector, because both pass their screen to mEvaluationScreen.
    /// The scanner is told LoadingDone only after every screen and effect exists.
    /// </summary>
    private IEnumerator LoadScreen()
    {

        InitialiseCombatManagers();

        yield return StartCoroutine(LoadSoundBank());

        yield return StartCoroutine(LoadPresentation());

        yield return StartCoroutine(LoadScanner());

        yield return StartCoroutine(LoadEvaluation());

        yield return StartCoroutine(LoadTryRoomScreen());

        yield return StartCoroutine(LoadCombatStuff());

        yield return StartCoroutine(LoadScanFX());
        
        m_Scanner.LoadingDone();



        // Other scan types skip the gem screens, the forbidden effects and the selector, and go
        // straight to loading the characters and starting the presentation.
        if (CombatTransitionManager.Instance.NextScanType != EScanType.MechMissionIntro)
        {
            yield return StartCoroutine(FinishMechSelection());
        }
        else
        {

            // Intro path: the gem screens and the two forbidden-enemy effects load before the
            // selector. The selector may itself end in FinishMechSelection when no choice is
            // needed.
            yield return StartCoroutine(LoadGemScreens());

            yield return StartCoroutine(PreloadForbiddenEnemyRevealFX());

            yield return StartCoroutine( PreloadForbiddenEnemyElectricityFX() );

            yield return StartCoroutine(LoadMechSelector());
        }

        // Runs once the branch above returns. On the selector path the player may still be
        // choosing a knight at this point.
        m_Scanner.CheckForbiddenColor();

        // Stops the device camera and removes the loading transition at the end of loading.
        CameraDevice.Instance.Stop();
        UnityScreenManagerGame.Instance.HideTransition();
    }

    /// -----------------------------------------------------------------------
    /// LoadSoundBank
    /// -----------------------------------------------------------------------
    private IEnumerator LoadSoundBank()
    {
        // Loads the banks one after another and waits for each. Nothing is loaded when there is no
        // AudioManager.
        if (AudioManager.IsInstantiated)
        {
            for (int i = 0; i < m_SoundBanks.Length; i++)
            {
                yield return AudioManager.Instance.LoadSoundBank(new SoundBankInfo(m_SoundBanks[i], SoundCategory.SFX.ToString()));
            }
        }
    }

    /// -----------------------------------------------------------------------
    /// LoadPresentation
    /// -----------------------------------------------------------------------
    private IEnumerator LoadPresentation()
    {
        // ShowWidgetScreen creates and shows the screen. It is deactivated right after loading so
        // it stays hidden until StartMissionPresentation.
        Coroutine<UIScreen> screenLoader = UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.MechMissionPresentation, null);
        yield return screenLoader.coroutine;

        mPresentationScreen = (MechMissionPresentation)screenLoader.Value;
        mPresentationRaycaster = mPresentationScreen.gameObject.GetComponentInChildren<GraphicRaycaster>();

        mPresentationScreen.gameObject.SetActive(false);
        mPresentationRaycaster.enabled = false;
    }

    /// -----------------------------------------------------------------------
    /// LoadScanner
    /// -----------------------------------------------------------------------
    private IEnumerator LoadScanner()
    {
        Coroutine<UIScreen> screenLoader = UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.ShieldScanUI, null);
        yield return screenLoader.coroutine;

        m_ComboScanUI = (ShieldScannerUI)screenLoader.Value;

        m_ComboScanUI.gameObject.SetActive(false);
        m_ComboScanUI.HideTargetFrame();
        // Combo mode for every scan type except ScanOnlyPower.
        m_ComboScanUI.SetComboScanMode(CombatTransitionManager.Instance.NextScanType != EScanType.ScanOnlyPower);

        if (CombatTransitionManager.Instance.NextScanType == EScanType.MechMissionIntro)
        {
            // The intro scan cannot switch between single and combo scanning.
            m_ComboScanUI.HideScanSwitchButtons();
        }
    }

    /// -----------------------------------------------------------------------
    /// LoadGemScreens
    /// -----------------------------------------------------------------------
    private IEnumerator LoadGemScreens()
    {
        Coroutine<UIScreen> screenLoader = UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.EquipGemScreen, null);
        yield return screenLoader.coroutine;

        m_EquipGemScreen = (EquipGemScreen)screenLoader.Value;
        // Each gem screen is initialised, its raycaster enabled and the screen then hidden.
        // ShowEquipGem and ShowCraftingScreen activate them later.
        m_EquipGemScreen.InitInfos(null);
        m_EquipGemScreen.m_GraphicRayCaster.enabled = true;
        m_EquipGemScreen.gameObject.SetActive(false);

        // Gives the evaluation screen a reference to the equip-gem screen.
        mEvaluationScreen.SetGemScreenCallback(m_EquipGemScreen);

        screenLoader = UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.CraftGemScreen, null);
        yield return screenLoader.coroutine;

        m_CraftingScreen = (CraftGemScreen)screenLoader.Value;
        m_CraftingScreen.InitInfos(new object[] { true });
        m_CraftingScreen.m_GraphicRaycaster.enabled = true;

        m_CraftingScreen.gameObject.SetActive(false);

		// The UI pools load through a callback. LoadGemScreens does not wait for them and returns
		// at once.
		FXManager.Instance.LoadUISPecificPools(OnUISpecificPoolLoaded);
    }

	void OnUISpecificPoolLoaded(PoolGroup aPoolGroup)
	{
		// m_CraftingScreen is set before this callback is requested and only cleared in OnDestroy,
		// so null here means the scene was torn down first.
		if (m_CraftingScreen != null)
		{
			m_CraftingScreen.OnUISpecificPoolLoaded(aPoolGroup);
			m_CraftMenuScene.SetActive(false);
		}
	}

    /// -----------------------------------------------------------------------
    /// LoadMechSelector
    /// -----------------------------------------------------------------------
    private IEnumerator LoadMechSelector()
    {
        // Do mech selection if the player unlocked more than 1 and not specified
        if (ProgressionManager.Instance.GetUnlockedMechList().Count >= 2 && CombatTransitionManager.Instance.CurrentMissionData.m_KnightSpecificBattle == EKnightType.None)
        {
            // A selector is shown only with at least two unlocked mechs and a mission not tied to
            // one knight type. Otherwise the knight is chosen automatically below.
            Coroutine<UIScreen> screenLoader = UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.KnightSelectorScreen, new object[] { true });
            yield return screenLoader.coroutine;

            m_KnightSelector = (KnightSelectorScreen)screenLoader.Value;

            // While the selector is up the default back handler is off. FinishMechSelection
            // registers it again.
            InputManager.Instance.UnregisterBackButton(OnForbiddenBack);
            m_KnightSelector.OnSelectionFinished += OnMechSelectionFinished;
            m_KnightSelector.OnKnightClicked += KnightClicked;
            m_KnightSelector.InitKnightSelector( true );

            mEvaluationScreen.SetKnightScreenCallback(m_KnightSelector); 

            // Waits one frame at a time until the selector reports it is initialised, and only
            // then hooks the back events.
            while (!m_KnightSelector.IsInitialized)
            {
                yield return null;
            }

            // Both handlers run on back, in subscription order. OnMechBackClicked hides the
            // selector and leaves the scene, then OnKnightSelectionCanceled removes all four
            // handlers and hides the widget.
            m_KnightSelector.OnBackRequested += OnMechBackClicked;
            m_KnightSelector.OnBackRequested += OnKnightSelectionCanceled;
        }

        else
        {
            // Single-choice path: the knight is picked from the mission data and the flow
            // continues without a screen.
            CombatManager.Instance.AutoSelectKnight( CombatTransitionManager.Instance.CurrentMissionData, true );

            yield return StartCoroutine(FinishMechSelection());
        }
    }

    /// <summary>
    /// Previews the clicked knight's background color in the virtual world. Forbidden fights keep
    /// their own color, so clicks there change nothing.
    /// </summary>
    void KnightClicked(EKnightType aType)
    {
        //Ignore filter color on Forbidden Fight, if they test
        if (!CombatTransitionManager.Instance.IsNextCombatForbidden)
        {
            m_Scanner.GetBackToVirtualWorldSuperInstant();
            m_Scanner.SetBackgroundColorFromKnightType(aType);
        }
    }

    void OnMechBackClicked()
    {
        m_KnightSelector.gameObject.SetActive(false);
        GoBackFromScan();
    }

    void OnMechSelectionFinished()
    {
        // Removes the selector's handlers and hides it before loading the chosen characters.
        OnKnightSelectionCanceled();

        StartCoroutine(FinishMechSelection());
    }

    /// <summary>
    /// Shared end of both selection paths. It pools the chosen characters, restores the default
    /// back handler, lets the scanner pick up its references and starts the presentation.
    /// </summary>
    IEnumerator FinishMechSelection()
    {
        yield return StartCoroutine(LoadPlayerCharacters());

        InputManager.Instance.RegisterBackButton(OnForbiddenBack);
        m_Scanner.InitReferences();

        StartMissionPresentation();
    }

    /// <summary>
    /// Removing every handler here lets LoadMechSelector subscribe again without doubling up when
    /// the player later returns to mech selection.
    /// </summary>
    void OnKnightSelectionCanceled()
    {
        m_KnightSelector.OnBackRequested -= OnMechBackClicked;
        m_KnightSelector.OnSelectionFinished -= OnMechSelectionFinished;
        m_KnightSelector.OnBackRequested -= OnKnightSelectionCanceled;
        m_KnightSelector.OnKnightClicked -= KnightClicked;

        UnityScreenManagerGame.Instance.HideWidgetScreen(EScreen.KnightSelectorScreen);
        m_KnightSelector = null;
    }


    /// -----------------------------------------------------------------------
    /// Load Evaluation screen
    /// -----------------------------------------------------------------------
    private IEnumerator LoadEvaluation()
    {
        Coroutine<UIScreen> screenLoader = UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.WeaknessEvaluation, null);
        yield return screenLoader.coroutine;

        mEvaluationScreen = (WeaknessEvaluationScreen)screenLoader.Value;
        mEvaluationRaycaster = mEvaluationScreen.gameObject.GetComponentInChildren<GraphicRaycaster>();
        // The evaluation screen is given the scanner and then polled once per frame until it
        // reports it is initialised.
        mEvaluationScreen.Init( m_Scanner );

        while (!mEvaluationScreen.IsInitialized)
        {
            yield return null;
        }

        mEvaluationScreen.gameObject.SetActive(false);
        mEvaluationRaycaster.enabled = false;
    }


    /// -----------------------------------------------------------------------
    /// Load Mission Tryroom
    /// -----------------------------------------------------------------------
    private IEnumerator LoadTryRoomScreen()
    {

        Coroutine<UIScreen> screenLoader = UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.MechMissionTryRoom, null);
        yield return screenLoader.coroutine;

        mTryRoomScreen = (MechMissionTryRoom)screenLoader.Value;
        mTryRoomRaycaster = mTryRoomScreen.gameObject.GetComponentInChildren<GraphicRaycaster>();

        mTryRoomScreen.gameObject.SetActive(false);
        mTryRoomRaycaster.enabled = false;
    }

    /// -----------------------------------------------------------------------
    /// Load combat stuff
    /// -----------------------------------------------------------------------
    private IEnumerator LoadCombatStuff()
    {
        // If its mech mission intro, load the miniboss too
        if (CombatTransitionManager.Instance.NextScanType == EScanType.MechMissionIntro)
        {
            EEnemy enemyToUse = EEnemy.NONE;
            // In an arena battle the featured arena enemy is pooled and also written into the
            // mission as MinibossEnemyType, so later readers of the mission data get the same
            // enemy.
            if(CombatTransitionManager.Instance.CurrentMissionData.BattleType == EBattleType.ARENA)
            {
                enemyToUse =  ProgressionManager.Instance.ArenaProgression.m_ArenaPreloadingData.m_CurrentFeaturedEnemy;
                CombatTransitionManager.Instance.CurrentMissionData.MinibossEnemyType = ProgressionManager.Instance.ArenaProgression.m_ArenaPreloadingData.m_CurrentFeaturedEnemy;
            }
            else
            {
                enemyToUse = CombatTransitionManager.Instance.CurrentMissionData.MinibossEnemyType;
            }

            yield return StartCoroutine(AddMiniBossToPool(enemyToUse));
        }

        // Waves start from the first entry each time the scene loads.
        m_CurrentEnemyWaveIndex = 0;
        yield return StartCoroutine(AddTryRoomEnemiesToPool());

        // Generic combat pool, loaded after the enemy-specific pool entries are added.
        yield return FXManager.Instance.LoadMinimalGenericCombatPool();

    }

    IEnumerator LoadPlayerCharacters()
    {
        // Pools the effects and banks of the last first-used mech. Other scan types also pool the
        // last first-used knight.
        yield return StartCoroutine(AddKnightFXToPool(EKnightMap.GetKnightData(ProgressionManager.Instance.GetLastFirstUsedMech())));

        if (CombatTransitionManager.Instance.NextScanType != EScanType.MechMissionIntro)
        {
            yield return StartCoroutine(AddKnightFXToPool(EKnightMap.GetKnightData(ProgressionManager.Instance.GetLastFirstUsedKnight())));
        }

        // Loads the combat-specific pool after the AddCombatSpecificPool calls above have added
        // their entries.
        yield return FXManager.Instance.LoadCombatSpecificPool();
    }

    void InitialiseCombatManagers()
    {
        CombatManager.Instance.PrepareForScene();
        // Uses the try-room mission, not the current campaign mission, as CombatManager's mission
        // data.
        CombatManager.Instance.SetMissionData(m_TryRoomMissionData.target as MissionData);

        // Unity object truth test: the modifier is cleared only when a live ComboPowerManager
        // exists.
        if (ComboPowerManager.Instance)
        {
            ComboPowerManager.Instance.ClearComboPowerElementModifier();
        }
    }

    /// -----------------------------------------------------------------------
    /// Add Knight Fx To pool
    /// -----------------------------------------------------------------------
    private IEnumerator AddKnightFXToPool(KnightData aKnightData)
    {
        // Visual reference is pooled with one instance. The SFX banks and then the localised
        // voice-over bank are recorded for OnDestroy and loaded in turn.
        FXManager.Instance.AddCombatSpecificPool(aKnightData.m_VisualReference, 1);

        m_CharacterSoundbanks.AddRange(aKnightData.SoundBankToLoad);
        yield return StartCoroutine(CombatTransitionManager.Instance.LoadSoundBank(aKnightData.SoundBankToLoad, SoundCategory.SFX.ToString()));

        RData knightVOSoundBank = aKnightData.m_SoundBankVO.LocalizedSoundBank;

        m_CharacterSoundbanks.Add(knightVOSoundBank);
        yield return StartCoroutine(CombatTransitionManager.Instance.LoadSoundBank(knightVOSoundBank, SoundCategory.SFX.ToString()));

        // Deduplicates preload entries within this knight. The first quantity seen for an object
        // wins. For example, entries (A,3), (B,2), (A,5) add pools A with 3 and B with 2.
        var quantityByPool = new Dictionary<RData, int>();
        var toPreload = aKnightData.ToPreload;
        for (int j = 0; j < toPreload.Count; ++j)
        {
            if (!quantityByPool.ContainsKey(toPreload[j].Object))
            {
                quantityByPool.Add(toPreload[j].Object, toPreload[j].Quantity);
                FXManager.Instance.AddCombatSpecificPool(toPreload[j].Object, toPreload[j].Quantity);
            }
        }
    }

    private IEnumerator AddMiniBossToPool(EEnemy aBoss, int aQuantity = 1)
    {
        EEnemy miniboss = aBoss;

        // The enemy data is loaded and the map entry recorded for disposal before its progression
        // table is loaded and attached to the EnemyData.
        yield return EEnemyMap.GetValue(miniboss).Load();

        EnemyData enemyData = EEnemyMap.GetValue(miniboss).target as EnemyData;

        m_RDataToUnload.Add(EEnemyMap.GetValue(miniboss));

        yield return enemyData.m_ProgressionTableData.Load();

        enemyData.ProgressionTable = enemyData.m_ProgressionTableData.target as EnemyProgressionTable;

        m_RDataToUnload.Add(enemyData.m_ProgressionTableData);

        FXManager.Instance.AddCombatSpecificPool(enemyData.VisualReference, 1);

        // A forbidden boss also pools its arc effect.
        if (enemyData.m_IsBoss && enemyData is ForbiddenBossData)
        {
            FXManager.Instance.AddCombatSpecificPool((enemyData as ForbiddenBossData).m_ForbiddenArcFX, 1);

            // This boss also pools the other enemy type. That recursive call passes a different
            // enemy, so it does not recurse again.
            if (aBoss == EEnemy.REEXROOG)
            {
                yield return StartCoroutine(AddMiniBossToPool(EEnemy.ROOG));
            }
        }

        // Enemy SFX banks are recorded for OnDestroy and loaded last.
        m_CharacterSoundbanks.AddRange(enemyData.SoundBankToLoad);
        yield return StartCoroutine(CombatTransitionManager.Instance.LoadSoundBank(enemyData.SoundBankToLoad, SoundCategory.SFX.ToString()));
    }

    private IEnumerator AddTryRoomEnemiesToPool()
    {
        List<EEnemy> loadedEnemy = new List<EEnemy>();
        Dictionary<RData, int> quantityByPool = new Dictionary<RData, int>();
        // Only the first combat zone's waves are read, the same list Update spawns from.
        var enemyWave = MonoSingleton< CombatManager >.Instance.MissionData.m_CombatZoneConfigList[ 0 ].m_EnemyWaveList;

        for (int i = 0; i < enemyWave.Count; ++i)
        {
            // loadedEnemy makes each enemy type load once even when it appears in several waves.
            // For example, waves [E1, E1] and [E1, E2] load E1 and E2 one time each.
            for (int j = enemyWave[i].EnemyToSpawnAroundPlayer.Count - 1; j >= 0; --j)
            {
                if (!loadedEnemy.Contains(enemyWave[i].EnemyToSpawnAroundPlayer[j]))
                {
                    loadedEnemy.Add(enemyWave[i].EnemyToSpawnAroundPlayer[j]);

                    RData tEnemyRData = EEnemyMap.GetValue(enemyWave[i].EnemyToSpawnAroundPlayer[j]);

                    // Each new enemy type's data, progression table and SFX banks are loaded in
                    // turn, and only the progression table is recorded for disposal.
                    yield return tEnemyRData.Load();

                    EnemyData enemyData = tEnemyRData.target as EnemyData;
                    yield return enemyData.m_ProgressionTableData.Load();

                    enemyData.ProgressionTable = enemyData.m_ProgressionTableData.target as EnemyProgressionTable;

                    m_RDataToUnload.Add(enemyData.m_ProgressionTableData);

                    m_CharacterSoundbanks.AddRange(enemyData.SoundBankToLoad);
                    yield return StartCoroutine(CombatTransitionManager.Instance.LoadSoundBank(enemyData.SoundBankToLoad, SoundCategory.SFX.ToString()));

                    // A visual or preload object shared by two enemy types is pooled once at its
                    // first quantity, like the ContainsKey check in AddKnightFXToPool.
                    if (!quantityByPool.ContainsKey(enemyData.VisualReference))
                    {
                        quantityByPool.Add(enemyData.VisualReference, 1);
                    }

                    // Preload objects follow the same first-quantity-wins rule across all enemy
                    // types.
                    foreach (PreloadingData preloadingData in enemyData.ToPreload)
                    {
                        if (!quantityByPool.ContainsKey(preloadingData.Object))
                        {
                            quantityByPool.Add(preloadingData.Object, preloadingData.Quantity);
                        }
                    }
                }
            }
        }

        // All collected pools are added in one pass after every enemy is loaded.
        foreach (var data in quantityByPool)
        {
            FXManager.Instance.AddCombatSpecificPool(data.Key, data.Value);
        }
    }
    #endregion

    #region Spawn of enemy


    /// -----------------------------------------------------------------------
    /// Start mission
    /// -----------------------------------------------------------------------
    public void StartFight()
    {
        // Turns the fight on and clears the waiting flag. Update then sees an empty or all-dead
        // list on the next frame and starts the first wave.
        MonoSingleton<EnemySpawnManager>.Instance.IsFightOngoing = true;
        m_IsWaitingToSpawnEnemies = false;
        ShowTryRoomScreen();
    }

    void Update()
    {
        if (MonoSingleton<EnemySpawnManager>.Instance.IsFightOngoing)
        {
            bool allEnemyDead = true;

            // An empty list counts as all dead, so a wave is also started right after
            // KillSpawnedEnemys, unless the fight has been turned off first.
            for (int i = 0; i < m_EnemySpawnedList.Count; ++i)
            {
                if (!m_EnemySpawnedList[i].IsDead())
                {
                    allEnemyDead = false;
                    break;
                }
            }

            if (allEnemyDead && !m_IsWaitingToSpawnEnemies && MonoSingleton<EnemySpawnManager>.Instance.IsFightOngoing)
            {
                m_IsWaitingToSpawnEnemies = true;

                var enemyWaveList= MonoSingleton<CombatManager>.Instance.MissionData.m_CombatZoneConfigList[0].m_EnemyWaveList;
                                                                
                // Wraps around, so with three waves the order is 0, 1, 2, 0, 1, and so on for as
                // long as the fight lasts.
                if ( m_CurrentEnemyWaveIndex >= enemyWaveList.Count )
                {
                    m_CurrentEnemyWaveIndex = 0;
                }
                // Each wave starts one second after the previous one is cleared.
                StartCoroutine( SpawnWaveAroundPlayer( enemyWaveList[ m_CurrentEnemyWaveIndex ], 1.0f ) );

                m_CurrentEnemyWaveIndex++;
            }
        }
    }

    private IEnumerator SpawnWaveAroundPlayer(EnemyWave aWave, float aDelay)
    {
        // The fight may end during the delay. Leaving here keeps m_IsWaitingToSpawnEnemies true,
        // and StartFight resets it.
        yield return new WaitForSeconds(aDelay);

        if (!MonoSingleton<EnemySpawnManager>.Instance.IsFightOngoing)
        {
            //EnemySpawnManager.Instance.IsFightOngoing may become false when the coroutine is timing
            yield break;
        }

        Vector3 spawnPos = Vector3.zero;
        int indexToSpawn = 0;
        float spawnAngle = 0.0f;
        Vector3 knightPosition = m_Scanner.MechTransform.position;

        int amountToSpawn = aWave.EnemyToSpawnAroundPlayer.Count;
        // Spreads the wave evenly on a circle around the mech. With 4 enemies the step is 2π/4, so
        // they stand 90° apart, the first at +z times SpawnRadius because x uses sin and z uses
        // cos.
        float anglePerSpawn = (Mathf.PI * 2) / amountToSpawn;
        // Each wave gets a new list. Update only starts a wave once every enemy in the old list is
        // dead.
        m_EnemySpawnedList = new List<EnemyController>();

        while (amountToSpawn > 0)
        {

            spawnPos.x = knightPosition.x + aWave.SpawnRadius * Mathf.Sin(spawnAngle);
            spawnPos.z = knightPosition.z + aWave.SpawnRadius * Mathf.Cos(spawnAngle);
            // Height comes from the player spawn point, lifted by 0.1, not from the mech's own
            // height.
            spawnPos.y = MonoSingleton<CombatManager>.Instance.GetPlayerSpawnPoint().y + 0.1f;

            EEnemy enemyToSpawn = aWave.EnemyToSpawnAroundPlayer[indexToSpawn];

            // Do not execute spawn if enemy is none, decrement the amountToSpawn to avoid infinite loop
            if (enemyToSpawn == EEnemy.NONE)
            {
                indexToSpawn++;
                amountToSpawn--;
                continue;
            }

            // Do not spawn enemy if there is a collision on position
            var cols = Physics.OverlapSphere(spawnPos, 1.0f, 1 << LayerConstants.ENEMY);
            if (cols.Length > 0)
            {
                indexToSpawn++;
                amountToSpawn--;
                continue;
            }

            // Spawned relative to the mech's transform and marked non-elite.
            var enemy = EnemySpawnManager.Instance.CreateEnemy(enemyToSpawn, spawnPos, m_Scanner.MechTransform, EPowerColor.NONE, false, true, true);
            enemy.IsElite = false;

            m_EnemySpawnedList.Add(enemy);

            indexToSpawn++;
            amountToSpawn--;

            // The angle moves on only after a successful spawn.
            spawnAngle += anglePerSpawn;

            if (aWave.DelayBetweenSpawn > 0)
            {
                yield return new WaitForSeconds(aWave.DelayBetweenSpawn);

                // Checks the fight again after each delay, so closing the try room mid-wave stops
                // spawning.
                if (!MonoSingleton<EnemySpawnManager>.Instance.IsFightOngoing)
                {
                    yield break;
                }
            }
        }

        // Reached only when the whole wave has been handled, which lets Update watch for the next
        // all-dead state.
        m_IsWaitingToSpawnEnemies = false;
    }
    #endregion

    #region Mission Presentation


    /// -----------------------------------------------------------
    /// StartMissionPresentation
    /// -----------------------------------------------------------
    void StartMissionPresentation()
    {
        mPresentationScreen.gameObject.SetActive(true);
        mPresentationRaycaster.enabled = true;

        // The screen is shown before the scanner starts its presentation.
        m_Scanner.StartMissionPresentation();
    }

    /// -----------------------------------------------------------
    /// ShowForbiddenText
    /// -----------------------------------------------------------
    public void ShowForbiddenText()
    {
        mPresentationScreen.ShowForbiddenText();
    }

    /// -----------------------------------------------------------
    /// ShowVSText
    /// -----------------------------------------------------------
    public void ShowVSText()
    {
        // The VS text is shown only for the mission intro scan.
        if (CombatTransitionManager.Instance.NextScanType == EScanType.MechMissionIntro)
        {
            mPresentationScreen.m_VSText.SetActive(true);
        }
    }

    /// -----------------------------------------------------------
    /// OnPresentationDone
    /// -----------------------------------------------------------
    public void OnPresentationDone()
    {
        // Hides the presentation screen and starts the scan.
        mPresentationScreen.gameObject.SetActive(false);
        mPresentationRaycaster.enabled = false;

        StartScan();
    }
    #endregion

    #region Combo power activation
    /// -----------------------------------------------------------
    /// TrySavedComboPower - Called when we select a saved combo
    /// -----------------------------------------------------------
    void TrySavedComboPower(EPower aPower1, EPower aPower2, EPower aPower3, bool aIsFakeScan = false)
    {
        // Init ComboPower Manager
        ComboPowerManager.Instance.m_ScanPower1 = aPower1;
        // Stores the chosen trio in ComboPowerManager, where SetLastUsedComboPower and
        // FakeScanData read it.
        ComboPowerManager.Instance.m_ScanPower2 = aPower2;
        ComboPowerManager.Instance.m_ScanPower3 = aPower3;

        // A fake scan only asks the scanner for one. A real saved-combo pick marks the first scan
        // as done and finishes scanning at once.
        if (aIsFakeScan)
        {
            m_Scanner.m_FakeScanRequired = true;
        }
        else
        {
            m_Scanner.FirstScan = false;
            m_Scanner.FinishScanningState();
        }

        //unsubscribe to selection details
        if (m_SavedCombosScreen)
        {
            // Removes the saved-combos handlers and forgets the screen, so it is set up fresh each
            // time ShowSavedCombosScreen runs.
            m_SavedCombosScreen.OnSelectComboRequested -= TrySavedComboPower;
            m_SavedCombosScreen.OnGoToCollectionRequested -= GoToCollection;
            m_SavedCombosScreen.OnScanClicked -= OnRescan;
            m_SavedCombosScreen = null;
        }
    }


    /// ///////////////////////////////////////////////
    //  TEST FAKE COMBO
    /// ///////////////////////////////////////////////
    void FakeGoToMission()
    {

        // Fills the combo from FakeScanData and then goes on to gem selection or the fight.
        FakeScanData();

        GoToGemSelection();
    }

    void FakeScanData()
    {
        // When nothing has been scanned, a fixed default trio is used. Otherwise the scanned trio
        // is submitted again. Both go through TrySavedComboPower as fake scans.
        if(ComboPowerManager.Instance.m_ScanPower1 == EPower.NONE)
        {
            TrySavedComboPower(EPower.FIRE_TORNADO, EPower.ZAP_ZAP, EPower.INCINERATE, true);
        }
        else
        {
            TrySavedComboPower(ComboPowerManager.Instance.m_ScanPower1, ComboPowerManager.Instance.m_ScanPower2, ComboPowerManager.Instance.m_ScanPower3, true);
        }
    }

    /// -----------------------------------------------------------
    /// SetLastUsedComboPower
    /// -----------------------------------------------------------
    public void SetLastUsedComboPower()
    {
        EPower[] powers = { ComboPowerManager.Instance.m_ScanPower1, ComboPowerManager.Instance.m_ScanPower2, ComboPowerManager.Instance.m_ScanPower3 };

        // The current trio is stored in saved-combo slot 0.
        InventoryManager.Instance.SetComboPowerSaved(0, powers);
  
    }
    #endregion

    #region Scan
    /// -----------------------------------------------------------
    /// Show Scan ui screen
    /// -----------------------------------------------------------
    public void ShowScanUIScreen()
    {
        // The completion event is hooked first, so a scan finished while the screen is opening is
        // still handled.
        m_ComboScanUI.OnScanCompleted += OnScanCompleted;

        InputManager.Instance.UnregisterBackButton(OnForbiddenBack);

        // If the saved-combos screen is already open, back is registered only once that screen
        // closes, through RegisterBackAfterSaveCombo.
        MechMissionComboSaved screen = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.MechMissionComboSaved).m_Screen) as MechMissionComboSaved;
        if (screen == null)
        {
            InputManager.Instance.RegisterBackButton(OnBackFromScanner);

            // Without camera permission, back is taken away while the info popup is shown.
            // OnUnAuthorizedCameraPopupClosed gives it back.
            if (ApplicationManager.Instance.IsCameraAllowed == false)
            {
                InputManager.Instance.UnregisterBackButton(OnBackFromScanner);

                AnalyticsManager.Instance.LogEvent(AnalyticsEvent.DisabledCamera);

                string description = string.Format(m_Scanner.m_InvalidCamera_Desc.Text, 9);
                PopupManagerGame.Instance.ShowInfoPopup(m_Scanner.m_InvalidCamera_Title.Text, description, OnUnAuthorizedCameraPopupClosed);
            }
        }
        else
        {
            screen.OnComboSavedClosed += RegisterBackAfterSaveCombo;
        }

        m_ComboScanUI.OnBackRequested += OnBackFromScanner;

        m_ComboScanUI.OnSavedCombosRequested += OnSavedCombosScanner;

        m_ComboScanUI.OnSingleScanClicked += OnSingleScanClicked;
        m_ComboScanUI.OnComboScanClicked += OnComboScanClicked;

        // Combo mode unless the scanner's scan type is ScanOnlyPower.
        m_ComboScanUI.ShowScreen(m_Scanner.ScanType != EScanType.ScanOnlyPower);
    }

    void OnUnAuthorizedCameraPopupClosed()
    {
        InputManager.Instance.RegisterBackButton(OnBackFromScanner);
    }

    void RegisterBackAfterSaveCombo()
    {
        InputManager.Instance.RegisterBackButton(OnBackFromScanner);
    }

    /// -----------------------------------------------------------
    /// ShowScanFinishedUIScreen
    /// -----------------------------------------------------------
    public void ShowScanFinishedUIScreen()
    {
        m_ComboScanUI.FinishScanShowScreen();
    }

    /// -----------------------------------------------------------
    /// Start scanning
    /// -----------------------------------------------------------
    public void StartScan()
    {
        AudioManager.Instance.PlaySound("Energy_To_Knight_Shield", transform);

        FXManager.Instance.RemoveAllPowerPools();

        m_Scanner.StartIntro();
    }
	#endregion

	#region Hide Scan UI

	/// ---------------------------------------------------
	/// Hide scan screen
	/// ---------------------------------------------------
	public void HideScanScreen()
    {
        // Mirrors ShowScanUIScreen. Each handler it added is removed and the default back handler
        // is restored.
        m_ComboScanUI.OnScanCompleted -= OnScanCompleted;

        InputManager.Instance.UnregisterBackButton(OnBackFromScanner);

        InputManager.Instance.RegisterBackButton( OnForbiddenBack );

        m_ComboScanUI.OnBackRequested -= OnBackFromScanner;



        m_ComboScanUI.OnSavedCombosRequested -= OnSavedCombosScanner;

        m_ComboScanUI.OnSingleScanClicked -= OnSingleScanClicked;
        m_ComboScanUI.OnComboScanClicked -= OnComboScanClicked;

        m_ComboScanUI.HideScreen();
    }

    /// -----------------------------------------------------------
    /// OnBackFromScanner
    /// -----------------------------------------------------------
    public void OnBackFromScanner()
    {
        // Goes back to the chapter screen only when there is no mission data.
        OnBackFromScanner( IsFromScanScreenButton() );
    }

    bool IsFromScanScreenButton()
    {
        return CombatTransitionManager.Instance.CurrentMissionData == null;
    }

    void OnBackFromScanner(bool aGoBackToChapterScreen)
    {
         // The arena golden clay mech flag is cleared on every back press, before the checks
         // below.
         ProgressionManager.Instance.ArenaProgression.m_GoldenClayMechEnabled = false;

        //HACK : Do not leave combat if video is playing
        if (VideoPlaybackManager.Instance.IsPlaying)
        {
            // While a video plays, back only stops the video and the scan screen stays.
            VideoPlaybackManager.Instance.StopVideo();
        }
        else
        {
            MechMissionComboSaved curSavedCombo = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.MechMissionComboSaved).m_Screen) as MechMissionComboSaved;
            MechMissionForbiddenStats forbiddenStats = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.MechMissionForbiddenStats).m_Screen) as MechMissionForbiddenStats;
            // If we are on the saved combo screen do not go back to hidden path preview
            if (curSavedCombo != null || (forbiddenStats != null  && forbiddenStats.isActiveAndEnabled))
            {
                return;
            }

            HideScanScreen();
			if (CombatTransitionManager.Instance.CurrentMissionData != null)
			{
				// With a mission, the world camera plays its down animation, the flow returns to
				// mech selection or leaves the scene, and the camera device stops.
				m_Scanner.m_WorldCamera.PlayGoDownScanOnly();
				m_Scanner.m_WorldCamera.OnAnimationCompleted += OnCameraDownAnimationCompleted;

				OnReturnToMechSelection();
				CameraDevice.Instance.Stop();
				m_Scanner.GetBackToVirtualWorldInstant();
			}
			else
			{
				GoBackFromScan( aGoBackToChapterScreen );
			}
        }
    }

    /// <summary>
    /// Removes itself after one call, re-enables the camera animator and snaps it to idle.
    /// </summary>
    private void OnCameraDownAnimationCompleted()
    {
        m_Scanner.m_WorldCamera.OnAnimationCompleted -= OnCameraDownAnimationCompleted;

        m_Scanner.m_WorldCamera.CamAnimator.enabled = true;
        m_Scanner.m_WorldCamera.CamAnimator.SetTrigger("InstantIdle");
    }

    /// -----------------------------------------------------------
    /// OnCompleteScan
    /// -----------------------------------------------------------
    void OnScanCompleted()
    {
        //clear all combos pool
        FXManager.Instance.RemoveAllPowerPools();

        FakeScanData();

        SetLastUsedComboPower();
    }

    #endregion
    #region OnSavedCombos

    void OnSavedCombosScanner()
    {
        // Opens saved combos in try mode without the rescan hook.
        StartCoroutine(ShowSavedCombosScreen(true, false));
    }

    void OnSaveCurrentComboFromEvaluation()
    {
        // From evaluation the screen opens in try mode and in versus mode, so a rescan hook can be
        // added.
        StartCoroutine(ShowSavedCombosScreen(true, true));
    }

    void OnTryComboFromEvaluation()
    {
        // Hides the evaluation and moves the scanner camera into fight mode.
        HideEvaluation();
        m_Scanner.StartCameraTransitionToFightMode();
    }

    public void OnSaveCurrentCombo()
    {
        // Opens saved combos with try mode off.
        StartCoroutine(ShowSavedCombosScreen(false, false));    
    }

    

    void OnSingleScanClicked()
    {
        m_Scanner.SetComboScanMode( false );
    }

    void OnComboScanClicked()
    {
        m_Scanner.SetComboScanMode( true );
    }

    IEnumerator ShowSavedCombosScreen(bool aIsTryIt, bool aIsInVersus)
    {
        InputManager.Instance.UnregisterBackButton(OnForbiddenBack);

        m_ComboScanUI.HideArrowOnSavedComboButton();

        // The aIsTryIt value is passed to the screen as its only init argument.
        Coroutine<UIScreen> screen = UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.MechMissionComboSaved, new object[] { aIsTryIt });
        yield return screen.coroutine;
        m_SavedCombosScreen = screen.Value as MechMissionComboSaved;
        m_SavedCombosScreen.OnSelectComboRequested += TrySavedComboPower;
        m_SavedCombosScreen.OnGoToCollectionRequested += GoToCollection;

        // The device camera is stopped while saved combos are shown.
        CameraDevice.Instance.Stop();

        if (aIsInVersus)
        {
            // Rescan is offered only in versus mode and only when the camera is allowed.
            if (ApplicationManager.Instance.IsCameraAllowed)
            {
                m_SavedCombosScreen.OnScanClicked += OnRescan;
            }
        }
    }

    #endregion

    #region On Weakness evaluation

    /// -----------------------------------------------------------
    /// ShowEvaluationResultScreen
    /// -----------------------------------------------------------
    public void ShowEvaluationScreen()
    {
        if (!m_EvalScreenShown)
        {
            m_EvalScreenShown = true;
        }

        // Each call subscribes these handlers, and HideEvaluation removes the same set. Back on
        // this screen returns to mech selection.
        mEvaluationScreen.OnBackRequested += OnReturnToMechSelection;
        mEvaluationScreen.OnFightRequested += OnReadyToFight;

        InputManager.Instance.UnregisterBackButton(OnForbiddenBack);
        InputManager.Instance.RegisterBackButton(OnReturnToMechSelection);

        mEvaluationScreen.OnRescanRequested += OnRescan;
        mEvaluationScreen.OnSaveCurrentCombo += OnSaveCurrentComboFromEvaluation;
        mEvaluationScreen.OnTryCurrentCombo += OnTryComboFromEvaluation;
        mEvaluationScreen.OnForbiddenPowerRequested += OnForbiddenPowerRequested;

        mEvaluationScreen.gameObject.SetActive(true);
        mEvaluationRaycaster.enabled = true;

        // The second argument is false only for the mission intro scan.
        mEvaluationScreen.ShowScreen(m_Scanner, !(m_Scanner.ScanType == EScanType.MechMissionIntro), false);

        // The first forbidden mission points at its forbidden power's elements.
        if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOpenPowerElements && CombatTransitionManager.Instance.IsNextCombatForbidden)
        {
            OnboardingManager.Instance.ShowTutorialArrowAndTouchScreenMarker(mEvaluationScreen.m_ForbiddenPowerButton.transform, mEvaluationScreen.m_ScreenCameras[0], TutorialArrowScreen.ArrowOrientation.Down, 0f);
        }
    }

    /// -----------------------------------------------------------
    /// HideEvaluationResultScreen
    /// -----------------------------------------------------------
    public void HideEvaluation()
    {
        // Mirrors ShowEvaluationScreen: handlers and back button are undone, then the screen is
        // reset and hidden.
        mEvaluationScreen.OnFightRequested -= OnReadyToFight;

        InputManager.Instance.UnregisterBackButton(OnReturnToMechSelection);
        InputManager.Instance.RegisterBackButton(OnForbiddenBack);

        mEvaluationScreen.OnBackRequested -= OnReturnToMechSelection;

        mEvaluationScreen.OnRescanRequested -= OnRescan;
        mEvaluationScreen.OnSaveCurrentCombo -= OnSaveCurrentComboFromEvaluation;
        mEvaluationScreen.OnTryCurrentCombo -= OnTryComboFromEvaluation;
        mEvaluationScreen.OnForbiddenPowerRequested -= OnForbiddenPowerRequested;

        mEvaluationScreen.HideScreen();
        mEvaluationScreen.Reset();

        mEvaluationScreen.gameObject.SetActive(false);
        mEvaluationRaycaster.enabled = false;
    }

    /// -----------------------------------------------------------
    /// OnForbiddenPowerRequested
    /// -----------------------------------------------------------
    void OnForbiddenPowerRequested()
    {
        // Opening the forbidden power while the arrow step is active completes that onboarding
        // step.
        if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOpenPowerElements)
        {
            OnboardingManager.Instance.HideTutorialArrow();
            OnboardingManager.Instance.CompleteCurrentStep();
        }
        StartCoroutine(ShowForbiddenStats());
    }

    IEnumerator ShowForbiddenStats()
    {
        Coroutine<UIScreen> screen = UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.MechMissionForbiddenStats, null);
        yield return screen.coroutine;
        MechMissionForbiddenStats forbiddenStats = screen.Value as MechMissionForbiddenStats;
        // The close callback is assigned, not added, so the screen keeps a single handler. The
        // power shown comes from the current mission, which must be set.
        forbiddenStats.OnCloseRequested = OnForbiddenStatsClosed;
        forbiddenStats.SetForbiddenPower(EForbiddenPowerMap.GetForbiddenPowerData(CombatTransitionManager.Instance.CurrentMissionData.m_ForbiddenPower));
    }

    void OnForbiddenStatsClosed()
    {
        UnityScreenManagerGame.Instance.HideWidgetScreen(EScreen.MechMissionForbiddenStats);
    }

    /// -----------------------------------------------------------
    /// OnBackFromEvaluation
    /// -----------------------------------------------------------
    void OnBackFromEvaluation()
    {
        HideEvaluation();
        GoBackFromScan();
    }

    /// -----------------------------------------------------------
    /// OnReturnToMechSelection
    /// -----------------------------------------------------------
    void OnReturnToMechSelection()
    {
        // Unregistered first, so this runs once per registration even when the guard below returns
        // early.
        InputManager.Instance.UnregisterBackButton(OnReturnToMechSelection);

        MechMissionComboSaved curSavedCombo = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.MechMissionComboSaved).m_Screen) as MechMissionComboSaved;
        MechMissionForbiddenStats forbiddenStats = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.MechMissionForbiddenStats).m_Screen) as MechMissionForbiddenStats;
        // If we are on the saved combo screen do not go back to hidden path preview
        if (curSavedCombo != null || (forbiddenStats != null && forbiddenStats.isActiveAndEnabled))
        {
            return;
        }

        // Same eligibility rule as LoadMechSelector. When it holds, the fight is unloaded, the
        // selector reloaded and the current mech, enemy and podiums removed. Otherwise the scene
        // is left.
        if (ProgressionManager.Instance.GetUnlockedMechList().Count >= 2 && CombatTransitionManager.Instance.CurrentMissionData.m_KnightSpecificBattle == EKnightType.None)
        {
            HideEvaluation();

            MonoSingleton<CombatManager>.Instance.UnloadFight();

            StartCoroutine(LoadMechSelector());

            m_Scanner.m_CurrentFlowController.HideEnemyAndPodiums();
            m_Scanner.m_CurrentFlowController.DeleteCurrentMech();
        }
        else
        {
            GoBackFromScan();
        }
    }

    /// -----------------------------------------------------------
    /// OnRescan
    /// -----------------------------------------------------------
    void OnRescan()
    {
        // Hides the evaluation, releases the combo power's banks and pools, and starts a new scan.
        HideEvaluation();
        UnloadComboPower();
        StartScan();
    }

    /// -----------------------------------------------------------
    /// OnReadyToFight
    /// -----------------------------------------------------------
    void OnReadyToFight()
    {
        // Saves the trio before moving on.
        SetLastUsedComboPower();

        GoToGemSelection();
    }
    #endregion

    #region Mission Presentation

    /// -----------------------------------------------------------
    /// ShowTryRoomScreen
    /// -----------------------------------------------------------
    public void ShowTryRoomScreen()
    {
        // Subscribes the try-room events, and back leaves the try room. The continue button stays
        // hidden until ShowBackAfterDelay turns it on one second after a combo is cast.
        mTryRoomScreen.OnBack += OnTryRoomBack;
        mTryRoomScreen.OnContinue += OnTryRoomContinue;
        mTryRoomScreen.OnComboCast += OnTryRoomComboCast;

        InputManager.Instance.UnregisterBackButton(OnForbiddenBack);
        InputManager.Instance.RegisterBackButton(OnTryRoomBack);
       
        mTryRoomScreen.gameObject.SetActive(true);
        mTryRoomRaycaster.enabled = true;

        mTryRoomScreen.m_ContinueButton.SetActive(false);

        // We need to put an eternal power to be sure to be always able to see CAST in TryRoom.
        PowerActivationManager.Instance.ChargePower(2147483647); // max int

        OnboardingManager.Instance.ShowTutorialArrow(mTryRoomScreen.m_ComboButtonArrowTransform, mTryRoomScreen.m_ScreenCameras[0], TutorialArrowScreen.ArrowOrientation.Down, 0.0f);

        // The two scan-backdrop renderers are off for the whole try room.
        DisableScanPlanes();

        if (AnalyticsManager.IsInstantiated)
        {
            AnalyticsManager.ScreenAnalytics.StartLogTryItScreenEvent(true);
        }
    }

    /// -----------------------------------------------------------
    /// HideTryRoomScreen
    /// -----------------------------------------------------------
    public void HideTryRoomScreen()
    {
        // Mirrors ShowTryRoomScreen and restores the scan backdrop.
        mTryRoomScreen.OnBack -= OnTryRoomBack;
        mTryRoomScreen.OnContinue -= OnTryRoomContinue;
        mTryRoomScreen.OnComboCast -= OnTryRoomComboCast;

        InputManager.Instance.UnregisterBackButton(OnTryRoomBack);
        InputManager.Instance.RegisterBackButton(OnForbiddenBack);

        mTryRoomScreen.gameObject.SetActive(false);
        mTryRoomRaycaster.enabled = false;

        EnableScanPlanes();

         if (AnalyticsManager.IsInstantiated)
        {
            AnalyticsManager.ScreenAnalytics.EndLogTryItScreenEvent(true);
        }
    }

    void DisableScanPlanes()
    {
        m_PixelWallMeshRenderer.enabled = false;
        m_BackgroundPlaneBehaviour.GetComponent<MeshRenderer>().enabled = false;
    }

    void EnableScanPlanes()
    {
        m_PixelWallMeshRenderer.enabled = true;
        m_BackgroundPlaneBehaviour.GetComponent<MeshRenderer>().enabled = true;
    }

    /// -----------------------------------------------------------
    /// OnTryRoomBack
    /// -----------------------------------------------------------
    void OnTryRoomBack()
    {
        // Stops the combo and broadcasts combat end.
        ComboPowerManager.Instance.StopComboPower(true);
        Messenger.Broadcast(EventConstants.ON_COMBAT_END);

        m_ComboScanUI.HideArrowOnSavedComboButton();

        //Enemy related stuff
        MonoSingleton<EnemySpawnManager>.Instance.IsFightOngoing = false;
        KillSpawnedEnemys();

        m_Scanner.OnTryRoomDone();

        // Marks the exit as a back press for whoever reads BackButtonFromTry.
        m_BackButtonFromTry = true;

        mTryRoomScreen.m_Triangulator.ResetTrianglatorIcon();
    }

    /// -----------------------------------------------------------
    /// OnTryRoomContinue
    /// -----------------------------------------------------------
    void OnTryRoomContinue()
    {
        ComboPowerManager.Instance.StopComboPower(true);
        Messenger.Broadcast(EventConstants.ON_COMBAT_END);

        //Enemy related stuff
        MonoSingleton<EnemySpawnManager>.Instance.IsFightOngoing = false;
        KillSpawnedEnemys();

        // Only without a mission is continue treated like back, setting the flag and resetting the
        // triangulator icon.
        if (CombatTransitionManager.Instance.CurrentMissionData == null)
        {
            m_BackButtonFromTry = true;
            mTryRoomScreen.m_Triangulator.ResetTrianglatorIcon();
        }

        m_Scanner.OnTryRoomDone();
    }

    private void KillSpawnedEnemys()
    {
        for (int i = 0; i < m_EnemySpawnedList.Count; i++)
        {
            // Skips entries that are destroyed or already dead. Live ones are unparented before
            // being knocked out.
            if (m_EnemySpawnedList[i] != null && !m_EnemySpawnedList[i].IsDead())
            {
                m_EnemySpawnedList[i].transform.SetParent(null);
                m_EnemySpawnedList[i].GoKO();
            }
        }

        m_EnemySpawnedList.Clear();
    }

    /// -----------------------------------------------------------
    /// OnTryRoomComboCast
    /// -----------------------------------------------------------
    void OnTryRoomComboCast()
    {
        OnboardingManager.Instance.HideTutorialArrow();

        // The arrow is hidden, the combo runs, and continue shows one second later.
        ComboPowerManager.Instance.ExecuteComboPower();

        StartCoroutine(ShowBackAfterDelay());
    }

    IEnumerator ShowBackAfterDelay()
    {
        yield return new WaitForSeconds(1.0f);

        mTryRoomScreen.m_ContinueButton.SetActive(true);
    }
    #endregion

    #region Gem Selection
    void ShowEquipGem()
    {
        // Lights and the enemy/podium display are turned off while gems are equipped.
        m_ScanRoomLight.SetActive(false);
        m_ScanRoomLight2.SetActive(false);

        ShowEnemyAndPodium(false);

        InputManager.Instance.UnregisterBackButton(OnForbiddenBack);

        // The screen's back listener is added before its events are hooked and it is initialised
        // from the scanner.
        m_EquipGemScreen.AddBackListner();
        m_EquipGemScreen.OnSelectionFinished += OnGemSelected;
        m_EquipGemScreen.OnBackRequested += OnGemEquipBackClicked;
        m_EquipGemScreen.OnCraftingRequested += ShowCraftingScreen;
        m_EquipGemScreen.gameObject.SetActive(true);
        m_EquipGemScreen.InitFromPreCombatSelector(m_Scanner);


    }

    void OnGemEquipBackClicked()
    {
        m_ScanRoomLight.SetActive(true);
        m_ScanRoomLight2.SetActive(true);
        // Back undoes the mech settings, restores the lights and enemy display, and reopens the
        // evaluation screen.
        m_EquipGemScreen.RevertMechSettings(m_Scanner.m_CurrentFlowController.MechInPos);
        ShowEnemyAndPodium(true);
        HideEquipGem();
        ShowEvaluationScreen();
    }

    void ShowEnemyAndPodium( bool aValue )
    {
        m_Scanner.EnemyTransform.gameObject.SetActive(aValue);
        m_Scanner.m_EnemyPodium.gameObject.SetActive(aValue);
        m_Scanner.m_KnightPodium.gameObject.SetActive(aValue);

        // FlourishIn is triggered on the enemy animator whether it is being shown or hidden.
        var animator = m_Scanner.EnemyTransform.GetComponent<Animator>();
        if (animator != null)
        {
            animator.SetTrigger("FlourishIn");
        }
    }

    void OnGemSelected()
    {
        HideEquipGem();

        // Equipped gems are used when the player commits to the fight.
        MonoSingleton<CraftingManager>.Instance.UseAllEquippedGems();

        GoToFight();
    }

    /// <summary>
    /// Returns true when the screen is hidden or was never loaded. Returns false when the back
    /// press is taken by a disabled back button, an open gem-stats popup or a scroll list closing
    /// first, and then the screen stays.
    /// </summary>
    bool HideEquipGem()
    {
        if (m_EquipGemScreen == null)
        {
            return true;
        }

        // When crafting is active, back button is disabled this prevent the crafting scene from reapearing when back is press in between fade
        if (m_EquipGemScreen.m_BackButton.interactable == false)
        {
            return false;
        }

        GemStatsPopup gemStatsPopup = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.GemStatsPopup).m_Screen) as GemStatsPopup;
        if (gemStatsPopup != null)
        {
            return false;
        }

        // Remove selected element if some is selected.
        if (m_EquipGemScreen.CloseCurScrollList())
        {
            return false;
        }

        // Default back handling returns and every subscription from ShowEquipGem is removed.
        InputManager.Instance.RegisterBackButton(OnForbiddenBack);

        m_EquipGemScreen.RemoveBackListner();
        m_EquipGemScreen.OnBackRequested -= OnGemEquipBackClicked;
        m_EquipGemScreen.OnSelectionFinished -= OnGemSelected;
        m_EquipGemScreen.OnCraftingRequested -= ShowCraftingScreen;

        m_EquipGemScreen.gameObject.SetActive(false);

        return true;
    }

    void ShowCraftingScreen()
    {
        // The equip screen is hidden so the crafting backdrop and screen can take over, and the
        // virtual world is dissolved.
        HideEquipGem();

        m_CraftMenuScene.SetActive(true);
        m_Scanner.DisolveVirtualWorld();

        InputManager.Instance.UnregisterBackButton(OnForbiddenBack);

        m_CraftingScreen.OnBackRequested += OnGemCraftBackClicked;

        m_CraftingScreen.gameObject.SetActive(true);

        m_CraftingScreen.InitFromPreCombatSelector();
    }

    /// <summary>
    /// Returns true only when crafting was open and is now closed. A disabled back button, an open
    /// gem-stats popup or SetupAfterCelebrationState returning true keeps it open.
    /// </summary>
    bool HideCraftingScreen()
    {
        if (m_CraftingScreen == null || m_CraftingScreen.isActiveAndEnabled == false)
        {
            return false;
        }

        // When crafting is active, back button is disabled this prevent the crafting scene from reapearing when back is press in between fade
        if (m_CraftingScreen.m_BackButton.interactable == false)
        {
            return false;
        }

        GemStatsPopup gemStatsPopup = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.GemStatsPopup).m_Screen) as GemStatsPopup;
        if (gemStatsPopup != null)
        {
            return false;
        }

        if (m_CraftingScreen.SetupAfterCelebrationState())
        {
            return false;
        }

        m_CraftMenuScene.SetActive(false);

        InputManager.Instance.RegisterBackButton(OnForbiddenBack);

        m_CraftingScreen.OnBackRequested -= OnGemCraftBackClicked;
        m_CraftingScreen.RemoveBackListner();

        m_CraftingScreen.gameObject.SetActive(false);

        // Brings the virtual world back at once after crafting closes.
        m_Scanner.GetBackToVirtualWorldInstant();

        return true;
    }

    void OnGemCraftBackClicked()
    {
        // Returns to gem equipping only when crafting actually closed.
        if (HideCraftingScreen())
        {
            ShowEquipGem();
        }
    }
    #endregion

    #region Back Button
    void OnForbiddenBack()
    {
        // Default back handler: a popup is shown instead of leaving the scene.
        PopupManagerGame.Instance.ShowForbiddenBackButton();        
    }
    #endregion

    #region Manage Power
    /// -----------------------------------------------------------
    /// StartLoadPower 
    /// -----------------------------------------------------------
    public void StartLoadComboPower(List<GenericPowerData> aPowerList)
    {
        // Only one loading wrapper runs at a time. Stopping the wrapper does not stop a
        // LoadComboPowerCoroutine it already started, which runs as its own coroutine.
        if (m_LoadPowerCoroutine != null )
        {
            StopCoroutine(m_LoadPowerCoroutine);
            m_LoadPowerCoroutine = null;
        }

        m_LoadPowerCoroutine = StartCoroutine(CheckStartLoadingComboPower(aPowerList));
    }

    IEnumerator CheckStartLoadingComboPower(List<GenericPowerData> aPowerList)
    {
        m_LoadRDataPowerCoroutine = StartCoroutine(LoadComboPowerCoroutine(aPowerList));

        while (m_LoadRDataPowerCoroutine != null)
        {
            yield return null;
        }

        m_LoadPowerCoroutine = null;
    }

    IEnumerator LoadComboPowerCoroutine(List<GenericPowerData> aPowerList)
    {
        // Runs in order: combo data, then its banks, then pool entries, then the power pool is
        // loaded.
        yield return ComboPowerManager.Instance.InitComboPower(aPowerList);
        yield return ComboPowerManager.Instance.LoadComboPowersSoundBanks();
        ComboPowerManager.Instance.AddComboPowerDataToPool();
        yield return FXManager.Instance.LoadPowerPool();
    }

    /// -----------------------------------------------------------
    /// LoadPower 
    /// -----------------------------------------------------------
    public IEnumerator LoadSinglePower(GenericPowerData aPowerData)
    {
        // The power's voice-over bundle is opened first when asset bundles are active.
        if (AssetBundleManager.Instance.AssetBundleActive)
        {
            yield return StartCoroutine(AssetBundleManager.Instance.OpenBundle(PowerUtil.GetPowerBundleVOKey(aPowerData)));
        }

        yield return StartCoroutine(LoadPowerVO(aPowerData));
    }


    /// -----------------------------------------------------------
    /// UnloadPower 
    /// -----------------------------------------------------------
    public void UnloadComboPower()
    {
        // Releases the combo power banks and every power pool.
        ComboPowerManager.Instance.UnloadComboPowersSoundBanks();
        FXManager.Instance.RemoveAllPowerPools();
    }
    #endregion

    #region FX
    /// -----------------------------------------------------------
    /// LoadScanFX
    /// -----------------------------------------------------------
    private IEnumerator LoadScanFX()
    {
        // The intro scan does not create the single-scan detected effect, so FXSingleScan returns
        // null then. The forbidden and other detected effects are optional and skipped when their
        // data is empty.
        if (CombatTransitionManager.Instance.NextScanType != EScanType.MechMissionIntro)
        {
            var fxToLoadSingle = m_SingleScanDetectedFXToLoad;
            if (!fxToLoadSingle.IsLoaded)
            {
                yield return fxToLoadSingle.Load();
            }

            m_FxSingleScanDetected = InstantiateFXRef(fxToLoadSingle);

            fxToLoadSingle = m_ForbiddenFXScanDetectedToLoad;
            if (!RData.IsNullOrEmpty(m_ForbiddenFXScanDetectedToLoad))
            {
                if (!m_ForbiddenFXScanDetectedToLoad.IsLoaded)
                {
                    yield return m_ForbiddenFXScanDetectedToLoad.Load();
                }

                m_FxForbiddenScanDetected = InstantiateScanFX(m_ForbiddenFXScanDetectedToLoad);
            }

            fxToLoadSingle = m_MerlokScanDetectedToLoad;
            if (!RData.IsNullOrEmpty(m_MerlokScanDetectedToLoad))
            {
                if (!m_MerlokScanDetectedToLoad.IsLoaded)
                {
                    yield return m_MerlokScanDetectedToLoad.Load();
                }

                m_FxMerlokScanDetected = InstantiateScanFX(m_MerlokScanDetectedToLoad);
            }
        }

        // The scan-start and combo-detected effects are created for every scan type.
        if (!m_SingleScanStartFXToLoad.IsLoaded)
        {
            yield return m_SingleScanStartFXToLoad.Load();
        }

        m_FxSingleScanStart = InstantiateFXRef(m_SingleScanStartFXToLoad);

        if (!m_ComboScanDetectedFXToLoad.IsLoaded)
        {
            yield return m_ComboScanDetectedFXToLoad.Load();
        }

        m_FxComboDetected = InstantiateFXRef(m_ComboScanDetectedFXToLoad);
    }

    /// <summary>
    /// The copy is made inactive and the RData disposed once it exists. The component returned
    /// belongs to the new instance.
    /// </summary>
    FXScanDetected InstantiateScanFX(RData aRData)
    {
        var fxScanDetected = (Instantiate(aRData.target as GameObject) as GameObject).GetComponent<FXScanDetected>();
        fxScanDetected.gameObject.SetActive(false);

        aRData.Dispose();

        return fxScanDetected;
    }

    /// <summary>
    /// Unlike InstantiateScanFX, the copy ends up active after the off-then-on toggle.
    /// </summary>
    FXReference InstantiateFXRef(RData aRData)
    {
        var fxRef = (Instantiate(aRData.target as GameObject) as GameObject).GetComponent<FXReference>();
        fxRef.gameObject.SetActive(false);
        fxRef.gameObject.SetActive(true);

        aRData.Dispose();

        return fxRef;
    }

    /// <summary>
    /// Loads if needed, creates an inactive instance and disposes the data, the same pattern as
    /// InstantiateScanFX.
    /// </summary>
    private IEnumerator PreloadForbiddenEnemyRevealFX()
    {
		RData fxToLoad = m_ForbiddenEnemyRevealFXToLoad;

		if (!fxToLoad.IsLoaded)
		{
			yield return fxToLoad.Load();
		}

		FXReference fxObject = (Instantiate(fxToLoad.target as GameObject) as GameObject).GetComponent<FXReference>();
		fxObject.gameObject.SetActive(false);

		fxToLoad.Dispose();
 
		m_FxForbidenEnemyReveal = fxObject;
    }

    private IEnumerator PreloadForbiddenEnemyElectricityFX()
    {
		RData fxToLoad = m_ForbiddenEnemyElectricityFXToLoad;

		if (!fxToLoad.IsLoaded)
		{
			yield return fxToLoad.Load();
		}

		FXReference fxObject = (Instantiate(fxToLoad.target as GameObject) as GameObject).GetComponent<FXReference>();
		fxObject.gameObject.SetActive(false);

		fxToLoad.Dispose();

		m_FxForbiddenEnemyElectricity= fxObject;
    }

    private IEnumerator LoadPowerVO(GenericPowerData aPowerData)
    {
        RData soundBankRData = PowerUtil.GetPowerVOSoundBank(aPowerData);
        // Loads only a non-empty bank that is not loaded yet, in the VO category, and records it
        // for OnDestroy.
        if(!RData.IsNullOrEmpty(soundBankRData) && !AudioManager.Instance.IsSoundBankLoaded(soundBankRData))
        {
            m_PowerVO = soundBankRData;
            SoundBankInfo info = new SoundBankInfo(soundBankRData, SoundCategory.VO.ToString());
            yield return AudioManager.Instance.LoadSoundBank(info);
        }
    }
    #endregion

    #region Scene Management

    void GoBackFromScan(bool aGoBackToChapterScreen = false )
    {
        // The fight is unloaded before the screen manager goes back, with the chapter screen off
        // by default.
        UnloadFight();
		UnityScreenManagerGame.Instance.GoBack( aGoBackToChapterScreen );
    }

    void GoToGemSelection()
    {
        // With crafting onboarding active the player equips gems first. Otherwise the evaluation
        // closes and the fight starts directly.
        if (OnboardingManager.Instance.IsCraftingActive)
        {
            HideEvaluation();
            ShowEquipGem();
        }
        else
        {
            HideEvaluation();
			GoToFight();
        }
    }

	public void GoToFight()
	{
		// Releases the scan scene's fight data before handing over to the combat transition.
		UnloadFight();
		CombatTransitionManager.Instance.OnCombatReady();
	}

    public void GoToCollection()
    {
        UnloadFight();
        // Changes level to the power collection scene and opens its screen after loading.
        ScreenInfo screenToLoadAfter = new ScreenInfo(EScreen.PowerCollectionScreen);
        UnityScreenManagerGame.Instance.ChangeLevel(EScene.PowerCollection, true, screenToLoadAfter);
    }

    void UnloadFight()
    {
        if (m_Scanner)
        {
            // The scanner's coroutines stop first, so none of them keep using the pools released
            // below.
            m_Scanner.StopAllCoroutines();

            MonoSingleton<CombatManager>.Instance.UnloadFight();

            UnloadComboPower();

            FXManager.Instance.RemoveAllCombatSpecificPools();
            FXManager.Instance.RemoveUISpecificPools();
            FXManager.Instance.RemoveAllGenericCombatPools();

            // The recorded enemy data is disposed once and the list cleared.
            for (int i = 0; i < m_RDataToUnload.Count; ++i)
            {
                m_RDataToUnload[i].Dispose();
            }
            m_RDataToUnload.Clear();
        }
    }
#endregion
#region DATASET

    void LoadDataSet()
    {
        VuforiaUnity.StorageType storageType = VuforiaUnity.StorageType.STORAGE_APPRESOURCE;
		string shieldDataSetPath = "Vuforia/Shields.xml";
		string characterDataSetPath = "Vuforia/NK18_P3.xml";

		// Both paths point under Application.persistentDataPath with absolute storage.
		shieldDataSetPath = string.Format("{0}/Vuforia/Shields.xml", Application.persistentDataPath);
		characterDataSetPath = string.Format("{0}/Vuforia/NK18_P3.xml", Application.persistentDataPath);
		storageType = VuforiaUnity.StorageType.STORAGE_ABSOLUTE;


        // Nothing is activated unless both dataset files exist.
        if (!DataSet.Exists(shieldDataSetPath, storageType))
        {
            return;
        }

        if (!DataSet.Exists(characterDataSetPath, storageType))
        {
            return;
        }

        // The shield dataset is activated without keeping its DataSet, and the character one is
        // kept in m_Dataset.
        LoadDataSet(shieldDataSetPath, storageType);
        m_Dataset = LoadDataSet(characterDataSetPath, storageType);
    }

    /// <summary>
    /// Returns null when the file is missing, no ObjectTracker exists or the load fails. Otherwise
    /// the dataset is activated and returned.
    /// </summary>
    DataSet LoadDataSet(string dataSetPath, VuforiaUnity.StorageType storageType)
    {
        if (!DataSet.Exists(dataSetPath, storageType))
        {
            return null;
        }

        ObjectTracker objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
        if (objectTracker == null)
        {
            return null;
        }

        DataSet result = objectTracker.CreateDataSet();
        if (!result.Load(dataSetPath, storageType))
        {
            return null;
        }

        objectTracker.ActivateDataSet(result);

        return result;
    }
#endregion Dataset

    // PROPERTY

    /// -----------------------------------------------------------
	public bool BackButtonFromTry
	{
		get { return m_BackButtonFromTry; }
		set { m_BackButtonFromTry = value; }
	}
	public ShieldScannerUI ComboScanUI
	{
		get { return m_ComboScanUI; }
	}

    public FXReference FxForbiddenEnemyReveal
    {
        get { return m_FxForbidenEnemyReveal; }
    }

    public FXReference FXForbiddenEnemyElectricity
    {
        get {  return m_FxForbiddenEnemyElectricity ; }
    }

    public FXScanDetected FxForbiddenScanDetected
    {
        get { return m_FxForbiddenScanDetected; }
    }

    public FXScanDetected FXMerlokScanDetected
    {
        get { return m_FxMerlokScanDetected; }
    }

    public ParticleSystem FXStartScan
    {
        // Null until LoadScanFX has created the start effect. Otherwise the first ParticleSystem
        // found in the instance's children.
        get { return m_FxSingleScanStart == null ? null : m_FxSingleScanStart.GetComponentInChildren<ParticleSystem>(); }
    }

	public FXScanDetected FXComboScan
	{
		// Searches the combo-detected instance's children for an FXScanDetected, or returns null
		// before that effect exists.
		get { return m_FxComboDetected == null ? null : m_FxComboDetected.GetComponentInChildren<FXScanDetected>(); }
	}

	public FXScanDetected FXSingleScan
	{
		// Null for the intro scan, where the single-scan detected effect is never created.
		get { return m_FxSingleScanDetected == null ? null : m_FxSingleScanDetected.GetComponentInChildren<FXScanDetected>(); }
	}
}
