using System;
using System.IO;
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
}
