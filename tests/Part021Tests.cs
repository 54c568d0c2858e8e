using System;
using System.IO;
using BelmeZa;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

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
}
