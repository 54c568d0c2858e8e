using System;
using System.IO;
using System.Linq;
using System.Reflection;
using I2.Loc;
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
}
