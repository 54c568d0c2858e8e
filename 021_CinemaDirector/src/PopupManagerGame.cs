/*
 * Singleton that opens game popups in two ways. Info, confirmation, connection-lost, loading and
 * tutorial screens go straight to ScreenManager, with their settings packed into object arrays in
 * a fixed order. PopupData requests go through ShowPopup, which keeps one current popup plus a
 * pending list sorted by priority. Whenever ScreenManager reports a destroyed screen,
 * OnPopupDestroyed releases the current popup if it matches and pulls the next pending one. Flags
 * set when a screen is shown and cleared on hide or destroy feed IsPopupActive and guard against
 * duplicates.
 */
using BelmeZa;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopupManagerGame : MonoSingleton<PopupManagerGame>
{
	public RData m_InfoPopup;

	public RData m_ConfirmationPopup;

	public RData m_OptionLanguagePopup;

	public RData m_ChargeAttackTutorialPopup;

	public RData m_ConnectionLostPopup;

	public RData m_LoadingPopup;

	/// <summary>
	/// Kept in descending priority order by AddPopupToPendingList; the head is the next popup to
	/// show.
	/// </summary>
	private List<PopupData> m_PendingPopupList = new List<PopupData>();

	private bool m_IsInfoPopupVisible;

	private bool m_IsConnectionLostVisible;

	private bool m_CantBackPopupIsOn;

	private float m_CantBackPopupTimer;

	private const float CANT_BACK_TIMER = 2f;

	private bool m_IsFatalErrorPopupClosed;

	private bool m_IsAppClose;

	/// <summary>
	/// The single PopupData screen on display; null means the next ShowPopup call shows its popup
	/// at once.
	/// </summary>
	private PopupData m_CurrentPopup;

	private Coroutine m_ForceCloseCoroutine;

	public ScreenManager.Layer m_NotificationLayer;

	public ScreenManager.Layer m_HudLayer;

	public const string RESTART_APP_POPUP_TITLE_TERM = "ConnectionIssue/Title";

	public const string RESTART_APP_POPUP_DESC_TERM = "ConnectionError/Desc";

	public const string SPACE_MISSING_POPUP_TITLE_TERM = "Error/NotEnoughSpace/Title";

	public const string SPACE_MISSING_POPUP_DESC_TERM = "Error/NotEnoughSpace/Desc";

	public bool IsConnectionLostVisible
	{
		get
		{
			return m_IsConnectionLostVisible;
		}
	}

	protected override void Init()
	{
		m_CurrentPopup = null;
		// The handler is on a static event, so OnDestroy must remove it or the event keeps calling
		// a destroyed manager.
		ScreenManager.OnScreenDestroyed += OnPopupDestroyed;
		m_IsInfoPopupVisible = false;
	}

	private void OnPopupDestroyed(RData aRData, UIScreen aScreen)
	{
		if (aRData == m_InfoPopup)
		{
			m_IsInfoPopupVisible = false;
		}
		// This runs for every destroyed screen, related or not, so any screen closing also closes
		// an open confirmation popup.
		if (UnityScreenManagerGame.Instance.ContainsActiveScreen(m_ConfirmationPopup))
		{
			ScreenManager.Instance.HideScreen(m_ConfirmationPopup);
		}
		// Only the current popup's own resource releases it. A popup that was preempted and hidden
		// has a different resource, so its destruction leaves the current popup in place.
		if (m_CurrentPopup != null && aRData == m_CurrentPopup.ScreenRData)
		{
			m_CurrentPopup.Dispose();
			m_CurrentPopup = null;
		}
		// Runs on every destroy. If a popup is still current, the head of the list goes back into
		// the pending list through ShowPopup.
		ProcessPendingPopupList();
	}

	/// <summary>
	/// Matches by screen enum, not by resource. It clears the current popup before hiding, so the
	/// later destroy event finds nothing to release.
	/// </summary>
	public void HidePopup(EScreen aScreen, UIScreen aPopup)
	{
		if (m_CurrentPopup != null && m_CurrentPopup.ScreenToDisplay == aScreen)
		{
			m_CurrentPopup.Dispose();
			m_CurrentPopup = null;
		}
		UnityScreenManagerGame.Instance.HideWidgetScreen(aPopup);
	}

	public void ShowInfoPopup(string aTitle, string aDescription)
	{
		// The button ids and the back action are both RESUME, so the single button and the back
		// key act the same.
		ShowInfoPopup(aTitle, aDescription, null, new GenericPopupInfo.EButtonId[1]
		{
			GenericPopupInfo.EButtonId.RESUME
		}, GenericPopupInfo.EButtonId.RESUME);
	}

	public void ShowInfoPopup(string aTitle, string aDescription, Action aCallback)
	{
		ShowInfoPopup(aTitle, aDescription, aCallback, new GenericPopupInfo.EButtonId[1]
		{
			GenericPopupInfo.EButtonId.RESUME
		}, GenericPopupInfo.EButtonId.RESUME);
	}

	public void ShowInfoPopupBlocker(string aTitle, string aDescription)
	{
		// A null button list with QUIT as the back action.
		ShowInfoPopup(aTitle, aDescription, null, null, GenericPopupInfo.EButtonId.QUIT);
	}

	public void ShowInfoPopupBlocker(string aTitle, string aDescription, bool aBtnText, Action aCallback)
	{
		// When aBtnText is false, the button list is null, as in the two-argument blocker.
		ShowInfoPopup(aTitle, aDescription, aCallback, (!aBtnText) ? null : new GenericPopupInfo.EButtonId[2]
		{
			GenericPopupInfo.EButtonId.CLOSE,
			GenericPopupInfo.EButtonId.LOGIN
		}, GenericPopupInfo.EButtonId.CLOSE);
	}

	public void ShowInfoPopup(string aTitle, string aDescription, Action aCallback, GenericPopupInfo.EButtonId[] a_List)
	{
		// The four-element form leaves out the back action. The screen gets the title,
		// description, callback and buttons in that order.
		StartCoroutine(ShowScreen(m_InfoPopup, new object[4]
		{
			aTitle,
			aDescription,
			aCallback,
			a_List
		}));
	}

	public void ShowInfoPopup(string aTitle, string aDescription, Action aCallback, GenericPopupInfo.EButtonId[] a_List, Action aCloseCallback)
	{
		// The fifth element is always CLOSE; the close callback comes sixth.
		StartCoroutine(ShowScreen(m_InfoPopup, new object[6]
		{
			aTitle,
			aDescription,
			aCallback,
			a_List,
			GenericPopupInfo.EButtonId.CLOSE,
			aCloseCallback
		}));
	}

	public void ShowInfoPopup(string aTitle, string aDescription, Action aCallback, GenericPopupInfo.EButtonId[] a_List, GenericPopupInfo.EButtonId a_BackAction)
	{
		StartCoroutine(ShowScreen(m_InfoPopup, new object[5]
		{
			aTitle,
			aDescription,
			aCallback,
			a_List,
			a_BackAction
		}));
	}

	public void ShowInfoPopup(string aTitle, string aDescription, Action aCallback, Action aCloseCallback, string aUpdateBtnText, string aLogoutBtnText)
	{
		GenericPopupInfo.EButtonId[] buttonIds = new GenericPopupInfo.EButtonId[2]
		{
			GenericPopupInfo.EButtonId.UPDATE,
			GenericPopupInfo.EButtonId.LOGOUT
		};
		// LOGOUT is both the second button and the back action; the two custom button texts come
		// seventh and eighth.
		StartCoroutine(ShowScreen(m_InfoPopup, new object[8]
		{
			aTitle,
			aDescription,
			aCallback,
			buttonIds,
			GenericPopupInfo.EButtonId.LOGOUT,
			aCloseCallback,
			aUpdateBtnText,
			aLogoutBtnText
		}));
	}

	public void ShowOptionLanguagePopup(string aTitle, string aDescription, string aDescription2, Action aCallback, GenericPopupInfo.EButtonId[] a_List, Action aCloseCallback)
	{
		StartCoroutine(ShowScreen(m_OptionLanguagePopup, new object[7]
		{
			aTitle,
			aDescription,
			aDescription2,
			aCallback,
			a_List,
			GenericPopupInfo.EButtonId.CLOSE,
			aCloseCallback
		}));
	}

	public void ShowConnectionLostPopup(bool aCanQuit, Action aRetryCallback, Action aCloseCallback, EErrorCode aErrorCode)
	{
		// The flag is cleared only by HideConnectionLostPopup. Destroying the screen some other
		// way leaves it set, and every later call is ignored.
		if (!m_IsConnectionLostVisible)
		{
			m_IsConnectionLostVisible = true;
			StartCoroutine(ShowScreen(m_ConnectionLostPopup, new object[4]
			{
				aCanQuit,
				aRetryCallback,
				aCloseCallback,
				aErrorCode
			}));
		}
	}

	public void ShowDeviceSpaceMissingPopup(bool aCloseApp)
	{
		string aTitle = I2.Loc.LocalizationManager.GetTermTranslation("Error/NotEnoughSpace/Title", false, 0);
		string aDescription = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("Error/NotEnoughSpace/Desc", false, 0), 7);
		StartCoroutine(ShowFatalErrorMessagePopup(aCloseApp, aTitle, aDescription));
	}

	public void ShowFatalErrorNeedRestartPopup()
	{
		string aTitle = I2.Loc.LocalizationManager.GetTermTranslation("ConnectionIssue/Title", false, 0);
		string aDescription = I2.Loc.LocalizationManager.GetTermTranslation("ConnectionError/Desc", false, 0);
		StartCoroutine(ShowFatalErrorMessagePopup(true, aTitle, aDescription));
	}

	private IEnumerator ShowFatalErrorMessagePopup(bool aCloseApp, string aTitle, string aDescription)
	{
		// m_IsAppClose and m_IsFatalErrorPopupClosed are single fields. A second fatal popup
		// opened before the first closes overwrites them, and one close then ends both waits.
		m_IsAppClose = aCloseApp;
		MonoSingleton<PopupManagerGame>.Instance.ShowInfoPopup(aTitle, aDescription, OnFatalErrorPopupClosed);
		// Reset after the popup is requested; the loop below then yields every frame until
		// OnFatalErrorPopupClosed sets it.
		m_IsFatalErrorPopupClosed = false;
		while (!m_IsFatalErrorPopupClosed)
		{
			yield return null;
		}
	}

	private void OnFatalErrorPopupClosed()
	{
		m_IsFatalErrorPopupClosed = true;
		if (m_IsAppClose)
		{
			Application.Quit();
		}
	}

	public void HideConnectionLostPopup()
	{
		m_IsConnectionLostVisible = false;
		ScreenManager.Instance.HideScreen(m_ConnectionLostPopup);
	}

	public void ShowChargeAttackTutorialPopup(Action aOnClosePopupCallback = null, object aInfos = null)
	{
		// The two coroutines run side by side. The second one waits for the screen that the first
		// one creates.
		StartCoroutine(ShowScreen(m_ChargeAttackTutorialPopup, aInfos));
		StartCoroutine(WaitForChargeAttackTutorialPopupLoading(aOnClosePopupCallback));
	}

	public void ShowConfirmationPopupBlocker(string aTitle, string aDescription, Action aCallback)
	{
		StartCoroutine(ShowScreen(m_ConfirmationPopup, new object[4]
		{
			aTitle,
			aDescription,
			aCallback,
			new GenericPopupInfo.EButtonId[0]
		}));
	}

	public void ShowQuitConfirmationPopup(string aTitle, string aDescription, Action aCallback)
	{
		// The notification layer is passed as the fifth element of the init array, not through the
		// ShowScreen overload that takes a layer.
		StartCoroutine(ShowScreen(m_ConfirmationPopup, new object[5]
		{
			aTitle,
			aDescription,
			aCallback,
			new GenericPopupInfo.EButtonId[0],
			m_NotificationLayer
		}));
	}

	public void ShowMechUnlockPopup(EKnightType aKnightType, Action aCallback = null)
	{
		EKnightType mechType = MechUtil.GetMechTypeByKnightType(aKnightType);
		// Only the four mech types checked here open a screen; any other mapped type does nothing.
		// These screens skip the priority queue.
		if (mechType == EKnightType.AaronMech || mechType == EKnightType.MacyMech)
		{
			UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.PopupMechUnlockMacyAaron, new object[2]
			{
				mechType,
				aCallback
			});
		}
		else if (mechType == EKnightType.AxlMech || mechType == EKnightType.LanceMech)
		{
			UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.PopupMechUnlockLanceAxl, new object[2]
			{
				mechType,
				aCallback
			});
		}
	}

	public void ShowTVPowerRewardPopup(Action aCallback = null)
	{
		// These side effects happen at once, even if the popup below only goes into the pending
		// list and shows later.
		MonoSingleton<OnboardingManager>.Instance.GiveForbiddenFailSafe();
		MonoSingleton<ProgressionManager>.Instance.TVPowerRewardReceived = true;
		PopupData aPopupData = PopupData.NormalPriorityPopup(EScreen.TVPowerRewardPopup, new object[2]
		{
			aCallback,
			aCallback
		});
		StartCoroutine(ShowPopup(aPopupData));
	}

	public void ShowGauntletPopup(Action aCallBack)
	{
		PopupData aPopupData = PopupData.NormalPriorityPopup(EScreen.GauntletPopup, new object[2]
		{
			aCallBack,
			aCallBack
		});
		StartCoroutine(ShowPopup(aPopupData));
	}

	public void ShowGauntletIntroPopup(Action aCallback)
	{
		PopupData aPopupData = PopupData.NormalPriorityPopup(EScreen.GauntletIntroPopup, new object[1]
		{
			aCallback
		});
		StartCoroutine(ShowPopup(aPopupData));
	}

	public void ShowWhatsNewPopup(Action<UIScreen> aCallback)
	{
		PopupData aPopupData = PopupData.HighPriorityPopup(EScreen.WhatsNew, aCallback);
		StartCoroutine(ShowPopup(aPopupData));
	}

	public void ShowNewUserArenaWhatsnew(Action<UIScreen> aCallback)
	{
		PopupData aPopupData = PopupData.HighPriorityPopup(EScreen.NewUserWhatsNew, aCallback);
		StartCoroutine(ShowPopup(aPopupData));
		// The sound plays when the popup is requested, whether it shows now or waits behind
		// another popup.
		MonoSingleton<AudioManager>.Instance.PlaySound("MarkerFlash_SFX", 1f, 0f, 0f);
	}

	public void Show2017TeaserPopup(Action<UIScreen> aCallback)
	{
		PopupData aPopupData = PopupData.HighPriorityPopup(EScreen.Teaser2017, aCallback);
		StartCoroutine(ShowPopup(aPopupData));
	}

	public void ShowCraftingPopup()
	{
		PopupData aPopupData = PopupData.NormalPriorityPopup(EScreen.CraftingIntroPopup);
		StartCoroutine(ShowPopup(aPopupData));
	}

	public void ShowRobinNeedsPopup()
	{
		PopupData aPopupData = PopupData.NormalPriorityPopup(EScreen.RobinNeedsGemsPopup);
		StartCoroutine(ShowPopup(aPopupData));
	}

	public void ShowQuestMenuPopup()
	{
		PopupData aPopupData = PopupData.NormalPriorityPopup(EScreen.QuestMenu);
		StartCoroutine(ShowPopup(aPopupData));
	}

	public void ShowWeeklyEventPopup()
	{
		PopupData aPopupData = PopupData.NormalPriorityPopup(EScreen.WeeklyEvent);
		StartCoroutine(ShowPopup(aPopupData));
	}

	public void ShowArenaLevelRequirementPopup()
	{
		PopupData aPopupData = PopupData.NormalPriorityPopup(EScreen.ArenaLevelRequirementPopup);
		StartCoroutine(ShowPopup(aPopupData));
		MonoSingleton<AudioManager>.Instance.PlaySound("MarkerFlash_SFX", 1f, 0f, 0f);
	}

	public void ShowMerlokPowerStatPopup(object aInitInfo = null)
	{
		PopupData aPopupData = PopupData.NormalPriorityPopup(EScreen.MerlokPowerStatPopup, aInitInfo);
		StartCoroutine(ShowPopup(aPopupData));
	}

	public void ShowLegoIdPopup(object aInitInfo = null)
	{
		PopupData aPopupData = PopupData.HighPriorityPopup(EScreen.LoginLegoIdPopup, aInitInfo);
		StartCoroutine(ShowPopup(aPopupData));
	}

	public void ShowAxlRewardPopup(object aInitInfo = null)
	{
		PopupData aPopupData = PopupData.HighPriorityPopup(EScreen.LegoId_UnlockAxl, aInitInfo);
		StartCoroutine(ShowPopup(aPopupData));
	}

	public void ShowDoubleXPRewardPopup(object aInitInfo = null)
	{
		PopupData aPopupData = PopupData.HighPriorityPopup(EScreen.LegoId_DoubleXP, aInitInfo);
		StartCoroutine(ShowPopup(aPopupData));
	}

	public void ShowEnableRankPopup(object aInitInfo = null)
	{
		PopupData aPopupData = PopupData.HighPriorityPopup(EScreen.LegoId_Ranking, aInitInfo);
		StartCoroutine(ShowPopup(aPopupData));
	}

	public void ShowForbiddenBackButton()
	{
		// The first press shows the screen and starts the countdown. Later presses only reset the
		// timer to 2 seconds. Example: presses at t=0 and t=1.5 hide the screen at about t=3.5.
		if (!m_CantBackPopupIsOn)
		{
			m_CantBackPopupTimer = 2f;
			m_CantBackPopupIsOn = true;
			StartCoroutine(ShowScreen(EScreenMap.Value[EScreen.BackForbidden].m_Screen, new object[0]));
			StartCoroutine(CantBackButton());
		}
		else
		{
			m_CantBackPopupTimer = 2f;
		}
	}

	private IEnumerator CantBackButton()
	{
		// Loops until the timer is below zero, so the hide happens a few frames after 2 seconds,
		// depending on deltaTime.
		while (m_CantBackPopupTimer >= 0f)
		{
			m_CantBackPopupTimer -= Time.deltaTime;
			yield return null;
		}
		m_CantBackPopupIsOn = false;
		yield return ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.BackForbidden].m_Screen);
	}

	private IEnumerator WaitForChargeAttackTutorialPopupLoading(Action aOnClosePopupCallback)
	{
		UIScreen chargeTutorialPopup = null;
		// Polls every frame until the screen exists; never ends if it is never created. The close
		// callback runs once the screen is gone again.
		while (chargeTutorialPopup == null)
		{
			chargeTutorialPopup = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.ChargeAttackTutorialPopup].m_Screen);
			yield return chargeTutorialPopup;
			yield return new WaitForEndOfFrame();
		}
		while (ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.ChargeAttackTutorialPopup].m_Screen) != null)
		{
			yield return null;
		}
		if (aOnClosePopupCallback != null)
		{
			aOnClosePopupCallback();
		}
	}

	private IEnumerator ShowScreen(RData aScreen, object aInitInfo = null)
	{
		// The visible flag is set before the screen exists. OnPopupDestroyed clears it when the
		// info popup's resource is destroyed.
		if (aScreen == m_InfoPopup)
		{
			m_IsInfoPopupVisible = true;
		}
		yield return ScreenManager.Instance.ShowScreen(aScreen, aInitInfo);
	}

	private IEnumerator ShowScreen(RData aScreen, object aInitInfo, ScreenManager.Layer aLayer)
	{
		if (aScreen == m_InfoPopup)
		{
			m_IsInfoPopupVisible = true;
		}
		yield return ScreenManager.Instance.ShowScreen(aScreen, aInitInfo, aLayer);
	}

	private IEnumerator ShowPopup(PopupData aPopupData)
	{
		// A request whose Priority value is greater than the current one takes its place, and the
		// current one is hidden and put back in the pending list. A request with an equal or lower
		// value waits in the pending list.
		if (m_CurrentPopup == null)
		{
			m_CurrentPopup = aPopupData;
			yield return ScreenManager.Instance.ShowScreen(aPopupData.ScreenRData, aPopupData.InitInfo);
		}
		else if (aPopupData.Priority > m_CurrentPopup.Priority)
		{
			ScreenManager.Instance.HideScreen(m_CurrentPopup.ScreenRData);
			AddPopupToPendingList(m_CurrentPopup);
			m_CurrentPopup = aPopupData;
			yield return ScreenManager.Instance.ShowScreen(aPopupData.ScreenRData, aPopupData.InitInfo);
		}
		else
		{
			AddPopupToPendingList(aPopupData);
		}
	}

	private void AddPopupToPendingList(PopupData aPopupData)
	{
		// Inserts before the first entry with a lower priority, so equal priorities keep arrival
		// order. Example: with [HIGH, NORMAL, NORMAL], a new NORMAL goes at index 3 and a new HIGH
		// at index 1, if HIGH compares greater than NORMAL.
		int count = m_PendingPopupList.Count;
		int insertIndex = count;
		for (int i = 0; i < count; i++)
		{
			if (aPopupData.Priority > m_PendingPopupList[i].Priority)
			{
				insertIndex = i;
				break;
			}
		}
		m_PendingPopupList.Insert(insertIndex, aPopupData);
	}

	private void ProcessPendingPopupList()
	{
		if (m_PendingPopupList.Count > 0)
		{
			// The head is removed before it is reshown. If another popup is current by then,
			// ShowPopup puts it back in sorted order.
			PopupData aPopupData = m_PendingPopupList[0];
			m_PendingPopupList.RemoveAt(0);
			StartCoroutine(ShowPopup(aPopupData));
		}
	}

	public bool IsPopupActive()
	{
		// Checks the info flag and the directly shown screens. Queued PopupData screens and the
		// loading popup are not counted.
		return m_IsInfoPopupVisible || UnityScreenManagerGame.Instance.ContainsActiveScreen(m_InfoPopup) || UnityScreenManagerGame.Instance.ContainsActiveScreen(m_OptionLanguagePopup) || UnityScreenManagerGame.Instance.ContainsActiveScreen(m_ChargeAttackTutorialPopup) || UnityScreenManagerGame.Instance.ContainsActiveScreen(m_ConfirmationPopup) || UnityScreenManagerGame.Instance.ContainsActiveScreen(m_ConnectionLostPopup);
	}

	protected void OnDestroy()
	{
		ScreenManager.OnScreenDestroyed -= OnPopupDestroyed;
		base.OnDestroy();
	}

	public void OpenLoadingPopup()
	{
		// The init info is a one-element array whose only element is null.
		StartCoroutine(ShowScreen(m_LoadingPopup, new object[1]));
	}

	public void CloseLoadingPopup()
	{
		// Does nothing if the loading screen has not been created yet; ForceCloseLoadingPopup
		// waits for the screen instead.
		LoadingPopup loadingPopup = ScreenManager.Instance.GetScreen(m_LoadingPopup) as LoadingPopup;
		if (loadingPopup != null)
		{
			loadingPopup.CloseLoadingPopup();
		}
	}

	public void ForceCloseLoadingPopup()
	{
		// Only one force-close coroutine runs at a time; the handle is cleared when it finishes.
		if (m_ForceCloseCoroutine == null)
		{
			m_ForceCloseCoroutine = StartCoroutine(TryCloseConnectionPopup());
		}
	}

	private IEnumerator TryCloseConnectionPopup()
	{
		LoadingPopup loadingPopup = null;
		// Polls once per frame until the loading screen exists. If it is never created, the loop
		// never ends and later ForceCloseLoadingPopup calls are ignored.
		while (loadingPopup == null)
		{
			loadingPopup = (ScreenManager.Instance.GetScreen(m_LoadingPopup) as LoadingPopup);
			yield return new WaitForEndOfFrame();
		}
		loadingPopup.CloseLoadingPopup();
		m_ForceCloseCoroutine = null;
	}
}
