/*
 * Shows a connection-error popup with a second "connecting" view for when a retry is in progress.
 * InitInfos receives an object array holding a can-quit flag, a retry callback, a close callback
 * and, read only in debug builds, an error code. It also maps the back button to quit or close and
 * subscribes to the ID manager's connection events. A failed connection brings the popup back, and
 * a successful one closes both the loading popup and this popup. OnDestroy undoes those
 * registrations.
 */
using System;
using BelmeZa;
using I2.Loc;
using TMPro;
using UnityEngine;

public class ConnectionLostUi : UIScreen {
	public GameObject m_ConnectingScreen;
	public GameObject m_NoConnectionPopup;
	public GameObject m_SmallRetryBtn;
	public GameObject m_BigRetryBtn;
	public GameObject m_CloseBtn;
	public GameObject m_QuitBtn;
	public GameObject m_SmallBlueRetryBtn;
	public GameObject m_ConfirmButton;

	public TextMeshProUGUI m_TitleText;
	public TextMeshProUGUI m_DescText;

	Action m_RetryCallback;
	Action m_CloseCallback;

	bool m_CanQuit;

	/// <summary>
	/// Expected layout is { bool canQuit, Action retry, Action close, int errorCode }. OnDestroy
	/// reads m_CanQuit to decide which back handler to unregister, so this must run first.
	/// </summary>
	public override void InitInfos(object a_Infos) {
		object[] infos = a_Infos as object[];
		m_CanQuit = (bool)infos[0];
		m_RetryCallback = (Action)infos[1];
		m_CloseCallback = (Action)infos[2];

		if (m_CanQuit) {
			MonoSingleton<InputManager>.Instance.RegisterBackButton(OnQuitClick);
		}
		else {
			MonoSingleton<InputManager>.Instance.RegisterBackButton(OnCloseClick);
		}
		MonoSingleton<LegoIdManager>.Instance.OnConnectionFailed += ShowPopup;
		MonoSingleton<LegoIdManager>.Instance.OnConnectionSucceeded += KillScreen;


		// The wording depends on whether the game had already launched when the connection
		// dropped.
		if (MonoSingleton<ApplicationManager>.Instance.m_GameLaunched) {
			m_TitleText.text = LocalizationManager.GetTermTranslation("OnlineContentAccess/Title");
			m_DescText.text = LocalizationManager.GetTermTranslation("OnlineContentAccess/Desc");
		} else {
			m_TitleText.text = LocalizationManager.GetTermTranslation("InitialLoading/ConnectionError/Title");
			m_DescText.text = LocalizationManager.GetTermTranslation("InitialLoading/ConnectionError/Desc");
		}
		// The fourth entry is read only here, and it is unboxed straight to int, so it must be a
		// boxed int.
		if (AppDebugIniUtility.Instance.IsDebugEnabled) {
			m_DescText.text += " ErrorCode: " + (int)infos[3];
		}
		ShowPopup();
	}

	void ShowScreen() {
		m_ConnectingScreen.SetActive(true);
		m_NoConnectionPopup.SetActive(false);
	}

	/// <summary>
	/// This runs at init and again on every connection failure. Quit and small retry appear only
	/// when quitting is allowed and the game has not launched yet. Every other case shows the small
	/// blue retry and confirm buttons instead.
	/// </summary>
	void ShowPopup() {
		m_ConnectingScreen.SetActive(false);
		m_NoConnectionPopup.SetActive(true);
		if (m_CanQuit && !MonoSingleton<ApplicationManager>.Instance.m_GameLaunched) {
			m_SmallRetryBtn.SetActive(true);
			m_QuitBtn.SetActive(true);
			m_CloseBtn.SetActive(false);
			m_BigRetryBtn.SetActive(false);
		} else {
			m_BigRetryBtn.SetActive(false);
			m_CloseBtn.SetActive(false);
			m_SmallRetryBtn.SetActive(false);
			m_QuitBtn.SetActive(false);
			m_SmallBlueRetryBtn.SetActive(true);
			m_ConfirmButton.SetActive(true);
		}
	}

	protected void OnDestroy() {
		// If either manager is no longer instantiated, unregistration is skipped and only the base
		// cleanup runs.
		if (!MonoSingleton<InputManager>.IsInstantiated || !MonoSingleton<LegoIdManager>.IsInstantiated) {
			base.OnDestroy();
			return;
		}
		if (m_CanQuit) {
			MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnQuitClick);
		}
		else {
			MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnCloseClick);
		}
		MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnRetryClick);
		MonoSingleton<LegoIdManager>.Instance.OnConnectionFailed -= ShowPopup;
		MonoSingleton<LegoIdManager>.Instance.OnConnectionSucceeded -= KillScreen;
		base.OnDestroy();
	}

	void KillScreen() {
		MonoSingleton<PopupManagerGame>.Instance.CloseLoadingPopup();
		MonoSingleton<PopupManagerGame>.Instance.HideConnectionLostPopup();
	}

	/// <summary>
	/// The close callback runs after the loading popup and any active preloader are hidden. This
	/// popup is hidden last.
	/// </summary>
	public void OnCloseClick() {
		m_ConnectingScreen.SetActive(false);
		MonoSingleton<PopupManagerGame>.Instance.CloseLoadingPopup();
		if (MonoSingleton<UnityScreenManagerGame>.Instance.ContainsActiveScreen(EScreenMap.Value[EScreen.Preloader].m_Screen)) {
			ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.Preloader].m_Screen);
		}
		if (m_CloseCallback != null) {
			m_CloseCallback();
		}
		MonoSingleton<PopupManagerGame>.Instance.HideConnectionLostPopup();
	}
	/// <summary>
	/// The retry result comes back through the OnConnectionFailed or OnConnectionSucceeded handlers
	/// subscribed in InitInfos.
	/// </summary>
	public void OnRetryClick() {
		if (m_RetryCallback != null) {
			m_RetryCallback();
		}
		ShowScreen();
	}

	public void OnQuitClick() {
		Application.Quit();
	}
}
