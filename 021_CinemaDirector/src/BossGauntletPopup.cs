/*
 * Shows the boss gauntlet: one animator per boss reflects progress, per-boss and total times come
 * from the boss progression manager, and a countdown label refreshes every second. Start
 * subscribes to progression and input events, sets the boss and arrow animations from the gauntlet
 * state, then starts an account connection. The rank loads once a token exists, either at once or
 * from the connection and login handlers. Server times are saved into the progression manager
 * before the time labels are redrawn. Confirming launches combat for the selected boss; closing
 * unregisters the back button and runs the optional callback given in InitInfos.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using I2.Loc;
using TMPro;
using UnityEngine;

public class BossGauntletPopup : UIScreen
{
	/// <summary>
	/// Optional callback taken from element 0 of the info array; HideScreen runs it after the popup
	/// is hidden.
	/// </summary>
	private System.Action m_callback;

	public List<Animator> m_BossAnimators = new List<Animator>();

	public List<TextMeshProUGUI> m_BossTimeLabels = new List<TextMeshProUGUI>();

	public TextMeshProUGUI m_TotalTimeLabel;

	public TextMeshProUGUI m_TimeRemainingLabel;

	public TextMeshProUGUI m_TimeResetLabel;

	public TextMeshProUGUI m_RankLabel;

	public TextMeshProUGUI m_NicknameLabel;

	public Animator m_ArrowsAnimator;

	public LocalizationID m_LocNetworkError;

	public LocalizationID m_LocNoResult;

	public LocalizationID m_LocNoToken;

	public GameObject m_RankPanel;

	public GameObject m_TotalTimePanel;

	public GameObject m_ConnectedPanel;

	public GameObject m_PromotionPanel1;

	public GameObject m_PromotionPanel2;

	public GameObject m_LoginButtonPanel;

	public GameObject m_TimerPanel;

	/// <summary>
	/// When false, the back button and close button do nothing; HideScreen can still be reached
	/// through the weekly-boss event.
	/// </summary>
	public bool m_CanBeClosed;

	/// <summary>
	/// Index into m_BossAnimators of the boss that ConfirmButtonClick will launch.
	/// </summary>
	private int m_SelectedBossId;

	/// <summary>
	/// Set as soon as a rank request starts, so a later login or connection event does not send a
	/// second request.
	/// </summary>
	protected bool m_IsRankUpdated;

	/// <summary>
	/// Blocks repeated login clicks until one of the two connection callbacks clears it.
	/// </summary>
	protected bool m_IsCheckingConnection;

	public override void InitInfos(object aInfos)
	{
		// The info is expected to be an object array; a null or empty array leaves the callback
		// unset.
		object[] array = (object[])aInfos;
		if (array != null && array.Length > 0)
		{
			m_callback = (System.Action)array[0];
		}
		base.InitInfos(aInfos);
	}

	public void Start()
	{
		// The state is read once here and drives both animation setups, so the two always start
		// from the same value.
		int gauntletState = MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.GauntletState;
		// Each subscription made here is removed in OnDestroy.
		MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.OnServerConnect += SetTimeResetLabel;
		MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.OnNewWeeklyBossGeneratedDelegate += HideScreen;
		MonoSingleton<InputManager>.Instance.RegisterBackButton(CloseButtonClick);
		InitBossesAnimators(gauntletState);
		InitArrowsAnimators(gauntletState);
		UpdateBossesTimes();
		LoadScores();
		SetTimeResetLabel();
	}

	private void SetTimeResetLabel()
	{
		if (!MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.HasServerTime)
		{
			m_TimeResetLabel.text = LocalizationManager.GetTermTranslation("MainMenu/Offline");
		}
		else
		{
			m_TimeResetLabel.text = LocalizationManager.GetTermTranslation("2017/BossGauntlet/UntilReset");
		}
	}

	/// <summary>
	/// States 1 to 7 point the arrows at the next boss, for example state 3 fires "Boss#4"; state 8
	/// has its own trigger, and any other value fires nothing.
	/// </summary>
	private void InitArrowsAnimators(int aGauntletState)
	{
		if (aGauntletState >= 1 && aGauntletState <= 7)
		{
			m_ArrowsAnimator.SetTrigger("Boss#" + (aGauntletState + 1));
		}
		else if (aGauntletState == 8)
		{
			m_ArrowsAnimator.SetTrigger("AlBossesAreCompleted");
		}
	}

	private void InitBossesAnimators(int aGauntletState)
	{
		// Bosses before the current state get a completed idle pose and bosses after it are
		// locked; the boss whose index equals the state is skipped here and set below. With state
		// 3, bosses 0 to 2 are completed, 3 is current and 4 onward are locked.
		for (int i = 0; i < (int)BossProgressionManager.EGauntletState.ALL_BOSSES_DONE; i++)
		{
			if (i < aGauntletState)
			{
				SetCompletedBossIdle(i);
			}
			else if (i > aGauntletState)
			{
				SetLockedBossAnim(i);
			}
		}
		// State 8 has no current boss, so the selection falls back to boss 0.
		m_SelectedBossId = ((aGauntletState != 8) ? aGauntletState : 0);
		SetCurrentBossAnim(m_SelectedBossId);
	}

	private void LoadScores()
	{
		m_TimerPanel.SetActive(true);
		// The countdown coroutine loops forever and stops only when the component is destroyed.
		StartCoroutine(UpdateTimeRemaining());
		// The connection handlers fire once for the TryConnection result below; the login and
		// logout handlers stay until OnDestroy.
		MonoSingleton<LegoIdManager>.Instance.OnConnectionSucceeded += OnConnectionEvent;
		MonoSingleton<LegoIdManager>.Instance.OnConnectionFailed += OnConnectionEvent;
		MonoSingleton<LegoIdManager>.Instance.OnLoggedIn += OnLegoIdLogChanged;
		MonoSingleton<LegoIdManager>.Instance.OnLoggedOut += OnLegoIdLogChanged;
		MonoSingleton<LegoIdManager>.Instance.TryConnection(EErrorCode.LEADERBOARD_CONNECT, false, false, null, null, null);
		// A token may already exist from an earlier session, in which case the rank is requested
		// without waiting for a connection event.
		if (MonoSingleton<LegoIdManager>.Instance.IsTokenRetrieved)
		{
			LoadRank();
		}
	}

	private void LoadRank()
	{
		m_IsRankUpdated = true;
		CloudServices.Instance.GetRank(MonoSingleton<LegoIdManager>.Instance.Token, delegate(EAsyncResult boardResult, ScoreEntry score)
		{
			if (boardResult == EAsyncResult.SUCCESS)
			{
				m_RankLabel.text = score.m_Rank.ToString();
				for (int i = 0; i < score.m_Times.Length; i++)
				{
					// Only positive server times overwrite the local score, so a zero from the
					// server never erases a saved time.
					if (score.m_Times[i] > 0)
					{
						MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.SaveGauntletBossScore(i, score.m_Times[i]);
					}
				}
				// Redraws after saving so the labels show the merged times.
				UpdateBossesTimes();
			}
		});
	}

	private void OnConnectionEvent()
	{
		// Unsubscribing both handlers makes this run only once, whichever outcome arrives first.
		MonoSingleton<LegoIdManager>.Instance.OnConnectionSucceeded -= OnConnectionEvent;
		MonoSingleton<LegoIdManager>.Instance.OnConnectionFailed -= OnConnectionEvent;
		OnLegoIdLogChanged();
	}

	private void OnLegoIdLogChanged()
	{
		// The promotion and login panels show only without a token; the rank and connected panels
		// show only with one.
		m_PromotionPanel1.SetActive(!MonoSingleton<LegoIdManager>.Instance.IsTokenRetrieved);
		m_PromotionPanel2.SetActive(!MonoSingleton<LegoIdManager>.Instance.IsTokenRetrieved);
		m_LoginButtonPanel.SetActive(!MonoSingleton<LegoIdManager>.Instance.IsTokenRetrieved);
		m_RankPanel.SetActive(MonoSingleton<LegoIdManager>.Instance.IsTokenRetrieved);
		m_ConnectedPanel.SetActive(MonoSingleton<LegoIdManager>.Instance.IsTokenRetrieved);
		if (MonoSingleton<LegoIdManager>.Instance.IsTokenRetrieved)
		{
			m_NicknameLabel.text = MonoSingleton<LegoIdManager>.Instance.UserName;
			if (!m_IsRankUpdated)
			{
				LoadRank();
			}
		}
	}

	private void UpdateBossesTimes()
	{
		for (int i = 0; i < (int)BossProgressionManager.EGauntletState.ALL_BOSSES_DONE; i++)
		{
			// A time of zero means no recorded run and hides the label's parent instead of showing
			// 00:00:00.
			int gauntletTime = MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.m_GauntletTimes[i];
			if (gauntletTime != 0)
			{
				m_BossTimeLabels[i].gameObject.transform.parent.gameObject.SetActive(true);
				TimeSpan timeSpan = TimeSpan.FromMilliseconds(gauntletTime);
				// Shown as minutes:seconds:hundredths using the TimeSpan components; 83456 ms
				// gives 1 min, 23 s, 456 ms, so the label reads 01:23:45.
				m_BossTimeLabels[i].text = string.Format("{0}:{1}:{2}", timeSpan.Minutes.ToString("00"), timeSpan.Seconds.ToString("00"), (timeSpan.Milliseconds / 10).ToString("00"));
			}
			else
			{
				m_BossTimeLabels[i].gameObject.transform.parent.gameObject.SetActive(false);
			}
		}
		int totalGauntletTime = MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.GetTotalGauntletTime();
		// The total panel is only switched on here, never switched off.
		if (totalGauntletTime > 0)
		{
			TimeSpan totalTimeSpan = TimeSpan.FromMilliseconds(totalGauntletTime);
			m_TotalTimeLabel.text = string.Format("{0}:{1}:{2}", totalTimeSpan.Minutes.ToString("00"), totalTimeSpan.Seconds.ToString("00"), (totalTimeSpan.Milliseconds / 10).ToString("00"));
			m_TotalTimePanel.SetActive(true);
		}
	}

	private IEnumerator UpdateTimeRemaining()
	{
		while (true)
		{
			MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.ShowGauntletTimeLeft(m_TimeRemainingLabel);
			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// Bosses can be picked only when the gauntlet state is 8; the previous selection returns to
	/// its completed pose before the new one becomes current.
	/// </summary>
	public void BossButtonClick(int aBossId)
	{
		if (MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.GauntletState == 8)
		{
			SetCompletedBossAnim(m_SelectedBossId);
			SetCurrentBossAnim(aBossId);
		}
	}

	private void SetLockedBossAnim(int aBossId)
	{
		m_BossAnimators[aBossId].SetTrigger("Locked");
	}

	private void SetCompletedBossAnim(int aBossId)
	{
		if (MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.HasChestReward(aBossId))
		{
			m_BossAnimators[aBossId].SetTrigger("BossCompletedWithChest");
		}
		else
		{
			m_BossAnimators[aBossId].SetTrigger("BossCompleted");
		}
	}

	private void SetCompletedBossIdle(int aBossId)
	{
		if (MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.HasChestReward(aBossId))
		{
			m_BossAnimators[aBossId].SetTrigger("CompletedChestIdle");
		}
		else
		{
			m_BossAnimators[aBossId].SetTrigger("CompletedIdle");
		}
	}

	private void SetCurrentBossAnim(int aBossId)
	{
		if (MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.HasChestReward(aBossId))
		{
			m_BossAnimators[aBossId].SetTrigger("NextBossWithChest");
		}
		else
		{
			m_BossAnimators[aBossId].SetTrigger("NextBoss");
		}
		// Every call moves the selection, so this method is the one place that changes which boss
		// Confirm will launch.
		m_SelectedBossId = aBossId;
	}

	public void OnAnimInAnimEvent()
	{
	}

	public void LoginButtonClick()
	{
		// Ignores taps while a connection attempt started here is still pending.
		if (m_IsCheckingConnection)
		{
			return;
		}
		m_IsCheckingConnection = true;
		// The loading popup opened here is closed by both connection callbacks.
		MonoSingleton<PopupManagerGame>.Instance.OpenLoadingPopup();
		MonoSingleton<LegoIdManager>.Instance.TryConnection(EErrorCode.OFFLINE_FOR_LEGO_ID_LOGIN, false, true, OnRegisterConnectionSucceeded, OnRegisterConnectionFailed, null);
	}

	protected virtual void OnRegisterConnectionSucceeded()
	{
		MonoSingleton<LegoIdManager>.Instance.Register();
		MonoSingleton<PopupManagerGame>.Instance.CloseLoadingPopup();
		m_IsCheckingConnection = false;
	}

	protected virtual void OnRegisterConnectionFailed()
	{
		MonoSingleton<PopupManagerGame>.Instance.CloseLoadingPopup();
		m_IsCheckingConnection = false;
	}

	public void ConfirmButtonClick()
	{
		// The mission is looked up before the popup hides, while m_SelectedBossId still holds the
		// chosen boss.
		MissionData currentGauntletMissionData = MonoSingleton<WorldMapManager>.Instance.WorldMapHud.GetCurrentGauntletMissionData(m_SelectedBossId);
		// Clearing the current challenge means the gauntlet fight starts without one.
		MonoSingleton<ChallengeManager>.Instance.CurrentChallenge = null;
		MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
		MonoSingleton<CombatTransitionManager>.Instance.PrepareCombat(currentGauntletMissionData, false);
		MonoSingleton<InputManager>.Instance.UnregisterBackButton(CloseButtonClick);
	}

	public void CloseButtonClick()
	{
		if (m_CanBeClosed)
		{
			HideScreen();
		}
	}

	/// <summary>
	/// Also subscribed to the weekly-boss event in Start, so a new weekly boss closes the popup
	/// regardless of m_CanBeClosed.
	/// </summary>
	private void HideScreen()
	{
		MonoSingleton<InputManager>.Instance.UnregisterBackButton(CloseButtonClick);
		MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
		if (m_callback != null)
		{
			m_callback();
		}
	}

	private void OnDestroy()
	{
		// The account manager may already be gone during teardown, so its events are only touched
		// when it exists.
		if (MonoSingleton<LegoIdManager>.IsInstantiated)
		{
			MonoSingleton<LegoIdManager>.Instance.OnConnectionSucceeded -= OnConnectionEvent;
			MonoSingleton<LegoIdManager>.Instance.OnConnectionFailed -= OnConnectionEvent;
			MonoSingleton<LegoIdManager>.Instance.OnLoggedIn -= OnLegoIdLogChanged;
			MonoSingleton<LegoIdManager>.Instance.OnLoggedOut -= OnLegoIdLogChanged;
		}
		MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.OnNewWeeklyBossGeneratedDelegate -= HideScreen;
		MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.OnServerConnect -= SetTimeResetLabel;
		base.OnDestroy();
	}
}
