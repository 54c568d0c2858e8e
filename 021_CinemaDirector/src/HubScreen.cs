/*
 * Hub screen that holds the shared IsLoadingVideo flag, which HubItem sets during a video click so
 * that a second click is ignored. The back button is registered in InitInfos and removed in
 * OnDestroy. Going back is refused while a sibling HubItemsLoader still shows its loading box, and
 * once closing has started the scan button does nothing.
 */
using BelmeZa;
using UnityEngine;

public class HubScreen : UIScreen
{
    private bool m_LoadingVideo;
    private bool mIsClosing;

    public override void InitInfos(object a_Infos)
    {
        base.InitInfos(a_Infos);
        MonoSingleton<InputManager>.Instance.RegisterBackButton(OnBackButtonClick);
    }

    void Start()
    {
        AnalyticsManager.ScreenAnalytics.StartLogIPHUBScreenEvent();
        mIsClosing = false;
        MonoSingleton<UnityScreenManagerGame>.Instance.HideTransition();
    }

    public bool IsLoadingVideo
    {
        get
        {
            return m_LoadingVideo;
        }
        set
        {
            m_LoadingVideo = value;
        }
    }

    public void OnBackButtonClick()
    {
        // Prevent going back while content is loading
        HubItemsLoader lLoadingScreen = transform.parent.GetComponentInChildren<HubItemsLoader>();

        if (lLoadingScreen != null && lLoadingScreen.m_LoadingBox.activeSelf)
        {
            return;
        }

        mIsClosing = true;

        // If going back to main menu, play worldmap main menu music
        bool isTop = MonoSingleton<UnityScreenManagerGame>.Instance.IsTopOfNavigationStackWorldMap();

        // isTop is read above because GoBack changes the navigation stack.
        MonoSingleton<UnityScreenManagerGame>.Instance.HideCurrentScreen();
        MonoSingleton<UnityScreenManagerGame>.Instance.GoBack();
        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.IPHubVideo);

        if (isTop)
        {
            MonoSingleton<GameAudioManager>.Instance.PlayMusic(EMusic.InWorldMap);
        }
    }

    protected void OnDestroy()
    {
        AnalyticsManager.ScreenAnalytics.EndLogIPHUBScreenEvent();
        MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnBackButtonClick);

        base.OnDestroy();
    }

    public void OnScanButtonClick()
    {
        if (mIsClosing)
        {
            return;
        }

        // HubItem ignores video clicks while this validation runs; on success the screen is hidden
        // and a scan begins.
        MonoSingleton<ApplicationManager>.Instance.ValidateCameraRestriction(ValidateCameraRestrictionSuccess, this, null);
    }

    private void ValidateCameraRestrictionSuccess()
    {
        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
        MonoSingleton<CombatTransitionManager>.Instance.BeginScan();
    }
}
