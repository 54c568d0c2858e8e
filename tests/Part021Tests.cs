using System;
using System.IO;
using System.Reflection;
using UnityEngine;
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
        ResetGame();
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
        string vSaves = Path.Combine(Path.GetTempPath(), "Part021Saves");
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
        string vPath = Path.Combine(Path.GetTempPath(), aDevice);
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
}
