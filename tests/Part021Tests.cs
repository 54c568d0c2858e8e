using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using System.Linq;
using I2.Loc;
using BelmeZa;
using UnityEngine.SceneManagement;

public class Part021Tests : IDisposable
{
    /// <summary>
    /// This run's own folder for persistent data, saves and scripts, so runs on one machine don't share them.
    /// </summary>
    static readonly string TEMP = Path.Combine(Path.GetTempPath(), "Part021Tests-" + Guid.NewGuid().ToString("N"));
    readonly string m_OldPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");

    public Part021Tests()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(TEMP, "Part021Tests"));
        Directory.CreateDirectory(TEMP);
    }

    public void Dispose()
    {
        ResetGame();
        DropDebugIni();
        WebRedirect.Clear();
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", m_OldPath);
    }

    [Fact]
    public void BootReachesTheSplashScreenWithItsButtonsEnabled()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--frames", "1000" }));
        Assert.True(ProgressionManager.IsInstantiated);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Resources/Configs/GuestData.bytes")));
    }

    /// <summary>
    /// Clears the world, and the power lists the game fills once a process (PowerUtil), so the next boot starts as a new
    /// launch.
    /// </summary>
    static void ResetGame()
    {
        EngineLoop.Reset();
        foreach (string vList in new[] { "mAllPower", "mPowerDataByShieldBorderID" })
        {
            object vValue = typeof(PowerUtil).GetField(vList, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            vValue.GetType().GetMethod("Clear").Invoke(vValue, null);
        }
    }

    /// <summary>
    /// The server stand-in as Program.Main starts it, its saves in a folder of their own.
    /// </summary>
    static GameServers StartServers()
    {
        string vSaves = Path.Combine(TEMP, "Part021Saves");
        if (Directory.Exists(vSaves))
        {
            Directory.Delete(vSaves, true);
        }
        GameServers vServers = new GameServers(Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets"), "Servers"), Application.platform.ToString(), vSaves);
        Where2GoManager.WHERE_2_GO_SSL_URL = vServers.RedirectUrl;
        Where2GoManager.WHERE_2_GO_REGULAR_URL = vServers.RedirectUrl;
        WebRedirect.Add("https://", vServers.PingUrl + "/");
        return vServers;
    }

    /// <summary>
    /// A first launch on a device of its own (persistent data folder), booted until the game is launched.
    /// </summary>
    static void BootDevice(string aDevice)
    {
        ResetGame();
        string vPath = Path.Combine(TEMP, aDevice);
        if (Directory.Exists(vPath))
        {
            Directory.Delete(vPath, true);
        }
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", vPath);
        Program.LoadBootScene();
        // As the Player does: the game turns its log off at boot, the host keeps it on.
        Debug.unityLogger.logEnabled = true;
        for (int i = 0; i < 1000 && !(ApplicationManager.IsInstantiated && ApplicationManager.Instance.m_GameLaunched); i++)
        {
            EngineLoop.Step();
        }
        Assert.True(ApplicationManager.Instance.m_GameLaunched);
    }

    /// <summary>
    /// The account's sign-in as the game takes it: the token, then the login event (the save manager loads the account's
    /// cloud save on it).
    /// </summary>
    static void SignIn(string aToken)
    {
        typeof(LegoIdManager).GetField("m_Token", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(LegoIdManager.Instance, aToken);
        ((Delegate)typeof(LegoIdManager).GetField("OnLoggedIn", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(LegoIdManager.Instance)).DynamicInvoke();
        EngineLoop.Step(5);
    }

    /// <summary>
    /// The save manager (internal to the game) saving the game as its callers do.
    /// </summary>
    static void SaveGame()
    {
        Type vSaveManager = typeof(LegoIdManager).Assembly.GetType("SaveManager");
        vSaveManager.GetMethod("SaveGameData").Invoke(UnityEngine.Object.FindObjectOfType(vSaveManager), new object[] { null, false });
        EngineLoop.Step(5);
    }

    [Fact]
    public void TheGauntletCountdownRunsFromTheServerClockToTheWeeklyReset()
    {
        using (StartServers())
        {
            BootDevice("Part021Tests");
            BossProgressionManager vBoss = ProgressionManager.Instance.BossProgressionManager;
            vBoss.UpdateNextGauntletTime(false);
            EngineLoop.Step(5);

            Assert.True(vBoss.HasServerTime);
            DateTime vReset = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(vBoss.m_CurrentGauntletResetDate);
            Assert.Equal(DayOfWeek.Monday, vReset.DayOfWeek);
            Assert.InRange(vBoss.GauntletResetTimer.RemainingTime, TimeSpan.Zero, TimeSpan.FromDays(7));
        }
    }

    [Fact]
    public void ProgressMadeBeforeSigningInMergesWithTheAccountsCloudSave()
    {
        using (StartServers())
        {
            BootDevice("Part021DeviceA");
            SignIn("player-1");
            InventoryManager.Instance.AddEarnedBlueprint("BlueprintA", 2);
            SaveGame();

            BootDevice("Part021DeviceB");
            InventoryManager.Instance.AddEarnedBlueprint("BlueprintB", 3);
            SaveGame();
            Assert.Equal(3, InventoryManager.Instance.GetEarnedBlueprintAmount());
            SignIn("player-1");

            Assert.Equal(5, InventoryManager.Instance.GetEarnedBlueprintAmount());
        }
    }

    // A sign-in whose cloud read fails (no connection, not a missing save) loads the local save and leaves the
    // unread cloud save alone: the saves after it stay local.
    [Fact]
    public void ACloudReadThatFailsAtTheSignInKeepsTheAccountsCloudSave()
    {
        using (GameServers vServers = StartServers())
        {
            BootDevice("Part021DeviceA");
            SignIn("player-1");
            InventoryManager.Instance.AddEarnedBlueprint("BlueprintA", 2);
            SaveGame();
            string vCloudSave = Path.Combine(Path.Combine(Path.Combine(TEMP, "Part021Saves"), "player-1"), "save.txt");
            string vCloud = File.ReadAllText(vCloudSave);

            BootDevice("Part021DeviceB");
            WebRedirect.Clear();
            WebRedirect.Add(Where2GoManager.Instance.GameServerURL + "/save/v2", "http://127.0.0.1:1/save/v2");
            WebRedirect.Add("https://", vServers.PingUrl + "/");
            SignIn("player-1");
            EngineLoop.Step(60);
            WebRedirect.Clear();
            WebRedirect.Add("https://", vServers.PingUrl + "/");
            SaveGame();

            Assert.Equal(vCloud, File.ReadAllText(vCloudSave));
        }
    }

    // A cloud save posted while the game server cannot be reached reports the error to its caller.
    [Fact]
    public void ACloudSavePostedWithoutConnectionReportsTheErrorToItsCaller()
    {
        using (StartServers())
        {
            BootDevice("Part021DeviceA");
            WebRedirect.Add(Where2GoManager.Instance.GameServerURL + "/save/v2", "http://127.0.0.1:1/save/v2");
            object vCloud = typeof(LegoIdManager).Assembly.GetType("CloudServices").GetProperty("Instance").GetValue(null, null);
            EAsyncResult? vResult = null;
            vCloud.GetType().GetMethod("PostSavegame").Invoke(vCloud, new object[] { "player-1", new byte[] { 1 }, (Action<EAsyncResult>)(r => vResult = r) });
            EngineLoop.Step(5);

            Assert.Equal(EAsyncResult.ERROR, vResult);
        }
    }

    // Both devices hold the staff combo that the power grid adds; the sign-in's merge keeps it once, in row 1.
    [Fact]
    public void TheStaffComboOfBothDevicesIsKeptOnceWhenTheirSavesMerge()
    {
        using (StartServers())
        {
            BootDevice("Part021DeviceA");
            SignIn("player-1");
            InventoryManager.Instance.AddStaffComboPower();
            SaveGame();

            BootDevice("Part021DeviceB");
            InventoryManager.Instance.AddStaffComboPower();
            SaveGame();
            SignIn("player-1");

            EPower[,] vCombos = InventoryManager.Instance.GetSavedComboPowers();
            Assert.Equal(EPower.THE_STAFF_OF_MERLOK, vCombos[1, 0]);
            Assert.NotEqual(EPower.THE_STAFF_OF_MERLOK, vCombos[2, 0]);
        }
    }

    // A power mastered on the device before signing in, and not in the account's cloud save, stays mastered when the
    // sign-in merges the two saves.
    [Fact]
    public void APowerMasteredBeforeSigningInStaysMasteredWhenTheSavesMerge()
    {
        using (StartServers())
        {
            BootDevice("Part021DeviceA");
            SignIn("player-1");
            ProgressionManager.PowerProgressionManager.UnlockPower(EPower.POISON_BURST);
            SaveGame();

            BootDevice("Part021DeviceB");
            ProgressionManager.PowerProgressionManager.UnlockPower(EPower.POISON_BURST);
            ProgressionManager.PowerProgressionManager.SetPowerMastered(EPower.POISON_BURST, true);
            SaveGame();
            SignIn("player-1");

            Assert.True(ProgressionManager.PowerProgressionManager.GetProgression(EPower.POISON_BURST).IsPowerMastered);
        }
    }

    [Fact]
    public void TheLaunchAndTheSessionEventsReachTheTracker()
    {
        TextWriter vConsole = Console.Out;
        StringWriter vLog = new StringWriter();
        Console.SetOut(TextWriter.Synchronized(vLog));
        try
        {
            using (StartServers())
            {
                BootDevice("Part021Tests");
            }
        }
        finally
        {
            Console.SetOut(vConsole);
        }
        Assert.Contains("Tracking: state ApplicationLaunch", vLog.ToString());
        Assert.Contains("Tracking: custom {Session ID: 1, Team Level: ", vLog.ToString());
    }

    [Fact]
    public void ALevelsMusicFadesOutTheMenuMusicAndPlaysFromItsOwnBank()
    {
        using (StartServers())
        {
            BootDevice("Part021Tests");
            GameAudioManager vAudio = GameAudioManager.Instance;
            vAudio.PlayMusic(EMusic.InWorldMap);
            EngineLoop.Step(200);
            Assert.True(vAudio.IsMusicPlaying(EMusic.InWorldMap));

            vAudio.PlayMusic(EMusic.KnightoniaBattleMusic);
            EngineLoop.Step(200);
            Assert.True(vAudio.IsMusicPlaying(EMusic.KnightoniaBattleMusic));
        }
    }

    [Fact]
    public void OnAndroid6AndLaterTheBootPassesTheStoragePermissionBranch()
    {
        Environment.SetEnvironmentVariable("UNITY_ANDROID_SDK_INT", "23");
        try
        {
            using (StartServers())
            {
                BootDevice("Part021Tests");
                Assert.True(AndroidPermissionGranter.Instance.IsAndroidVersionAtLeast6);
            }
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_ANDROID_SDK_INT", null);
        }
    }

    // The boot's storage move (FileMover) with videos to move but no saves folder yet: the saves' move finds none and
    // lets the boot go on to the videos.
    [Fact]
    public void TheStorageMoveWithNoSavesFolderMovesNoSaveAndGoesOn()
    {
        string vRoot = Path.Combine(TEMP, "G08NoSaves");
        DirectoryInfo vTo = new DirectoryInfo(Path.Combine(vRoot, "External") + Path.DirectorySeparatorChar);

        FileMover.MoveAllSaveFilesFromDirToDir(new DirectoryInfo(Path.Combine(vRoot, "Internal") + Path.DirectorySeparatorChar), vTo);
        Assert.False(vTo.Exists);
    }

    // The scan camera's way down from the first scan (Scanner): the clip's first event tells the scanner the camera
    // is down and stops the animator; once the impact shake is under way the scanner lets it go on to its second event.
    [Fact]
    public void ScanCameraGoesDownFromTheScanInTwoPartsAroundTheImpactShake()
    {
        GameObject lGo = new GameObject("WorldCamera");
        Animator lAnimator = lGo.AddComponent<Animator>();
        lAnimator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Scan/ShieldScanningCamera");
        ShieldScanningCamera lCamera = lGo.AddComponent<ShieldScanningCamera>();
        int lCompleted = 0;
        lCamera.OnAnimationCompleted += () => lCompleted++;

        lCamera.PlayGoDownScanOnly();
        EngineLoop.Step(25);
        Assert.Equal(0, lCompleted);
        EngineLoop.Step(10);
        Assert.Equal(1, lCompleted);
        Assert.False(lAnimator.enabled);
        EngineLoop.Step(100);
        Assert.Equal(1, lCompleted);

        lCamera.PlayImpactShakingAnimation(1f);
        lCamera.CompleteEndingAnimAfterShake();
        EngineLoop.Step(50);
        Assert.Equal(2, lCompleted);
        Assert.False(lAnimator.enabled);
    }

    [Fact]
    public void AnInputScriptWhoseWaitFailsExitsWithOne()
    {
        string vScript = Path.Combine(TEMP, "Part021Tests-wait.txt");
        File.WriteAllLines(vScript, new[] { "wait NoSuchScreen 5" });
        Assert.Equal(1, Program.Main(new[] { "--fresh", "--frames", "1000", "--input", vScript }));
    }

    // On a first launch the splash's Play plays the intro video for its length, then the onboarding goes on to
    // its next step and hands over to its first mission.
    [Fact]
    public void PlayOnAFirstLaunchPlaysTheIntroVideoForItsLengthThenHandsOverToTheFirstMission()
    {
        string vScript = Path.Combine(TEMP, "Part021Tests-play.txt");
        // The cached intro video is 40 s long: 2000 frames of 0.02 s.
        File.WriteAllLines(vScript, new[] { "tap PlayButton", "frames 1900" });
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", vScript }));
        Assert.True(VideoPlaybackManager.Instance.IsPlaying);
        Assert.Equal(EOnboardingStep.PlayIntroVideo, OnboardingManager.Instance.CurrentOnboardingStep);

        EngineLoop.Step(150);
        Assert.False(VideoPlaybackManager.Instance.IsPlaying);
        Assert.Equal(EOnboardingStep.ClickPower, OnboardingManager.Instance.CurrentOnboardingStep);
        Assert.Equal(0, CombatTransitionManager.Instance.CurrentMissionData.MissionOrder);
    }

    // From a save with the onboarding done, Play goes to the world map without the video.
    [Fact]
    public void PlayWithTheOnboardingDoneGoesToTheWorldMapWithoutTheIntroVideo()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("WorldMap.txt") }));

        Assert.False(VideoPlaybackManager.Instance.IsPlaying);
        Assert.Equal(EScene.WorldMap, UnityScreenManagerGame.Instance.CurrentLevel);
    }

    // A video asked for before the movie player has loaded is refused and leaves the manager free: once the boot
    // has loaded the player, the next video plays.
    [Fact]
    public void AVideoAskedForBeforeTheMoviePlayerHasLoadedIsRefusedAndTheNextOnePlays()
    {
        using (StartServers())
        {
            ResetGame();
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(TEMP, "Part021Video"));
            Program.LoadBootScene();
            Assert.False(VideoPlaybackManager.Instance.PlayVideo("Touchpoint_3"));
            for (int i = 0; i < 1000 && !ApplicationManager.Instance.m_GameLaunched; i++)
            {
                EngineLoop.Step();
            }

            Assert.True(VideoPlaybackManager.Instance.PlayVideo("Touchpoint_3"));
            Assert.True(VideoPlaybackManager.Instance.IsPlaying);
        }
    }

    /// <summary>
    /// Boots against the server stand-in until the splash screen's buttons are enabled, as the Player does, from empty
    /// persistent data in a folder of its own (the engine keeps the preferences of a folder it has read).
    /// </summary>
    static GameServers BootToSplash(string aFolder)
    {
        ResetGame();
        string vData = Path.Combine(TEMP, "Part021Tests", aFolder);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", vData);
        if (Directory.Exists(vData))
        {
            Directory.Delete(vData, true);
        }
        GameServers vServers = new GameServers(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "Servers"), Application.platform.ToString());
        Where2GoManager.WHERE_2_GO_SSL_URL = vServers.RedirectUrl;
        Where2GoManager.WHERE_2_GO_REGULAR_URL = vServers.RedirectUrl;
        WebRedirect.Add("https://", vServers.PingUrl + "/");
        Program.LoadBootScene();
        // As the Player does: the game turns its log off at the boot.
        Debug.unityLogger.logEnabled = true;
        for (int i = 0; i < 1000 && !(ApplicationManager.IsInstantiated && ApplicationManager.Instance.m_GameLaunched
            && UnityEngine.Object.FindObjectOfType<SplashScreen>() != null && UnityEngine.Object.FindObjectOfType<SplashScreen>().m_Buttons.All(b => b.interactable)); i++)
        {
            EngineLoop.Step();
        }
        return vServers;
    }

    // A returning player, from the splash: a login with no account is refused, register, log out
    // through the confirmation popup, log in again with the server's token; Play to the world map, the main menu, its
    // Options screen, and the text language changed to French through the language popup.
    [Fact]
    public void AReturningPlayerLogsInAndOutThenChangesTheTextLanguageFromTheMainMenusOptions()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("ReturningPlayer.txt") }));

        Assert.True(LEGO.LEGOIDSDK.ModulesLEGOID.LEGOID(LEGO.LEGOSDK.Modules).LoggedIn);
        Assert.NotEmpty(LegoIdManager.Instance.Token);
        Assert.Equal(EScene.MainMenu, UnityScreenManagerGame.Instance.CurrentLevel);
        Assert.Equal("fr-FR", LocalizationManager.CurrentLanguageCode);
        Assert.Equal("Qualité graphique", UnityEngine.Object.FindObjectOfType<QualityDropDown>().m_TitleText.text);
        Assert.False(OptionsManager.Instance.m_IsChangingLanguage);
    }

    [Fact]
    public void ClosingTheLanguagePopupKeepsTheTextLanguageAndItsCheckMark()
    {
        using (BootToSplash("TextLanguageCanceled"))
        {
            UnityScreenManagerGame.Instance.ChangeScreen(EScreen.OptionsScreen);
            EngineLoop.Step(30);
            LanguageDropDown vText = UnityEngine.Object.FindObjectsOfType<LanguageDropDown>().Single(d => !d.m_IsVODropDown);
            vText.OnDropDownPressed();
            vText.OnLanguagePressed(2);
            EngineLoop.Step(10);
            // The language popup's close button.
            typeof(OptionsManager).GetMethod("OnCancelLanguageClickVO", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(OptionsManager.Instance, null);
            EngineLoop.Step(10);

            Assert.Equal("en-US", LocalizationManager.CurrentLanguageCode);
            Assert.Equal(new[] { true, false, false }, vText.m_LanguageDataUI.Select(l => l.m_DropDownListChoicesCheckBox.transform.GetChild(0).gameObject.activeSelf));
            Assert.False(OptionsManager.Instance.m_IsChangingLanguage);
        }
    }

    static readonly string[] s_DesignBundles = { "DesignBalancing/DesignData", "DesignBalancing/Element", "DesignBalancing/Item",
        "DesignBalancing/Loot", "DesignBalancing/Mission", "DesignBalancing/Progression", "DesignBalancing/RandomBattle",
        "DesignBalancing/Zone", "DesignBalancing/Shop", "ComboCategory/Design/Data", "Power/Design/Data" };

    // The boot's check and update downloads the design bundles with the language's, and the design data the boot
    // reads comes from the bundles it opens, not from Resources.
    [Fact]
    public void TheBootDownloadsTheDesignBundlesAndReadsTheDesignDataFromThem()
    {
        string vLog = PlayerLog("--fresh", "--frames", "1000");

        foreach (string vBundle in s_DesignBundles)
        {
            Assert.Contains("/en-US/V1/" + vBundle + ".assetbundle -> 200", vLog);
        }
        Assert.True(ResourcesLoader.Instance.IsBundleAvailable(s_DesignBundles));
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "SavedAssets/Power_Design_Data.assetbundle")));
        GenericPowerData vLongGong = PowerUtil.GetPowerData(EPower.LONG_GONG);
        Assert.Equal("LongGong", vLongGong.PowerNameID);
        Assert.NotSame(Resources.Load<GenericPowerData>("DesignData/Powers/LongGong"), vLongGong);
        Assert.DoesNotContain("without having the assetbundle opened", vLog);
    }

    // A voice language change downloads the new language's bundle config and finds the design bundles it needs,
    // so it completes instead of offering a retry.
    [Fact]
    public void TheOptionsVoiceLanguageChoiceChecksTheBundlesAndSwitchesTheVoice()
    {
        using (BootToSplash("VoiceLanguage"))
        {
            UnityScreenManagerGame.Instance.ChangeScreen(EScreen.OptionsScreen);
            EngineLoop.Step(30);
            Assert.Equal("en-US", LocalizationManager.CurrentLanguageCodeVO);
            LanguageDropDown vVoice = UnityEngine.Object.FindObjectsOfType<LanguageDropDown>().Single(d => d.m_IsVODropDown);

            // The drop-down's button, then its French choice; the language popup's confirm button calls back
            // OptionsManager.
            vVoice.OnDropDownPressed();
            vVoice.OnLanguagePressed(1);
            EngineLoop.Step(10);
            typeof(OptionsManager).GetMethod("OnConfirmLanguageClickVO", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(OptionsManager.Instance, null);
            for (int i = 0; i < 600 && OptionsManager.Instance.m_IsChangingLanguage; i++)
            {
                EngineLoop.Step();
            }

            Assert.False(OptionsManager.Instance.m_IsChangingLanguage);
            Assert.Equal("fr-FR", LocalizationManager.CurrentLanguageCodeVO);
            Assert.Equal(1, PlayerPrefs.GetInt("Bundle_fr-FR", 0));
            Assert.Equal("false", PlayerPrefs.GetString("DownloadingBundles", string.Empty));
            Assert.True(ResourcesLoader.Instance.IsBundleAvailable(s_DesignBundles));
        }
    }

    [Fact]
    public void ChangeLevelFromTheBootReachesTheWorldMapWithTheBootManagersKept()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--frames", "1000" }));
        ScreenManager vScreenManager = ScreenManager.Instance;
        ProgressionManager vProgression = ProgressionManager.Instance;
        InventoryManager vInventory = InventoryManager.Instance;

        UnityScreenManagerGame.Instance.ChangeLevel(EScene.WorldMap);
        Assert.True(UnityScreenManagerGame.Instance.IsTransitioning);
        RunUntilLevelLoaded();

        Assert.Equal("WorldMap", SceneManager.GetActiveScene().name);
        Assert.True(UnityScreenManagerGame.Instance.IsInWorldMap);
        Assert.Same(vScreenManager, ScreenManager.Instance);
        Assert.Same(vProgression, ProgressionManager.Instance);
        Assert.Same(vInventory, InventoryManager.Instance);
        Assert.NotNull(WorldMapManager.Instance.WorldMapHud);
        Assert.False(ScreenManager.Instance.ContainsScreen(ScreenManager.Instance.m_DefaultTransitionScreen));
    }

    [Fact]
    public void ASecondLevelChangeRunsAndGoBackReturnsToTheLevelLeft()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--frames", "1000" }));
        UnityScreenManagerGame.Instance.ChangeLevel(EScene.WorldMap);
        RunUntilLevelLoaded();

        UnityScreenManagerGame.Instance.ChangeLevel(EScene.MainMenu, true, null, true);
        RunUntilLevelLoaded();
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.False(UnityScreenManagerGame.Instance.IsInWorldMap);
        Assert.False(WorldMapManager.IsInstantiated);

        UnityScreenManagerGame.Instance.GoBack();
        RunUntilLevelLoaded();
        Assert.Equal(EScene.WorldMap, UnityScreenManagerGame.Instance.CurrentLevel);
        Assert.Equal("WorldMap", SceneManager.GetActiveScene().name);
        Assert.NotNull(WorldMapManager.Instance.WorldMapHud);
    }

    [Fact]
    public void TheLoadingTransitionShowsATipUntilItIsHidden()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--frames", "1000" }));
        RData vFadeTransition = EScreenMap.Value[EScreen.FadeTransition].m_Screen;

        LoadingTransitionManager.Instance.ShowTransitionWithLoadingTips();
        EngineLoop.Step(10);
        LoadingTransitionScreen vScreen = ScreenManager.Instance.GetScreen(vFadeTransition) as LoadingTransitionScreen;
        Assert.NotNull(vScreen);
        Assert.True(vScreen.TipsContainer.activeSelf);
        Assert.Equal("Please keep the app open while loading.", vScreen.TipsLabel.text);

        LoadingTransitionManager.Instance.HideTransition();
        EngineLoop.Step(10);
        Assert.False(ScreenManager.Instance.ContainsScreen(vFadeTransition));
        Assert.False(LoadingTransitionManager.Instance.IsTransitionVisible);
        Assert.False(LoadingTransitionManager.Instance.ShowLoadingTips);
    }

    // With the debug ini, a drag across the screen opens the cheat screen; its progression panel's cheat unlocks
    // every zone and its system panel opens the debug console on the system section.
    [Fact]
    public void ADragAcrossTheScreenOpensTheCheatScreenWhoseButtonsRunTheCheats()
    {
        Assert.Equal(0, RunWithDebugIni(Example("AppDebug.ini"), "--input", Example("CheatScreen.txt")));

        for (int i = 0; i < (int)EZone.Count; i++)
        {
            Assert.True(ProgressionManager.Instance.ZoneProgression.IsZoneUnlocked((EZone)i));
        }
        Assert.Contains("Persistent data path: " + Application.persistentDataPath, Object.FindObjectOfType<DebugNexConsole>().m_ConsoleLabel.text);
    }

    [Fact]
    public void ADragAcrossOneAxisOnlyLeavesTheCheatScreenClosed()
    {
        string vScript = Path.Combine(TEMP, "Part021Tests-drag.txt");
        File.WriteAllLines(vScript, new[] { "wait InfoPopup", "frames 5", "tap ResumeButton", "frames 10", "drag AccountButton -1600 -100", "frames 20" });

        Assert.Equal(0, RunWithDebugIni(Example("AppDebug.ini"), "--input", vScript));

        Assert.True(CheatManagerNex.IsCheatActive);
        Assert.Null(Object.FindObjectOfType<CheatScreen>());
    }

    // The debug ini's DisplayFps shows the FPS counter overlay at the launch, refreshed each second.
    [Fact]
    public void TheDebugIniShowsTheFpsCounterOverlay()
    {
        Assert.Equal(0, RunWithDebugIni(Example("AppDebug.ini"), "--input", Example("FpsOverlay.txt")));

        Assert.True(AppDebugIniUtility.Instance.IsDebugEnabled);
        Assert.Equal("\n\n\nFPS:50", Object.FindObjectOfType<FrameCounterOverlay>().m_FpsText.text);
    }

    [Fact]
    public void ADebugIniWithoutThePasswordTurnsNothingOn()
    {
        string vIni = Path.Combine(TEMP, "Part021Tests-AppDebug.ini");
        File.WriteAllText(vIni, "InitData=bm90IGl0\nDisplayFps=true\n");

        Assert.Equal(0, RunWithDebugIni(vIni, "--frames", "1000"));

        Assert.False(AppDebugIniUtility.Instance.IsDebugEnabled);
        Assert.False(CheatManagerNex.IsCheatActive);
        Assert.Null(Object.FindObjectOfType<FrameCounterOverlay>());
    }

    /// <summary>
    /// The debug ini is read once a run (AppDebugIniUtility.CreateInstance): the one an earlier boot read is dropped
    /// first (and after each test, in Dispose).
    /// </summary>
    static int RunWithDebugIni(string aIni, params string[] aArgs)
    {
        DropDebugIni();
        return Program.Main(new[] { "--fresh", "--ini", aIni }.Concat(aArgs).ToArray());
    }

    static void DropDebugIni()
    {
        typeof(AppDebugIniUtility).GetField("m_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(DebugDisplayManager).GetField("m_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    static string Example(string aName)
    {
        for (DirectoryInfo vDir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); vDir != null; vDir = vDir.Parent)
        {
            string vPath = Path.Combine(vDir.FullName, "Player", "Examples", aName);
            if (File.Exists(vPath))
            {
                return vPath;
            }
        }
        return aName;
    }

    /// <summary>
    /// Runs the Player with these arguments to its exit 0 and gives back what it wrote to the console.
    /// </summary>
    static string PlayerLog(params string[] aArgs)
    {
        TextWriter vConsole = Console.Out;
        StringWriter vLog = new StringWriter();
        Console.SetOut(TextWriter.Synchronized(vLog));
        try
        {
            Assert.Equal(0, Program.Main(aArgs));
        }
        finally
        {
            Console.SetOut(vConsole);
        }
        return vLog.ToString();
    }

    static void RunUntilLevelLoaded()
    {
        EngineLoop.Step();
        for (int i = 0; i < 600 && UnityScreenManagerGame.Instance.IsTransitioning; i++)
        {
            EngineLoop.Step();
        }
        EngineLoop.Step(60);
        Assert.False(UnityScreenManagerGame.Instance.IsTransitioning);
    }

    /// <summary>
    /// Starts the server stand-ins and points the game at them as Program.Main does, boots from empty persistent data
    /// and runs frames until the splash screen's buttons are enabled.
    /// </summary>
    static GameServers BootToSplash()
    {
        GameServers vServers = BootToSplash("Account");
        EngineLoop.Step(30);
        return vServers;
    }

    static SplashScreen Splash { get { return Object.FindObjectOfType<SplashScreen>(); } }

    static void RunUntil(Func<bool> aCondition, int aMaxFrames)
    {
        for (int i = 0; i < aMaxFrames && !aCondition(); i++)
        {
            EngineLoop.Step();
        }
        Assert.True(aCondition());
    }

    static T Shown<T>() where T : Component
    {
        return Object.FindObjectsOfType<T>().SingleOrDefault(c => c.gameObject.activeInHierarchy);
    }

    [Fact]
    public void InfoPopupShowsItsTextsAndButtons_AndItsButtonRunsTheCallbackAndClosesIt()
    {
        using (BootToSplash())
        {
            bool vCalled = false;
            PopupManagerGame.Instance.ShowInfoPopup("Title", "Description", () => vCalled = true);
            RunUntil(() => Shown<GenericPopupInfo>() != null, 30);
            GenericPopupInfo vPopup = Shown<GenericPopupInfo>();
            Assert.Equal("Description", vPopup.Description.text);
            Assert.Equal(new[] { GenericPopupInfo.EButtonId.RESUME }, vPopup.m_ButtonList.Where(b => b.gameObject.activeSelf).Select(b => b.m_Id).ToArray());
            Assert.True(PopupManagerGame.Instance.IsPopupActive());

            vPopup.OKButtonClick();
            EngineLoop.Step(10);
            Assert.True(vCalled);
            Assert.Null(Shown<GenericPopupInfo>());
            Assert.False(PopupManagerGame.Instance.IsPopupActive());
        }
    }

    [Fact]
    public void AnAnnouncementWaitsWhileOneOfTheSamePriorityIsShown()
    {
        using (BootToSplash())
        {
            PopupManagerGame.Instance.ShowLegoIdPopup();
            PopupManagerGame.Instance.ShowDoubleXPRewardPopup(new object[] { null, null, LoginLegoIdPopup.ButtonConfig.GAUNTLET_INCENTIVE });
            EngineLoop.Step(10);
            LoginLegoIdPopup vFirst = Shown<LoginLegoIdPopup>();
            Assert.True(vFirst.m_SkipButton.gameObject.activeSelf);

            vFirst.OnCloseScreen();
            RunUntil(() => Shown<LoginLegoIdPopup>() != null && Shown<LoginLegoIdPopup>() != vFirst, 30);
            Assert.True(Shown<LoginLegoIdPopup>().m_CloseButton.gameObject.activeSelf);
        }
    }

    [Fact]
    public void AForbiddenBackShowsItsNoticeForTwoSeconds_AndAnotherPressMeanwhileRestartsThem()
    {
        using (BootToSplash())
        {
            Func<bool> vShown = () => UnityScreenManagerGame.Instance.ContainsActiveScreen(EScreenMap.Value[EScreen.BackForbidden].m_Screen);
            PopupManagerGame.Instance.ShowForbiddenBackButton();
            EngineLoop.Step(60);
            Assert.True(vShown());

            PopupManagerGame.Instance.ShowForbiddenBackButton();
            EngineLoop.Step(70);
            Assert.True(vShown());
            EngineLoop.Step(50);
            Assert.False(vShown());
        }
    }

    [Fact]
    public void ALoginWithoutConnectionShowsTheConnectionLostPopup_AndARetryThatConnectsClosesIt()
    {
        using (GameServers vServers = BootToSplash())
        {
            WebRedirect.Clear();
            WebRedirect.Add("https://", "http://127.0.0.1:1/");
            Splash.OnLegoIDLogIn();
            RunUntil(() => Shown<ConnectionLostUi>() != null, 60);
            Assert.True(Splash.m_Offline.activeSelf);
            Assert.Null(Shown<LoadingPopup>());

            WebRedirect.Clear();
            WebRedirect.Add("https://", vServers.PingUrl + "/");
            Shown<ConnectionLostUi>().OnRetryClick();
            RunUntil(() => Shown<ConnectionLostUi>() == null, 60);
        }
    }

    [Fact]
    public void AToastIsShownOnTheToastScreenInItsKindsPanel()
    {
        using (BootToSplash())
        {
            UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.ToastScreen);
            EngineLoop.Step(10);
            ToastManager.Instance.AddShopToast();
            EngineLoop.Step(2);
            GeneralToast vToast = Shown<GeneralToast>();
            Assert.Same(Shown<ToastScreen>().m_ParentToast, vToast.transform.parent);
            Assert.Equal(new[] { "Shop" }, vToast.m_PanelUsed.Where(p => p.activeSelf).Select(p => p.name));
        }
    }

    [Fact]
    public void RegisterLogOutAndLogInFromTheSplash_TheServerGivesTheAccountItsToken()
    {
        using (BootToSplash())
        {
            Splash.OnLegoIDRegister();
            RunUntil(() => LegoIdManager.Instance.IsTokenRetrieved, 60);
            string vToken = LegoIdManager.Instance.Token;
            Assert.Equal("Player1", LegoIdManager.Instance.UserName);
            RunUntil(() => Splash.m_LoggedIn.activeSelf && Shown<LoadingPopup>() == null, 30);

            Splash.OnLegoIDLogOut();
            RunUntil(() => Shown<GenericPopupInfo>() != null, 60);
            Shown<GenericPopupInfo>().OKButtonClick();
            RunUntil(() => !LegoIdManager.Instance.IsTokenRetrieved && !LegoIdManager.Instance.IsLoggedIn, 30);
            Assert.False(Splash.m_LoggedIn.activeSelf);

            Splash.OnLegoIDLogIn();
            RunUntil(() => LegoIdManager.Instance.IsTokenRetrieved, 60);
            Assert.Equal(vToken, LegoIdManager.Instance.Token);
        }
    }

    [Fact]
    public void ALoginWithNoAccountIsRefused_ClosesTheLoadingPopup_AndLeavesTheSplashReadyToRegister()
    {
        using (BootToSplash())
        {
            Splash.OnLegoIDLogIn();
            EngineLoop.Step(30);
            Assert.False(LegoIdManager.Instance.IsLoggedIn);
            Assert.False(LegoIdManager.Instance.IsTokenRetrieved);
            Assert.Null(Shown<LoadingPopup>());
            Assert.True(Splash.m_LogInRegister.activeSelf);

            Splash.OnLegoIDRegister();
            RunUntil(() => LegoIdManager.Instance.IsTokenRetrieved, 60);
        }
    }

    // A dialog of the map shows its lines in the popup with the speaker's name, a tap finishing a line's typing and
    // a later tap (after the popup's delay) going on; past the last line the popup hides and the caller is told.
    [Fact]
    public void ADialogShowsItsLinesWithTheSpeakerAndTapsGoOnToItsEnd()
    {
        using (BootToSplash("Dialog"))
        {
            bool vDone = false;
            DialogManager.Instance.ShowDialog(EDialog.DialogMerlokPowerIntro, () => vDone = true);
            DialogPopup vPopup = DialogManager.Instance.GetDialogPopup();
            DialogPanel vPanel = vPopup.DialogPanelList[0];
            Assert.True(vPanel.gameObject.activeInHierarchy);
            Assert.Equal("Merlok 2.0", vPanel.m_NameLabel.text);

            Tap();
            Assert.Equal("These are your NEXO Powers. Each shield you scan adds one to the collection.", vPanel.m_MessageLabel.text);
            Tap();
            Assert.StartsWith("These", vPanel.m_MessageLabel.text);
            EngineLoop.Step(100);
            Tap();
            EngineLoop.Step(100);
            Assert.Equal("Tap a power to see what it does.", vPanel.m_MessageLabel.text);
            Assert.False(vDone);
            Tap();
            Assert.True(vDone);
            Assert.False(vPopup.gameObject.activeSelf);
            Assert.False(DialogManager.Instance.IsVisible);
        }
    }

    // A dialog shown with aHideUponCompletion false (as a tutorial step shows it) stays shown past its last
    // line, the caller being told; it hides when asked.
    [Fact]
    public void ADialogShownNotToHideStaysShownPastItsLastLine()
    {
        using (BootToSplash("Dialog"))
        {
            bool vDone = false;
            DialogManager.Instance.ShowDialog(EDialog.DialogMerlokPowerIntro, () => vDone = true, null, false);
            DialogPopup vPopup = DialogManager.Instance.GetDialogPopup();
            for (int i = 0; i < 10 && !vDone; i++)
            {
                Tap();
                EngineLoop.Step(100);
            }
            Assert.True(vDone);
            Assert.True(vPopup.gameObject.activeSelf);
            Assert.True(DialogManager.Instance.IsVisible);
            DialogManager.Instance.HideDialog();
            Assert.False(vPopup.gameObject.activeSelf);
        }
    }

    // The end-game scene's launcher preloads its cutscene from the mapper and plays it: its actor, VFX and sound
    // are loaded, its dialog line waits for taps, and once it ends the launcher goes back to the world map.
    [Fact]
    public void TheEndGameCutscenePlaysItsTracksWaitsOnItsDialogThenGoesToTheWorldMap()
    {
        using (BootToSplash("Cutscene"))
        {
            UnityScreenManagerGame.Instance.ChangeLevel(EScene.EndGameVideoScene);
            RunUntilLevelLoaded();
            CutsceneLoader vLoader = CutsceneManager.Instance.GetCutsceneLoader(ECutscene.FINAL_BATTLE_OUTRO_2017);
            Assert.NotNull(vLoader);
            Assert.True(vLoader.m_Loaded);
            Assert.NotNull(vLoader.m_ActorInstantiators[0].m_VisualGO);
            EngineLoop.Step(60);
            DialogPopup vPopup = DialogManager.Instance.GetDialogPopup();
            Assert.True(vPopup.gameObject.activeSelf);
            Assert.Equal("Merlok 2.0", vPopup.DialogPanelList[0].m_NameLabel.text);
            Assert.Equal(CinemaDirector.Cutscene.CutsceneState.Playing, vLoader.m_Cutscene.State);
            float vTime = vLoader.m_Cutscene.RunningTime;
            EngineLoop.Step(30);
            Assert.Equal(vTime, vLoader.m_Cutscene.RunningTime);
            Assert.Equal("The Monstrox is beaten and Knighton is safe again. Well done, knights!", vPopup.DialogPanelList[0].m_MessageLabel.text);
            Tap();
            Assert.False(vPopup.gameObject.activeSelf);
            EngineLoop.Step();
            Assert.True(vLoader.m_Cutscene.RunningTime > vTime);
            for (int i = 0; i < 600 && UnityScreenManagerGame.Instance.CurrentLevel != EScene.WorldMap; i++)
            {
                EngineLoop.Step();
            }
            RunUntilLevelLoaded();
            Assert.Equal("WorldMap", SceneManager.GetActiveScene().name);
            Assert.Null(CutsceneManager.Instance.GetCutsceneLoader(ECutscene.FINAL_BATTLE_OUTRO_2017));
        }
    }

    // A cutscene seen before, in a mission already won, can be skipped: a double tap brings the skip button, whose
    // tap ends the cutscene at once (the callers are told it finished) and hides the button.
    [Fact]
    public void ADoubleTapOnAnInGameCutsceneSeenBeforeShowsTheSkipButtonThatEndsIt()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--frames", "1000" }));
        MissionData vMission = ScriptableObject.CreateInstance<MissionData>();
        vMission.MissionOrder = 3;
        CombatManager.Instance.SetMissionData(vMission);
        ProgressionManager.Instance.CompleteMission(3);
        CutscenePreloader vPreloader = null;
        CutsceneManager.Instance.PreloadCutscene(ECutscene.Clay_Fortrex_Intro, p => vPreloader = p);
        EngineLoop.Step(5);
        bool vFinished = false;
        vPreloader.PlayCutscene(Vector3.zero, l => vFinished = true, false);
        EngineLoop.Step(10);

        Tap();
        Tap();
        EngineLoop.Step(10);
        string vScript = Path.Combine(TEMP, "Part021Tests", "Skip.txt");
        File.WriteAllText(vScript, "tap SkipButton\n");
        Assert.Null(InputScript.Run(vScript));

        Assert.True(vFinished);
        Assert.Equal(CinemaDirector.Cutscene.CutsceneState.Inactive, vPreloader.m_CutsceneLoader.m_Cutscene.State);
        Assert.True(vPreloader.m_CutsceneLoader.m_Cutscene.RunningTime < 1f);
        EngineLoop.Step(10);
        Assert.Null(GameObject.Find("SkipButton"));
    }

    // Unloading a preloaded cutscene (as the Fortrex intro's end does) takes its object out of the scene.
    [Fact]
    public void AnUnloadedCutsceneLeavesNoObjectInTheScene()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--frames", "1000" }));
        CutscenePreloader vPreloader = null;
        CutsceneManager.Instance.PreloadCutscene(ECutscene.Clay_Fortrex_Intro, p => vPreloader = p);
        EngineLoop.Step(5);
        GameObject vCutscene = vPreloader.m_CutsceneGO;
        Assert.NotNull(vCutscene);

        CutsceneManager.Instance.UnloadAndRemoveCutsceneFromDictionary(ECutscene.Clay_Fortrex_Intro);
        EngineLoop.Step();
        Assert.True(vCutscene == null);
    }

    // The sharer's QR code of a power, seen by the camera (the stand-in reading the image file its setting names),
    // gives the pixels the code reader decodes, and the sharer reads back the shared power and level; an image without a
    // code gives the reader nothing.
    [Fact]
    public void APowerSharedByQRCodeIsReadBackFromTheCameraImage()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--frames", "1000" }));
        EPower vPower = EPower.STRONGHOLD_OF_RESOLUTION;
        ProgressionManager.PowerProgressionManager.ScanPower(vPower, 60, null, true);
        PowerColorData vColors = EPowerColorMap.GetPowerColorData(EPowerColor.BLUE);
        Texture2D vCode = null;
        PowerSharer.GenerateQRCode(vPower, vColors.m_QRCodeBGColor, vColors.m_QRCodeFGColor, 4f, t => vCode = t);
        Assert.NotNull(vCode);

        string vImage = Path.Combine(TEMP, "Part021Tests", "Camera.pgm");
        string vOldImage = Environment.GetEnvironmentVariable("VUFORIA_CAMERA_IMAGE");
        Environment.SetEnvironmentVariable("VUFORIA_CAMERA_IMAGE", vImage);
        try
        {
            WriteCameraImage(vImage, vCode);
            string vText = ReadCodeFromCamera();
            GenericPowerData vShared = null;
            int vLevel = -1;
            PowerSharer.DecodeQRCode(vText, (d, l) => { vShared = d; vLevel = l; }, e => Assert.True(false, e.ToString()));
            Assert.Equal(vPower, vShared.PowerID);
            Assert.Equal(3, vLevel);

            WriteCameraImage(vImage, new Texture2D(64, 64));
            Assert.Null(ReadCodeFromCamera());
        }
        finally
        {
            Environment.SetEnvironmentVariable("VUFORIA_CAMERA_IMAGE", vOldImage);
            QRCodeHandler.StopCodeReader();
            Vuforia.CameraDevice.Instance.Stop();
        }
    }

    // A code the sharer did not make is not supported, one whose hour has passed (beyond the quarter of an hour
    // allowed) has expired, and one that starts later than the device's time is told apart.
    [Fact]
    public void ASharedPowerCodeIsRefusedWhenNotTheGamesExpiredOrNotStartedYet()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--frames", "1000" }));
        string vImage = Path.Combine(TEMP, "Part021Tests", "Camera.pgm");
        string vOldImage = Environment.GetEnvironmentVariable("VUFORIA_CAMERA_IMAGE");
        Environment.SetEnvironmentVariable("VUFORIA_CAMERA_IMAGE", vImage);
        var vErrors = new System.Collections.Generic.List<EPowerSharerError>();
        try
        {
            QRCodeHandler.GenerateCode("https://example.org/not-a-power", Color.white, Color.black, t => WriteCameraImage(vImage, t));
            PowerSharer.DecodeQRCode(ReadCodeFromCamera(), (d, l) => Assert.True(false), vErrors.Add);
        }
        finally
        {
            Environment.SetEnvironmentVariable("VUFORIA_CAMERA_IMAGE", vOldImage);
            QRCodeHandler.StopCodeReader();
            Vuforia.CameraDevice.Instance.Stop();
        }

        long vZone = TimeZone.CurrentTimeZone.GetUtcOffset(new DateTime()).Ticks;
        Func<double, double, string> vCode = (aStart, aEnd) => string.Join("/", "SHDPWR", "34", "2",
            DateTime.Now.AddMinutes(aStart).Ticks, DateTime.Now.AddMinutes(aEnd).Ticks, vZone);
        PowerSharer.DecodeQRCode(vCode(-120, -20), (d, l) => Assert.True(false), vErrors.Add);
        PowerSharer.DecodeQRCode(vCode(20, 120), (d, l) => Assert.True(false), vErrors.Add);
        int vLevel = 0;
        PowerSharer.DecodeQRCode(vCode(-120, -10), (d, l) => vLevel = l, vErrors.Add);

        Assert.Equal(new[] { EPowerSharerError.CodeNotSupported, EPowerSharerError.CodeExpired, EPowerSharerError.TimeDifference }, vErrors.ToArray());
        Assert.Equal(2, vLevel);
    }

    /// <summary>
    /// What the camera sees of a texture: a grayscale PGM file, rows from the top.
    /// </summary>
    static void WriteCameraImage(string aPath, Texture2D aTexture)
    {
        using (var vFile = new BinaryWriter(File.Create(aPath)))
        {
            vFile.Write(System.Text.Encoding.ASCII.GetBytes(string.Format("P5\n{0} {1}\n255\n", aTexture.width, aTexture.height)));
            for (int y = aTexture.height - 1; y >= 0; y--)
            {
                for (int x = 0; x < aTexture.width; x++)
                {
                    Color vColor = aTexture.GetPixel(x, y);
                    vFile.Write((byte)((0.299f * vColor.r + 0.587f * vColor.g + 0.114f * vColor.b) * 255f));
                }
            }
        }
    }

    /// <summary>
    /// As the single scan flow does: the camera's frames go to the code reader until it reads a code (or a few seconds).
    /// </summary>
    static string ReadCodeFromCamera()
    {
        string vText = null;
        QRCodeHandler.StopCodeReader();
        System.Threading.Thread.Sleep(600);
        QRCodeHandler.StartCodeReader(t => vText = t);
        Vuforia.CameraDevice.Instance.Start();
        Vuforia.Image vFrame = Vuforia.CameraDevice.Instance.GetCameraImage(Scanner.CAM_PIXEL_FORMAT);
        QRCodeHandler.UpdateCodeReaderSource(vFrame.Pixels, vFrame.Width, vFrame.Height);
        for (int i = 0; i < 40 && vText == null; i++)
        {
            System.Threading.Thread.Sleep(100);
        }
        return vText;
    }

    static void Tap()
    {
        Input.SetMouseButton(0, true);
        EngineLoop.Step();
        Input.SetMouseButton(0, false);
        EngineLoop.Step();
    }

    // Every power of the enum is mapped (EPowerMap) to its data, which names the Power class the combat HUD adds to
    // the knight and the specific data it reads, with the FX it preloads into the power pool; a forbidden boss's power
    // (EForbiddenPowerMap) is one of them.
    [Fact]
    public void EveryPowerLoadsItsPowerClassAndSpecificDataAtTheBoot()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--frames", "1000" }));
        foreach (EPower vPower in Enum.GetValues(typeof(EPower)))
        {
            if (vPower == EPower.NONE || vPower == EPower.EPOWER_COUNT)
            {
                continue;
            }
            GenericPowerData vData = PowerUtil.GetPowerData(vPower);
            Assert.True(vData != null, vPower + " has no power data");
            Assert.Equal(vPower, vData.PowerID);
            Assert.True(vData.m_PowerScriptClass != null && vData.m_PowerScriptClass.IsSubclassOf(typeof(Power)) && !vData.m_PowerScriptClass.IsAbstract, vPower + " names no power class");
            System.Collections.IEnumerator vLoad = vData.LoadSpecificPowerData();
            while (vLoad.MoveNext()) { }
            Assert.True(vData.SpecificData != null && vData.SpecificData.RechargeRate > 0, vPower + " has no specific data");
            Assert.Same(vData, vData.SpecificData.GenericData);
            foreach (PreloadingData vFX in vData.SpecificData.ToPreload)
            {
                Assert.True(vFX.Object.target is GameObject, vPower + " preloads a missing " + vFX.Object.name);
            }
            foreach (RData vBank in vData.SpecificData.SoundBankToLoad)
            {
                Assert.True(vBank.target is GameObject, vPower + " loads a missing sound bank " + vBank.name);
            }
        }
        foreach (EForbiddenPower vPower in Enum.GetValues(typeof(EForbiddenPower)))
        {
            if (vPower != EForbiddenPower.EPOWER_COUNT)
            {
                GenericPowerData vData = EForbiddenPowerMap.GetForbiddenPowerData(vPower);
                Assert.True(vData != null && vData.m_IsForbiddenPower && vData.PowerID.ToString() == vPower.ToString(), vPower + " is no forbidden power");
            }
        }
    }

    // Each power's combo category (EComboCategoryMap) gives the three phase data a combo is assembled from, each
    // naming the effect prefab that carries the category's Conjuration, Behavior or Outcome.
    [Fact]
    public void EveryPowerHasAComboCategoryWhosePhasesCarryTheirEffects()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--frames", "1000" }));
        System.Collections.Generic.HashSet<EComboCategory> vUsed = new System.Collections.Generic.HashSet<EComboCategory>();
        foreach (GenericPowerData vPower in PowerUtil.GetAllPower())
        {
            ComboCategoryData vCategory = PowerUtil.GetComboCategoryData(vPower.PowerID);
            Assert.True(vCategory != null, vPower.PowerID + " has no combo category");
            Assert.Equal(vPower.m_Category, vCategory.m_Category);
            vUsed.Add(vCategory.m_Category);
        }
        foreach (EComboCategory vCategory in Enum.GetValues(typeof(EComboCategory)))
        {
            if (vCategory == EComboCategory.None)
            {
                continue;
            }
            ComboCategoryData vData = EComboCategoryMap.GetComboCategoryData(vCategory);
            Assert.True(vData != null, vCategory + " has no data");
            Assert.NotNull(((GameObject)(vData.m_ConjuringPhase.target as ConjurationPhaseData).m_PhaseFX.target).GetComponent<ComboPowerConjuration>());
            Assert.NotNull(((GameObject)(vData.m_BehaviorPhase.target as BehaviorPhaseData).m_PhaseFX.target).GetComponent<ComboPowerBehavior>());
            Assert.NotNull(((GameObject)(vData.m_OutcomePhase.target as OutcomePhaseData).m_PhaseFX.target).GetComponent<ComboPowerOutcome>());
        }
        Assert.Equal(Enum.GetValues(typeof(EComboCategory)).Length - 1, vUsed.Count);
    }

    /// <summary>
    /// An example input script of Player/Examples, found from the test's folder up.
    /// </summary>
    [Fact]
    public void FromTheWorldMapTheMainMenuOpensAndItsOptionsButtonShowsTheOptions()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("MainMenuOptions.txt") }));

        Assert.Equal(EScene.MainMenu, UnityScreenManagerGame.Instance.CurrentLevel);
        Assert.NotNull(UnityScreenManagerGame.Instance.GetScreen(EScreen.OptionsScreen));
        Assert.Null(UnityScreenManagerGame.Instance.GetScreen(EScreen.MainMenu));
    }

    [Fact]
    public void TheDailyBonusChestAndTimerGoIntoTheSaveAndComeBackFromIt()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--frames", "1000" }));
        ProgressionManager.Instance.m_DailyBonusChoosedChest = 2;
        ProgressionManager.Instance.m_DailyBonusTimer.Start(TimeSpan.FromHours(20));
        SaveGameData vSave = new SaveGameData();
        ProgressionManager.Instance.ApplyToSaveGameData(vSave);
        ProgressionManager.Instance.m_DailyBonusChoosedChest = -1;
        ProgressionManager.Instance.m_DailyBonusTimer = new PersistentTimer("DailyBonusTimer");

        ProgressionManager.Instance.ApplyFromSaveGameData(vSave);

        Assert.Equal(2, ProgressionManager.Instance.m_DailyBonusChoosedChest);
        Assert.True(ProgressionManager.Instance.m_DailyBonusTimer.Ongoing);
        Assert.Equal(TimeSpan.FromHours(20), ProgressionManager.Instance.m_DailyBonusTimer.Duration);
    }

    [Fact]
    public void OnTheWorldMapATapOnTheNextMissionDrivesTheFortrexThereAndShowsItsConfirm()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("ChooseMission.txt") }));

        MissionConfirm vConfirm = (MissionConfirm)UnityScreenManagerGame.Instance.GetScreen(EScreen.MissionConfirm);
        Assert.Equal(16, vConfirm.GetMissionData().MissionOrder);
        Assert.Equal("2-7", vConfirm.m_MissionIdText.text);
        Assert.True(WorldMapManager.Instance.ShowingMissionConfirm);
        Vector3 vFortrex = WorldMapManager.Instance.m_Fortrex.transform.position;
        Assert.True(vFortrex.x * vFortrex.x + vFortrex.z * vFortrex.z < WorldMapManager.Instance.m_CombatCubeDetectionDistance);
    }

    [Fact]
    public void AtTheShopTheFirstItemIsBoughtWithMemoryBitsAndGoesToTheInventory()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("ShopBuy.txt") }));

        ShopItem vItem = ShopManager.Instance.GetShopWithType(EShopType.StudShop).GetShopItemWithIndex(0);
        Assert.True(vItem.m_Owned);
        Assert.Equal(5000 - vItem.GetPrice(), InventoryManager.Instance.Wallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit));
        Assert.Equal(1, InventoryManager.Challenge.GetStudsQuantity((StudsShopItemData)vItem.m_ShopItemData));
    }

    [Fact]
    public void AtTheShopWithoutMemoryBitsTheBuyIsRefused()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("ShopRefused.txt") }));

        ShopItem vItem = ShopManager.Instance.GetShopWithType(EShopType.StudShop).GetShopItemWithIndex(0);
        Assert.False(vItem.m_Owned);
        Assert.Equal(0, InventoryManager.Instance.Wallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit));
        Assert.Equal(0, InventoryManager.Challenge.GetStudsQuantity((StudsShopItemData)vItem.m_ShopItemData));
    }

    // A shop item bought on one device only stays bought when that device's save merges with the other's, whichever of
    // the two (local or cloud) bought it.
    [Fact]
    public void AShopItemBoughtOnOneDeviceOnlyStaysBoughtWhenTheSavesMerge()
    {
        Func<bool, SaveGameData> vSave = aOwned =>
        {
            SaveGameData vData = new SaveGameData();
            vData.m_ShopProgressionData.Add(new ShopProgressionData());
            vData.m_ShopProgressionData[0].m_ItemsProgression.Add(new ShopItemProgressionData { m_ItemIndex = 3, m_Owned = aOwned });
            return vData;
        };
        foreach (bool vBoughtLocally in new[] { true, false })
        {
            SaveGameData vMerged = new SaveGameData();
            ShopManager.Instance.MergeSaveGameData(vSave(vBoughtLocally), vSave(!vBoughtLocally), vMerged);
            Assert.True(vMerged.m_ShopProgressionData[0].m_ItemsProgression[0].m_Owned);
        }
    }

    [Fact]
    public void TheWorldMapFortrexButtonOpensTheFortrexMenuAndStopsTheFortrex()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("FortrexMenu.txt") }));

        Assert.NotNull(UnityScreenManagerGame.Instance.GetScreen(EScreen.FortrexMenu) as FortrexHUD);
        Assert.False(WorldMapManager.Instance.IsFortrexEnabled());
    }

    [Fact]
    public void TheKnightUpgradeRoomUpgradesClaysWeaponWithBlueprintsAndMemoryBits()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("KnightUpgrade.txt") }));

        Assert.Equal(2, ProgressionManager.Instance.EquipmentProgression.GetEquipmentSlotProgressionForKnight(EBlueprintEquipmentSlotType.Weapon, EKnightType.Clay).Level);
        Assert.True(InventoryManager.Instance.GetBlueprintCountForKnightEquipmentSlot(EKnightType.Clay, EBlueprintEquipmentSlotType.Weapon) < 10);
        Assert.True(InventoryManager.Instance.Wallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit) < 5000);
    }

    [Fact]
    public void TheMechUpgradeRoomUpgradesTheClayMechWeapon()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("MechUpgrade.txt") }));

        Assert.Equal(2, ProgressionManager.Instance.EquipmentProgression.GetEquipmentSlotProgressionForKnight(EBlueprintEquipmentSlotType.Weapon, EKnightType.ClayMech).Level);
        Assert.Equal(1, ProgressionManager.Instance.EquipmentProgression.GetEquipmentSlotProgressionForKnight(EBlueprintEquipmentSlotType.Weapon, EKnightType.Clay).Level);
        Assert.True(InventoryManager.Instance.GetBlueprintCountForKnightEquipmentSlot(EKnightType.ClayMech, EBlueprintEquipmentSlotType.Weapon) < 10);
    }

    // With blueprints and memory bits to spare, Clay's weapon is upgraded up to its table's last level and no
    // further.
    [Fact]
    public void AnEquipmentSlotIsNotUpgradedPastItsLastLevel()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--save", Example("Blueprints.bytes"), "--frames", "1000" }));
        KnightEquipmentProgressionManager vEquipment = ProgressionManager.Instance.EquipmentProgression;
        InventoryManager.Instance.mBlueprintList.OfType<EquipmentBlueprint>()
            .First(b => b.m_Knight == EKnightType.Clay && b.m_SlotType == EBlueprintEquipmentSlotType.Weapon).m_CurrentStackSize = 500;
        InventoryManager.Instance.Wallet.AddCurrencyByType(ECurrencyType.MemoryBit, 100000, EEconomyEventLocation.KnightUpgradeScreen);

        int vUpgrades = 0;
        while (vUpgrades < 10 && vEquipment.UpgradeEquipment(EBlueprintEquipmentSlotType.Weapon, EKnightType.Clay))
        {
            vUpgrades++;
        }

        KnightEquipmentProgressionData vWeapon = vEquipment.GetEquipmentSlotProgressionForKnight(EBlueprintEquipmentSlotType.Weapon, EKnightType.Clay);
        Assert.Equal(5, vWeapon.Level);
        Assert.Equal(4, vUpgrades);
    }

    [Fact]
    public void TheCraftingScreenCraftsTheBestCraftableRedGemWithStuds()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("CraftGem.txt") }));

        Gem vGem = CraftingManager.Instance.m_Gem[4];
        Assert.True(vGem.m_Owned);
        Assert.Equal(CraftingManager.Instance.GetGemTier(EGemTier.Tier5).m_Durability, vGem.m_Durability);
        Assert.Equal(10 - vGem.m_StudColorRequirement.Count, InventoryManager.Challenge.GetStudsQuantity(EPowerColor.RED));
        Assert.Equal(EGemTier.Tier5, vGem.m_Tier);
        Assert.False(CraftingManager.Instance.m_Gem[3].m_Owned);
    }

    [Fact]
    public void TheWorldMapGauntletButtonShowsTheGauntletWithTheServersResetTimeAndTheSignedInPlayersRank()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("Gauntlet.txt") }));

        BossGauntletPopup vPopup = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.GauntletPopup).m_Screen) as BossGauntletPopup;
        Assert.True(ProgressionManager.Instance.BossProgressionManager.HasServerTime);
        Assert.Equal("until the reset", vPopup.m_TimeResetLabel.text);
        Assert.NotEqual(string.Empty, vPopup.m_TimeRemainingLabel.text);
        Assert.False(vPopup.m_LoginButtonPanel.activeSelf);
        Assert.True(vPopup.m_RankPanel.activeSelf);
        Assert.Equal(LegoIdManager.Instance.UserName, vPopup.m_NicknameLabel.text);
        Assert.Equal("0", vPopup.m_RankLabel.text);
    }

    /// <summary>
    /// Mission 1's level with Clay spawned in it, his pools and the enemy's loaded as the combat loader loads them.
    /// </summary>
    static KnightController SpawnClayAgainst(EEnemy aEnemy)
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--frames", "1000" }));
        MissionData lMission = Resources.Load<MissionData>("Missions/KnightMission1");
        UnityEngine.Object.Instantiate(lMission.m_SceneLevelDesign.target);
        UnityEngine.Object.Destroy(Camera.main.gameObject);
        UnityEngine.Object.Instantiate(Resources.Load("Combat/CombatCamera"));
        CombatTransitionManager.Instance.CurrentMissionData = lMission;
        EnemySpawnManager.Instance.PrepareForScene();
        CombatManager.Instance.PrepareForScene();
        CombatManager.Instance.SetMissionData(lMission);
        EnemySpawnManager.Instance.SetMissionData(lMission);
        AddEnemyPools(EEnemyMap.GetEnemyData(aEnemy), 1);
        FXManager.Instance.AddCombatSpecificPool(EKnightMap.GetKnightData(EKnightType.Clay).m_VisualReference, 1, true);
        foreach (PreloadingData lPreload in EKnightMap.GetKnightData(EKnightType.Clay).ToPreload)
        {
            FXManager.Instance.AddCombatSpecificPool(lPreload.Object, lPreload.Quantity);
        }
        FXManager.Instance.LoadGenericCombatPool();
        FXManager.Instance.LoadCombatSpecificPool();
        for (int i = 0; i < 100 && !FXManager.Instance.IsGenericPoolLoaded; i++)
        {
            EngineLoop.Step(5);
        }
        CombatManager.Instance.SetupSelectedKnight(EKnightType.Clay);
        CombatManager.Instance.SpawnKnight(EKnightType.Clay, Vector3.zero);
        return CombatManager.Instance.GetControlledKnight();
    }

    /// <summary>
    /// An exception, error or assert logged in a fight, but for the screen manager's complaint that the clickable panel of a
    /// screen shown over the HUD has no camera (noise).
    /// </summary>
    static bool IsFightError(string aText, LogType aType)
    {
        return (aType == LogType.Exception || aType == LogType.Error || aType == LogType.Assert) && !aText.Contains("doesn't have a camera in its camera list");
    }

    /// <summary>
    /// The combat HUD, handed to the combat manager as its intro does.
    /// </summary>
    static void ShowCombatHud()
    {
        var lHud = UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.CombatHUD);
        for (int i = 0; i < 300 && lHud.keepWaiting; i++)
        {
            EngineLoop.Step();
        }
        typeof(CombatManager).GetField("mCombatHUD", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(CombatManager.Instance, lHud.Value);
    }

    /// <summary>
    /// An enemy's progression table, its visual and the effects it preloads put in the combat-specific pools, as the
    /// combat loader does.
    /// </summary>
    static void AddEnemyPools(EnemyData aData, int aQuantity)
    {
        aData.ProgressionTable = aData.m_ProgressionTableData.target as EnemyProgressionTable;
        FXManager.Instance.AddCombatSpecificPool(aData.VisualReference, aQuantity);
        foreach (PreloadingData lPreload in aData.ToPreload)
        {
            FXManager.Instance.AddCombatSpecificPool(lPreload.Object, lPreload.Quantity);
        }
    }

    // In a knight mission's fight, Clay's attack clip fires OnMeleeHit; the hit reaches the goblin in reach and shows
    // its damage number; the combo's next hits kill it, and the goblin dies back to its pool.
    [Fact]
    public void ClaysMeleeHitsKillAGoblinBackToThePool()
    {
        KnightController lKnight = SpawnClayAgainst(EEnemy.GOBLIN);
        RData lGoblinVisual = EEnemyMap.GetEnemyData(EEnemy.GOBLIN).VisualReference;
        EnemyController lGoblin = EnemySpawnManager.Instance.CreateEnemy(EEnemy.GOBLIN, new Vector3(-1.5f, 0f, 0f));
        EngineLoop.Step(30);
        Assert.IsType<ClayController>(lKnight);
        Assert.IsType<Goblin>(lGoblin);
        int lLife = lGoblin.HP;

        lKnight.AttackTarget(lGoblin);
        EngineLoop.Step(30);
        Assert.InRange(lGoblin.HP, 1, lLife - 1);
        Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<FloatingText>());

        for (int i = 0; i < 20 && !lGoblin.IsDead(); i++)
        {
            lKnight.AttackTarget(lGoblin);
            EngineLoop.Step(30);
        }
        Assert.True(lGoblin.IsDead());
        EngineLoop.Step(300);
        Assert.False(lGoblin.gameObject.activeInHierarchy);
        Assert.Same(lGoblin.gameObject, FXManager.Instance.GetFromPool(lGoblinVisual, "CombatSpecific"));
    }

    // A hit bigger than a goblin's life on its shield is blocked; killed while held by a crowd control, another
    // one waiting, the goblin dies once (one DeathReached) back to its pool.
    [Fact]
    public void AShieldBlocksAHitAboveTheGoblinsLife_AndKilledWhileCrowdControlledItDiesOnce()
    {
        KnightController lKnight = SpawnClayAgainst(EEnemy.GOBLIN);
        EnemyController lGoblin = EnemySpawnManager.Instance.CreateEnemy(EEnemy.GOBLIN, new Vector3(-1.5f, 0f, 0f));
        EngineLoop.Step(30);
        lGoblin.AddShieldEffect(1f);
        lGoblin.ReceiveHit(new HitData(lGoblin.MaxHP * 2, lKnight));
        Assert.Equal(lGoblin.MaxHP, lGoblin.HP);

        int lDeaths = 0;
        lGoblin.DeathReached += aCharacter => lDeaths++;
        Assert.True(lGoblin.GetCrowdControlled(new CrowdControlledInfo("Held")));
        lGoblin.GetCrowdControlled(new CrowdControlledInfo("Waiting"));
        lGoblin.ReceiveHit(new HitData(lGoblin.MaxHP, lKnight));
        Assert.True(lGoblin.IsDead());
        Assert.Equal(1, lDeaths);
        EngineLoop.Step(300);
        Assert.False(lGoblin.gameObject.activeInHierarchy);
    }

    // A gradual shrink on a goblin that ends before the goblin has finished shrinking: the goblin gets its size and
    // defence back and the effect goes.
    [Fact]
    public void AShrinkEndedBeforeTheGoblinHasShrunkGivesItsSizeAndDefenceBack()
    {
        SpawnClayAgainst(EEnemy.GOBLIN);
        EnemyController lGoblin = EnemySpawnManager.Instance.CreateEnemy(EEnemy.GOBLIN, new Vector3(-1.5f, 0f, 0f));
        EngineLoop.Step(30);
        Vector3 lScale = lGoblin.VisualTransform.localScale;
        int lDefense = lGoblin.Stats.Defense;
        ShrinkEffect lShrink = lGoblin.AddStatusEffect<ShrinkEffect>();
        lShrink.Init(new ShrinkEffectData { m_Target = lGoblin, m_IsKnight = false, m_Duration = 0.1f, m_ScaleMultiplier = lScale * 0.5f,
            m_ScaleSpeed = lScale * 0.01f, m_DefenseMultiplier = 1f, m_StatusClass = typeof(ShrinkEffect) });
        EngineLoop.Step(60);
        Assert.True(lGoblin.GetComponent<ShrinkEffect>() == null);
        Assert.Equal(lScale, lGoblin.VisualTransform.localScale);
        Assert.Equal(lDefense, lGoblin.Stats.Defense);
    }

    // A goblin under another caster's damage over time walks into Clay's Sour Strike trail, out and in again: the other
    // effect keeps running, and the trail's own effect is replaced, not doubled.
    [Fact]
    public void TheSourStrikeTrailLeavesAnotherCastersDamageOverTimeAndReplacesItsOwn()
    {
        KnightController lKnight = SpawnClayAgainst(EEnemy.GOBLIN);
        EnemyController lGoblin = EnemySpawnManager.Instance.CreateEnemy(EEnemy.GOBLIN, new Vector3(-1.5f, 0f, 0f));
        EngineLoop.Step(30);
        DamageOverTimeEffect lOther = lGoblin.AddStatusEffect<DamageOverTimeEffect>();
        lOther.Init(new DamageOverTimeData { HitFrequency = 1f, m_HitData = new HitData(1, lGoblin), m_Caster = lGoblin, m_StatusClass = typeof(DamageOverTimeEffect) });

        // The trail as SourStrikePower starts it once the fight has loaded its data, but for its colliders and smoke.
        System.Collections.IEnumerator lLoad = PowerUtil.GetPowerData(EPower.SOUR_STRIKE).LoadSpecificPowerData();
        while (lLoad.MoveNext()) { }
        BindingFlags lAny = BindingFlags.NonPublic | BindingFlags.Instance;
        SourStrikeTrailEffect lTrail = lKnight.AddStatusEffect<SourStrikeTrailEffect>(EPowerColor.NONE, true);
        typeof(SourStrikeTrailEffect).GetField("m_Data", lAny).SetValue(lTrail, new SourStrikeTrailEffectData { m_HitFrequency = 1f, m_HitDamage = new HitData(1, lKnight) });
        typeof(StatusEffect).GetField("m_Caster", lAny).SetValue(lTrail, lKnight);
        typeof(TrailEffect).GetField("m_CharacterOnTrailList", lAny).SetValue(lTrail, new System.Collections.Generic.List<CharacterController>());

        lTrail.OnCharacterEnterTrailCollider(lGoblin);
        lTrail.OnCharacterLeavesTrailCollider(lGoblin);
        lTrail.OnCharacterEnterTrailCollider(lGoblin);
        Assert.False(lOther.IsDestroyed);
        Assert.Single(lGoblin.GetComponents<DamageOverTimeEffect>().Where(aEffect => aEffect.Caster == lKnight && !aEffect.IsDestroyed));
    }

    // A kamikaze goblin spawned by Clay runs at him and blows up: its explosion comes from the effects its data
    // preloads, it hurts Clay, and the goblin goes back to its pool.
    [Fact]
    public void AKamikazeGoblinExplodesOnTheKnightBackToItsPool()
    {
        KnightController lKnight = SpawnClayAgainst(EEnemy.KAMIKAZE_GOBLIN);
        EngineLoop.Step(200);
        EnemyController lGoblin = EnemySpawnManager.Instance.CreateEnemy(EEnemy.KAMIKAZE_GOBLIN, new Vector3(-4f, 0f, 0f));
        Assert.IsType<KamikazeGoblin>(lGoblin);

        for (int i = 0; i < 60 && lGoblin.gameObject.activeInHierarchy; i++)
        {
            EngineLoop.Step(10);
        }
        Assert.False(lGoblin.gameObject.activeInHierarchy);
        Assert.True(lKnight.HP < lKnight.MaxHP);
    }

    // Each regular enemy class mapped in EEnemyMap, spawned near Clay with its pools loaded as the combat loader loads
    // them, is of its mapped class and acts: each attack of its class (each state its class adds to the enemy state machine) starts
    // and ends, and its attacks hurt Clay; then Clay's attacks kill it (and what it spawns) back to its pool. Clay walks up
    // to the enemies of s_SpitAtAStillKnight as they attack.
    [Fact]
    public void EachRegularEnemyActsAgainstClayAndDiesBackToItsPool()
    {
        EEnemy[] lEnemies = { EEnemy.GOBLIN, EEnemy.DYNAMITE_SCURRIER, EEnemy.BLOBLIN, EEnemy.FIERY_GOBLIN, EEnemy.FIRE_SCORPION,
            EEnemy.KAMIKAZE_GOBLIN, EEnemy.FIRE_WRAITH, EEnemy.SKULL_WARRIOR, EEnemy.STONE_SORCERER, EEnemy.GRAVELLER,
            EEnemy.SPIDER_GRAVELLER, EEnemy.PEBBLER_ROCKTHROWER, EEnemy.BOULDRON, EEnemy.STOMPER_WARRIOR, EEnemy.PEBBLER_FIGHTER,
            EEnemy.SPARKED_GRAVELLER, EEnemy.HOMING_GRAVELLER, EEnemy.DATAHACK_GRAVELLER, EEnemy.PEBBLER_LANCER,
            EEnemy.PEBBLER_FIREWALL, EEnemy.SPARKING_BOULDRON, EEnemy.VIRUSDISPENSER_BOULDRON, EEnemy.THUNDER_BOULDRON,
            EEnemy.SPIDER_TECHWARDEN, EEnemy.SPIDER_MUDSPITTER, EEnemy.SPIDER_STORMWALKER, EEnemy.SPIDER_ELECTRICSHIFTER,
            EEnemy.SPIDER_HUNTER, EEnemy.TECHNO_SCORPION, EEnemy.GLITCH_WARRIOR, EEnemy.TAINTED_BARBARIAN, EEnemy.STOMPER_PROTECTOR,
            EEnemy.STOMPER_RAGER, EEnemy.CROWD_PEBBLER_FIGHTER, EEnemy.STOMPER_SWORDMASTER, EEnemy.ELECTRICALTRAIL_GRAVELLER,
            EEnemy.STORM_GRAVELLER, EEnemy.BOULDRON_POUNDER, EEnemy.PEBBLER_LEADER, EEnemy.LAVA_BEETLE, EEnemy.BUG_SCARAB,
            EEnemy.MAGMA_CLAPPER, EEnemy.INFECTIOUS_CLAPPER, EEnemy.STOMPER_MAGE, EEnemy.PEBBLER_DRUID,
            EEnemy.DATA_SPECTER, EEnemy.DEFRAG_OCULUS, EEnemy.STORMBRINGER_BOULDRON, EEnemy.TECH_CRITTER, EEnemy.UNLUCKY_SQUIREBOT,
            EEnemy.ARENA_SQUIREBOT };
        KnightController lKnight = SpawnClayAgainst(lEnemies[0]);
        // The tech critter's spider fears Clay, which locks the HUD's power buttons.
        ShowCombatHud();
        EngineLoop.Step(200);
        // The combat camera and the combat zone a fight keeps (a squirebot runs off the zone, through the level's walls and
        // the camera's side colliders).
        typeof(CombatManager).GetField("m_CombatCamera", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(CombatManager.Instance, Object.FindObjectOfType<CombatCamera>());
        typeof(EnemySpawnManager).GetField("mCurrentCombatZone", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(EnemySpawnManager.Instance, Object.FindObjectOfType<CombatZone>());
        foreach (EnemyData lData in lEnemies.Skip(1).Select(e => EEnemyMap.GetEnemyData(e)))
        {
            foreach (EnemyPreloadingData lSpawned in lData.EnemiesToPreload)
            {
                AddEnemyPools(EEnemyMap.GetEnemyData(lSpawned.Enemy), lSpawned.Quantity);
            }
            AddEnemyPools(lData, 1);
        }
        FXManager.Instance.LoadCombatSpecificPool();
        EngineLoop.Step(100);
        // No enemy's fight throws or logs an error (but the screen manager's complaint about the clickable panel's cameras, and
        // the stone sorcerer's dust storm, which, cut short by Clay's hits before its damage starts, is stopped while inactive,
        // as the README says).
        var lErrors = new System.Collections.Generic.List<string>();
        var lFailures = new System.Collections.Generic.List<string>();
        Application.LogCallback lOnLog = (aText, aStack, aType) =>
        {
            if (IsFightError(aText, aType) && !aText.Contains("'StoneSorcererDustStorm(Clone)' is inactive"))
            {
                lErrors.Add(aText + " " + aStack.Split('\n').FirstOrDefault());
            }
        };
        Application.logMessageReceived += lOnLog;

        foreach (EEnemy lType in lEnemies)
        {
            lKnight.HP = lKnight.MaxHP;
            lKnight.transform.position = Vector3.zero;
            Vector3 lSpawn = new Vector3(0f, 0f, -7f);
            EnemyController lEnemy = EnemySpawnManager.Instance.CreateEnemy(lType, lSpawn);
            Vector3 lFacing = lEnemy.VisualTransform.forward;
            Assert.Equal(EEnemyMap.GetEnemyData(lType).CharacterScriptClass, lEnemy.GetType());
            // The class's own states follow the enemy's base states (ENEMY_STATE) in the state machine.
            StateMachineGame lMachine = (StateMachineGame)typeof(CharacterController).GetField("mStateMachine", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(lEnemy);
            int[] lAttacks = ((System.Collections.IDictionary)typeof(StateMachineGame).GetField("m_States", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(lMachine)).Keys.Cast<int>().Where(s => s > (int)ENEMY_STATE.FALL).ToArray();
            var lStarted = new System.Collections.Generic.HashSet<int>();
            var lEnded = new System.Collections.Generic.HashSet<int>();
            foreach (int lState in lAttacks)
            {
                lMachine.AddState((CHARACTER_STATE)lState, StateMachineGame.TypeActionState.OnEnter, () => lStarted.Add(lState));
                lMachine.AddState((CHARACTER_STATE)lState, StateMachineGame.TypeActionState.OnExit, () => lEnded.Add(lState));
            }
            // A squirebot is harmless: Clay's hits only drop memory bits, and after its zigzag it runs off back to its pool.
            bool lRunsOff = lEnemy is UnluckySquirebot;
            bool lPlayedOut = !lRunsOff;
            bool lHurt = false;
            bool lActed = false;
            for (int i = 0; i < 150 && !(lPlayedOut ? lEnded.Count == lAttacks.Length && lHurt : lActed); i++)
            {
                if (s_SpitAtAStillKnight.Contains(lType))
                {
                    lKnight.MoveTo(lEnemy.transform.position);
                }
                EngineLoop.Step(10);
                lHurt |= lKnight.HP < lKnight.MaxHP;
                lKnight.HP = lKnight.MaxHP;
                lActed = lHurt || lStarted.Count > 0 || Vector3.Distance(lEnemy.transform.position, lSpawn) > 0.2f || Vector3.Angle(lFacing, lEnemy.VisualTransform.forward) > 5f;
            }
            if (lPlayedOut)
            {
                Assert.True(lHurt, lType + " does not hurt Clay");
                Assert.True(lEnded.Count == lAttacks.Length, lType + " does not start and end its attack states " + string.Join(", ", lAttacks.Except(lEnded)));
            }
            Assert.True(lActed, lType + " does not act");

            for (int i = 0; i < 60 && !lEnemy.IsDead() && !lRunsOff; i++)
            {
                lKnight.HP = lKnight.MaxHP;
                Array.ForEach(lKnight.GetComponents<SquishedEffect>(), e => e.EndEffect());
                lKnight.AttackTarget(lEnemy);
                EngineLoop.Step(20);
            }
            Assert.True(lEnemy.IsDead() || lRunsOff, lType + " is not killed");
            for (int i = 0; i < (lRunsOff ? 150 : 60) && (lEnemy.gameObject.activeInHierarchy || CombatManager.Instance.GetEnemyList().Any(e => !e.IsDead())); i++)
            {
                CharacterController lSpawned = CombatManager.Instance.GetEnemyList().FirstOrDefault(e => !e.IsDead());
                if (lSpawned != null)
                {
                    lKnight.HP = lKnight.MaxHP;
                    Array.ForEach(lKnight.GetComponents<SquishedEffect>(), e => e.EndEffect());
                    lKnight.AttackTarget(lSpawned);
                }
                EngineLoop.Step(20);
            }
            Assert.False(lEnemy.gameObject.activeInHierarchy, lType + " stays in the fight");
            GameObject lPooled = FXManager.Instance.GetFromPool(EEnemyMap.GetEnemyData(lType).VisualReference, "CombatSpecific");
            Assert.Same(lEnemy.gameObject, lPooled);
            FXManager.Instance.AddToPool(lPooled, "CombatSpecific");
            lFailures.AddRange(lErrors.Distinct().Select(e => lType + ": " + e));
            lErrors.Clear();
        }
        Application.logMessageReceived -= lOnLog;
        Assert.True(lFailures.Count == 0, string.Join("\n", lFailures.ToArray()));
    }

    // A clapper spits on without end at a knight who stands still between its spit and move distances: Clay walks up to it (as
    // a tap on the ground under it moves him), so it erupts, runs off and spits again.
    static readonly EEnemy[] s_SpitAtAStillKnight = { EEnemy.MAGMA_CLAPPER, EEnemy.INFECTIOUS_CLAPPER };

    // A thunder bouldron (a volcano bloblin) killed back to its pool and spawned again from it: its data, which every
    // bouldron shares, orders its dragon breath once.
    [Fact]
    public void AThunderBouldronSpawnedAgainFromItsPoolHasItsDragonBreathOnce()
    {
        KnightController lKnight = SpawnClayAgainst(EEnemy.THUNDER_BOULDRON);
        for (int n = 0; n < 2; n++)
        {
            EnemyController lEnemy = EnemySpawnManager.Instance.CreateEnemy(EEnemy.THUNDER_BOULDRON, new Vector3(-3f, 0f, 0f));
            EngineLoop.Step(30);
            lEnemy.ReceiveHit(new HitData(lEnemy.MaxHP * 2, lKnight));
            EngineLoop.Step(300);
            Assert.False(lEnemy.gameObject.activeInHierarchy);
        }
        Assert.Single(EEnemyMap.GetEnemyData(EEnemy.THUNDER_BOULDRON).m_Attack, a => a.m_AttackState == (int)VolcanoBloblin.VOLCANO_BLOBLIN_STATE.DRAGON_BREATH);
    }

    // A stomper warrior (a lava soldier) that has made its charged attack is hurt by one of Clay's hits: its
    // charged attack comes again.
    [Fact]
    public void AHurtStomperWarriorMakesItsChargedAttackAgain()
    {
        KnightController lKnight = SpawnClayAgainst(EEnemy.STOMPER_WARRIOR);
        EngineLoop.Step(200);
        EnemyController lEnemy = EnemySpawnManager.Instance.CreateEnemy(EEnemy.STOMPER_WARRIOR, new Vector3(-2f, 0f, 0f));
        StateMachineGame lMachine = (StateMachineGame)typeof(CharacterController).GetField("mStateMachine", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(lEnemy);
        int lCharged = 0;
        lMachine.AddState(LavaSoldier.LAVA_SOLDIER_STATE.CHARGED_ATTACK, StateMachineGame.TypeActionState.OnEnter, () => lCharged++);
        for (int i = 0; i < 150 && lCharged == 0; i++)
        {
            lKnight.HP = lKnight.MaxHP;
            EngineLoop.Step(10);
        }
        Assert.Equal(1, lCharged);

        int lLife = lEnemy.HP;
        lKnight.AttackTarget(lEnemy);
        for (int i = 0; i < 30 && lEnemy.HP == lLife; i++)
        {
            EngineLoop.Step(2);
        }
        Assert.InRange(lEnemy.HP, 1, lLife - 1);
        int lChargedBefore = lCharged;
        for (int i = 0; i < 150 && lCharged == lChargedBefore; i++)
        {
            lKnight.HP = lKnight.MaxHP;
            EngineLoop.Step(10);
        }
        Assert.True(lCharged > lChargedBefore, "no charged attack after the hurt");
    }

    // The combat loader builds the try-it-now mission's fight (level content, knight, enemies, pools, screens); its
    // intro starts the combat zone with the initial goblin; Clay's attacks kill it, the wave after it comes and dies, and the
    // fight ends with the zone's chest; then the HUD's switch brings Macy in for Clay.
    [Fact]
    public void TheCombatLoaderBuildsAFightWhoseWavesDieUntilTheChestComesThenMacySwitchesIn()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--frames", "1000" }));
        MissionData lMission = CombatManager.Instance.m_TryItNowMissionData.target as MissionData;
        UnityEngine.Object.Destroy(Camera.main.gameObject);
        CombatTransitionManager.Instance.CurrentMissionData = lMission;
        CombatManager.Instance.AutoSelectKnight(lMission);
        ProgressionManager.Instance.AddPlayerToParty(EKnightType.Macy);
        new CombatLoader().Load(CombatTransitionManager.Instance, lMission);
        for (int i = 0; i < 60 && CombatManager.Instance.GetControlledKnight() == null; i++)
        {
            EngineLoop.Step(10);
        }
        KnightController lKnight = CombatManager.Instance.GetControlledKnight();
        Assert.IsType<ClayController>(lKnight);
        EngineLoop.Step(120);
        Assert.True(EnemySpawnManager.Instance.IsFightOngoing);
        for (int i = 0; i < 200 && EnemySpawnManager.Instance.IsFightOngoing; i++)
        {
            CharacterController lEnemy = CombatManager.Instance.GetEnemyList().FirstOrDefault(e => !e.IsDead());
            if (lEnemy != null)
            {
                lKnight.AttackTarget(lEnemy);
            }
            EngineLoop.Step(20);
        }
        Assert.False(EnemySpawnManager.Instance.IsFightOngoing);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<LootChest>());

        CombatManager.Instance.CombatHUD.SwitchKnights();
        EngineLoop.Step(300);
        Assert.IsType<MacyController>(CombatManager.Instance.GetControlledKnight());
        Assert.False(lKnight.gameObject.activeInHierarchy);
    }

    // From the world map (onboarding done) mission 16 is picked, two knights are chosen, the intro brings
    // Clay in and Macy switches in, taps on the goblins kill the waves, the game is paused and resumed, a hold charges an
    // attack, the chest opens and the win's result screen gives XP; its skip goes back to the world map with the mission
    // completed. The win is reported to analytics as won, and with no blueprint won its XP and memory bits are saved.
    [Fact]
    public void AMissionPickedOnTheWorldMapIsFoughtToItsChestAndWonBackToTheWorldMap()
    {
        string vLog = PlayerLog("--fresh", "--input", Example("FightMission.txt"));

        Assert.Equal(EScene.WorldMap, UnityScreenManagerGame.Instance.CurrentLevel);
        Assert.Equal(16, ProgressionManager.Instance.HighestCompletedMissionOrder);
        Assert.True(ProgressionManager.Instance.EarnedXP > 0);
        Assert.True(InventoryManager.Instance.Wallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit) > 0);
        Assert.False(CombatManager.Instance.IsGamePaused());
        Assert.Contains("End Condition: Win", vLog);
        Assert.DoesNotContain("End Condition: Lose", vLog);
        using (BinaryReader vReader = new BinaryReader(File.OpenRead(Path.Combine(Application.persistentDataPath, "Resources/Configs/GuestData.bytes"))))
        {
            vReader.ReadInt32();
            string vSave = vReader.ReadString();
            Assert.Contains("\"m_EarnedXP\":" + ProgressionManager.Instance.EarnedXP + ",", vSave);
            Assert.Contains("\"m_EarnedMemoryBits\":" + InventoryManager.Instance.Wallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit) + ",", vSave);
        }
    }

    // A VERY_HARD mission (after missions 16 and 17 are won) is fought without a tap: a kamikaze goblin blows up on
    // Clay, then a melee goblin and a rock-throwing pebbler KO Clay, Macy takes over and is KO'd, the fight is lost, and the
    // lose screen's world map button goes back to the map.
    [Fact]
    public void AFightWhoseKnightsAreKnockedOutIsLostBackToTheWorldMap()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("FightLost.txt") }));

        Assert.Equal(EScene.WorldMap, UnityScreenManagerGame.Instance.CurrentLevel);
        Assert.False(CombatManager.Instance.CombatWon);
        Assert.Equal(17, ProgressionManager.Instance.HighestCompletedMissionOrder);
        Assert.False(ProgressionManager.Instance.IsMissionCompleted(18));
    }

    // The boss mission 19 (after 16 to 18 are won): Jestro's phases change as taps bring his life under 80% then
    // 50% (he teleports to the field's centre), he dies back to his pool, the chest comes and the win goes back to the map.
    [Fact]
    public void ABossFoughtThroughItsPhasesIsWonBackToTheWorldMap()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("FightBoss.txt") }));

        Assert.Equal(EScene.WorldMap, UnityScreenManagerGame.Instance.CurrentLevel);
        Assert.Equal(2, CombatManager.Instance.CurrentBossPhase);
        Assert.Equal(19, ProgressionManager.Instance.HighestCompletedMissionOrder);
    }

    // The forbidden boss mission 20 (Ravaging Rot's shield on Grimroc, after 16 to 19 are won): Grimroc goes through
    // each attack his data orders by phase, each carried out by its clip's events (the sounds they start): smash, hurl (the rock
    // picked up, thrown, broken into a graveller), jump (the leap, the landing's squish), the third phase's thump, until taps
    // kill him; the graveller left, the chest, and the win goes back to the map.
    [Fact]
    public void AForbiddenBossMissionIsWonBackToTheWorldMap()
    {
        string vLog = PlayerLog("--fresh", "--input", Example("FightForbiddenBoss.txt"));
        foreach (string lSound in new[] { "Smash", "GrabRock", "HurlRock", "RockExplode", "Jump", "Land", "Crush", "Thump", "Death" })
        {
            Assert.Contains("Grimroc_" + lSound + "_SFX", vLog);
        }
        Assert.Contains("Graveller_Spawning_SFX", vLog);

        Assert.Equal(EScene.WorldMap, UnityScreenManagerGame.Instance.CurrentLevel);
        Assert.Equal(EForbiddenPower.RAVAGING_ROT, CombatTransitionManager.Instance.CurrentMissionData.m_ForbiddenPower);
        Assert.Equal(20, ProgressionManager.Instance.HighestCompletedMissionOrder);
    }

    // The attack states each boss's data orders in each phase (in its third, those not seen before), seen by the grouped boss
    // test to start and end.
    static readonly System.Collections.Generic.Dictionary<EEnemy, Enum[][]> s_BossPhaseAttacks = new System.Collections.Generic.Dictionary<EEnemy, Enum[][]>
    {
        // Rogul's data orders each of his attacks and his flee in every phase; his phases change what each attack throws.
        { EEnemy.ROGUL, new[] { new Enum[] { Rogul.ROGUL_STATE.STONE_SHARD, Rogul.ROGUL_STATE.STONE_PATH, Rogul.ROGUL_STATE.STONE_COCOON, Rogul.ROGUL_STATE.STONE_SPIKES, Rogul.ROGUL_STATE.ROGUL_FLEE },
            new Enum[] { Rogul.ROGUL_STATE.STONE_SHARD, Rogul.ROGUL_STATE.STONE_PATH, Rogul.ROGUL_STATE.STONE_COCOON, Rogul.ROGUL_STATE.STONE_SPIKES, Rogul.ROGUL_STATE.ROGUL_FLEE } } },
        { EEnemy.GRIMROC, new[] { new Enum[] { Grimroc.GRIMROC_STATE.SMASH, Grimroc.GRIMROC_STATE.HURL },
            new Enum[] { Grimroc.GRIMROC_STATE.JUMP, Grimroc.GRIMROC_STATE.STUN, Grimroc.GRIMROC_STATE.SMASH, Grimroc.GRIMROC_STATE.HURL },
            new Enum[] { Grimroc.GRIMROC_STATE.THUMP } } },
        { EEnemy.RUINA, new[] { new Enum[] { Ruina.RUINA_STATE.CHAIN_LIGHTNING, Ruina.RUINA_STATE.WITCH_CIRCLE, Ruina.RUINA_STATE.LAUGHING, Ruina.RUINA_STATE.LIGHTNING_CHASER },
            new Enum[] { Ruina.RUINA_STATE.ELECTRIC_SHIELD, Ruina.RUINA_STATE.KINETIC_SHIELD, Ruina.RUINA_STATE.PROXIMITY_SHOCKERS }, new Enum[0] } },
        // Her second phase's summon waits for the first one's spiders to die, which Clay does not fight here.
        { EEnemy.LAVALAND_LAVARIA, new[] { new Enum[] { Lavaria.LAVARIA_STATE.FIREBREATHIN, Lavaria.LAVARIA_STATE.FIREBREATHLOOP, Lavaria.LAVARIA_STATE.BACKSTABIN,
            Lavaria.LAVARIA_STATE.BACKSTABLOOP, Lavaria.LAVARIA_STATE.BACKSTABOUT, Lavaria.LAVARIA_STATE.SUMMONENEMY },
            new Enum[] { Lavaria.LAVARIA_STATE.FIREWHEELWALKTOCENTER, Lavaria.LAVARIA_STATE.FIREWHEELIN, Lavaria.LAVARIA_STATE.FIREWHEELLOOP, Lavaria.LAVARIA_STATE.STUNIN, Lavaria.LAVARIA_STATE.STUNLOOP, Lavaria.LAVARIA_STATE.STUNOUT }, new Enum[0] } },
        // Reex's phase change is his clothesline; Roog's own attacks, and his part in his brother's, seen on Roog.
        { EEnemy.REEXROOG, new[] { new Enum[] { Reex.REEX_STATE.BAMBAM, Reex.REEX_STATE.BROTHER_FOOTBALL, Roog.ROOG_STATE.ESCAPE_DEATH_FROM_ABOVE, Roog.ROOG_STATE.SWIM,
            Roog.ROOG_STATE.BLOCK, Roog.ROOG_STATE.BROTHER_FOOTBALL },
            new Enum[] { Reex.REEX_STATE.BROTHER_CLOTHESLINE, Reex.REEX_STATE.BAMBAM, Reex.REEX_STATE.BROTHER_FOOTBALL, Roog.ROOG_STATE.BROTHER_CLOTHESLINE } } },
        { EEnemy.LAVALAND_BEASTMASTER, new[] { new Enum[] { BeastMaster.BEASTMASTER_STATE.REGULAR_SHOOT_SINGLE },
            new Enum[] { BeastMaster.BEASTMASTER_STATE.REGULAR_SHOOT_SINGLE, BeastMaster.BEASTMASTER_STATE.VORTEX },
            new Enum[] { BeastMaster.BEASTMASTER_STATE.SUMMONING, BeastMaster.BEASTMASTER_STATE.DYNAMITE } } },
        { EEnemy.LAVALAND_WHIPARELLA, new[] { new Enum[] { Whiparella.WHIPARELLA_STATE.TAIL_SLASH, Whiparella.WHIPARELLA_STATE.ORB_Of_FEAR },
            new Enum[] { Whiparella.WHIPARELLA_STATE.TAIL_SLASH, Whiparella.WHIPARELLA_STATE.WALL_OF_FEAR }, new Enum[] { Whiparella.WHIPARELLA_STATE.FEAR_STORM } } },
        // Flama's meteor storm is his phase change's, the first attack of his second phase.
        { EEnemy.LAVALAND_FLAMA, new[] { new Enum[] { Flama.FLAMA_STATE.THROW_FIREBALL, Flama.FLAMA_STATE.THROW_FIRETRAPS, Flama.FLAMA_STATE.FATIGUED },
            new Enum[] { Flama.FLAMA_STATE.FIRESTORM, Flama.FLAMA_STATE.THROW_FIREBALL, Flama.FLAMA_STATE.CALL_REINFORCEMENT, Flama.FLAMA_STATE.LASERBEAM, Flama.FLAMA_STATE.FATIGUED },
            new Enum[] { Flama.FLAMA_STATE.INFERNO } } },
        { EEnemy.LAVALAND_MOLDRON, new[] { new Enum[] { Moldron.MOLDRON_STATE.BURROWING, Moldron.MOLDRON_STATE.AIMING, Moldron.MOLDRON_STATE.CHARGING, Moldron.MOLDRON_STATE.UPPERCUT, Moldron.MOLDRON_STATE.ROCK_THROW },
            new Enum[] { Moldron.MOLDRON_STATE.PHASE_CHANGE, Moldron.MOLDRON_STATE.BURROWING, Moldron.MOLDRON_STATE.AIMING, Moldron.MOLDRON_STATE.CHARGING, Moldron.MOLDRON_STATE.UPPERCUT, Moldron.MOLDRON_STATE.ROCK_THROW,
            Moldron.MOLDRON_STATE.SEISMIC_SLAM, Moldron.MOLDRON_STATE.STONE_BURST }, new Enum[] { Moldron.MOLDRON_STATE.MOLTEN_DETONATION } } },
        // The final battle's second phase: his pillar's exposure, broken as the mech's shockwave breaks it, drops him to his stun. His
        // third phase's stone call is not reached: back on his pillar (played again after its break, it can no longer be broken) he
        // is out of reach for good.
        { EEnemy.JESTRO_FINAL_BATTLE, new[] { new Enum[] { JestroFB.JESTRO_FINAL_BATTLE_STATE.ERUPTING_PILLAR, JestroFB.JESTRO_FINAL_BATTLE_STATE.COLOSSUS_CRUSH, JestroFB.JESTRO_FINAL_BATTLE_STATE.DESTRUCTIVE_STORM },
            new Enum[] { JestroFB.JESTRO_FINAL_BATTLE_STATE.PILLAR_ASCENSION, JestroFB.JESTRO_FINAL_BATTLE_STATE.COSMIC_RAY, JestroFB.JESTRO_FINAL_BATTLE_STATE.COLOSSUS_CRUSH,
            JestroFB.JESTRO_FINAL_BATTLE_STATE.PILLAR_EXPOSURE, JestroFB.JESTRO_FINAL_BATTLE_STATE.JESTRO_STUNNED, JestroFB.JESTRO_FINAL_BATTLE_STATE.DESTRUCTIVE_STORM } } },
        { EEnemy.JESTRO, new[] { new Enum[] { JESTRO_STATE.THROW_FIRE, JESTRO_STATE.SUMMON_ENEMIES },
            new Enum[] { JESTRO_STATE.THROW_LIFE_LEECH, JESTRO_STATE.SUMMON_CLONES }, new Enum[] { JESTRO_STATE.CAST_SLOW_ZONE } } },
        { EEnemy.GENERAL_MAGMAR, new[] { new Enum[] { GeneralMagmar.GENERALMAGMAR_STATE.MIGHTYBLOW, GeneralMagmar.GENERALMAGMAR_STATE.WHIRLWINDIN, GeneralMagmar.GENERALMAGMAR_STATE.WHIRLWINDLOOP },
            new Enum[] { GeneralMagmar.GENERALMAGMAR_STATE.ENRAGE, GeneralMagmar.GENERALMAGMAR_STATE.MIGHTYBLOW, GeneralMagmar.GENERALMAGMAR_STATE.WHIRLWINDIN, GeneralMagmar.GENERALMAGMAR_STATE.WHIRLWINDLOOP,
            GeneralMagmar.GENERALMAGMAR_STATE.ROCKRIPPERWALKTOCORNER, GeneralMagmar.GENERALMAGMAR_STATE.ROCKRIPPERROTATETOCENTER, GeneralMagmar.GENERALMAGMAR_STATE.ROCKRIPPERATTACK },
            new Enum[] { GeneralMagmar.GENERALMAGMAR_STATE.VACCUMWALKTOCENTER, GeneralMagmar.GENERALMAGMAR_STATE.VACCUM } } },
        // The vehicle's ready-aim-fire only picks its pointed fire or its sweep, handing over to it as it starts (the sweep after a
        // drive off the screen, picked again there at random): the sweep may come only in the second phase's time.
        { EEnemy.GENERAL_MAGMAR_VEHICLE, new[] { new Enum[] { GeneralMagmarVehicle.GENERAL_MAGMAR_VEHICLE_STATE.POINTFORWARD,
            GeneralMagmarVehicle.GENERAL_MAGMAR_VEHICLE_STATE.DRIVEBY, GeneralMagmarVehicle.GENERAL_MAGMAR_VEHICLE_STATE.SUSTAINEDFIRE },
            new Enum[] { GeneralMagmarVehicle.GENERAL_MAGMAR_VEHICLE_STATE.POINTFORWARD,
            GeneralMagmarVehicle.GENERAL_MAGMAR_VEHICLE_STATE.SWEEPSIDEWAYS, GeneralMagmarVehicle.GENERAL_MAGMAR_VEHICLE_STATE.DRIVEBY, GeneralMagmarVehicle.GENERAL_MAGMAR_VEHICLE_STATE.SUSTAINEDFIRE },
            new Enum[] { GeneralMagmarVehicle.GENERAL_MAGMAR_VEHICLE_STATE.DRAGONTRANSFORM, GeneralMagmarVehicle.GENERAL_MAGMAR_VEHICLE_STATE.DRAGONBREATH } } },
    };

    // The bosses (Rogul, Ruina, Reex with his brother Roog, whose entrance spawns him, Lavaria, Jestro,
    // Grimroc with the arena's Grimroc, the Beastmaster, Whiparella, Flama, Moldron, Jestro's final battle, Monstrox, General Magmar
    // and his vehicle) fight Clay in mission 1's level set up as the combat loader does: their attacks hurt him (Jestro's phase 1
    // fireball, the Beastmaster's arrows, Whiparella's tail slash, Flama's fireballs, Moldron's boulder, the final battle's colossus
    // crush, Monstrox's lightning ball, General Magmar's mighty blow, the vehicle's contact), a hit takes them to their
    // second phase (Reex's clothesline with Roog, Lavaria's triple fire breath, the Beastmaster's spirit vortex beside his arrows,
    // Whiparella's wall of fear beside her tail slash, Flama's meteor storm once he tires, Moldron's at the end of his attack (its
    // clip casts his shield absorption), the final battle's cosmic ray, Monstrox's cast of the forbidden power, General Magmar's
    // enrage and rock ripper, the vehicle's once it drives back in), and they attack again (Grimroc's next smash, Moldron's stone burst); each attack the data of Grimroc, Ruina,
    // Lavaria, Jestro (the first hit takes him under 80%, not to 50%, his third phase's start), the Beastmaster, Whiparella, Flama, Moldron,
    // the final battle (his pillars: their break effect is a mech mission's, in the generic pool as there), General Magmar, his
    // vehicle, Reex and Roog order in those phases starts and ends (s_BossPhaseAttacks), and another hit takes those with a third entry there into
    // their third phase, where they hurt Clay and its new attacks start and end; Monstrox killed leaves the fight; Clay, knocked
    // back (the vehicle's contact), stops on the level's floor.
    [Fact]
    public void BossesHurtClayAndGoThroughTheirPhases()
    {
        foreach (EEnemy lEnemy in new[] { EEnemy.ROGUL, EEnemy.RUINA, EEnemy.REEXROOG, EEnemy.LAVALAND_LAVARIA, EEnemy.JESTRO, EEnemy.GRIMROC,
            EEnemy.ARENA_GRIMROC, EEnemy.LAVALAND_BEASTMASTER, EEnemy.LAVALAND_WHIPARELLA, EEnemy.LAVALAND_FLAMA, EEnemy.LAVALAND_MOLDRON,
            EEnemy.JESTRO_FINAL_BATTLE, EEnemy.MONSTROX, EEnemy.GENERAL_MAGMAR, EEnemy.GENERAL_MAGMAR_VEHICLE })
        {
            KnightController lKnight = SpawnClayAgainst(lEnemy);
            // Whiparella's orbs of fear lock the HUD's power buttons.
            ShowCombatHud();
            EngineLoop.Step(100);
            // The combat camera CombatManager.LoadingCompleted keeps (the vehicle ignores its side colliders).
            typeof(CombatManager).GetField("m_CombatCamera", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(CombatManager.Instance, Object.FindObjectOfType<CombatCamera>());
            EnemyData lData = EEnemyMap.GetEnemyData(lEnemy);
            foreach (EnemyPreloadingData lSub in lData.EnemiesToPreload)
            {
                AddEnemyPools(EEnemyMap.GetEnemyData(lSub.Enemy), lSub.Quantity);
            }
            FXManager.Instance.LoadCombatSpecificPool();
            if (lData is JestroFBData)
            {
                // His pillars break with the effect a mech mission's generic pool holds (FXManager.LoadGenericCombatPool).
                FXManager.Instance.AddGenericCombatPool(EFX.GPI_PILLAR_BREAK, 1);
                ((PoolGroup)typeof(FXManager).GetField("mCombatGenericPoolGroup", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(FXManager.Instance)).Load();
            }
            CombatTransitionManager.Instance.StartCoroutine(CombatTransitionManager.Instance.LoadSoundBank(lData.SoundBankToLoad, "SFX"));
            if (lData is MonstroxData)
            {
                // Monstrox casts the mission's forbidden power at each phase change: loaded as the combat loader loads a
                // forbidden mission's power (its data and the effects it preloads in the power pool).
                GenericPowerData lPower = EForbiddenPowerMap.GetForbiddenPowerData(CombatTransitionManager.Instance.CurrentMissionData.m_ForbiddenPower);
                CombatTransitionManager.Instance.StartCoroutine(lPower.LoadSpecificPowerData());
                EngineLoop.Step(5);
                foreach (PreloadingData lPreload in lPower.SpecificData.ToPreload)
                {
                    FXManager.Instance.AddPowerPool(lPreload.Object, lPreload.Quantity);
                }
                FXManager.Instance.LoadPowerPool();
            }
            CombatZone lZone = Object.FindObjectOfType<CombatZone>();
            lZone.m_Center.position = new Vector3(3f, 0f, 3f);
            typeof(EnemySpawnManager).GetField("mCurrentCombatZone", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(EnemySpawnManager.Instance, lZone);
            lKnight.transform.position = new Vector3(3f, 0f, 0f);
            EngineLoop.Step(200);
            EnemyController lBoss = EnemySpawnManager.Instance.CreateEnemy(lEnemy, new Vector3(-14f, 0f, 0f));
            // As the spawn manager does when a combat zone's fight starts (Jestro starts his phase 1 on it).
            EngineLoop.Step(2);
            ((Delegate)typeof(EnemySpawnManager).GetField("ReachNewBattleZone", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(EnemySpawnManager.Instance))?.DynamicInvoke(0);
            ForbiddenBoss lForbidden = lBoss as ForbiddenBoss;
            if (lForbidden != null && lForbidden.IsEnemyEntranceSpecific())
            {
                // As the forbidden intro plays it: the boss paused through its entrance.
                lBoss.SetPaused(true);
                lBoss.StartCoroutine(lForbidden.ForbiddenFlourishEntrance(lBoss.transform.position, Vector3.forward, true));
                EngineLoop.Step(450);
                lBoss.SetPaused(false);
            }
            lKnight.transform.position = lBoss.transform.position + new Vector3(6f, 0f, 0f);
            // The attack states the boss's data orders in its phases (its attacks carried out by their clips' events),
            // each seen to start and end.
            Enum[][] lAttacks;
            s_BossPhaseAttacks.TryGetValue(lEnemy, out lAttacks);
            var lStarted = new System.Collections.Generic.HashSet<string>();
            var lEnded = new System.Collections.Generic.HashSet<string>();
            // Roog's attack states are seen on Roog, whom Reex's entrance brought.
            Func<Enum, string> lName = a => a.GetType().Name + "." + a;
            foreach (Enum lState in lAttacks == null ? new Enum[0] : lAttacks.SelectMany(a => a).Distinct())
            {
                StateMachineGame lMachine = (StateMachineGame)typeof(CharacterController).GetField("mStateMachine", BindingFlags.NonPublic | BindingFlags.Instance)
                    .GetValue(lState is Roog.ROOG_STATE ? Object.FindObjectOfType<Roog>() : lBoss);
                lMachine.AddState(lState, StateMachineGame.TypeActionState.OnEnter, () => lStarted.Add(lName(lState)));
                lMachine.AddState(lState, StateMachineGame.TypeActionState.OnExit, () => { if (lStarted.Contains(lName(lState))) lEnded.Add(lName(lState)); });
            }
            Func<int, string> lPhaseAttacksLeft = p => lAttacks == null ? "" : string.Join(", ", lAttacks[p].Where(a => !lEnded.Contains(lName(a))));

            for (int i = 0; i < 80 && (lKnight.HP == lKnight.MaxHP || lPhaseAttacksLeft(0) != ""); i++)
            {
                EngineLoop.Step(30);
            }
            Assert.True(lKnight.HP < lKnight.MaxHP, lEnemy + " hurts Clay");
            Assert.True(lPhaseAttacksLeft(0) == "", lEnemy + "'s first phase attacks not seen starting and ending: " + lPhaseAttacksLeft(0));
            if (lBoss is Whiparella)
            {
                // Her toxic perfume trail, laid after its start delay, hurts with her Toxic_Perfume stat.
                FieldInfo lTrailDamage = typeof(DamageTrail).GetField("m_Damage", BindingFlags.NonPublic | BindingFlags.Instance);
                Assert.InRange((int)lTrailDamage.GetValue(Object.FindObjectOfType<DamageTrail>()), 1, int.MaxValue);
            }
            FieldInfo lPhase = lForbidden != null ? typeof(ForbiddenBoss).GetField("m_CurrentBossPhase", BindingFlags.NonPublic | BindingFlags.Instance)
                : lBoss is Flama ? typeof(Flama).GetField("m_FlamaPhase", BindingFlags.NonPublic | BindingFlags.Instance)
                : lBoss is Lavaria ? typeof(Lavaria).GetField("m_CurPhase", BindingFlags.NonPublic | BindingFlags.Instance)
                : typeof(EnemyController).GetField("m_CurrentPhase", BindingFlags.NonPublic | BindingFlags.Instance);
            Func<int> lPhaseNow = () => lBoss is Jestro || lBoss is GeneralMagmar || lBoss is GeneralMagmarVehicle ? CombatManager.Instance.CurrentBossPhase : Convert.ToInt32(lPhase.GetValue(lBoss));
            Action lStep = () =>
            {
                if ((lBoss is Moldron || lBoss is Lavaria || lBoss is Reex) && Vector3.Distance(lKnight.transform.position, lBoss.transform.position) > 12f)
                {
                    // Moldron's boulder knocks Clay towards the zone's centre (Lavaria's venom balls push him away, Reex's football
                    // too), as far as the level's wall: he comes back to the boss, as the player would.
                    lKnight.transform.position = lBoss.transform.position + new Vector3(6f, 0f, 0f);
                    lKnight.MasterRigidBody.velocity = Vector3.zero;
                }
                foreach (JestroFBSpecialPillar lPillar in Object.FindObjectsOfType<JestroFBSpecialPillar>().Where(p => !p.m_IsInvulnerable))
                {
                    // The final battle's exposed pillar, broken as the mech's shockwave breaks it (MechController.BreakGPIs).
                    lPillar.BreakGPI(lKnight.transform.position);
                }
                EngineLoop.Step(30);
            };
            // Each phase from the second taken by a hit, its attacks seen to start and end and Clay hurt again.
            for (int n = 1; n < (lAttacks == null ? 2 : lAttacks.Length); n++)
            {
                // Flama's shield keeps hits off him until he tires.
                for (int i = 0; i < 40 && lBoss.IsInvincible; i++)
                {
                    lStep();
                }
                // Jestro's second phase lasts from 80% of his life down to 50% (Jestro.UpdatePhase): half his life would end it too;
                // a quarter more takes each into its third phase (under 33%, Jestro's 50%).
                int lDamage = n == 2 ? lBoss.MaxHP / 4 : lBoss is Jestro ? lBoss.MaxHP / 3 : lBoss.MaxHP / 2;
                int lBossHP = lBoss.HP;
                lBoss.ReceiveHit(new HitData(lDamage, lKnight));
                // Monstrox's gaseous form dodges a hit in five (Monstrox.ReceiveHit, m_MissChance): the player hits him again.
                for (int i = 0; i < 10 && lBoss is Monstrox && lBoss.HP == lBossHP; i++)
                {
                    lStep();
                    lBoss.ReceiveHit(new HitData(lDamage, lKnight));
                }
                int lHP = lKnight.HP;
                // Moldron takes his next phase when his attack ends, the vehicle once back idle on the screen
                // (GeneralMagmarVehicle.checkPhase): hurts before it are not the new phase's.
                for (int i = 0; i < 240 && (lKnight.HP == lHP || lPhaseNow() != n || lPhaseAttacksLeft(n) != ""); i++)
                {
                    if (lPhaseNow() != n)
                    {
                        lHP = lKnight.HP;
                    }
                    lStep();
                }
                Assert.Equal(n, lPhaseNow());
                Assert.True(lKnight.HP < lHP, lEnemy + " attacks again in its phase " + (n + 1));
                Assert.True(lPhaseAttacksLeft(n) == "", lEnemy + "'s phase " + (n + 1) + " attacks not seen starting and ending: " + lPhaseAttacksLeft(n));
            }
            if (lBoss is Monstrox)
            {
                // Killed, his KO clip's end takes him out of the fight and back to his pool.
                for (int i = 0; i < 40 && !lBoss.IsDead(); i++)
                {
                    lBoss.ReceiveHit(new HitData(lBoss.MaxHP, lKnight));
                    EngineLoop.Step(30);
                }
                for (int i = 0; i < 20 && lBoss.gameObject.activeInHierarchy; i++)
                {
                    EngineLoop.Step(30);
                }
                Assert.False(lBoss.gameObject.activeInHierarchy, "Monstrox killed leaves the fight");
                Assert.DoesNotContain(lBoss, CombatManager.Instance.GetEnemyList());
            }
            ResetGame();
        }
    }

    // The Fortrex menu's power collection opens, its scan button starts the scan level; the tracker stand-in reports
    // the marker the setting names, the scanner finds it in its target frame and unlocks the power whose shield border it is.
    [Fact]
    public void FromThePowerCollectionTheScannedShieldsMarkerUnlocksItsPower()
    {
        string vOldMarker = Environment.GetEnvironmentVariable("VUFORIA_CONTOUR_MARKER");
        Environment.SetEnvironmentVariable("VUFORIA_CONTOUR_MARKER", "184");
        try
        {
            Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("ShieldScan.txt") }));
            Assert.Equal(EScene.TryPowerMech, UnityScreenManagerGame.Instance.CurrentLevel);
            Assert.Equal("184", EPowerMap.GetPowerData(EPower.LONG_GONG).ShieldBorderID);
            Assert.True(ProgressionManager.PowerProgressionManager.IsPowerUnlocked(EPower.LONG_GONG));
        }
        finally
        {
            Environment.SetEnvironmentVariable("VUFORIA_CONTOUR_MARKER", vOldMarker);
        }
    }

    // The first save's power collection shares a power (its share screen makes the power's QR code, kept as an
    // image); the second save's scan sees that image through the camera (the stand-in reading the file its setting names)
    // and receives the power at the sharer's level.
    [Fact]
    public void APowerSharedFromOneSaveIsReceivedByAnotherScanningItsCode()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("FriendShare.txt") }));
        FriendScanScreen vShare = Object.FindObjectOfType<FriendScanScreen>();
        Texture2D vCode = (Texture2D)typeof(FriendScanScreen).GetField("m_CodeTexture", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(vShare);
        string vImage = Path.Combine(TEMP, "Part021Tests-Shared.pgm");
        WriteCameraImage(vImage, vCode);
        ResetGame();

        string vOldImage = Environment.GetEnvironmentVariable("VUFORIA_CAMERA_IMAGE");
        Environment.SetEnvironmentVariable("VUFORIA_CAMERA_IMAGE", vImage);
        try
        {
            Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("ShieldScan.txt") }));
            for (int i = 0; i < 300 && !ProgressionManager.PowerProgressionManager.IsPowerUnlocked(EPower.MINIFY_SURPRISE); i++)
            {
                EngineLoop.Step();
                System.Threading.Thread.Sleep(10);
            }
            Assert.True(ProgressionManager.PowerProgressionManager.IsPowerUnlocked(EPower.MINIFY_SURPRISE));
            Assert.Equal(60, ProgressionManager.PowerProgressionManager.GetProgression(EPower.MINIFY_SURPRISE).PowerXP);
        }
        finally
        {
            Environment.SetEnvironmentVariable("VUFORIA_CAMERA_IMAGE", vOldImage);
            QRCodeHandler.StopCodeReader();
            Vuforia.CameraDevice.Instance.Stop();
        }
    }

    [Fact]
    public void TheGarageBuildsClaysVehicleFromThePartsDraggedOntoIt()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("Garage.txt") }));

        Type vSerializer = typeof(LegoIdManager).Assembly.GetType("SaveGameSerializer");
        using (BinaryReader vReader = new BinaryReader(File.OpenRead(Path.Combine(Application.persistentDataPath, "Resources/Configs/GuestData.bytes"))))
        {
            SaveGameData vSave = (SaveGameData)vSerializer.GetMethod("ReadSaveData").Invoke(Activator.CreateInstance(vSerializer, true), new object[] { vReader, null });
            VehicleProgressionSaveData vClay = vSave.m_ProgressionData.m_GarageProgression.m_VehicleProgression.First(v => v.m_Knight == EKnightType.Clay);
            Assert.All(vClay.m_VehiclePartProgression, p => Assert.True(p.m_Level == 1 && p.m_IsPlacedOnVehicle));
            Assert.Equal(3, vSave.m_InventoryData.m_SpentBlueprintList.Count);
        }
        Assert.Equal(0, InventoryManager.Instance.GetBlueprintCountForVehiculeSlot(EKnightType.Clay, EBlueprintVehiclePartType.VehiclePart3));
    }

    // The world map's quest button opens the quest menu, whose cards come from the QUEST pool of the map; the share
    // quest the save completed is claimed, its memory bits paid, and the save keeps it owned with its counter cleared.
    [Fact]
    public void TheQuestMenuClaimsTheCompletedShareQuestsMemoryBitsAndSavesItOwned()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("QuestReward.txt") }));

        Assert.True(QuestManager.Instance.m_ShareQuestData[0].m_IsOwned);
        Assert.Equal(QuestManager.Instance.m_ShareRewardByCount[0].m_MemoryBitsReward, InventoryManager.Instance.Wallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit));
        Assert.Equal(0, QuestManager.Instance.m_SharedQuestProgression[0]);
        using (BinaryReader vReader = new BinaryReader(File.OpenRead(Path.Combine(Application.persistentDataPath, "Resources/Configs/GuestData.bytes"))))
        {
            vReader.ReadInt32();
            string vSave = vReader.ReadString();
            Assert.Contains("\"m_OwnedQuestShareData\":[{\"m_Index\":0,\"m_IsOwned\":true", vSave);
            Assert.Contains("\"m_ShareQuestProgression\":[0,0,0,0,0]", vSave);
        }
    }

    // With crafting unlocked, the mission's pre-combat goes from the weakness screen to the gem equip screen; the owned
    // red gem is picked from the left slot's list, and the fight starts using one of its energies.
    [Fact]
    public void BeforeAMissionsFightTheOwnedGemIsEquippedInTheLeftSlotAndUsedByTheFight()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("EquipGem.txt") }));

        Gem vGem = CraftingManager.Instance.m_Gem[0];
        Assert.Equal(EGemEquipSlot.LEFT, vGem.m_EquippedSlot);
        Assert.Equal(2, vGem.m_Durability);
    }

    // Level up: the won fight's experience takes the team up from level 1 on the experience result screen, which shows
    // the new level (the program's level up after a fight; LevelUpScreen has no caller).
    [Fact]
    public void AWonFightsExperienceLevelsTheTeamUpOnTheResultScreen()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("LevelUp.txt") }));

        Assert.True(CharacterLevelManager.Instance.CharacterLevel > 1);
        Assert.Equal(CharacterLevelManager.Instance.CharacterLevel.ToString(), Object.FindObjectOfType<ResultScreenExperience>().m_LevelNumberLabel.text);
    }

    // After the unlock the scanner brings the shield down onto the knight, shows the power's name (its term) and
    // goes back to the power collection, which plays the new power's unlock effect.
    [Fact]
    public void AfterTheUnlockTheScanShowsThePowersNameAndGoesBackToTheCollection()
    {
        string vOldMarker = Environment.GetEnvironmentVariable("VUFORIA_CONTOUR_MARKER");
        Environment.SetEnvironmentVariable("VUFORIA_CONTOUR_MARKER", "184");
        try
        {
            Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("ScanToCollection.txt") }));
            Assert.Equal(EScene.PowerCollection, UnityScreenManagerGame.Instance.CurrentLevel);
            Assert.Equal(EPower.LONG_GONG, PowerSelectorManager.PowerUnlocked);
            Assert.Equal("Long Gong", EPowerMap.GetPowerData(EPower.LONG_GONG).m_PowerNameLocID.Text);
        }
        finally
        {
            Environment.SetEnvironmentVariable("VUFORIA_CONTOUR_MARKER", vOldMarker);
        }
    }

    // The fight button of the mission of order 5 plays the battle suit cutscene (its scene's launcher): Merlok's
    // line waits for taps, back is refused with the notice the code shows, Clay answers, and the cutscene ends in the mission's
    // flow: its mech mission's scan (the onboarding's dash tutorial is not on, so the scan comes first).
    [Fact]
    public void TheMissionOfOrderFivePlaysTheBattleSuitCutsceneWithItsDialogThenItsMechMission()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("BattleSuitCutscene.txt") }));
        Assert.Equal(EScene.TryPowerMech, UnityScreenManagerGame.Instance.CurrentLevel);
        Assert.Equal(5, CombatTransitionManager.Instance.CurrentMissionData.MissionOrder);
        Assert.True(OnboardingManager.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.CutSceneMechIntro));
        Assert.Null(CutsceneManager.Instance.GetCutsceneLoader(ECutscene.BATTLE_SUIT));
    }

    // From a fresh start the onboarding's first mission is fought to the main menu: Merlok's dialog at the first
    // wave, the tutorial arrow on the power button, the power cast resuming the battle, Jestro's intro event at the last
    // wave, the arrow on the chest, Merlok's Fortrex event, the result screen to the main menu; there Merlok's Fortrex menu
    // dialog, the arrow on the Fortrex menu button, the menu's power collection button to Merlok's power intro, the arrowed
    // Stronghold icon, Merlok's dialog and arrow on the back button to the world map, the second mission's fight with its
    // charge attack tutorial (its popup closed over the gameplay panel), the arrow going right from the first zone's chest to
    // the second zone, its fight to the result; then the power collection: Ava's real scan dialog, the fake scan video giving
    // Rushing Strike, its arrowed icon, Ava's scan video dialog, the real scan button to the scan and its back to the map.
    [Fact]
    public void TheOnboardingsFirstBattleIsFoughtThroughItsDialogsArrowsAndEventsToTheFortrexMenuTutorial()
    {
        Assert.Equal(0, RunWithDebugIni(Example("OnboardingLog.ini"), "--input", Example("Onboarding.txt")));
        Assert.True(ProgressionManager.Instance.IsMissionCompleted((int)EAdventureMission.MechMonsters2));
        Assert.True(ProgressionManager.Instance.IsMissionCompleted((int)EAdventureMission.MechMonsters));
        Assert.True(ProgressionManager.PowerProgressionManager.IsPowerUnlocked(EPower.RUSHING_STRIKE));
        Assert.Equal(EOnboardingStep.ShowArrowOnMission_1_3, OnboardingManager.Instance.CurrentOnboardingStep);
        Assert.Equal(EScene.WorldMap, UnityScreenManagerGame.Instance.CurrentLevel);
    }

    // A mech mission picked on the world map goes through the scan level's mech intro; with no camera frame a
    // saved combo is chosen on the saved combos screen, the mech fights (hits, shockwave, dash) until its combo is charged
    // and the HUD's combo button casts it: conjuration, behaviour and outcome of the combo's three categories run.
    [Fact]
    public void AMechMissionsSavedComboIsChargedByTheMechsHitsAndCastFromItsHud()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("MechMission.txt") }));

        Assert.Equal(EScene._1_F_KnightoniaPlain_Fire, UnityScreenManagerGame.Instance.CurrentLevel);
        Assert.Equal(EKnightType.ClayMech, CombatManager.Instance.GetControlledMech().GetKnightType());
        Assert.Equal(EPower.RUSHING_STRIKE, ComboPowerManager.Instance.m_ScanPower2);
        Assert.True(ComboPowerManager.Instance.IsComboPowerActive);
        Assert.Equal(new[] { "Sound", "Protection", "Speed" }, new[] { ComboPowerManager.Instance.Category1.m_CategoryName,
            ComboPowerManager.Instance.Category2.m_CategoryName, ComboPowerManager.Instance.Category3.m_CategoryName });
        Assert.IsType<SoundConjuration>(ComboPhase("m_ConjuringPhase"));
        Assert.IsType<ProtectionBehavior>(ComboPhase("m_BehaviorPhase"));
        Assert.IsType<SpeedOutcome>(ComboPhase("m_OutcomePhase"));
    }

    // Challenge: a completed mission's cube opens its confirm again, which offers its challenges; the second one (enemies
    // with more health) is picked and won: it is saved done, pays its red stud, and the confirm then offers the next one.
    [Fact]
    public void AChallengePickedInACompletedMissionsConfirmIsDoneOnAWin()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("ChallengeMission.txt") }));

        MissionData vMission = ChallengeManager.Instance.GetCurrentMission();
        Assert.Equal(16, vMission.Id);
        Assert.True(ChallengeManager.Instance.IsChallengeDoneForMission(vMission, 1));
        Assert.False(ChallengeManager.Instance.IsChallengeDoneForMission(vMission, 0));
        Assert.Equal(1, InventoryManager.Challenge.GetStudsQuantity(EPowerColor.RED));
        Assert.Equal(EChallenge.KNIGHT_IS_SLOWER, ChallengeManager.Instance.CurrentChallengeId);
    }

    static object ComboPhase(string aField)
    {
        return typeof(ComboPowerManager).GetField(aField, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ComboPowerManager.Instance);
    }

    // A tap on a power of the collection plays its name callout from the power's voice bank; the music and the other
    // sounds are ducked while it plays and come back when it ends.
    [Fact]
    public void APowerCalloutFromTheCollectionDucksTheMusicWhileItPlays()
    {
        string vText = PlayerLog("--fresh", "--input", Example("VoiceLine.txt"));
        int vCallout = vText.IndexOf("Audio: play MINIFY_SURPRISE_NAME_VO");
        Assert.True(vCallout > 0);
        int vDucked = vText.IndexOf("Audio: bank InFortexMenuMusic(Clone) volume 0.5", vCallout);
        Assert.True(vDucked > 0);
        Assert.True(vText.IndexOf("Audio: bank InFortexMenuMusic(Clone) volume 1", vDucked) > 0);

        // A second callout from the same bank cuts the first one short; the bank stays loaded while the second
        // plays and is unloaded once it ends.
        RData vBank = PowerUtil.GetPowerVOSoundBank(EPowerMap.GetPowerData(EPower.MINIFY_SURPRISE));
        GameAudioManager.Instance.PlayPowerCalloutSoundASynch(EPower.MINIFY_SURPRISE);
        EngineLoop.Step(30);
        GameAudioManager.Instance.PlayPowerCalloutSoundASynch(EPower.MINIFY_SURPRISE);
        EngineLoop.Step(30);
        Assert.True(AudioManager.Instance.IsSoundBankLoaded(vBank));
        EngineLoop.Step(200);
        Assert.False(AudioManager.Instance.IsSoundBankLoaded(vBank));
    }

    // On the main menu's Options screen the quality drop-down opens its list and a choice sets the quality, which the
    // player's prefs keep for the next launch; the chosen one shows its check mark.
    [Fact]
    public void TheOptionsQualityDropDownChangesTheQualityAndKeepsItInThePrefs()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("QualityChange.txt") }));

        Assert.Equal(EQualitySettings.Mid, QualityManagerNex.Instance.GetQuality());
        Assert.Equal((int)EQualitySettings.Mid, PlayerPrefs.GetInt("NexQualitySetting"));
        QualityDropDown vDropDown = Object.FindObjectOfType<QualityDropDown>();
        Assert.True(vDropDown.m_DropDownListChoicesCheckmark[1].activeSelf);
        Assert.False(vDropDown.m_DropDownListButtonChoices[1].gameObject.activeSelf);
    }

    // At the launch after the server's bundle version went up, the boot's check downloads the new version's bundles
    // and opens them; the design data is read from them.
    [Fact]
    public void AfterTheServersBundleVersionGoesUpTheNextBootUpdatesTheBundlesAndOpensThem()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--frames", "1000" }));
        Assert.Equal(1, PlayerPrefs.GetInt("Bundle_en-US"));
        ResetGame();

        TextWriter vOut = Console.Out;
        StringWriter vLog = new StringWriter();
        Console.SetOut(TextWriter.Synchronized(vLog));
        Environment.SetEnvironmentVariable("GAME_SERVERS_BUNDLE_VERSION", "2");
        try
        {
            Assert.Equal(0, Program.Main(new[] { "--frames", "1000" }));
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_SERVERS_BUNDLE_VERSION", null);
            Console.SetOut(vOut);
        }

        Assert.Contains("GET /assets/LanguageBundles/en-US/V2/DesignBalancing/DesignData.assetbundle -> 200", vLog.ToString());
        Assert.Equal(2, PlayerPrefs.GetInt("Bundle_en-US"));
        Assert.True(ResourcesLoader.Instance.IsBundleAvailable(s_DesignBundles));
        Assert.NotSame(Resources.Load<GenericPowerData>("DesignData/Powers/LongGong"), PowerUtil.GetPowerData(EPower.LONG_GONG));
    }

    // In mission 16 a hit on a goblin fills the equipped powers' meters on the combat HUD; Poison Burst is cast
    // from its button (its slow on the goblins) and expires, Stronghold of Resolution's aura kills the last goblins (the
    // script waits for their chest without another tap) and is cancelled when the fight is won; back to the world map.
    [Fact]
    public void PowersCastFromTheCombatHudAfterHitsChargeThem()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("PowerFight.txt") }));

        Assert.Equal(EScene.WorldMap, UnityScreenManagerGame.Instance.CurrentLevel);
        Assert.Equal(16, ProgressionManager.Instance.HighestCompletedMissionOrder);
        Assert.Equal(new[] { EPower.STRONGHOLD_OF_RESOLUTION, EPower.RUSHING_STRIKE, EPower.POISON_BURST }, InventoryManager.Instance.GetEquippedPowers().ToArray());
        Assert.False(PowerActivationManager.Instance.PowerIsCurrentlyActive);
    }

    // The power collection opens on the saved newly unlocked power (Hammer Time) and tries it; a hit fills its meter and
    // the weapon it summons kills the goblins left (the script waits for the chest without another tap).
    [Fact]
    public void TheWeaponPowerTriedFromTheCollectionKillsTheGoblins()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("TryHammerTime.txt") }));

        Assert.Equal(EScene.TryPower, UnityScreenManagerGame.Instance.CurrentLevel);
        Assert.Equal(EPower.HAMMER_TIME, InventoryManager.Instance.GetEquippedPowers()[0]);
    }

    // Battle Cry tried from the collection heals the knight and stuns the goblins in range, each with its STUNNED_FX icon.
    [Fact]
    public void BattleCryTriedFromTheCollectionStunsTheGoblins()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("TryBattleCry.txt") }));

        StunnedEffect[] vStuns = Object.FindObjectsOfType<StunnedEffect>();
        Assert.NotEmpty(vStuns);
        Assert.All(vStuns, aStun => Assert.NotNull(aStun.GetComponent<EnemyController>()));
        Assert.Contains(Object.FindObjectsOfType<PlayingFX>(), aFx => aFx.name == "StunnedFx(Clone)" && aFx.gameObject.activeInHierarchy);
    }

    // Arena: mission 22's combat zone is an arena: its two waves are fought as rounds, each ending on the
    // ArenaRoundResult screen, then the battle's result; the win goes to the weekly arena (next day), not to the missions.
    [Fact]
    public void AnArenaFightsRoundsEndOnTheirResultsAndTheWinMovesTheArenaOn()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("ArenaFight.txt") }));

        Assert.Equal(EScene.WorldMap, UnityScreenManagerGame.Instance.CurrentLevel);
        ArenaManager vArena = ProgressionManager.Instance.ArenaProgression;
        Assert.Equal(ArenaManager.EBattleState.AfterBattle, vArena.m_BattleState);
        Assert.True(vArena.m_LastBattleWon);
        Assert.Equal(2, vArena.m_CurrentArenaMissionIndex);
        Assert.Equal(21, ProgressionManager.Instance.HighestCompletedMissionOrder);
    }

    // With four powers unlocked the pre-combat goes through the power selector; its third slot takes
    // Poison Burst (the green tab's power) in place of Battle Cry and the fight casts it from the HUD's third power button.
    [Fact]
    public void FourUnlockedPowersAreChosenOnThePowerSelectorAndTheChosenOneIsCast()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("PowerSelector.txt") }));

        Assert.Equal(new[] { EPower.STRONGHOLD_OF_RESOLUTION, EPower.RUSHING_STRIKE, EPower.POISON_BURST }, InventoryManager.Instance.GetEquippedPowers().ToArray());
        Assert.NotEmpty(Object.FindObjectsOfType<PoisonBurstPower>());
        Assert.True(PowerActivationManager.Instance.PowerIsCurrentlyActive);
    }

    // A shield power tried from the collection (Battle Cry's script with Reflective Shield's save) is cast: its
    // shield effect (the ReflectiveShield that bounces projectiles) is raised and follows the knight.
    [Fact]
    public void TheReflectiveShieldTriedFromTheCollectionShieldsTheKnight()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--save", Example("TryReflectiveShield.bytes"), "--input", Example("TryBattleCry.txt") }));

        ReflectiveShield vShield = Object.FindObjectsOfType<ReflectiveShield>().Single(aShield => aShield.gameObject.activeInHierarchy);
        Assert.True(Vector3.Distance(CombatManager.Instance.GetControlledKnight().transform.position, vShield.transform.position) < 0.1f);
    }

    // Rushing Strike cast in mission 16 dashes at the nearest goblin: its trigger knocks the goblin out on the
    // way, and the dash ends at the arena's wall.
    [Fact]
    public void RushingStrikeDashesThroughItsTargetUpToTheWall()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("RushingStrike.txt") }));
        Func<int> vAlive = () => Object.FindObjectsOfType<EnemyController>().Count(aEnemy => aEnemy.gameObject.activeInHierarchy && !aEnemy.IsDead());
        int vBefore = vAlive();

        RunUntil(() => vAlive() < vBefore && !PowerActivationManager.Instance.PowerIsCurrentlyActive, 300);
        Assert.InRange(CombatManager.Instance.GetControlledKnight().transform.position.z, -7.5f, 7.5f);
    }

    // Combo phases take the parts of their effects through the effect's FXReference child: MechMission's script
    // with a saved Luck, Fish and Squirebot combo casts Fish's conjuration, Squirebot's behaviour (its fat squirebot read from the
    // effect's child) and Luck's outcome (its casting effect's colours set on the child).
    [Fact]
    public void ComboPhasesFindTheChildrenOfTheirEffects()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--save", Example("MixedCombo.bytes"), "--input", Example("MechMission.txt") }));

        Assert.IsType<FishConjuration>(ComboPhase("m_ConjuringPhase"));
        SquirebotBehavior vBehavior = Assert.IsType<SquirebotBehavior>(ComboPhase("m_BehaviorPhase"));
        Assert.IsType<LuckOutcome>(ComboPhase("m_OutcomePhase"));
        Assert.NotNull(typeof(SquirebotBehavior).GetField("m_FatSquire", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(vBehavior));
    }

    // zones
    // A zone gate whose requirements the save meets (Aurumville's: team level 2, Clay, mission 22 won) unlocks its
    // zone, adds the unlock toast and opens, and the Fortrex drives through it to the zone's first mission; Knightonia's Clay
    // vehicle gate, its vehicle built, unlocks its vehicle zone and the Fortrex entering the zone turns into Clay's vehicle.
    [Fact]
    public void AGateWhoseRequirementsAreMetUnlocksItsZoneAndTheFortrexDrivesIn()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("AurumvilleGate.txt") }));

        Assert.True(ProgressionManager.Instance.ZoneProgression.IsZoneUnlocked(EZone.Aurumville));
        object vToasts = typeof(ToastManager).GetField("m_Toasts", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ToastManager.Instance);
        Assert.Contains(((System.Collections.Generic.IEnumerable<GeneralToastData>)vToasts), t => t.m_UiIndexPointer == GeneralToastData.EUiIndexPointer.Zone);
        Assert.False(GameObject.Find("AurumvilleGate").GetComponent<BoxCollider>().enabled);
        Assert.True(WorldMapManager.Instance.m_Fortrex.transform.position.z > GameObject.Find("AurumvilleGate").transform.position.z);
        Assert.Equal(23, ((MissionConfirm)UnityScreenManagerGame.Instance.GetScreen(EScreen.MissionConfirm)).GetMissionData().MissionOrder);
        ResetGame();

        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("VehicleGateOpen.txt") }));

        Assert.True(ProgressionManager.Instance.ZoneProgression.IsZoneUnlocked(EZone.VehicleClay));
        Assert.True(GameObject.Find("ClayVehicle").activeInHierarchy);
        Assert.False(WorldMapManager.Instance.m_Fortrex.m_FortrexVehicle.gameObject.activeSelf);
    }

    // Knightonia's Clay vehicle gate, Clay's vehicle not built, stops the Fortrex that reaches it and shows the
    // vehicle requirement screen, locked: its garage button rather than its unlock button.
    [Fact]
    public void ALockedVehicleGateShowsItsRequirementScreen()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("VehicleGateLocked.txt") }));

        Assert.NotNull(UnityScreenManagerGame.Instance.GetScreen(EScreen.ZoneRequirementVehicle) as ZoneRequirementVehicleScreen);
        Assert.True(GameObject.Find("ZoneGarageButton").activeInHierarchy);
        Assert.Null(GameObject.Find("ZoneUnlockButton"));
        Assert.False(ProgressionManager.Instance.ZoneProgression.IsZoneUnlocked(EZone.VehicleClay));
        Assert.False(WorldMapManager.Instance.IsFortrexEnabled());
        Assert.True(WorldMapManager.Instance.m_Fortrex.transform.position.z < GameObject.Find("ClayVehicleZone").transform.position.z - 20f);
    }

    // gauntlet
    // A registered player opens the gauntlet from the world map; its confirm fights the current boss (Grimroc,
    // boss 0); won, the popup shows his time and the next boss, and the leaderboard stand-in holds the posted time. The next
    // launch beats the other bosses by cheat, so any boss may be picked: Grimroc is picked and fought again, and his better
    // time is kept.
    [Fact]
    public void TheGauntletsCurrentBossIsFoughtFromItsPopupAndItsBestTimeKeptAndPosted()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("GauntletFight.txt") }));
        BossProgressionManager vGauntlet = ProgressionManager.Instance.BossProgressionManager;
        int vTime = vGauntlet.m_GauntletTimes[0];
        Assert.Equal(1, vGauntlet.GauntletState);
        Assert.True(vTime > 0);
        BossGauntletPopup vPopup = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.GauntletPopup).m_Screen) as BossGauntletPopup;
        Assert.True(vPopup.m_BossTimeLabels[0].transform.parent.gameObject.activeSelf);
        Assert.Equal(TimeSpan.FromMilliseconds(vTime).ToString("mm\\:ss"), vPopup.m_BossTimeLabels[0].text.Substring(0, 5));
        Assert.True(vPopup.m_BossAnimators[0].GetCurrentAnimatorStateInfo(0).IsName("CompletedIdle"));
        Assert.True(vPopup.m_BossAnimators[1].GetCurrentAnimatorStateInfo(0).IsName("NextBoss"));
        Assert.True(vPopup.m_ArrowsAnimator.GetCurrentAnimatorStateInfo(0).IsName("Boss#2"));
        Assert.Equal("{\"times\":[\"" + vTime + "\"]}", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GameServersSaves", LegoIdManager.Instance.Token, "times.json")));
        ResetGame();

        DropDebugIni();
        Assert.Equal(0, Program.Main(new[] { "--ini", Example("AppDebug.ini"), "--input", Example("GauntletReplay.txt") }));
        vGauntlet = ProgressionManager.Instance.BossProgressionManager;
        vPopup = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.GauntletPopup).m_Screen) as BossGauntletPopup;
        Assert.Equal(8, vGauntlet.GauntletState);
        // The second fight (twelve blows, the team a level up) is the slower: the first time is kept, and posted again.
        Assert.Equal(vTime, vGauntlet.m_GauntletTimes[0]);
        Assert.True(vPopup.m_BossAnimators[0].GetCurrentAnimatorStateInfo(0).IsName("NextBoss"));
        Assert.True(vPopup.m_ArrowsAnimator.GetCurrentAnimatorStateInfo(0).IsName("AlBossesAreCompleted"));
        Assert.StartsWith("{\"times\":[\"" + vTime + "\", \"123000\"", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GameServersSaves", LegoIdManager.Instance.Token, "times.json")));
    }

    // screens
    // The Options screen's back button leaves it for the main menu it was opened from.
    [Fact]
    public void TheOptionsScreensBackButtonGoesBackToTheMainMenu()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("OptionsBack.txt") }));

        Assert.Equal(EScene.MainMenu, UnityScreenManagerGame.Instance.CurrentLevel);
        Assert.NotNull(UnityScreenManagerGame.Instance.GetScreen(EScreen.MainMenu));
        Assert.Null(UnityScreenManagerGame.Instance.GetScreen(EScreen.OptionsScreen));
    }

    // A power at its top XP is mastered in the power collection: the mastery intro popup, then the power and its
    // mastery button; the star flies to its colour tab and the mastery tutorial is done.
    [Fact]
    public void APowerAtItsTopXpIsMasteredFromThePowerCollection()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("PowerMastery.txt") }));

        Assert.True(ProgressionManager.PowerProgressionManager.GetProgression(EPower.STRONGHOLD_OF_RESOLUTION).IsPowerMastered);
        Assert.True(OnboardingManager.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.PowerMastery));
        EPowerColor vColor = PowerUtil.GetPowerData(EPower.STRONGHOLD_OF_RESOLUTION).PowerColor;
        Assert.Equal("1", Object.FindObjectsOfType<PowerGridTab>().Single(aTab => aTab.m_Color == vColor).m_StarCountText.text);
    }

    // The crafting screen's green tab shows the green gems; its best craftable one is crafted with green studs.
    [Fact]
    public void TheCraftingScreensGreenTabCraftsAGreenGem()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("CraftGreenGem.txt") }));

        Gem vGem = CraftingManager.Instance.m_Gem[9];
        Assert.Equal(EPowerColor.GREEN, vGem.m_Color);
        Assert.Equal(EGemTier.Tier5, vGem.m_Tier);
        Assert.True(vGem.m_Owned);
        Assert.Equal(10 - vGem.m_StudColorRequirement.Count, InventoryManager.Challenge.GetStudsQuantity(EPowerColor.GREEN));
        Assert.False(CraftingManager.Instance.m_Gem[4].m_Owned);
    }

    // The back key during a crafted gem's celebration is held off; once the celebration's quit button shows,
    // its tap closes the celebration and the button.
    [Fact]
    public void TheBackKeyIsHeldOffDuringTheGemCelebrationUntilItsQuitButtonShows()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("CraftGem.txt") }));
        CraftGemScreen vScreen = Shown<CraftGemScreen>();
        string vScript = Path.Combine(TEMP, "CelebrationBack.txt");
        File.WriteAllText(vScript, "key Escape\n");
        Assert.Null(InputScript.Run(vScript));
        Assert.True(vScreen.m_CraftingCelebration.gameObject.activeSelf);

        for (int i = 0; i < 300 && !vScreen.m_QuitCelebrationButton.activeSelf; i++)
        {
            EngineLoop.Step();
        }
        File.WriteAllText(vScript, "tap QuitCelebrationButton\n");
        Assert.Null(InputScript.Run(vScript));
        Assert.False(vScreen.m_CraftingCelebration.gameObject.activeSelf);
        Assert.False(vScreen.m_QuitCelebrationButton.activeSelf);
    }

    // With four saved combos, the mech mission's saved combos screen saves the last scanned combo in place of
    // the third (its save is cancelled once first); the other slots keep theirs.
    [Fact]
    public void TheLastScannedComboReplacesASavedOneWhenTheFourSlotsAreFull()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("ReplaceCombo.txt") }));

        EPower[,] vCombos = InventoryManager.Instance.GetSavedComboPowers();
        Assert.Equal(new[] { EPower.LONG_GONG, EPower.STRONGHOLD_OF_RESOLUTION, EPower.RUSHING_STRIKE }, new[] { vCombos[3, 0], vCombos[3, 1], vCombos[3, 2] });
        Assert.Equal(new[] { EPower.RUSHING_STRIKE, EPower.LONG_GONG, EPower.STRONGHOLD_OF_RESOLUTION }, new[] { vCombos[4, 0], vCombos[4, 1], vCombos[4, 2] });
        Assert.False(InventoryManager.Instance.IsComboPowerNeedToBeSaved());
    }

    // In the knight upgrade room the helmet's upgrade with its blueprints missing shows the missing blueprint
    // popup (the shop is unlocked), whose close goes back to the room with nothing upgraded.
    [Fact]
    public void AnUpgradeWithItsBlueprintsMissingShowsTheMissingBlueprintPopup()
    {
        string vLog = PlayerLog("--fresh", "--input", Example("BlueprintMissing.txt"));

        Assert.Contains("Instantiate : BlueprintMissingPopup", vLog);
        Assert.Contains("Screen destroyed : RData( UI/Screens/BlueprintMissingPopup", vLog);
        Assert.NotNull(UnityScreenManagerGame.Instance.GetScreen(EScreen.KnightUpgradeScreen));
        Assert.Equal(10, InventoryManager.Instance.GetBlueprintCountForKnightEquipmentSlot(EKnightType.Clay, EBlueprintEquipmentSlotType.Weapon));
    }

    // On the world map, driving to mission 17 (team level 3 required, the team is at 1) shows its requirement in
    // place of its confirm; driving on to Knightonia's touch point shows its confirm, whose video button plays a touch point
    // video and, the video over, puts the touch point away.
    [Fact]
    public void TheMapShowsAMissionsLevelRequirementAndATouchPointsConfirm()
    {
        string vLog = PlayerLog("--fresh", "--input", Example("MapConfirms.txt"));

        Assert.Contains("Instantiate : MissionRequirement", vLog);
        Assert.Contains("Instantiate : TouchpointConfirm", vLog);
        Assert.DoesNotContain(true, ProgressionManager.Instance.ZoneProgression.m_ActiveTouchPointZone);
    }

    // The result screens' tap anywhere: on the experience result of mission 16 a first tap skips its experience
    // flow to its end, a second one leaves for the world map.
    [Fact]
    public void ATapOnTheExperienceResultSkipsItsFlowThenLeavesForTheMap()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("ResultTapToSkip.txt") }));

        Assert.Equal(EScene.WorldMap, UnityScreenManagerGame.Instance.CurrentLevel);
        Assert.Equal(16, ProgressionManager.Instance.HighestCompletedMissionOrder);
        Assert.Null(UnityScreenManagerGame.Instance.GetScreen(EScreen.ResultScreenExperience));
    }

    // The same experience result skipped by a tap, then left by its continue button, gives the team the fight's
    // experience once.
    [Fact]
    public void TheExperienceResultSkippedThenContinuedAddsTheFightsExperienceOnce()
    {
        string[] vLines = File.ReadAllLines(Example("ResultTapToSkip.txt"));
        string vFight = Path.Combine(TEMP, "ExperienceResultFight.txt");
        File.WriteAllLines(vFight, vLines.Skip(1).Take(Array.IndexOf(vLines, "wait ResultScreenExperience 1500")).Concat(new[] { "frames 5" }));
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--save", Example("OnboardingDone.bytes"), "--input", vFight }));
        int vXp = ProgressionManager.Instance.EarnedXP;
        int vFightXp = (int)typeof(ResultScreenExperience).GetField("m_ExperienceToAdd", BindingFlags.NonPublic | BindingFlags.Instance)
            .GetValue(Object.FindObjectOfType<ResultScreenExperience>());

        string vContinue = Path.Combine(TEMP, "ExperienceResultContinue.txt");
        File.WriteAllLines(vContinue, new[] { "tap ResultScreenExperience/Content/m_GlobalClickCatcher", "frames 30",
            "tap ResultScreenExperience/Content/m_SkipButton", "wait WorldMapHUD 1500" });
        Assert.Null(InputScript.Run(vContinue));

        Assert.True(vFightXp > 0);
        Assert.Equal(vXp + vFightXp, ProgressionManager.Instance.EarnedXP);
    }

    // On the gem equip screen, with the red gem picked for the left slot, the info button opens the gem stats
    // popup over it.
    [Fact]
    public void TheGemEquipScreensInfoButtonOpensTheGemStatsPopup()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("GemStats.txt") }));

        Assert.NotNull(Shown<GemStatsPopup>());
        Assert.NotNull(Shown<EquipGemScreen>());
    }

    // The popups the program shows by an EScreen value open from their openers without a throw, each closed by
    // its own button: the crafting screen's studs popup, the TV power reward, the max power level, the shield scan help,
    // the sonar tutorial and the time combo's feedback.
    [Fact]
    public void ThePopupsOpenAndCloseWithoutAThrow()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("WorldMap.txt") }));
        bool vClosed = false;
        Action vClose = () => vClosed = true;

        Action[] vOpeners =
        {
            () => PopupManagerGame.Instance.ShowRobinNeedsPopup(),
            () => PopupManagerGame.Instance.ShowTVPowerRewardPopup(vClose),
            () => UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.PowerMaxLevelPopup, new object[] { vClose }),
            () => UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.ShieldScanHelpPopup),
            () => UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.TutorialSonarPopup),
            () => UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.PowerComboTimeOutcomeFeedback),
        };
        EScreen[] vScreens = { EScreen.RobinNeedsGemsPopup, EScreen.TVPowerRewardPopup, EScreen.PowerMaxLevelPopup, EScreen.ShieldScanHelpPopup, EScreen.TutorialSonarPopup, EScreen.PowerComboTimeOutcomeFeedback };
        for (int i = 0; i < vOpeners.Length; i++)
        {
            vOpeners[i]();
            EngineLoop.Step(10);
            UIScreen vScreen = UnityScreenManagerGame.Instance.GetScreen(vScreens[i]);
            Assert.NotNull(vScreen);
            ButtonIgloo vButton = vScreen.GetComponentInChildren<ButtonIgloo>();
            if (vButton != null)
            {
                vButton.onClick.Invoke();
            }
            else
            {
                UnityScreenManagerGame.Instance.HideWidgetScreen(vScreens[i]);
            }
            EngineLoop.Step(10);
            Assert.Null(UnityScreenManagerGame.Instance.GetScreen(vScreens[i]));
        }
        Assert.True(vClosed);
    }

    // The Fortrex menu's challenge button lists the zones' missions with challenges; mission 16's compass marks it
    // as the mission to head for, and the list's confirm goes back to the world map.
    [Fact]
    public void TheFortrexMenusChallengeListMarksAMissionsCompass()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("ChallengeList.txt") }));

        Assert.Equal(16, ChallengeManager.Instance.ScrollListMissionData.MissionOrder);
        Assert.Equal(EScene.WorldMap, UnityScreenManagerGame.Instance.CurrentLevel);
        Assert.NotNull(UnityScreenManagerGame.Instance.GetScreen(EScreen.WorldMapHUD));

        // A compass whose visual names no atlas of its own takes its sprites in the atlas it already has.
        Compass vCompass = Object.Instantiate(WorldMapManager.Instance.WorldMapHud.m_CompassPrefab);
        vCompass.m_CompassVisualArray = new[] { new Compass.CompassVisual { m_Type = Compass.EType.CHALLENGE, m_ArrowLinkage = "UiCompassChallenge_Ui", m_IconLinkage = "UiIconChallengeBlack_Ui" } };
        vCompass.SetCompassType(Compass.EType.CHALLENGE);
        EngineLoop.Step(5);
        Assert.Equal("UiCompassChallenge_Ui", vCompass.m_Sprite.SpriteName);
        Assert.Equal("UiIconChallengeBlack_Ui", vCompass.m_Icon.SpriteName);
    }

    // The garage's scan button goes to the shield scan (the scan level and its scanner screen).
    [Fact]
    public void TheGaragesScanButtonOpensTheShieldScan()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("GarageScan.txt") }));

        Assert.Equal(EScene.TryPowerMech, UnityScreenManagerGame.Instance.CurrentLevel);
        Assert.NotNull(UnityScreenManagerGame.Instance.GetScreen(EScreen.ShieldScanUI));
    }

    // powersC
    // Every power of EPowerMap, loaded as the combat loader loads an equipped power (its data, sound banks
    // and pool, the last power's pool removed first), is given to the combat HUD's first button in a try-it-now fight the
    // combat loader builds, charged and clicked: its cast runs to its end (or, past MAX_FRAMES, is cancelled as the HUD
    // cancels it) with no exception and no error logged (but the screen manager's complaint about the clickable panel's
    // cameras, which any screen shown in a fight gives). The powers still failing are named here and in the README.
    static readonly string[] s_PowersStillFailing =
    {
        "GLOBE_OF_LIGHT",
    };

    [Fact]
    public void EveryPowerCastFromTheCombatHudRunsWithoutAnError()
    {
        const int MAX_FRAMES = 120, POWERS_PER_FIGHT = 40;
        System.Collections.Generic.List<string> vErrors = new System.Collections.Generic.List<string>();
        Application.LogCallback vOnLog = (aText, aStack, aType) => { if (IsFightError(aText, aType)) vErrors.Add(aText.Split('\n')[0]); };
        System.Collections.Generic.List<string> vFailed = new System.Collections.Generic.List<string>();
        CombatPowerUI vButton = null;
        int vCastInFight = 0;
        Application.logMessageReceived += vOnLog;
        try
        {
            foreach (EPower vPower in Enum.GetValues(typeof(EPower)))
            {
                if (vPower == EPower.NONE || vPower == EPower.EPOWER_COUNT)
                {
                    continue;
                }
                if (s_PowersStillFailing.Contains(vPower.ToString()))
                {
                    continue;
                }
                if (vButton == null || vCastInFight == POWERS_PER_FIGHT)
                {
                    // A new fight every few powers: what the casts leave in the pools and the banks slows the frames down.
                    vButton = BuildTryItNowFight();
                    vCastInFight = 0;
                }
                vCastInFight++;
                vErrors.Clear();
                string vFailure = null;
                try
                {
                    vFailure = CastFromTheHud(vButton, vPower, MAX_FRAMES);
                }
                catch (Exception e)
                {
                    vFailure = (e.InnerException ?? e).GetType().Name + ": " + (e.InnerException ?? e).Message;
                }
                KnightController vKnight = CombatManager.Instance.GetControlledKnight();
                if (vFailure == null && vErrors.Count > 0)
                {
                    vFailure = vErrors[0];
                }
                if (vKnight == null || vKnight.IsDead() || vKnight.GetComponent<Power>() != null || PowerActivationManager.Instance.PowerIsCurrentlyActive
                    || !EnemySpawnManager.Instance.IsFightOngoing || (bool)typeof(CombatPowerUI).GetField("mIsLocked", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(vButton))
                {
                    vButton = null;
                }
                if (vFailure != null)
                {
                    vFailed.Add(vPower + ": " + vFailure);
                }
            }
        }
        finally
        {
            Application.logMessageReceived -= vOnLog;
        }
        Assert.True(vFailed.Count == 0, string.Join("\n", vFailed.ToArray()));
    }

    // A bundle check asked for again while the last one still runs takes its place: the check's result is reported once.
    [Fact]
    public void ABundleCheckAskedForAgainWhileTheLastStillRunsReportsOnce()
    {
        using (BootToSplash("BundleCheckTwice"))
        {
            int vReports = 0;
            AssetBundleManager.Instance.OnAssetBundleCheckDone += (aSuccess, aError) => vReports++;
            AssetBundleManager.Instance.CheckAssetBundleUpdate();
            AssetBundleManager.Instance.CheckAssetBundleUpdate();
            EngineLoop.Step(300);

            Assert.Equal(1, vReports);
        }
    }

    // Centaur Charge, the fight's first cast: its centaur stays on the field, jumping at the goblin, for as long as the power
    // runs.
    [Fact]
    public void TheCentaurOfAFightsFirstCentaurChargeStaysAsLongAsThePowerRuns()
    {
        CombatPowerUI vButton = BuildTryItNowFight();
        float vProgress = 0f, vCentaurSeen = 0f;
        PowerActivationManager.Instance.PowerDecrease += (aPower, aProgress) =>
        {
            vProgress = aProgress;
            vCentaurSeen = Object.FindObjectsOfType<CentaurChargeHorseman>().Any(h => h.gameObject.activeInHierarchy) ? aProgress : vCentaurSeen;
        };

        Assert.Null(CastFromTheHud(vButton, EPower.CENTAUR_CHARGE, 1000));
        Assert.True(vProgress > 5f);
        Assert.Equal(vProgress, vCentaurSeen);
    }

    // Brainfreeze, whose loop sound starts at its unleash, cast from the combat HUD and cancelled two frames later, during
    // the knight's cast: the cancel ends it and no power is left on the knight.
    [Fact]
    public void APowerCancelledDuringItsCastEndsWithoutItsLoopSound()
    {
        CombatPowerUI vButton = BuildTryItNowFight();
        Assert.Null(CastFromTheHud(vButton, EPower.BRAINFREEZE, 2));
        Assert.Null(CombatManager.Instance.GetControlledKnight().GetComponent<Power>());
    }

    // Needle Storm cast from the combat HUD, its goblin killed before the needle rain starts (m_DelayForRain): the
    // storm moves on from the dead goblin with no error, and the power runs to its end.
    [Fact]
    public void ANeedleStormWhoseGoblinDiesBeforeItsRainMovesOnWithoutAnError()
    {
        CombatPowerUI vButton = BuildTryItNowFight();
        System.Collections.Generic.List<string> vErrors = new System.Collections.Generic.List<string>();
        Application.LogCallback vOnLog = (aText, aStack, aType) => { if (IsFightError(aText, aType)) vErrors.Add(aText.Split('\n')[0]); };
        Application.logMessageReceived += vOnLog;
        try
        {
            CoroutineManager.Instance.StartCoroutine(KillTheNeedleStormsGoblin());
            Assert.Null(CastFromTheHud(vButton, EPower.NEEDLE_STORM, 1500));
        }
        finally
        {
            Application.logMessageReceived -= vOnLog;
        }
        Assert.Empty(vErrors);
    }

    /// <summary>
    /// Waits for the needle storm to pick its goblin, then kills it.
    /// </summary>
    static System.Collections.IEnumerator KillTheNeedleStormsGoblin()
    {
        FieldInfo vTarget = typeof(NeedleStormPower).GetField("m_Target", BindingFlags.NonPublic | BindingFlags.Instance);
        NeedleStormPower vPower;
        while ((vPower = Object.FindObjectOfType<NeedleStormPower>()) == null || !(vTarget.GetValue(vPower) is EnemyController))
        {
            yield return null;
        }
        ((CharacterController)vTarget.GetValue(vPower)).GoKO();
    }

    // Goose Bumps, cast from the combat HUD, ends itself once its wave has passed, before its duration: it is deactivated
    // once. Stronghold of Resolution, cancelled as the HUD cancels it, is deactivated once, by the cancel, and its duration is not
    // done after it.
    [Fact]
    public void APowerEndedEarlyOrCancelledIsDeactivatedOnce()
    {
        CombatPowerUI vButton = BuildTryItNowFight();
        int vDeactivated = 0, vDurationDone = 0;
        PowerActivationManager.Instance.PowerDeactivated += aPower => vDeactivated++;
        PowerActivationManager.Instance.PowerDurationDone += aPower => vDurationDone++;
        Assert.Null(CastFromTheHud(vButton, EPower.GOOSE_BUMPS, 900));
        Assert.Equal(1, vDeactivated);

        vDeactivated = vDurationDone = 0;
        Assert.Null(CastFromTheHud(vButton, EPower.STRONGHOLD_OF_RESOLUTION, 60));
        Assert.Equal(1, vDeactivated);
        Assert.Equal(0, vDurationDone);
    }

    // The Sword of Merlok cast from the combat HUD while its linked Max Power is not unlocked (so its max power part,
    // which raises the knight's damage range, does not run): when it ends the knight's damage range is the one he had.
    [Fact]
    public void TheSwordOfMerlokWithoutItsMaxPowerGivesTheKnightHisDamageRangeBack()
    {
        CombatPowerUI vButton = BuildTryItNowFight();
        Assert.False(ProgressionManager.PowerProgressionManager.IsPowerUnlocked(EPower.MAX_POWER));
        KnightController vKnight = CombatManager.Instance.GetControlledKnight();
        int vRange = vKnight.DamageRange;
        Assert.NotEqual(0, vRange);
        Assert.Null(CastFromTheHud(vButton, EPower.THE_SWORD_OF_MERLOK, 120));
        Assert.Equal(vRange, vKnight.DamageRange);
    }

    // Touchdown cast from the combat HUD, the game paused and resumed during its jump delay, before its slow motion:
    // the game goes on at full speed.
    [Fact]
    public void TouchdownPausedAndResumedBeforeItsSlowMotionGoesOnAtFullSpeed()
    {
        CombatPowerUI vButton = BuildTryItNowFight();
        float vResumedScale = -1f;
        CoroutineManager.Instance.StartCoroutine(PauseAndResumeOnceUnleashed(() => vResumedScale = Time.timeScale));
        Assert.Null(CastFromTheHud(vButton, EPower.TOUCHDOWN, 200));
        Assert.Equal(1f, vResumedScale);
    }

    /// <summary>
    /// Once Touchdown is unleashed, the game paused and resumed a frame later as the pause screen does; then aResumed.
    /// </summary>
    static System.Collections.IEnumerator PauseAndResumeOnceUnleashed(Action aResumed)
    {
        FieldInfo vHitData = typeof(TouchdownPower).GetField("m_HitData", BindingFlags.NonPublic | BindingFlags.Instance);
        TouchdownPower vPower;
        while ((vPower = Object.FindObjectOfType<TouchdownPower>()) == null || vHitData.GetValue(vPower) == null)
        {
            yield return null;
        }
        CombatManager.Instance.OnGamePaused();
        yield return null;
        CombatManager.Instance.OnGameResumed();
        aResumed();
    }

    // Pie Guard cast from the combat HUD: its pies that hit the knight go back to their pool at once, and the pool gives them
    // to the guard again; when the power ends every pie is back in its pool, under the pool's object.
    [Fact]
    public void PieGuardsPiesAreAllBackInTheirPoolWhenThePowerEnds()
    {
        CombatPowerUI vButton = BuildTryItNowFight();
        Assert.Null(CastFromTheHud(vButton, EPower.PIE_GUARD, 900));
        BasicPool[] vPools = Object.FindObjectsOfType<BasicPool>();
        PieGuardPie[] vPies = Resources.FindObjectsOfTypeAll<PieGuardPie>().Where(aPie => vPools.Any(aPool => aPool.IsOwner(aPie.gameObject))).ToArray();
        Assert.NotEmpty(vPies);
        Assert.All(vPies, aPie => Assert.NotNull(aPie.transform.parent.GetComponent<BasicPool>()));
    }

    // A Ninja Strike target whose effect has an FX reference, shaken by a hit: the shake trigger is left set for the effect's
    // animator to play at its next update.
    [Fact]
    public void ANinjaStrikeTargetsShakeIsLeftForItsAnimatorToPlay()
    {
        ResetGame();
        GameObject vShake = new GameObject("Shake");
        vShake.AddComponent<Animator>();
        vShake.AddComponent<FXReferenceChild>().m_GameObjectByIdArray = new[] { new FXReferenceChild.GameObjectById { m_Id = 0, m_GameObject = vShake } };
        GameObject vPin = new GameObject("PinFx");
        vPin.SetActive(false);
        NinjaStrikeTarget vTarget = vPin.AddComponent<NinjaStrikeTarget>();
        vTarget.m_FxReference = vPin.AddComponent<FXReference>();
        vTarget.m_FxReference.m_FXRef = vShake;
        vPin.SetActive(true);
        vTarget.OnExitPool();
        vTarget.PlayAnimation();
        Assert.True(vTarget.m_FxReference.GetSpecificChild(0).GetComponent<Animator>().GetBool("shake"));
    }

    // A news image whose texture is 200x100 in a 300x100 rect whose parent is 250 wide: it takes the width its height gives,
    // 200, and fits in its parent.
    [Fact]
    public void ARawImageResizedFromItsTextureKeepsItsAspectWithinItsParent()
    {
        ResetGame();
        RectTransform vParent = new GameObject("Parent", typeof(RectTransform)).GetComponent<RectTransform>();
        vParent.sizeDelta = new Vector2(250f, 100f);
        GameObject vImage = new GameObject("Image", typeof(RectTransform));
        vImage.transform.SetParent(vParent, false);
        vImage.GetComponent<RectTransform>().sizeDelta = new Vector2(300f, 100f);
        vImage.AddComponent<UnityEngine.UI.RawImage>().texture = new Texture2D(200, 100);
        vImage.AddComponent<RawImageResize>().ResizeFromImage();
        Assert.Equal(new Vector2(200f, 100f), vImage.GetComponent<RectTransform>().sizeDelta);
    }

    // Relentless Rust cast from the combat HUD (its zone's floor tinted opaque, as the floor's material is), cancelled once the
    // floor has appeared and before it fades: the zone goes back to its pool with its floor as opaque as it was.
    [Fact]
    public void AZoneCancelledBeforeItsFadeGoesBackToItsPoolWithItsFloorOpaque()
    {
        CombatPowerUI vButton = BuildTryItNowFight();
        Material vFloor = null;
        CoroutineManager.Instance.StartCoroutine(TintTheZoneFloorThenCancel(aFloor => vFloor = aFloor));
        Assert.Null(CastFromTheHud(vButton, EPower.RELENTLESS_RUST, 600));
        Assert.Equal(1f, vFloor.GetColor("_TintColor").a);
    }

    /// <summary>
    /// Once Relentless Rust plays its zone, the zone's floor tinted opaque and given to aFloor; once the power holds the floor,
    /// the power cancelled.
    /// </summary>
    static System.Collections.IEnumerator TintTheZoneFloorThenCancel(Action<Material> aFloor)
    {
        FieldInfo vZone = typeof(RelentlessRustPower).GetField("m_EffectZone", BindingFlags.NonPublic | BindingFlags.Instance);
        FieldInfo vFloorMat = typeof(Power).GetField("m_ZoneFloorMat", BindingFlags.NonPublic | BindingFlags.Instance);
        RelentlessRustPower vPower;
        while ((vPower = Object.FindObjectOfType<RelentlessRustPower>()) == null || vZone.GetValue(vPower) == null)
        {
            yield return null;
        }
        Material vFloor = ((Component)vZone.GetValue(vPower)).GetComponentInChildren<MeshRenderer>().materials[1];
        vFloor.SetColor("_TintColor", Color.white);
        aFloor(vFloor);
        while (vFloorMat.GetValue(vPower) == null)
        {
            yield return null;
        }
        PowerActivationManager.Instance.CancelAllPower();
    }

    // Transformation cast on the goblins, one of them a boss (confused but not turned into a chicken); after the power
    // the boss is killed: it dies back to its pool with no error.
    [Fact]
    public void ABossOnlyConfusedByTransformationDiesAfterThePowerWithNoError()
    {
        CombatPowerUI vButton = BuildTryItNowFight();
        EnemyController vBoss = (EnemyController)CombatManager.Instance.GetEnemyList()[0];
        vBoss.IsBoss = true;
        Assert.Null(CastFromTheHud(vButton, EPower.TRANSFORMATION, 600));
        System.Collections.Generic.List<string> vErrors = new System.Collections.Generic.List<string>();
        Application.LogCallback vOnLog = (aText, aStack, aType) => { if (IsFightError(aText, aType)) vErrors.Add(aText.Split('\n')[0]); };
        Application.logMessageReceived += vOnLog;
        try
        {
            vBoss.ReceiveHit(new HitData(vBoss.MaxHP * 2, CombatManager.Instance.GetControlledKnight()));
            Assert.True(vBoss.IsDead());
            EngineLoop.Step(300);
        }
        finally
        {
            Application.logMessageReceived -= vOnLog;
        }
        Assert.Empty(vErrors);
        Assert.False(vBoss.gameObject.activeInHierarchy);
    }

    // Yeti Sneeze cast from the combat HUD, its goblin moved away once it is unleashed (he walks back to Clay):
    // the first goo ball is sneezed at where the goblin is at the sneeze, not where he stood at the cast.
    [Fact]
    public void YetiSneezeAimsItsGooBallAtWhereItsGoblinIsAtTheSneeze()
    {
        CombatPowerUI vButton = BuildTryItNowFight();
        CharacterController vGoblin = CombatManager.Instance.GetEnemyList()[0];
        float vMiss = -1f;
        CoroutineManager.Instance.StartCoroutine(MoveTheGoblinAndWatchTheFirstSneeze(vGoblin, aMiss => vMiss = aMiss));
        Assert.Null(CastFromTheHud(vButton, EPower.YETI_SNEEZE, 600));
        Assert.InRange(vMiss, 0f, 0.5f);
    }

    /// <summary>
    /// Once Yeti Sneeze is unleashed, its goblin moved 6 units away; at the first sneeze, aMissed gets how far from the goblin
    /// the goo ball's line of flight meets the ground.
    /// </summary>
    static System.Collections.IEnumerator MoveTheGoblinAndWatchTheFirstSneeze(CharacterController aGoblin, Action<float> aMissed)
    {
        FieldInfo vProxy = typeof(YetiSneezePower).GetField("m_Proxy", BindingFlags.NonPublic | BindingFlags.Instance);
        YetiSneezePower vPower;
        while ((vPower = Object.FindObjectOfType<YetiSneezePower>()) == null || vProxy.GetValue(vPower) == null)
        {
            yield return null;
        }
        aGoblin.transform.position += new Vector3(0f, 0f, -6f);
        bool vSneezed = false;
        ((EventProxy)vProxy.GetValue(vPower)).OnAnimationEvent += aName =>
        {
            if (!vSneezed)
            {
                vSneezed = true;
                Transform vBall = Object.FindObjectsOfType<YetiSneezeProjectile>().Single(aBall => aBall.gameObject.activeInHierarchy).transform;
                Vector3 vLanding = vBall.position - vBall.forward * (vBall.position.y / vBall.forward.y);
                aMissed(Vector3.Distance(vLanding, new Vector3(aGoblin.Position.x, 0f, aGoblin.Position.z)));
            }
        };
    }

    /// <summary>
    /// The try-it-now mission's fight built by the combat loader for Clay, run until its goblins fight; their life is raised so
    /// the fight lasts through every power. Gives the combat HUD's first power button.
    /// </summary>
    static CombatPowerUI BuildTryItNowFight()
    {
        ResetGame();
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--save", Example("OnboardingDone.bytes"), "--frames", "1000" }));
        Debug.unityLogger.logEnabled = true;
        MissionData vMission = CombatManager.Instance.m_TryItNowMissionData.target as MissionData;
        Object.Destroy(Camera.main.gameObject);
        CombatTransitionManager.Instance.CurrentMissionData = vMission;
        CombatManager.Instance.AutoSelectKnight(vMission);
        new CombatLoader().Load(CombatTransitionManager.Instance, vMission);
        RunUntil(() => EnemySpawnManager.Instance.IsFightOngoing && CombatManager.Instance.GetEnemyList().Count > 0, 1500);
        foreach (CharacterController vGoblin in CombatManager.Instance.GetEnemyList())
        {
            vGoblin.MaxHP = vGoblin.HP = 1000000;
        }
        return CombatManager.Instance.CombatHUD.PowerHUD.PowerUI[0];
    }

    /// <summary>
    /// The power loaded as CombatLoader.LoadSinglePowers loads it, given to the HUD button (the last power's handlers removed
    /// first, as a new HUD's button has none), charged, clicked and run to its end; what failed, or null.
    /// </summary>
    static string CastFromTheHud(CombatPowerUI aButton, EPower aPower, int aMaxFrames)
    {
        BindingFlags vAny = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        GenericPowerData vData = PowerUtil.GetPowerData(aPower);
        FXManager.Instance.RemoveAllPowerPools();
        CombatLoader vLoader = new CombatLoader();
        typeof(CombatLoader).GetField("m_CombatTransitionManager", vAny).SetValue(vLoader, CombatTransitionManager.Instance);
        typeof(CombatLoader).GetField("mMissionData", vAny).SetValue(vLoader, CombatTransitionManager.Instance.CurrentMissionData);
        typeof(CombatLoader).GetField("mPowersToBeLoaded", vAny).SetValue(vLoader, new System.Collections.Generic.List<EPower> { aPower });
        bool vLoaded = false;
        CoroutineManager.Instance.StartCoroutine(LoadThen((System.Collections.IEnumerator)typeof(CombatLoader).GetMethod("LoadSinglePowers", vAny).Invoke(vLoader, null), () => vLoaded = true));
        RunUntil(() => vLoaded, 600);
        FXManager.Instance.LoadPowerPool();
        RunUntil(() => FXManager.Instance.IsPowerPoolLoaded, 300);
        foreach (EventInfo vEvent in typeof(PowerActivationManager).GetEvents())
        {
            FieldInfo vField = typeof(PowerActivationManager).GetField(vEvent.Name, vAny);
            Delegate vHandlers = (Delegate)vField.GetValue(PowerActivationManager.Instance);
            foreach (Delegate vHandler in vHandlers == null ? new Delegate[0] : vHandlers.GetInvocationList())
            {
                vHandlers = ReferenceEquals(vHandler.Target, aButton) ? Delegate.Remove(vHandlers, vHandler) : vHandlers;
            }
            vField.SetValue(PowerActivationManager.Instance, vHandlers);
        }
        ProgressionManager.PowerProgressionManager.UnlockPower(aPower);
        aButton.SetPower(vData);
        PowerActivationManager.Instance.ChargePower(PowerUtil.GetRechargeRate(vData.SpecificData.RechargeRate, vData.PowerColor) + 1f);
        RunUntil(() => ((StateMachine)typeof(CombatPowerUI).GetField("mStateMachine", vAny).GetValue(aButton)).CurrentState == (int)POWER_UI_STATE.READY, 60);
        KnightController vKnight = CombatManager.Instance.GetControlledKnight();
        aButton.OnPowerClick();
        if (vKnight.GetComponent<Power>() == null)
        {
            return "the HUD's click cast nothing";
        }
        for (int i = 0; i < aMaxFrames && (vKnight.GetComponent<Power>() != null || PowerActivationManager.Instance.PowerIsCurrentlyActive); i++)
        {
            EngineLoop.Step();
        }
        if (vKnight.GetComponent<Power>() != null || PowerActivationManager.Instance.PowerIsCurrentlyActive)
        {
            PowerActivationManager.Instance.CancelAllPower();
        }
        // The status effects it left on the knight and the goblins are ended while its pool is still there; its sound banks are
        // unloaded as the fight's end unloads them.
        vKnight.EndAllStatusEffect();
        foreach (CharacterController vGoblin in CombatManager.Instance.GetEnemyList())
        {
            vGoblin.EndAllStatusEffect();
        }
        EngineLoop.Step(10);
        CombatTransitionManager.Instance.UnloadSoundBank(vData.SpecificData.SoundBankToLoad);
        return null;
    }

    static System.Collections.IEnumerator LoadThen(System.Collections.IEnumerator aRoutine, Action aDone)
    {
        yield return CoroutineManager.Instance.StartCoroutine(aRoutine);
        aDone();
    }

    // combo
    // Every combo category's conjuration, behaviour and outcome run from the mech HUD: MechMission's script up to
    // its fight, then for each category the game's combo cheat loads a combo of its three phases (the last combo stopped, its
    // banks and pools removed), a full charge and the HUD's combo button cast it (the goblins' life raised so the fight lasts);
    // the conjuration and behaviour run to their end, the outcome 50 frames more. No phase throws or logs an error.
    [Fact]
    public void EveryComboCategorysPhasesRunFromTheMechHud()
    {
        string vScript = Path.Combine(TEMP, "G55MechFight.txt");
        File.WriteAllLines(vScript, File.ReadLines(Example("MechMission.txt")).Skip(1).TakeWhile(aLine => !aLine.StartsWith("hold ")));
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--save", Example("MechReady.bytes"), "--input", vScript }));
        MechCombatHUD vHud = Shown<MechCombatHUD>();
        ComboPowerManager vManager = ComboPowerManager.Instance;
        ComboCheatCategorySelector vCheat = new GameObject("ComboCheat").AddComponent<ComboCheatCategorySelector>();
        vCheat.m_ComboCheats = new GameObject("ComboCheats");
        System.Collections.Generic.List<string> vErrors = new System.Collections.Generic.List<string>();
        Application.LogCallback vOnLog = (aText, aStack, aType) =>
        {
            if (IsFightError(aText, aType))
            {
                vErrors.Add(aText + " " + aStack.Split('\n').FirstOrDefault());
            }
        };
        // Frames until aDone, at most aFrames; then aDone is true and nothing was logged as an error.
        Action<Func<bool>, int, string> vStep = (aDone, aFrames, aWhat) =>
        {
            for (int i = 0; i < aFrames && !aDone(); i++)
            {
                EngineLoop.Step();
            }
            Assert.True(aDone() && vErrors.Count == 0, aWhat + ": " + string.Join(" | ", vErrors.ToArray()));
        };
        Application.logMessageReceived += vOnLog;
        try
        {
            foreach (EComboCategory vCategory in Enum.GetValues(typeof(EComboCategory)).Cast<EComboCategory>().Where(aCategory => aCategory != EComboCategory.None))
            {
                vCheat.gameObject.SetActive(true);
                for (int i = 0; i < 3; i++)
                {
                    vCheat.UpdateCategories(vCategory, i);
                }
                vCheat.OnApplyClicked();
                vStep(() => !vCheat.gameObject.activeSelf, 600, vCategory + " loaded");
                foreach (CharacterController vEnemy in CombatManager.Instance.GetEnemyList().Where(aEnemy => aEnemy != null && !aEnemy.IsDead()))
                {
                    vEnemy.MaxHP = vEnemy.HP = 1000000;
                }
                CombatManager.Instance.GetControlledKnight().HP = CombatManager.Instance.GetControlledKnight().MaxHP;
                PowerActivationManager.Instance.ChargePower(vManager.RechargeRateSum + 1f);
                vStep(() => vHud.m_Triangulator.m_IglooButton.interactable, 60, vCategory + " charged");
                vHud.ComboPowerButtonPressed();
                vStep(() => ComboPhase("m_OutcomePhase") != null, 600, vCategory + " outcome");
                vStep(() => vManager.BehaviorRemainingTime <= 0f, 300, vCategory + " behaviour ended");
                int vOutcomeEnd = Time.frameCount + 50;
                vStep(() => Time.frameCount >= vOutcomeEnd, 50, vCategory + " outcome run");
                // Stopped as the next load stops it; the effects it left on the characters are ended (as a knight's KO ends
                // them), its crowd control and the heal pickups it dropped left to run out (at most 600 frames), before the
                // load removes the power pools they play from.
                vManager.StopComboPower(true);
                foreach (CharacterController vCharacter in Object.FindObjectsOfType<CharacterController>())
                {
                    vCharacter.EndAllStatusEffect();
                }
                int vStopEnd = Time.frameCount + 600;
                vStep(() => Time.frameCount >= vStopEnd || !Object.FindObjectsOfType<Poulet>().Any(aPickup => aPickup.gameObject.activeInHierarchy) && !Object.FindObjectsOfType<CharacterController>().Any(aCharacter => aCharacter.IsCrowdControlled()), 600, vCategory + " stopped");
            }
        }
        finally
        {
            Application.logMessageReceived -= vOnLog;
        }
    }

    // The debug console's next and previous buttons go from one debug section to the next and back.
    [Fact]
    public void TheDebugConsolesNextAndPreviousButtonsChangeTheSection()
    {
        Assert.Equal(0, RunWithDebugIni(Example("AppDebug.ini"), "--frames", "1000"));
        DebugUtil.RefreshDebugDisplaySections();
        GameObject vObject = new GameObject("DebugConsole");
        vObject.SetActive(false);
        DebugConsole vConsole = vObject.AddComponent<DebugConsole>();
        vConsole.m_SectionLabel = vObject.AddComponent<UnityEngine.UI.Text>();
        string vFirst = DebugDisplayManager.Instance.GetCurrentSectionName();

        vConsole.OnNextButtonClick();
        Assert.NotEqual(vFirst, vConsole.m_SectionLabel.text);
        vConsole.OnPreviousButtonClick();
        Assert.Equal(vFirst, vConsole.m_SectionLabel.text);
    }

    // General Magmar's vacuum holds Clay: a SetIdle event then keeps him in it, Clay pulled against him sets off his
    // mighty blow, and its end takes him back to idle, with no error.
    [Fact]
    public void GeneralMagmarsVacuumHoldingClayEndsInTheMightyBlowThenIdle()
    {
        System.Collections.Generic.List<string> vErrors = new System.Collections.Generic.List<string>();
        Application.LogCallback vOnLog = (aText, aStack, aType) => { if (IsFightError(aText, aType)) vErrors.Add(aText.Split('\n')[0]); };
        KnightController vKnight = SpawnClayAgainst(EEnemy.GENERAL_MAGMAR);
        ShowCombatHud();
        FXManager.Instance.LoadCombatSpecificPool();
        EngineLoop.Step(100);
        CombatZone vZone = Object.FindObjectOfType<CombatZone>();
        typeof(EnemySpawnManager).GetField("mCurrentCombatZone", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(EnemySpawnManager.Instance, vZone);
        EnemyController vBoss = EnemySpawnManager.Instance.CreateEnemy(EEnemy.GENERAL_MAGMAR, new Vector3(-14f, 0f, 0f));
        EngineLoop.Step(2);
        vKnight.transform.position = vBoss.transform.position + new Vector3(6f, 0f, 0f);
        StateMachineGame vMachine = (StateMachineGame)typeof(CharacterController).GetField("mStateMachine", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(vBoss);
        FieldInfo vVortex = typeof(GeneralMagmar).GetField("m_CurrentVortex", BindingFlags.NonPublic | BindingFlags.Instance);
        bool vBlow = false;
        vMachine.AddState(GeneralMagmar.GENERALMAGMAR_STATE.MIGHTYBLOW, StateMachineGame.TypeActionState.OnEnter, () => vBlow = true);
        Application.logMessageReceived += vOnLog;
        try
        {
            vMachine.SetState(GeneralMagmar.GENERALMAGMAR_STATE.VACCUM);
            for (int i = 0; i < 300 && !((GeneralMagmarVehicle_Vortex)vVortex.GetValue(vBoss)).IsKnightCaught(); i++)
            {
                EngineLoop.Step();
            }
            vBoss.SendMessage("SetIdle");
            for (int i = 0; i < 600 && !(vBlow && vMachine.CompareState(CHARACTER_STATE.IDLE)); i++)
            {
                EngineLoop.Step();
            }
        }
        finally
        {
            Application.logMessageReceived -= vOnLog;
        }
        Assert.Empty(vErrors);
        Assert.True(vBlow);
        Assert.True(vMachine.CompareState(CHARACTER_STATE.IDLE));
    }

    // The Wind combo cast from the mech HUD: its conjuration holds the goblin in the air at its last frame, and when
    // it ends it lets him fall: his body is not left frozen (kinematic) in the air.
    [Fact]
    public void TheWindConjurationLetsTheGoblinItHoldsFallWhenItEnds()
    {
        string vScript = Path.Combine(TEMP, "WindMechFight.txt");
        File.WriteAllLines(vScript, File.ReadLines(Example("MechMission.txt")).Skip(1).TakeWhile(aLine => !aLine.StartsWith("hold ")));
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--save", Example("MechReady.bytes"), "--input", vScript }));
        ComboCheatCategorySelector vCheat = new GameObject("ComboCheat").AddComponent<ComboCheatCategorySelector>();
        vCheat.m_ComboCheats = new GameObject("ComboCheats");
        for (int i = 0; i < 3; i++)
        {
            vCheat.UpdateCategories(EComboCategory.Wind, i);
        }
        vCheat.OnApplyClicked();
        RunUntil(() => !vCheat.gameObject.activeSelf, 600);
        CharacterController vGoblin = CombatManager.Instance.GetEnemyList()[0];
        vGoblin.MaxHP = 1000000;
        vGoblin.HP = vGoblin.MaxHP;
        MechCombatHUD vHud = Shown<MechCombatHUD>();
        PowerActivationManager.Instance.ChargePower(ComboPowerManager.Instance.RechargeRateSum + 1f);
        RunUntil(() => vHud.m_Triangulator.m_IglooButton.interactable, 60);
        vHud.ComboPowerButtonPressed();
        Func<bool> vConjuring = () => Object.FindObjectsOfType<WindConjuration>().Any(aPhase => aPhase.gameObject.activeInHierarchy);
        RunUntil(vConjuring, 600);
        RunUntil(() => !vConjuring(), 300);
        EngineLoop.Step(10);
        Assert.False(vGoblin.IsDead());
        Assert.False(vGoblin.GetComponent<Rigidbody>().isKinematic);
    }

    // s6-onboard
    // From the save the Onboarding example ends in (ShowArrowOnMission_1_3), mission 1_3 (the mission of order 2, three
    // combat zones) is driven to from the map and fought: its zones' fights find Aaron, Axl and Lance, to the result screen; back
    // on the map Merlok's third power dialog, the arrowed Fortrex menu button and its arrowed power collection button; the save's
    // Rushing Strike unlock shows first, and the collection opened again gives the third power.
    [Fact]
    public void TheOnboardingsMissionOneThreeFindsAaronAxlAndLanceThenTheCollectionGivesTheThirdPower()
    {
        Assert.Equal(0, RunWithDebugIni(Example("OnboardingLog.ini"), "--input", Example("Onboarding1_3.txt")));
        Assert.True(ProgressionManager.Instance.IsMissionCompleted(2));
        Assert.Equal(EScene.PowerCollection, UnityScreenManagerGame.Instance.CurrentLevel);
        Assert.True(ProgressionManager.PowerProgressionManager.IsPowerUnlocked(EPower.POISON_BURST));
        Assert.Equal(EOnboardingStep.ShowArrowOnMission_1_4, OnboardingManager.Instance.CurrentOnboardingStep);
    }

    // From the save Onboarding1_3 ends in (ShowArrowOnMission_1_4), mission 1_4 (order 3) is won, which completes
    // PlayJestroIntro, then mission 2_1 (order 4), whose fight takes Macy beside Clay (CutSceneKnightsUnite) and whose win
    // completes that step: the save is at ShowArrowOnMission_2_2.
    [Fact]
    public void TheOnboardingsMissionsOneFourAndTwoOneAreWonToTheArrowOnMissionTwoTwo()
    {
        Assert.Equal(0, RunWithDebugIni(Example("OnboardingLog.ini"), "--input", Example("Onboarding1_4.txt")));
        Assert.True(ProgressionManager.Instance.IsMissionCompleted(3));
        Assert.True(ProgressionManager.Instance.IsMissionCompleted(4));
        Assert.Contains(EKnightType.Macy, ProgressionManager.Instance.GetParty());
        Assert.Equal(EOnboardingStep.ShowArrowOnMission_2_2, OnboardingManager.Instance.CurrentOnboardingStep);
    }

    // From the save Onboarding1_4 ends in (ShowArrowOnMission_2_2), mission 2_2 (order 5, a mech mission) plays the battle
    // suit cutscene, after which the mission's flow starts the mech fight at once (ExplainDash: ClayMech and Clay, no scan); the
    // fight's intro completes ExplainDash and shows the dash tutorial popup (the step WinMission_2_2); the goblin knocks the mech
    // out, Clay fights on, the repaired mech is entered again and the fight ends on its chest, whose onboarding blueprints (two
    // of the silver mech table's first, the ClayMech weapon's) are won; the win completes WinMission_2_2 and the experience
    // result goes on to the blueprint result, whose world map button (its mech upgrade button hidden while the step is
    // PopupMechUpgrade) goes back to the map.
    [Fact]
    public void TheOnboardingsMissionTwoTwoGoesFromTheBattleSuitCutsceneThroughTheMechFightsChestAndBlueprintResultBackToTheMap()
    {
        Assert.Equal(0, RunWithDebugIni(Example("OnboardingLog.ini"), "--input", Example("Onboarding2_2.txt")));
        Assert.Equal(5, CombatManager.Instance.MissionData.MissionOrder);
        Assert.Contains(EKnightType.ClayMech, ProgressionManager.Instance.GetParty());
        Assert.True(ProgressionManager.Instance.IsMissionCompleted(5));
        Assert.Equal(EOnboardingStep.PopupMechUpgrade, OnboardingManager.Instance.CurrentOnboardingStep);
        Assert.Equal(2, LootManager.Instance.WonBlueprints.Count(b => b.m_Knight == EKnightType.ClayMech));
        Assert.Equal(EScene.WorldMap, UnityScreenManagerGame.Instance.CurrentLevel);
    }

    // s6-screensA
    // A mech mission won that drops a blueprint: mission 21 won by play (taps, the dash's swipes and the
    // combo button; the mech's drag stops it after a dash), the chest of its last fight (the third of the rarity cycle, a silver one) drops a
    // ClayMech weapon blueprint, the tenth its upgrade needs, so the blueprint result offers the mech upgrade, whose button
    // goes to the mech upgrade room with the ClayMech selected.
    [Fact]
    public void AMechWinsBlueprintResultGoesToTheMechUpgradeRoom()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("MechBlueprintResult.txt") }));

        Assert.Equal(EScene.MechUpgradeRoom, UnityScreenManagerGame.Instance.CurrentLevel);
        Assert.NotNull(UnityScreenManagerGame.Instance.GetScreen(EScreen.MechUpgradeScreen));
        Assert.Equal(EKnightType.ClayMech, ProgressionManager.Instance.m_SelectedKnightType);
        Assert.Equal(10, InventoryManager.Instance.GetBlueprintCountForKnightEquipmentSlot(EKnightType.ClayMech, EBlueprintEquipmentSlotType.Weapon));
    }

    // In a mech mission's pre-combat (the scan level's flow) the weakness evaluation screen's gem button opens
    // the gem equip screen that flow loaded and keeps hidden, over the weakness screen.
    [Fact]
    public void TheWeaknessScreensGemButtonOpensTheGemEquipScreen()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("WeaknessScreens.txt") }));

        Assert.NotNull(Shown<EquipGemScreen>());
        Assert.NotNull(Shown<WeaknessEvaluationScreen>());
    }

    // s8-mechup
    // From the save Onboarding2_2 ends in (PopupMechUpgrade), the map shows the mech upgrade teaser, whose close arrows the
    // Fortrex menu button; the menu's arrowed mech upgrade button goes to the mech upgrade room, where Merlok's memory bits and
    // blueprints pay the arrowed ClayMech weapon's upgrade, which completes UpgradeLvl01-05 (ShowArrowOnMission_2_3, saved); the
    // arrowed back button goes back to the map.
    [Fact]
    public void TheOnboardingsMechUpgradeTeaserLeadsThroughTheFortrexMenuToTheClayMechWeaponUpgradeAndBackToTheMap()
    {
        Assert.Equal(0, RunWithDebugIni(Example("OnboardingLog.ini"), "--input", Example("OnboardingMechUpgrade.txt")));
        Assert.Equal(2, ProgressionManager.Instance.EquipmentProgression.GetKnightProgression(EKnightType.ClayMech).ProgressionByEquipmentSlot[(int)EBlueprintEquipmentSlotType.Weapon].Level);
        Assert.Equal(EOnboardingStep.ShowArrowOnMission_2_3, OnboardingManager.Instance.CurrentOnboardingStep);
        Assert.Equal(EScene.WorldMap, UnityScreenManagerGame.Instance.CurrentLevel);
    }

    // s8-sonar
    // From the save at PopupMacyMechUnlock (the missions up to order 9 won), the map's HUD shows Macy's mech unlock popup,
    // whose close unlocks the MacyMech (the step ExplainSonar); leaving mission 9's confirm then locks the map and opens the
    // sonar tutorial, and a double tap on the Fortrex sends the sonar's pulse, which completes it (WinMission_2_8); the missions
    // of order 10 to 13 are won (11 completes WinMission_2_8, 13 WinMission_2_10) and back on the map Aaron's mech unlock popup's
    // close unlocks the AaronMech: the step WinMission_2_11.
    [Fact]
    public void TheOnboardingsSonarAndMacysAndAaronsMechUnlocksLeadToWinMissionTwoEleven()
    {
        Assert.Equal(0, RunWithDebugIni(Example("OnboardingLog.ini"), "--input", Example("Onboarding2_7.txt")));
        Assert.True(ProgressionManager.Instance.IsKnightTypeUnlocked(EKnightType.MacyMech));
        Assert.True(ProgressionManager.Instance.IsKnightTypeUnlocked(EKnightType.AaronMech));
        Assert.True(ProgressionManager.Instance.m_SonarDailyTutoShown);
        Assert.True(ProgressionManager.Instance.IsMissionCompleted(13));
        Assert.Equal(EOnboardingStep.WinMission_2_11, OnboardingManager.Instance.CurrentOnboardingStep);
        Assert.Equal(EScene.WorldMap, UnityScreenManagerGame.Instance.CurrentLevel);
    }

    // s8-quest
    // From the save at PopupQuest (missions 5 to 7 won), the map shows the quest intro popup and the arrow on its quest
    // button; the quest menu holds the close button until the collect quest the onboarding's three powers completed is claimed
    // (WinMission_2_5), and its close gives the TV power reward (the four forbidden powers); mission 2_5 (order 8) is won, back on
    // the map the Fortrex stands at it and its confirm shows the challenge popup, whose close unlocks the challenges
    // (WinMission_2_6); mission 2_6 (order 9) is won: the save is at PopupMacyMechUnlock.
    [Fact]
    public void TheOnboardingsQuestIsClaimedThenMissionTwoFiveChallengePopupAndMissionTwoSixAreWonToMacysMechUnlock()
    {
        Assert.Equal(0, RunWithDebugIni(Example("OnboardingLog.ini"), "--input", Example("Onboarding2_5.txt")));
        Assert.True(QuestManager.Instance.m_PowerQuestData[0].m_IsOwned);
        Assert.True(ProgressionManager.PowerProgressionManager.IsPowerUnlocked(EPower.RAVAGING_ROT));
        Assert.True(ProgressionManager.Instance.IsMissionCompleted(8));
        Assert.True(ProgressionManager.Instance.IsMissionCompleted(9));
        Assert.True(OnboardingManager.Instance.IsChallengeActive);
        Assert.Equal(EOnboardingStep.PopupMacyMechUnlock, OnboardingManager.Instance.CurrentOnboardingStep);
    }

    // s8-m23
    // From the save the mech upgrade ends in (ShowArrowOnMission_2_3), mission 2_3 (order 6, a mech mission) goes through
    // its scan's saved combo and is won (WinMission_2_3); mission 2_4 (order 7) is the first forbidden power mission
    // (MECH_FORBIDDEN, Ravaging Rot): before its fight the weakness screen's arrowed forbidden power button opens the forbidden
    // power's elements (ShowArrowOpenPowerElements), the forbidden intro plays, and its win completes WinMission_2_4: back on
    // the map the step is PopupQuest (saved).
    [Fact]
    public void TheOnboardingsMissionsTwoThreeAndTwoFourAreWonThroughTheForbiddenPowersElementsToThePopupQuest()
    {
        Assert.Equal(0, RunWithDebugIni(Example("OnboardingLog.ini"), "--input", Example("Onboarding2_3.txt")));
        Assert.True(ProgressionManager.Instance.IsMissionCompleted(6));
        Assert.True(ProgressionManager.Instance.IsMissionCompleted(7));
        Assert.Equal(EBattleType.MECH_FORBIDDEN, CombatManager.Instance.MissionData.BattleType);
        Assert.Equal(EOnboardingStep.PopupQuest, OnboardingManager.Instance.CurrentOnboardingStep);
        Assert.Equal(EScene.WorldMap, UnityScreenManagerGame.Instance.CurrentLevel);
    }

    // s8-shop
    // From the save segment D ends in (WinMission_2_11), mission 2_11 (order 14) is won (the step PopupShop, saved); back on
    // the map the HUD opens the world minimap, whose arrowed Aurumville zoom completes PopupShop; mission 3_1 (order 15) is won
    // (PopupLanceMechUnlock, saved), back on the map Lance's mech unlock popup's close unlocks the LanceMech (ExplainDashGPI,
    // saved), then missions 16 and 17 are won.
    [Fact]
    public void TheOnboardingsEndGoesThroughTheShopMinimapAndLancesMechUnlockToExplainDashGPI()
    {
        Assert.Equal(0, RunWithDebugIni(Example("OnboardingLog.ini"), "--input", Example("Onboarding2_11.txt")));
        Assert.True(new[] { 14, 15, 16, 17 }.All(m => ProgressionManager.Instance.IsMissionCompleted(m)));
        Assert.True(OnboardingManager.Instance.IsShopUnlocked);
        Assert.True(ProgressionManager.Instance.IsKnightTypeUnlocked(EKnightType.LanceMech));
        Assert.Equal(EOnboardingStep.ExplainDashGPI, OnboardingManager.Instance.CurrentOnboardingStep);
        Assert.Equal(EScene.WorldMap, UnityScreenManagerGame.Instance.CurrentLevel);
    }

    // From the save Onboarding2_11 ends in (ExplainDashGPI), mission 18's first zone is won, the way to its second zone
    // crosses the ExplainDashGPICollider (the charge attack tutorial) and the second zone's reach finishes the onboarding
    // (OnboadingFinished, saved), whatever the fight's end: there the very hard goblins KO the team, back to the map.
    [Fact]
    public void TheOnboardingsDashGPIOnMissionEighteensWayToItsSecondZoneFinishesTheOnboarding()
    {
        Assert.Equal(0, RunWithDebugIni(Example("OnboardingLog.ini"), "--input", Example("OnboardingDashGPI.txt")));
        Assert.Equal(18, CombatManager.Instance.MissionData.MissionOrder);
        Assert.Equal(EOnboardingStep.OnboadingFinished, OnboardingManager.Instance.CurrentOnboardingStep);
        Assert.False(OnboardingManager.Instance.IsOnboardingActive);
        Assert.Equal(EScene.WorldMap, UnityScreenManagerGame.Instance.CurrentLevel);
    }

    // From a save with the Staff of Merlok scanned (MerlokStaff.bytes), Battle Cry's scan opens the power
    // collection on the Staff's page of the Merlok tab, whose link animation counts Battle Cry's bonus and opens the stat
    // popup; a colour tab, then the Merlok tab again: a tap on its linked Stronghold of Resolution shows the Staff's bonus count,
    // and its info button opens the popup again.
    [Fact]
    public void TheMerlokTabShowsAMerlokPowerWhoseLinkedUnlockAndInfoButtonOpenItsStatPopup()
    {
        string vOldMarker = Environment.GetEnvironmentVariable("VUFORIA_CONTOUR_MARKER");
        Environment.SetEnvironmentVariable("VUFORIA_CONTOUR_MARKER", "307");
        try
        {
            Assert.Equal(0, Program.Main(new[] { "--fresh", "--save", Example("MerlokStaff.bytes"), "--input", Example("MerlokPower.txt") }));
            MerlockPowerDisplay vDisplay = Object.FindObjectOfType<MerlockPowerDisplay>();
            Assert.Equal(EPower.THE_STAFF_OF_MERLOK, vDisplay.m_CentralPowerIconParent.GetComponentInChildren<PowerIconCollection>().Power);
            Assert.Equal("2/5", vDisplay.m_BonusLabel.text);
            Assert.Equal("+2", vDisplay.m_StatBonusLabel.text);
            Assert.NotNull(Object.FindObjectOfType<PopupMerlokBonusStats>());
        }
        finally
        {
            Environment.SetEnvironmentVariable("VUFORIA_CONTOUR_MARKER", vOldMarker);
        }
    }

    // The quest menu's collect quest shows its powers in the card's slots; a tap on one shows its name in the
    // tooltip, which leaves by itself after its time.
    [Fact]
    public void ACollectQuestsPowerSlotShowsItsTooltip()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("QuestTooltip.txt") }));
        ToolTip vTip = Object.FindObjectOfType<ToolTip>();
        Assert.Equal(LocalizationManager.GetTermTranslation(EPowerMap.GetPowerData(EPower.STRONGHOLD_OF_RESOLUTION).m_PowerNameLocID.m_TextID), vTip.m_Text.text);
        EngineLoop.Step(250);
        Assert.Null(Object.FindObjectOfType<ToolTip>());
    }

    // A tap on a locked power (Ice Dragon) shows the info panel's power hunt panel, whose button plays its video.
    [Fact]
    public void ALockedPowersHuntPanelShowsAndItsButtonPlaysTheVideo()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("PowerHunt.txt") }));
        Assert.True(Object.FindObjectOfType<PowerHuntPanel>().gameObject.activeInHierarchy);
        Assert.True(VideoPlaybackManager.Instance.IsPlaying);
    }

    // The cheat screen's system panel turns the frame rate and memory sampling on (the FPS overlay shows
    // both), lets cutscenes be skipped and deletes the save.
    [Fact]
    public void TheSystemCheatPanelsTogglesSampleTheProfilers()
    {
        Assert.Equal(0, RunWithDebugIni(Example("AppDebug.ini"), "--input", Example("CheatProfilers.txt")));
        string vText = Object.FindObjectOfType<FrameCounterOverlay>().m_FpsText.text;
        Assert.Contains("FPS: Avr:", vText);
        Assert.Contains("Curr Mem:", vText);
        Assert.True(CheatManagerNex.Instance.m_CanSkipCustscene);
        Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "Resources/Configs/GuestData.bytes")));
    }

    // The Player's process exits by itself once its script is done, though the scan it ends in still runs its
    // QR code reader (no marker found).
    [Fact]
    public void ThePlayerExitsAfterAScriptEndingInTheScan()
    {
        System.Diagnostics.ProcessStartInfo vStart = new System.Diagnostics.ProcessStartInfo("mono", "Player.exe --fresh --input \"" + Example("ShieldScan.txt") + "\"")
        {
            WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
            UseShellExecute = false,
            RedirectStandardOutput = true
        };
        vStart.EnvironmentVariables["UNITY_PERSISTENT_DATA_PATH"] = Path.Combine(TEMP, "exit");
        vStart.EnvironmentVariables.Remove("VUFORIA_CONTOUR_MARKER");
        System.Text.StringBuilder vLog = new System.Text.StringBuilder();
        using (System.Diagnostics.Process vPlayer = new System.Diagnostics.Process { StartInfo = vStart })
        {
            vPlayer.OutputDataReceived += (o, e) => { lock (vLog) { vLog.AppendLine(e.Data); } };
            vPlayer.Start();
            vPlayer.BeginOutputReadLine();
            bool vExited = vPlayer.WaitForExit(300000);
            if (!vExited)
            {
                vPlayer.Kill();
            }
            vPlayer.WaitForExit();
            Assert.Contains("Player: the input script is done.", vLog.ToString());
            Assert.True(vExited);
        }
    }

    // A first launch's boot caches its video (NexoKnights_2018) under the preloader: the bar shows the video's share of the
    // loading, from 0.3 at its start to 0.95 once it is downloaded, below full; the calibration after it fills the bar's
    // last share, from 0.95.
    [Fact]
    public void TheFirstBootsVideoDownloadFillsThePreloaderBarFromItsShareBelowFull()
    {
        using (StartServers())
        {
            ResetGame();
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(TEMP, "Part021Video"));
            Program.LoadBootScene();
            System.Collections.Generic.List<float> vFills = new System.Collections.Generic.List<float>();
            System.Collections.Generic.List<float> vCalibrationFills = new System.Collections.Generic.List<float>();
            for (int i = 0; i < 1000 && !(ApplicationManager.IsInstantiated && ApplicationManager.Instance.m_GameLaunched); i++)
            {
                EngineLoop.Step();
                PreloaderScreen vPreloader = Shown<PreloaderScreen>();
                if (vPreloader != null && vPreloader.m_LoadingBarText.text == VideoCachingManager.Instance.m_PreloadingVideoText.Text)
                {
                    vFills.Add(vPreloader.m_LoadingBar.fillAmount);
                }
                else if (vPreloader != null && vFills.Count > 0)
                {
                    vCalibrationFills.Add(vPreloader.m_LoadingBar.fillAmount);
                }
            }
            Assert.Contains(0.3f, vFills);
            Assert.Equal(0.95, vFills.Last(), 3);
            Assert.InRange(vCalibrationFills.Last(), 0.95f, 0.99f);
        }
    }

    // WorldMap.txt's Play goes to the world map through the loading screen: its analytics event reports the seconds it
    // lasted.
    [Fact]
    public void TheLoadingScreensAnalyticsEventReportsItsDurationInSeconds()
    {
        string vLog = PlayerLog("--fresh", "--input", Example("WorldMap.txt"));
        Assert.Contains("Duration (sec): 1}", vLog);
    }

    // ChallengeMission.txt's challenge won, back on the map the won challenge button's feedback clip
    // (ChallengeFeedbackCallback) gives the confirm's buttons and the Fortrex back: the Fortrex drives away to mission 18
    // and back, and the confirm's next challenge (the first not done) is fought at once from its fight button.
    [Fact]
    public void AfterAChallengeWonTheConfirmsFeedbackGivesTheMapBackAndTheNextChallengeIsFought()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("ChallengeNext.txt") }));

        Assert.True(ChallengeManager.Instance.IsChallengeDoneForMission(ChallengeManager.Instance.GetCurrentMission(), 1));
        Assert.Equal(EChallenge.KNIGHT_IS_SLOWER, ChallengeManager.Instance.CurrentChallengeId);
        Assert.Equal(16, CombatManager.Instance.MissionData.MissionOrder);
    }

    // From a save with four of mission 16's five challenges done, the last is won; back on the map the
    // button's feedback starts the confirm's AllChallengeDone clip, whose end event shows the challenge reward popup; its
    // confirm gives the map back (the Fortrex drives to mission 18) and the save keeps the completion reward.
    [Fact]
    public void AMissionsLastChallengeWonShowsTheCompletionRewardPopupWhoseConfirmGivesTheMapBack()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("ChallengeReward.txt") }));

        Assert.True(ChallengeManager.Instance.HasRewardCompletionDoneFor(0));
        Assert.Equal(1, new[] { EChallengeRarity.BRONZE, EChallengeRarity.SILVER, EChallengeRarity.GOLD }.Sum(r => InventoryManager.Challenge.GetStudsQuantity(r)));
        Assert.True(WorldMapManager.Instance.m_Fortrex.transform.position.x < -10f);
        Assert.Contains("\"m_ChallengeRewardCompletionSaveList\":[true]", File.ReadAllText(Path.Combine(Application.persistentDataPath, "Resources/Configs/GuestData.bytes")));
    }

    // The Fortrex's double tap sends the sonar's pulse; its growing sphere (a kinematic body, as a
    // trigger between two colliders needs) meets the day's stud and reveals it (the stud, its colour on its material, its
    // hologram, the ping back), and the Fortrex driven over it collects it.
    [Fact]
    public void TheSonarsPulseRevealsTheDaysStudAndTheFortrexDrivenOverItCollectsIt()
    {
        string[] vLines = File.ReadAllLines(Example("SonarStud.txt"));
        int vDrive = Array.IndexOf(vLines, "tap Mission_18");
        string vPulse = Path.Combine(TEMP, "SonarPulse.txt");
        File.WriteAllLines(vPulse, vLines.Skip(1).Take(vDrive - 1));
        string vLog = PlayerLog("--fresh", "--save", Example("OnboardingDone.bytes"), "--input", vPulse);
        Assert.DoesNotContain("Exception", vLog);
        Assert.Contains("SonarPingBack_SFX", vLog);
        SonarCollectible vStud = Object.FindObjectOfType<SonarCollectible>();
        Assert.True(vStud.m_Stud.gameObject.activeSelf);
        Assert.True(vStud.m_FXHolowgram.activeSelf);
        Assert.Equal(WorldMapManager.Instance.SonarManager.GetStudColor(), vStud.m_Stud.material.GetColor("_EmissionColor2"));

        string vDriveScript = Path.Combine(TEMP, "SonarDrive.txt");
        File.WriteAllLines(vDriveScript, vLines.Skip(vDrive));
        Assert.Null(InputScript.Run(vDriveScript));

        Assert.Equal(1, ProgressionManager.Instance.m_StudSpawned);
        Assert.Equal(1, new[] { EChallengeRarity.BRONZE, EChallengeRarity.SILVER, EChallengeRarity.GOLD }.Sum(r => InventoryManager.Challenge.GetStudsQuantity(r))
            + new[] { EPowerColor.RED, EPowerColor.GREEN, EPowerColor.BLUE, EPowerColor.WHITE, EPowerColor.YELLOW }.Sum(c => InventoryManager.Challenge.GetStudsQuantity(c)));
    }

    // With three zones unlocked a waypoint near the Fortrex opens its prompt (SpawnConfirm), whose spawn button
    // opens the teleport minimap; its Aurumville waypoint teleports the Fortrex there (the zone's load through ZoneMapManager's
    // streamed zone, the map pool's teleport effects) and gives it back its controls.
    [Fact]
    public void AWaypointsPromptTeleportsTheFortrexThroughTheTeleportMinimap()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("Teleport.txt") }));

        Vector3 vPosition = WorldMapManager.Instance.m_Fortrex.transform.position;
        Assert.Equal(-100f, vPosition.x, 1);
        Assert.Equal(-60f, vPosition.z, 1);
        Assert.Equal(EZone.Aurumville, WorldMapManager.Instance.m_FortrexZone);
        Assert.False(WorldMapManager.Instance.IsFastTravelling);
        Assert.True(WorldMapManager.Instance.IsFortrexEnabled());
    }

    // Wasteland's boss mission 26 (its level's two GeneralGargPillars), a forbidden mech fight of General
    // Garg's: his forbidden power, dive and stone drop, his army general's goblin on a pillar and his rest there, whose pillar the
    // mech's shockwave breaks under him (his fall to his next phase; he is untouchable otherwise), twice, then his close combat
    // until taps kill him; the chest and the result screens back to the map, the mission won.
    [Fact]
    public void GeneralGargsMissionIsFoughtThroughHisPillarsToHisChest()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("FightGeneralGarg.txt") }));

        Assert.Equal(EScene.WorldMap, UnityScreenManagerGame.Instance.CurrentLevel);
        Assert.Equal(EEnemy.GENERAL_GARG, CombatTransitionManager.Instance.CurrentMissionData.MinibossEnemyType);
        Assert.True(ProgressionManager.Instance.IsMissionCompleted(26));
    }

    // Aurumville's boss mission 24 on the Jestro vehicle's level (its tagged spawn, platform, jack in the
    // box and secret shaft points): Sparkk's triple swing (the clip's SpawnSparkkAttack events) hurts the knight, Sparkk's charge
    // runs from its body beside his rig to his walk back (its sea dragon trail's wave and Jestro's call back), taps take the
    // vehicle through its phases (Jestro's mightiness from the second), to its death, the chest and the win back to the map.
    [Fact]
    public void TheJestroVehiclesMissionIsFoughtThroughItsPhasesToItsChest()
    {
        string vLog = PlayerLog("--fresh", "--input", Example("FightJestroVehicle.txt"));
        Assert.Contains("JestroVehicle_SparkksWave_SFX", vLog);
        Assert.Contains("JestroVehicle_CallBack_SFX", vLog);

        Assert.Equal(EScene.WorldMap, UnityScreenManagerGame.Instance.CurrentLevel);
        Assert.Equal(EEnemy.JESTRO_VEHICLE, CombatTransitionManager.Instance.CurrentMissionData.m_CombatZoneConfigList[0].m_InitialEnemyList[0]);
        Assert.True(ProgressionManager.Instance.IsMissionCompleted(24));
    }

    // The levels' fence: mission 19's Jestro, taken to his third phase by two taps, throws his life leech at
    // Clay, whose knockback slides him on the floor the level's fence builds, slowed by its ground material's friction, and
    // he stays on the level, inside the fence's walls.
    [Fact]
    public void AKnightKnockedBackInAFightStopsOnTheLevel()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("KnockedBack.txt") }));

        KnightController vKnight = CombatManager.Instance.GetControlledKnight();
        Vector3 vPosition = vKnight.transform.position;
        Assert.Equal(2, CombatManager.Instance.CurrentBossPhase);
        Assert.InRange(vPosition.y, -0.5f, 0.5f);
        Assert.InRange(vPosition.x, -120f, 120f);
        Assert.InRange(vPosition.z, -7.5f, 7.5f);
        Assert.NotNull(CombatManager.Instance.m_WallCollider);
    }

    // gauntlet bosses
    // The gauntlet's boss 5 (Gauntlet_5, Lavaria) fought from the popup: the cheats beat bosses 0 to 4, the
    // popup's confirm shows her on the pre-combat weakness screen (her preview walks in with no knight to target) and the
    // fight is won: her time is saved, posted to the leaderboard stand-in, and the gauntlet goes on to boss 6.
    [Fact]
    public void TheGauntletsBossFiveLavariaIsFoughtFromThePopupToHerWinAndTime()
    {
        Assert.Equal(0, RunWithDebugIni(Example("AppDebug.ini"), "--input", Example("GauntletBoss5.txt")));
        AssertGauntletBossWonAndPosted(5);
    }

    // The gauntlet's boss 4 (Gauntlet_4, Reex) fought from the popup: with no forbidden intro in the
    // gauntlet, Reex plays his entrance as the fight starts, which brings his brother Roog; Roog escapes off the level through
    // its fence and falls back on Clay (his death from above), then swims; the brothers fought down, the gold chest taken, the
    // win's time is saved and posted, and the gauntlet goes on to boss 5.
    [Fact]
    public void TheGauntletsBossFourReexFightsBesideRoogFromThePopupToTheirWinAndTime()
    {
        DropDebugIni();
        string vLog = PlayerLog("--fresh", "--ini", Example("AppDebug.ini"), "--input", Example("GauntletBoss4.txt"));
        Assert.Contains("Roog_Spawning_SFX", vLog);
        Assert.Contains("Roog_DeathFromAbove_SFX", vLog);
        Assert.Contains("Roog_EarthSwimLoop_SFX", vLog);
        Assert.Contains("Roog_Death_SFX", vLog);
        AssertGauntletBossWonAndPosted(4);
    }

    /// <summary>
    /// The gauntlet's boss aBoss, the current one, was won: the gauntlet is on to the next boss, the fight's own time (not the
    /// cheat's 123000) is saved, and it is the last time posted to the leaderboard stand-in.
    /// </summary>
    static void AssertGauntletBossWonAndPosted(int aBoss)
    {
        BossProgressionManager vGauntlet = ProgressionManager.Instance.BossProgressionManager;
        Assert.Equal(aBoss + 1, vGauntlet.GauntletState);
        Assert.InRange(vGauntlet.m_GauntletTimes[aBoss], 1, 122999);
        Assert.EndsWith("\"" + vGauntlet.m_GauntletTimes[aBoss] + "\"]}", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GameServersSaves", LegoIdManager.Instance.Token, "times.json")));
    }

    // The gauntlet's other bosses each fought from the popup's confirm as the current boss (Jestro, Rogul, Ruina
    // (her storm gravellers cleared by Stronghold of Resolution), General Magmar; the cheat beats bosses 0, 4 and 5): each win
    // saves its own time (Rogul's too, now a boss in his data). Then boss 7, the Beastmaster (the cheats beat bosses 0 to 6): his
    // flee stops against the combat camera's side colliders, on screen, where taps reach him; his win's time is saved and posted.
    [Fact]
    public void TheGauntletsOtherBossesAreEachFoughtFromThePopupToAWinThatSavesItsTime()
    {
        Assert.Equal(0, RunWithDebugIni(Example("AppDebug.ini"), "--input", Example("GauntletBosses.txt")));
        BossProgressionManager vGauntlet = ProgressionManager.Instance.BossProgressionManager;
        Assert.Equal(7, vGauntlet.GauntletState);
        Assert.All(new[] { 1, 2, 3, 6 }, i => Assert.InRange(vGauntlet.m_GauntletTimes[i], 1, 122999));
        Assert.All(new[] { 0, 4, 5 }, i => Assert.Equal(123000, vGauntlet.m_GauntletTimes[i]));
        ResetGame();

        Assert.Equal(0, RunWithDebugIni(Example("AppDebug.ini"), "--input", Example("GauntletBoss7.txt")));
        AssertGauntletBossWonAndPosted(7);
    }

    // The gauntlet's boss 4 fight up to Reex's entrance, which brings Roog: Roog blocking (as Reex's clothesline has him do),
    // Clay's plain hit (its element list empty) is blocked and sent back at Clay; Reex, who takes Roog's hits, loses no life.
    [Fact]
    public void RoogBlockingBlocksClaysPlainHit()
    {
        string vScript = Path.Combine(TEMP, "GauntletBoss4Entrance.txt");
        File.WriteAllLines(vScript, File.ReadLines(Example("GauntletBoss4.txt")).Skip(1).TakeWhile(aLine => !aLine.StartsWith("tapwhile ")));
        Assert.Equal(0, RunWithDebugIni(Example("AppDebug.ini"), "--save", Example("ThreeMissionsWon.bytes"), "--input", vScript));
        Roog vRoog = Object.FindObjectOfType<Roog>();
        Reex vReex = Object.FindObjectOfType<Reex>();
        KnightController vKnight = CombatManager.Instance.GetControlledKnight();
        int vReexHP = vReex.HP;
        int vKnightHP = vKnight.HP;
        vRoog.SetBlockDuration(5f);
        vRoog.ReceiveHit(vKnight.CreateNewMeleeHitData(EHitStrength.MEDIUM, new System.Collections.Generic.List<EElement>()));
        Assert.Equal(vReexHP, vReex.HP);
        Assert.True(vKnight.HP < vKnightHP);
    }

    // Evil Evaporate cast from the combat HUD in the try-it-now fight: its spirit head, wandering by its potion or chasing the
    // goblins that come near, flies at the head speed of the power's data (m_HeadMoveSpeed, 5 units a second), no faster.
    [Fact]
    public void EvilEvaporatesHeadFliesAtItsHeadSpeed()
    {
        CombatPowerUI vButton = BuildTryItNowFight();
        System.Collections.Generic.List<float> vSpeeds = new System.Collections.Generic.List<float>();
        CoroutineManager.Instance.StartCoroutine(WatchTheVapeHeadsSpeed(vSpeeds));
        Assert.Null(CastFromTheHud(vButton, EPower.EVIL_EVAPORATE, 1500));
        Assert.InRange(vSpeeds.Max(), 4.9f, 5.1f);
    }

    /// <summary>
    /// Once Evil Evaporate's head is out, aSpeeds gets its speed in each frame it moves in, while the power lasts.
    /// </summary>
    static System.Collections.IEnumerator WatchTheVapeHeadsSpeed(System.Collections.Generic.List<float> aSpeeds)
    {
        FieldInfo vHead = typeof(EvilEvaporatePower).GetField("m_Head", BindingFlags.NonPublic | BindingFlags.Instance);
        EvilEvaporatePower vPower;
        while ((vPower = Object.FindObjectOfType<EvilEvaporatePower>()) == null || vHead.GetValue(vPower) == null)
        {
            yield return null;
        }
        Transform vTransform = ((EvilEvaporateVapeHead)vHead.GetValue(vPower)).transform;
        Vector3 vLast = vTransform.position;
        while (PowerActivationManager.Instance.PowerIsCurrentlyActive)
        {
            yield return null;
            float vMoved = Vector3.Distance(vTransform.position, vLast);
            if (vMoved > 0f)
            {
                aSpeeds.Add(vMoved / Time.deltaTime);
            }
            vLast = vTransform.position;
        }
    }

    // Living Glue cast from the combat HUD with one goblin targetable: after its first landing, every bounce of the glue
    // goes to that goblin.
    [Fact]
    public void LivingGlueWithOneGoblinBouncesOnItEveryTime()
    {
        CombatPowerUI vButton = BuildTryItNowFight();
        EnemyController vGoblin = (EnemyController)CombatManager.Instance.GetEnemyList()[0];
        foreach (CharacterController vOther in CombatManager.Instance.GetEnemyList().Skip(1))
        {
            ((EnemyController)vOther).SetTargetable(false);
        }
        System.Collections.Generic.List<CharacterController> vTargets = new System.Collections.Generic.List<CharacterController>();
        CoroutineManager.Instance.StartCoroutine(WatchTheGluesLandings(vTargets));
        Assert.Null(CastFromTheHud(vButton, EPower.LIVING_GLUE, 900));
        Assert.True(vTargets.Count > 2);
        Assert.All(vTargets.Skip(1), aTarget => Assert.Same(vGoblin, aTarget));
    }

    /// <summary>
    /// Once Living Glue's element is out, aTargets gets the element's target at each of its landings.
    /// </summary>
    static System.Collections.IEnumerator WatchTheGluesLandings(System.Collections.Generic.List<CharacterController> aTargets)
    {
        FieldInfo vElement = typeof(LivingGluePower).GetField("m_Element", BindingFlags.NonPublic | BindingFlags.Instance);
        FieldInfo vTarget = typeof(LivingGlueElement).GetField("m_CurrentTarget", BindingFlags.NonPublic | BindingFlags.Instance);
        LivingGluePower vPower;
        while ((vPower = Object.FindObjectOfType<LivingGluePower>()) == null || vElement.GetValue(vPower) == null)
        {
            yield return null;
        }
        LivingGlueElement vGlue = (LivingGlueElement)vElement.GetValue(vPower);
        vGlue.OnJumpEnd += aPos => aTargets.Add((CharacterController)vTarget.GetValue(vGlue));
    }

    // Shield of Schooling cast from the combat HUD: when its duration ends its shield fades with its deactivate owls shown
    // and its activate and loop owls hidden, and back in its pool it has its activate and loop owls again for its next cast.
    [Fact]
    public void ShieldOfSchoolingsOwlsFadeOutAtItsEndAndAreBackInItsPool()
    {
        CombatPowerUI vButton = BuildTryItNowFight();
        ShieldOfSchoolingShieldFX vShield = null;
        bool vFaded = false;
        CoroutineManager.Instance.StartCoroutine(WatchTheShieldsOwls(aShield => vShield = aShield, () => vFaded = true));
        Assert.Null(CastFromTheHud(vButton, EPower.SHIELD_OF_SCHOOLING, 900));
        RunUntil(() => !vShield.gameObject.activeSelf, 120);
        Assert.True(vFaded);
        Assert.True(vShield.m_OwlsActivate[0].activeSelf && vShield.m_OwlsLoop[0].activeSelf && !vShield.m_OwlsDeactivate[0].activeSelf);
    }

    /// <summary>
    /// Once Shield of Schooling's shield shows, aShield gets it; aFaded is called if, still shown, it has its deactivate owl on
    /// and its activate and loop owls off.
    /// </summary>
    static System.Collections.IEnumerator WatchTheShieldsOwls(Action<ShieldOfSchoolingShieldFX> aShield, Action aFaded)
    {
        ShieldOfSchoolingShieldFX vShield;
        while ((vShield = Object.FindObjectOfType<ShieldOfSchoolingShieldFX>()) == null)
        {
            yield return null;
        }
        aShield(vShield);
        while (vShield.gameObject.activeSelf)
        {
            if (vShield.m_OwlsDeactivate[0].activeSelf && !vShield.m_OwlsActivate[0].activeSelf && !vShield.m_OwlsLoop[0].activeSelf)
            {
                aFaded();
            }
            yield return null;
        }
    }

    // Shocking Scare cast from the combat HUD with its default delays (its zone after 3 s, its zap 0.5 s later): its zap's
    // icon shows 0.5 s after its forbidden zone, not with it.
    [Fact]
    public void ShockingScaresZapComesItsDelayAfterItsZone()
    {
        CombatPowerUI vButton = BuildTryItNowFight();
        float vZone = -1f, vIcon = -1f;
        CoroutineManager.Instance.StartCoroutine(WatchTheFirstShowing("ForbiddenZoneFX", aTime => vZone = aTime));
        CoroutineManager.Instance.StartCoroutine(WatchTheFirstShowing("IconFX", aTime => vIcon = aTime));
        Assert.Null(CastFromTheHud(vButton, EPower.SHOCKING_SCARE, 600));
        Assert.True(vZone > 0f);
        Assert.InRange(vIcon - vZone, 0.45f, 0.55f);
    }

    /// <summary>
    /// aShown gets the time at which an active object whose name starts with aName first shows.
    /// </summary>
    static System.Collections.IEnumerator WatchTheFirstShowing(string aName, Action<float> aShown)
    {
        while (!Object.FindObjectsOfType<Transform>().Any(aObject => aObject.gameObject.activeInHierarchy && aObject.name.StartsWith(aName)))
        {
            yield return null;
        }
        aShown(Time.time);
    }

    // MechMission's script up to its fight; the mech (a 6 s repair) is knocked out and, before its repair FX shows, repaired
    // at once by the battle cheat; Clay, set down beside it, is sent back in by the HUD's button: the mech has no repair FX.
    // It is knocked out again: during this second repair, once the first one's time has passed, its collider is still off
    // and its repair FX still on.
    [Fact]
    public void AMechRepairedAtOnceKeepsItsNextRepairToItself()
    {
        string vScript = Path.Combine(TEMP, "MechRepairFight.txt");
        File.WriteAllLines(vScript, File.ReadLines(Example("MechMission.txt")).Skip(1).TakeWhile(aLine => !aLine.StartsWith("hold ")));
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--save", Example("MechReady.bytes"), "--input", vScript }));
        MechController vMech = CombatManager.Instance.GetControlledMech();
        ((MechData)vMech.GetKnightData()).m_ResurectionTime = new[] { 6f };
        FieldInfo vRepairFX = typeof(MechController).GetField("m_RepairFX", BindingFlags.NonPublic | BindingFlags.Instance);
        vMech.GoKO();
        EngineLoop.Step(30);
        CombatManager.Instance.RepairMech();
        EngineLoop.Step();
        CombatManager.Instance.GetControlledKnight().transform.position = vMech.transform.position + new Vector3(3f, 0f, 0f);
        Shown<MechCombatHUD>().ComboPowerButtonPressed();
        RunUntil(() => CombatManager.Instance.GetControlledMech() == vMech, 300);
        Assert.Null(vRepairFX.GetValue(vMech));
        vMech.GoKO();
        EngineLoop.Step(280);
        Assert.False(vMech.GetComponent<Collider>().enabled);
        Assert.NotNull(vRepairFX.GetValue(vMech));
    }

    // Honey Bees cast from the combat HUD on the try-it-now goblin and run to its end, the goblin still slowed then: the power
    // is gone from the knight as its time runs out.
    [Fact]
    public void HoneyBeesEndingWithTheGoblinStillSlowedLeavesTheKnight()
    {
        CombatPowerUI vButton = BuildTryItNowFight();
        bool[] vLeftOn = new bool[1];
        CoroutineManager.Instance.StartCoroutine(WatchTheBeesEnd(vLeftOn));
        Assert.Null(CastFromTheHud(vButton, EPower.HONEY_BEES, 600));
        Assert.False(vLeftOn[0]);
    }

    /// <summary>
    /// Once Honey Bees has slowed a goblin, aLeftOn[0] is set if the power is still on the knight two frames after its time ran
    /// out.
    /// </summary>
    static System.Collections.IEnumerator WatchTheBeesEnd(bool[] aLeftOn)
    {
        while (Object.FindObjectsOfType<ChangeGlobalSpeedEffect>().Length == 0)
        {
            yield return null;
        }
        while (PowerActivationManager.Instance.PowerIsCurrentlyActive)
        {
            yield return null;
        }
        yield return null;
        yield return null;
        aLeftOn[0] = CombatManager.Instance.GetControlledKnight().GetComponent<HoneyBeesPower>() != null;
    }

    // Honey Bees cast from the combat HUD on the try-it-now goblin, its slows tuned to 1 s: the bees slow the goblin again once
    // a slow has ended, and a goblin whose later slow has ended is not left on the power's slowed list, so it can be slowed
    // again.
    [Fact]
    public void AGoblinWhoseSecondHoneyBeesSlowEndedLeavesTheSlowedList()
    {
        CombatPowerUI vButton = BuildTryItNowFight();
        System.Collections.Generic.List<ChangeGlobalSpeedEffect> vSlows = new System.Collections.Generic.List<ChangeGlobalSpeedEffect>();
        bool[] vLeftListed = new bool[1];
        CoroutineManager.Instance.StartCoroutine(WatchTheBeesSlowedList(vSlows, vLeftListed));
        Assert.Null(CastFromTheHud(vButton, EPower.HONEY_BEES, 600));
        Assert.True(vSlows.Count > 1);
        Assert.False(vLeftListed[0]);
    }

    /// <summary>
    /// Once Honey Bees is loaded, its slows last 1 s; while it runs, aSlows gets each slow on its slowed goblins, and
    /// aLeftListed[0] is set if a goblin is on its slowed list with no slow on it.
    /// </summary>
    static System.Collections.IEnumerator WatchTheBeesSlowedList(System.Collections.Generic.List<ChangeGlobalSpeedEffect> aSlows, bool[] aLeftListed)
    {
        FieldInfo vList = typeof(HoneyBeesPower).GetField("m_SlowedEmemies", BindingFlags.NonPublic | BindingFlags.Instance);
        while (PowerUtil.GetPowerData(EPower.HONEY_BEES) == null || PowerUtil.GetPowerData(EPower.HONEY_BEES).SpecificData == null)
        {
            yield return null;
        }
        ((HoneyBeesData)PowerUtil.GetPowerData(EPower.HONEY_BEES).SpecificData).m_SlowDownDuration = 1f;
        HoneyBeesPower vPower;
        while ((vPower = Object.FindObjectOfType<HoneyBeesPower>()) == null || vList.GetValue(vPower) == null)
        {
            yield return null;
        }
        while (vPower != null && PowerActivationManager.Instance.PowerIsCurrentlyActive)
        {
            foreach (CharacterController vGoblin in (System.Collections.Generic.List<CharacterController>)vList.GetValue(vPower))
            {
                ChangeGlobalSpeedEffect vSlow = vGoblin.GetComponent<ChangeGlobalSpeedEffect>();
                aLeftListed[0] |= vSlow == null;
                if (vSlow != null && !aSlows.Contains(vSlow))
                {
                    aSlows.Add(vSlow);
                }
            }
            yield return null;
        }
    }

    // Stunning Showmanship cast from the combat HUD on the try-it-now goblin, its clone tuned to one attack: the clone, set beside
    // the goblin, charges and dashes once; put out of its reach, it runs after the goblin and, beside it once more, dissolves out
    // with no second charge.
    [Fact]
    public void TheStunningShowmanshipCloneChargesNoMoreThanItsAttacksAfterRunningAfterItsTarget()
    {
        CombatPowerUI vButton = BuildTryItNowFight();
        int[] vCharges = new int[1];
        CoroutineManager.Instance.StartCoroutine(MoveTheCloneAndCountItsCharges(CombatManager.Instance.GetEnemyList()[0].transform, vCharges));
        Assert.Null(CastFromTheHud(vButton, EPower.STUNNING_SHOWMANSHIP, 600));
        Assert.Equal(1, vCharges[0]);
    }

    /// <summary>
    /// Once Stunning Showmanship is loaded, its clone has one attack; once the clone is out, it is set beside aGoblin, and after its
    /// first dash has landed, 5 units away until it runs after the goblin, then beside it again. aCharges[0] counts its charges
    /// until it is pooled.
    /// </summary>
    static System.Collections.IEnumerator MoveTheCloneAndCountItsCharges(Transform aGoblin, int[] aCharges)
    {
        FieldInfo vLeft = typeof(StunningShowmanshipClone).GetField("m_NbOfAttacks", BindingFlags.NonPublic | BindingFlags.Instance);
        FieldInfo vStateMachine = typeof(StunningShowmanshipClone).GetField("m_StateMachine", BindingFlags.NonPublic | BindingFlags.Instance);
        while (PowerUtil.GetPowerData(EPower.STUNNING_SHOWMANSHIP) == null || PowerUtil.GetPowerData(EPower.STUNNING_SHOWMANSHIP).SpecificData == null)
        {
            yield return null;
        }
        ((StunningShowmanshipData)PowerUtil.GetPowerData(EPower.STUNNING_SHOWMANSHIP).SpecificData).m_NbOfAttacks = 1;
        StunningShowmanshipClone vClone;
        while ((vClone = Object.FindObjectsOfType<StunningShowmanshipClone>().FirstOrDefault(c => c.gameObject.activeInHierarchy)) == null)
        {
            yield return null;
        }
        vClone.transform.position = aGoblin.position + new Vector3(0.5f, 0f, 0f);
        bool vCharging = false, vLanded = false;
        while (vClone.gameObject.activeInHierarchy)
        {
            aCharges[0] += !vCharging && vClone.m_ChargeUp.activeSelf ? 1 : 0;
            vCharging = vClone.m_ChargeUp.activeSelf;
            if (!vLanded && (int)vLeft.GetValue(vClone) == 0 && aCharges[0] == 1)
            {
                vLanded = true;
                vClone.transform.position = aGoblin.position + new Vector3(5f, 0f, 0f);
            }
            if (vLanded && ((StateMachineGame)vStateMachine.GetValue(vClone)).CompareState(CHARGE_KNIGHTCLONE_STATE.SEEK))
            {
                vClone.transform.position = aGoblin.position + new Vector3(0.5f, 0f, 0f);
            }
            yield return null;
        }
    }

    // On the world map, a bird whose Fortrex (WorldMapFortrex) comes within 8 units of it after its first frame is
    // frightened (it plays the birds' sound).
    [Fact]
    public void AMapBirdIsFrightenedWhenTheFortrexComesNear()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", Example("WorldMap.txt") }));
        Transform vFortrex = new GameObject("WorldMapFortrex").transform;
        vFortrex.position = new Vector3(50f, 0f, 0f);
        MapBird vBird = new GameObject("Bird").AddComponent<MapBird>();
        EngineLoop.Step(2);
        vFortrex.position = new Vector3(5f, 0f, 0f);
        EngineLoop.Step(2);
        Assert.True((bool)typeof(MapBird).GetField("mAlreadyFrightened", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(vBird));
    }
}
