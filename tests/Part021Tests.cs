using System;
using System.IO;
using System.Linq;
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

    /// <summary>
    /// Starts the server stand-ins and points the game at them as Program.Main does, boots from empty persistent data
    /// and runs frames until the splash screen's buttons are enabled.
    /// </summary>
    static GameServers BootToSplash()
    {
        if (Directory.Exists(Application.persistentDataPath))
        {
            Directory.Delete(Application.persistentDataPath, true);
        }
        GameServers vServers = new GameServers(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "Servers"), Application.platform.ToString());
        Where2GoManager.WHERE_2_GO_SSL_URL = vServers.RedirectUrl;
        Where2GoManager.WHERE_2_GO_REGULAR_URL = vServers.RedirectUrl;
        WebRedirect.Add("https://", vServers.PingUrl + "/");
        Program.LoadBootScene();
        // As the Player does: the game turns its log off at the boot.
        Debug.unityLogger.logEnabled = true;
        RunUntil(() => Splash != null && ApplicationManager.Instance.m_GameLaunched && Splash.m_Buttons.All(b => b.interactable), 1000);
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
    public void G17_InfoPopupShowsItsTextsAndButtons_AndItsButtonRunsTheCallbackAndClosesIt()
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
    public void G17_AnAnnouncementWaitsWhileOneOfTheSamePriorityIsShown()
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
    public void G17_AForbiddenBackShowsItsNoticeForTwoSeconds_AndAnotherPressMeanwhileRestartsThem()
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
    public void G17_ALoginWithoutConnectionShowsTheConnectionLostPopup_AndARetryThatConnectsClosesIt()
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
    public void G18_AToastIsShownOnTheToastScreenInItsKindsPanel()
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
    public void G05_RegisterLogOutAndLogInFromTheSplash_TheServerGivesTheAccountItsToken()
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
    public void G05_ALoginWithNoAccountIsRefused_ClosesTheLoadingPopup_AndLeavesTheSplashReadyToRegister()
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
}
