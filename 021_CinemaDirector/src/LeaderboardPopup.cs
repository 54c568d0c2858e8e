using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardPopup : UIScreen
{
	const string BOSS_ICON_STRING = "Screens/Leaderboards/WeeklyBoss/{R}/UiWeeklyBoss{0}_Ui";
	public TimeScoreView	m_PlayerScoreView;
	public RData			m_ListItem;

	public GameObject		m_LoadingBox;
	public GameObject		m_MessageBox;
	public TextMeshProUGUI	m_MessageBoxLabel;

	public LocalizationID	m_LocNetworkError;
	public LocalizationID	m_LocNoResult;
	public LocalizationID	m_LocNoToken;

	public TextMeshProUGUI m_LeaderBoardTimerLabel;
	public TextMeshProUGUI m_BossNameLabel;
	public RawImage        m_BossImage;

	public RData	m_WeeklyBossMissionData;
	
	public VirtualScrollList m_ScrollList;
	
	private Action m_Callback;

    public override void InitInfos(object a_Infos)
    {
        var lArray = (object[])a_Infos;
        if (lArray != null && lArray.Length > 0)
        {
            m_Callback = (Action)lArray[0];
        }
    }

	public void Awake()
	{
		m_PlayerScoreView.gameObject.SetActive(false);
		HideLoading();
		HideMessage();
		
		MonoSingleton<InputManager>.Instance.OnBackButtonPressed += OnClickBack;
		#if ENABLE_ANALYTICS
		AnalyticsManager.ScreenAnalytics.StartLeaderboardScreenEvent();
		#endif 
		
		m_ScrollList.Ready += OnScrollReady;
	}
	
	void OnScrollReady(IVirtualScrollList aScroll)
	{
		RectTransform lContainer = m_ScrollList.transform.FindChildByName("Container") as RectTransform;
		lContainer.anchorMin = Vector2.zero;
		lContainer.anchorMax = Vector2.one;
		lContainer.offsetMin = new Vector2(5f, lContainer.offsetMin.y);
		lContainer.offsetMax = new Vector2(5f, lContainer.offsetMax.y);
	}
	
	public void OnClickBack()
	{
		MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= OnClickBack;
		MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
		if (m_Callback != null)
		{
			m_Callback();
		}
	}

	public void Start()
	{
		// on remet le timer et le nom à null pour pas les afficher par défaut sur le game object
		ResetVisibility();

		LoadScores();
	}

	private void ResetVisibility()
	{
		m_BossNameLabel.gameObject.SetActive(false);
		m_LeaderBoardTimerLabel.gameObject.SetActive(false);
	}
	
	protected void OnDestroy()
	{
		MonoSingleton<LegoIdManager>.Instance.OnConnectionSucceeded -= OnConnectionSucceeded;
		MonoSingleton<LegoIdManager>.Instance.OnConnectionFailed -= OnConnectionFailed;
		
		StopCoroutine(UpdateLeaderBoardTimeRemaining());
		MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= OnClickBack;

		// Boss image handling
		Resources.UnloadAsset(m_BossImage.texture);

		base.OnDestroy();
		#if ENABLE_ANALYTICS
		AnalyticsManager.ScreenAnalytics.EndLeaderboardScreenEvent();
		#endif
		base.OnDestroy();
	}

	private void LoadScores()
	{
		// wait for user connection
		MonoSingleton<LegoIdManager>.Instance.OnConnectionSucceeded += OnConnectionSucceeded;
		MonoSingleton<LegoIdManager>.Instance.OnConnectionFailed += OnConnectionFailed;
		MonoSingleton<LegoIdManager>.Instance.TryConnection(EErrorCode.LEADERBOARD_CONNECT, false, true);
	}

	private void OnConnectionSucceeded()
	{
		MonoSingleton<LegoIdManager>.Instance.OnConnectionSucceeded -= OnConnectionSucceeded;
		HideMessage();

		var token = MonoSingleton<LegoIdManager>.Instance.Token;
		if (token == string.Empty)
		{
			ShowMessage(m_LocNoToken);
			return;
		}

		ShowLoading();
		int missionId = (int)MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.m_CurrentWeeklyBoss;
		CloudServices.Instance.GetBoard(missionId, delegate(EAsyncResult boardResult, ScoreEntry[] scores)
		{
			HideLoading();
			if (boardResult == EAsyncResult.SUCCESS && scores.Length > 0)
			{
				PopulateLeaderboard(scores);
			}
			else
			{
				ShowMessage(m_LocNoResult);
			}
		});
		
		CloudServices.Instance.GetScore(token, missionId, delegate(EAsyncResult boardResult, ScoreEntry playerScore)
		{
			if (boardResult == EAsyncResult.SUCCESS)
			{
				DisplayPlayerScore(playerScore);
			}
		});

		if (MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.m_CurrentWeeklyBoss != EEnemy.NONE &&
		    MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.HasServerTime)
		{
			StartCoroutine(UpdateLeaderBoardTimeRemaining());
		}
	}

	
	private void OnConnectionFailed()
	{
		ResetVisibility();
		ShowMessage(m_LocNetworkError);
	}

	private void DisplayPlayerScore(ScoreEntry aScore)
	{
		if (aScore != null)
		{
			m_PlayerScoreView.gameObject.SetActive(true);
			m_PlayerScoreView.Score = aScore;
		}
	}

	private void PopulateLeaderboard(ScoreEntry[] aScores)
	{
		while (m_ScrollList.Count > 0)
		{
			m_ScrollList.RemoveItemAt(0);
		}

		for (int i = 0; i < aScores.Length; ++i)
		{
			var item = new VirtualScrollEntry(m_ListItem, aScores[i]);
			m_ScrollList.AddItem(item);
		}
	}

	private void ShowMessage(LocalizationID aMessage)
	{
		m_MessageBox.SetActive(true);
		m_MessageBoxLabel.text = aMessage.Text;
	}

	private void HideMessage()
	{
		m_MessageBox.SetActive(false);
	}

	private void ShowLoading()
	{
		m_LoadingBox.SetActive(true);
	}

	private void HideLoading()
	{
		m_LoadingBox.SetActive(false);
	}

	public void OnClickClose()
	{
		MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
        if (m_Callback != null)
        {
            m_Callback();
        }
    }

	IEnumerator UpdateLeaderBoardTimeRemaining()
	{
		EEnemy currentWeekly = MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.m_CurrentWeeklyBoss;
		RData weeklyBossData = EEnemyMap.GetValue(currentWeekly);
		yield return weeklyBossData.Load();
		var loadedData = weeklyBossData.target as EnemyData;
		weeklyBossData.Dispose();
		
		m_BossNameLabel.text = string.Format(LocalizationManager.GetTermTranslation("Leaderboard/Boss/TimeLeft"), loadedData.m_NameLocID.Text);
	
		Resources.UnloadAsset(m_BossImage.texture);
		m_BossImage.texture = Resources.Load<Texture>(GetBossTextureFilename(loadedData));
		m_BossImage.enabled = true;
		
		m_BossNameLabel.gameObject.SetActive(true);
		m_LeaderBoardTimerLabel.gameObject.SetActive(true);
		
		while (true)
		{
			MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.ShowGauntletTimeLeft(m_LeaderBoardTimerLabel);
			yield return new WaitForSeconds(1f);
		}
	}


    public static string GetBossTextureFilename(EnemyData aData)
    {
        string lResult = string.Empty;
        if (aData != null)
        {
            lResult = BOSS_ICON_STRING;
            lResult = lResult.Replace("{R}", MonoSingleton<AssetBundleManager>.Instance.CurrentRetinaValue.ToUpper());
            lResult = lResult.Replace("{0}", aData.BossIconName);
        }
		return lResult;
	}

    public void OnClickFightWeeklyBoss()
    {
        MonoSingleton<ChallengeManager>.Instance.SetCurrentMission(null);
        MonoSingleton<ChallengeManager>.Instance.SetCurrentChallenge(-1);
        BossProgressionManager.s_IsWeeklyRememberShown = true;
        
        if (!MonoSingleton<LegoIdManager>.Instance.IsLoggedIn)
        {
            MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.LoginLegoIdPopup);
            return;
        }

        var mission = m_WeeklyBossMissionData.target as MissionData;
        MonoSingleton<CombatTransitionManager>.Instance.PrepareCombat(mission, true);
    }
}
