/*
 * Shows a popup that either leads the player through a login with LegoIdManager or offers to move
 * the world map to a target, depending on the ButtonConfig passed in. InitInfos unpacks an object
 * array holding a callback, a close callback, a config and a target transform. It then sets which
 * buttons are visible, fills in the localized texts and disables the world-map controls, which
 * OnDestroy and the close paths turn back on. When login is pressed and a token is already held,
 * the callback runs at once; otherwise a loading popup opens and LegoIdManager events chain the
 * connection and then LogIn before the callback runs and the screen hides. m_IsCheckingConnection
 * ignores repeat presses while that chain runs.
 */
using UnityEngine;
using System;
using BelmeZa;
using TMPro;
using I2.Loc;

public class LoginLegoIdPopup : UIScreen
{
    /// <summary>
    /// Chooses which buttons and texts the popup shows; LOGIN is used whenever no config is passed.
    /// </summary>
    public enum ButtonConfig
    {
        LOGIN,
        LOCATE,
        GAUNTLET_INCENTIVE
    }

    private const string WEEKLY_BOSS_TITLE_ID = "WeeklyBossTeaserPopup/Title2";
    private const string WEEKLY_BOSS_SUBTITLE_ID = "WeeklyBossTeaserPopup/Title";
    private const string LOGIN_TITLE_ID = "LegoIDPopup/Login";
    private const string LOGIN_SUBTITLE_ID = "LegoIDPopup/Title";
    private const string LOGIN_DESCRIPTION_ID = "LegoIDPopup/Description";
    private const string LOGIN_SCREEN = "LoginScreen_SFX";

    /// <summary>
    /// Runs after a successful login or after locate, just before the screen hides.
    /// </summary>
    private Action m_Callback;
    /// <summary>
    /// Runs only from OnCloseScreen, which both the close button and the back button reach.
    /// </summary>
    private Action m_CloseCallback;
    /// <summary>
    /// Target for OnLocateClicked; when null the map does not move.
    /// </summary>
    private Transform m_LocateTransform;

    /// <summary>
    /// Set by a login press and cleared on connection failure or any focus change; while set,
    /// further login presses are ignored.
    /// </summary>
    private bool m_IsCheckingConnection;

    public ButtonIgloo m_CloseButton = null;
    public ButtonIgloo m_SkipButton = null;
    public ButtonIgloo m_LoginButton = null;
    public ButtonIgloo m_LocateButton = null;
    public GameObject m_LegoIdLogo = null;
    public TextMeshProUGUI m_Title = null;
    public TextMeshProUGUI m_Subtitle = null;
    public TextMeshProUGUI m_Descrition = null;

    public override void InitInfos(object a_Infos)
    {
        MonoSingleton<InputManager>.Instance.RegisterBackButton(OnBackClicked);

        // a_Infos must be null or an object[], and each slot is cast to its expected type, so a
        // wrong type throws InvalidCastException. Missing slots fall back to null or LOGIN: a
        // two-element array gives LOGIN with no locate target.
        object[] args = (object[])a_Infos;
        ButtonConfig buttonConfig = ButtonConfig.LOGIN;

        if (args != null)
        {
            m_Callback          = (args.Length > 0) ? (Action)args[0] : null;
            m_CloseCallback     = (args.Length > 1) ? (Action)args[1] : null;
            buttonConfig        = (args.Length > 2) ? (ButtonConfig)args[2] : ButtonConfig.LOGIN;
            m_LocateTransform   = (args.Length > 3) ? (Transform)args[3] : null;
        }
        else
        {
            // A null array keeps buttonConfig at LOGIN.
            m_Callback          = null;
            m_CloseCallback     = null;
            m_LocateTransform   = null;
        }

        SetupButton(buttonConfig);
        Localize(buttonConfig);

        // The check lets the popup open outside the world map; OnDestroy re-enables the controls
        // under the same check.
        if (MonoSingleton<WorldMapManager>.IsInstantiated)
        {
            MonoSingleton<WorldMapManager>.Instance.m_Fortrex.DisableControls(false);
        }
    }

    private void Start()
    {
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(LOGIN_SCREEN);
    }

    private void OnDestroy()
    {
        if (MonoSingleton<WorldMapManager>.IsInstantiated)
        {
            MonoSingleton<WorldMapManager>.Instance.m_Fortrex.EnableControls();
        }

        // Clears any LegoIdManager subscriptions so events raised after destruction do not call
        // into this object.
        RemoveLegoIdCallback();

        MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnBackClicked);
    }

    /// <summary>
    /// LOCATE hides the locate button and the logo while the main menu screen is active.
    /// GAUNTLET_INCENTIVE turns on only login and close and leaves skip and locate in whatever
    /// state they already had.
    /// </summary>
    private void SetupButton(ButtonConfig aButtonConfig)
    {
        switch (aButtonConfig)
        {
            case ButtonConfig.LOGIN:
            {
                m_LoginButton.gameObject.SetActive(true);
                m_LoginButton.interactable = true;
                m_CloseButton.gameObject.SetActive(false);
                m_SkipButton.gameObject.SetActive(true);
                m_LocateButton.gameObject.SetActive(false);
                m_IsCheckingConnection = false;
                m_LegoIdLogo.SetActive(true);
            }
            break;
            case ButtonConfig.LOCATE:
            {
                bool isFromMainMenu = MonoSingleton<UnityScreenManagerGame>.Instance.ContainsActiveScreen(EScreenMap.GetValue(EScreen.MainMenu).m_Screen);
                m_CloseButton.gameObject.SetActive(true);
                m_SkipButton.gameObject.SetActive(false);
                m_LoginButton.gameObject.SetActive(false);
                m_LocateButton.gameObject.SetActive(!isFromMainMenu);
                m_LegoIdLogo.SetActive(!isFromMainMenu);
            }
            break;
            case ButtonConfig.GAUNTLET_INCENTIVE:
            {
                m_LoginButton.gameObject.SetActive(true);
                m_LoginButton.interactable = true;
                m_CloseButton.gameObject.SetActive(true);
                m_IsCheckingConnection = false;
                if (m_LegoIdLogo)
                {
                    m_LegoIdLogo.SetActive(true);
                }
            }
            break;
        }
    }

    /// <summary>
    /// Title and subtitle use the login terms only for LOGIN; LOCATE and GAUNTLET_INCENTIVE both
    /// get the weekly boss terms. The description is the same for every config, and unassigned text
    /// fields are skipped.
    /// </summary>
    private void Localize(ButtonConfig aButtonConfig)
    {
        if (m_Title)
        {
            m_Title.text = I2.Loc.LocalizationManager.GetTermTranslation((aButtonConfig == ButtonConfig.LOGIN) ? LOGIN_TITLE_ID : WEEKLY_BOSS_TITLE_ID);
        }

        if (m_Subtitle)
        {
            m_Subtitle.text = I2.Loc.LocalizationManager.GetTermTranslation((aButtonConfig == ButtonConfig.LOGIN) ? LOGIN_SUBTITLE_ID : WEEKLY_BOSS_SUBTITLE_ID);
        }

        if (m_Descrition)
        {
            m_Descrition.text = I2.Loc.LocalizationManager.GetTermTranslation(LOGIN_DESCRIPTION_ID);
        }
    }

    public void OnLoginClicked()
    {
        if (m_IsCheckingConnection == true)
        {
            return;
        }
        
        m_IsCheckingConnection = true;

        // Without a token the flow goes OnConnectionSucceeded, then LogIn, then OnLoggedIn, which
        // runs m_Callback and hides the screen.
        if (!MonoSingleton<LegoIdManager>.Instance.IsTokenRetrieved)
        {
            MonoSingleton<PopupManagerGame>.Instance.OpenLoadingPopup();
            m_LoginButton.interactable = false;
            // Clearing first means each handler is subscribed once even on a repeated attempt.
            RemoveLegoIdCallback();
            MonoSingleton<LegoIdManager>.Instance.OnConnectionSucceeded += OnConnectionSucceeded;
            MonoSingleton<LegoIdManager>.Instance.OnConnectionFailed += OnConnectionFailed;
            MonoSingleton<LegoIdManager>.Instance.TryConnection(EErrorCode.OFFLINE_FOR_LEGO_ID_LOGIN, false, true);
        }
        else
        {
            if (m_Callback != null)
            {
                m_Callback();
            }
            ScreenManager.Instance.HideScreen(this);
        }
    }

    /// <summary>
    /// Swaps the success handler for OnLoggedIn before starting LogIn, so OnLoggedIn finishes the
    /// flow; OnConnectionFailed stays subscribed until RemoveLegoIdCallback runs.
    /// </summary>
    private void OnConnectionSucceeded()
    {
        MonoSingleton<PopupManagerGame>.Instance.CloseLoadingPopup();

        MonoSingleton<LegoIdManager>.Instance.OnConnectionSucceeded -= OnConnectionSucceeded;
        MonoSingleton<LegoIdManager>.Instance.OnLoggedIn += OnLoggedIn;
        MonoSingleton<LegoIdManager>.Instance.LogIn("LegoIdPopup");
    }
    
    /// <summary>
    /// Runs whenever focus is gained or lost, whatever aState is, and frees the login button; the
    /// subscriptions stay in place.
    /// </summary>
    private void OnApplicationFocus(bool aState)
    {
        m_IsCheckingConnection = false;
        m_LoginButton.interactable = true;
    }

    /// <summary>
    /// Returns the popup to its idle state so the player can press login again.
    /// </summary>
    private void OnConnectionFailed()
    {
        MonoSingleton<PopupManagerGame>.Instance.CloseLoadingPopup();
        RemoveLegoIdCallback();
        m_IsCheckingConnection = false;
        m_LoginButton.interactable = true;
    }

    private void RemoveLegoIdCallback()
    {
        MonoSingleton<LegoIdManager>.Instance.OnConnectionSucceeded -= OnConnectionSucceeded;
        MonoSingleton<LegoIdManager>.Instance.OnConnectionFailed -= OnConnectionFailed;
        MonoSingleton<LegoIdManager>.Instance.OnLoggedIn -= OnLoggedIn;
    }

    private void OnLoggedIn()
    {
        MonoSingleton<LegoIdManager>.Instance.OnLoggedIn -= OnLoggedIn;

        if (m_Callback != null)
        {
            m_Callback();
        }
        ScreenManager.Instance.HideScreen(this);
    }

    /// <summary>
    /// Restores world-map controls before moving the map, and runs m_Callback, not m_CloseCallback.
    /// </summary>
    public void OnLocateClicked()
    {
        if (MonoSingleton<WorldMapManager>.IsInstantiated && MonoSingleton<WorldMapManager>.Instance.m_Fortrex != null)
        {
            MonoSingleton<WorldMapManager>.Instance.m_Fortrex.EnableControls();
        }

        if (m_LocateTransform != null)
        {
            MonoSingleton<WorldMapManager>.Instance.InitMoveWorldMap(m_LocateTransform);
        }

        if (m_Callback != null)
        {
            m_Callback();
        }

        ScreenManager.Instance.HideScreen(this);
    }

    public void OnBackClicked()
    {
        OnCloseScreen();
    }

    /// <summary>
    /// Shared by the close and back buttons: clears subscriptions, restores world-map controls,
    /// then runs m_CloseCallback; m_Callback never runs on this path.
    /// </summary>
    public void OnCloseScreen()
    {
        RemoveLegoIdCallback();
        MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnBackClicked);

        if (MonoSingleton<WorldMapManager>.IsInstantiated && MonoSingleton<WorldMapManager>.Instance.m_Fortrex != null)
        {
            MonoSingleton<WorldMapManager>.Instance.m_Fortrex.EnableControls();
        }
        
        if (m_CloseCallback != null)
        {
            m_CloseCallback();
        }
        
        MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnBackClicked);
        ScreenManager.Instance.HideScreen(this);
    }
}
