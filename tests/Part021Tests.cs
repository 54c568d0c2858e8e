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
}
