using System;
using System.IO;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using System.Linq;
using System.Reflection;
using I2.Loc;
using BelmeZa;
using UnityEngine.SceneManagement;

public class Part021Tests : IDisposable
{
    readonly string m_OldPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");

    public Part021Tests()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "Part021Tests"));
    }

    public void Dispose()
    {
        EngineLoop.Reset();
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

    // G14: the scan camera's way down from the first scan (Scanner): the clip's first event tells the scanner the camera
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
    public void TappingTheSplashAccountButtonLogsInThroughItsPersistentCall()
    {
        string vScript = Path.Combine(Path.GetTempPath(), "Part021Tests-account.txt");
        File.WriteAllLines(vScript, new[] { "tap AccountButton", "frames 50" });
        try
        {
            Assert.Equal(0, Program.Main(new[] { "--fresh", "--frames", "1000", "--input", vScript }));
            Assert.True(LEGO.LEGOIDSDK.ModulesLEGOID.LEGOID(LEGO.LEGOSDK.Modules).LoggedIn);
        }
        finally
        {
            LEGO.LEGOIDSDK.ModulesLEGOID.LEGOID(LEGO.LEGOSDK.Modules).Logout(s => { });
        }
    }

    [Fact]
    public void AnInputScriptWhoseWaitFailsExitsWithOne()
    {
        string vScript = Path.Combine(Path.GetTempPath(), "Part021Tests-wait.txt");
        File.WriteAllLines(vScript, new[] { "wait NoSuchScreen 5" });
        Assert.Equal(1, Program.Main(new[] { "--fresh", "--frames", "1000", "--input", vScript }));
    }

    [Fact]
    public void PlayOnAFirstLaunchPlaysTheIntroVideoForItsLengthThenHandsOverToTheFirstMission()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--frames", "1000" }));
        Object.FindObjectOfType<SplashScreen>().OnPlayClick();

        // The cached intro video is 40 s long: 2000 frames of 0.02 s.
        EngineLoop.Step(1900);
        Assert.True(VideoPlaybackManager.Instance.IsPlaying);
        Assert.Equal(EOnboardingStep.PlayIntroVideo, OnboardingManager.Instance.CurrentOnboardingStep);

        EngineLoop.Step(150);
        Assert.False(VideoPlaybackManager.Instance.IsPlaying);
        Assert.Equal(EOnboardingStep.ClickPower, OnboardingManager.Instance.CurrentOnboardingStep);
        Assert.Equal(0, CombatTransitionManager.Instance.CurrentMissionData.MissionOrder);
    }

    [Fact]
    public void PlayWithTheOnboardingDoneGoesToTheWorldMapWithoutTheIntroVideo()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--frames", "1000" }));
        OnboardingManager.Instance.CompleteOnboarding();
        Object.FindObjectOfType<SplashScreen>().OnPlayClick();
        EngineLoop.Step(10);

        Assert.False(VideoPlaybackManager.Instance.IsPlaying);
        Assert.Equal(EScene.WorldMap, UnityScreenManagerGame.Instance.CurrentLevel);
    }

    /// <summary>
    /// Boots against the server stand-in until the splash screen's buttons are enabled, as the Player does, from empty
    /// persistent data in a folder of its own (the engine keeps the preferences of a folder it has read).
    /// </summary>
    static GameServers BootToSplash(string aFolder)
    {
        string vData = Path.Combine(Path.GetTempPath(), "Part021Tests", aFolder);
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

    [Fact]
    public void TheOptionsTextLanguageChoiceSwitchesTheLanguageAndItsTerms()
    {
        using (BootToSplash("TextLanguage"))
        {
            UnityScreenManagerGame.Instance.ChangeScreen(EScreen.OptionsScreen);
            EngineLoop.Step(30);
            Assert.Equal("en-US", LocalizationManager.CurrentLanguageCode);
            Assert.Equal("Graphic quality", UnityEngine.Object.FindObjectOfType<QualityDropDown>().m_TitleText.text);
            LanguageDropDown vText = UnityEngine.Object.FindObjectsOfType<LanguageDropDown>().Single(d => !d.m_IsVODropDown);

            // The drop-down's button, then its French choice; the language popup's confirm button calls back
            // OptionsManager.
            vText.OnDropDownPressed();
            vText.OnLanguagePressed(1);
            EngineLoop.Step(10);
            typeof(OptionsManager).GetMethod("OnConfirmLanguageClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(OptionsManager.Instance, null);
            EngineLoop.Step(60);

            Assert.Equal("fr-FR", LocalizationManager.CurrentLanguageCode);
            Assert.Equal("Qualité graphique", UnityEngine.Object.FindObjectOfType<QualityDropDown>().m_TitleText.text);
            Assert.False(OptionsManager.Instance.m_IsChangingLanguage);
        }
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
    /// An example input script of Player/Examples, found from the test's folder up.
    /// </summary>
    static string MetaExample(string aName)
    {
        DirectoryInfo vDir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
        while (!File.Exists(Path.Combine(vDir.FullName, "Player", "Examples", aName)))
        {
            vDir = vDir.Parent;
        }
        return Path.Combine(vDir.FullName, "Player", "Examples", aName);
    }

    [Fact]
    public void FromTheWorldMapTheMainMenuOpensAndItsOptionsButtonShowsTheOptions()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", MetaExample("MainMenuOptions.txt") }));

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
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", MetaExample("ChooseMission.txt") }));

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
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", MetaExample("ShopBuy.txt") }));

        ShopItem vItem = ShopManager.Instance.GetShopWithType(EShopType.StudShop).GetShopItemWithIndex(0);
        Assert.True(vItem.m_Owned);
        Assert.Equal(5000 - vItem.GetPrice(), InventoryManager.Instance.Wallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit));
        Assert.Equal(1, InventoryManager.Challenge.GetStudsQuantity((StudsShopItemData)vItem.m_ShopItemData));
    }

    [Fact]
    public void AtTheShopWithoutMemoryBitsTheBuyIsRefused()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", MetaExample("ShopRefused.txt") }));

        ShopItem vItem = ShopManager.Instance.GetShopWithType(EShopType.StudShop).GetShopItemWithIndex(0);
        Assert.False(vItem.m_Owned);
        Assert.Equal(0, InventoryManager.Instance.Wallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit));
        Assert.Equal(0, InventoryManager.Challenge.GetStudsQuantity((StudsShopItemData)vItem.m_ShopItemData));
    }

    [Fact]
    public void TheWorldMapFortrexButtonOpensTheFortrexMenuAndStopsTheFortrex()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--input", MetaExample("FortrexMenu.txt") }));

        Assert.NotNull(UnityScreenManagerGame.Instance.GetScreen(EScreen.FortrexMenu) as FortrexHUD);
        Assert.False(WorldMapManager.Instance.IsFortrexEnabled());
    }
}
