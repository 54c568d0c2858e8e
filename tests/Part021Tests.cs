using System;
using System.IO;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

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
}
