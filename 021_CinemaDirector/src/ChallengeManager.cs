/*
 * Tracks challenge progress for each mission: which challenge is active in the current mission,
 * whether it was met at mission end, which challenge unique ids each mission has completed, and
 * whether each mission's all-challenges reward was granted. InitChallengeManager must run before
 * anything else, because it builds the mission list and the per-mission lists that the loaders pad
 * and every query indexes by mission position. In combat, either a timer or a curse coroutine,
 * both held in m_Timer, advances m_ElapsedTime while the battle is not paused.
 * CheckIfChallengeCompleted then judges the result and records the id. Stud rarity is rolled from
 * cumulative drop rates picked by zone, boss status and replay status. Saving copies the lists,
 * and merging unions local and cloud ids and ORs reward flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;
using I2.Loc;

public class ChallengeManager : MonoSingleton<ChallengeManager>, ISavedGameDataApplicator
{
	public const int STUD_TYPE_NUMBER = 8;
	public const string CHALLENGE_ICON_DEFAULT = "UiIconChallenge{0}_Ui";
	private const string KNIGHT_NAME_LOC_ID = "Cutscene/Character/";
	private const string COLOR_NAME_LOC_ID = "PowerColor/";
	public const int DEFAULT_VALUE = -1;

	/// <summary>
	/// Callback raised by UpdateScrollList, and only when something is subscribed.
	/// </summary>
	public Action m_OnScrollUpdated;

	/// <summary>
	/// Reward tables per zone, searched in order by GetChallengeRewardByZone, so the first entry
	/// for a zone wins; SetDropRateToAllChallengeReward overwrites the replay rates of every entry.
	/// </summary>
	public List<ChallengeReward> m_ChallengeRewardList;

	/// <summary>
	/// Used only when no current mission index is set and the combat mission is a random battle,
	/// chosen by its battle type in GetCurrentRandomMissionDropRateData.
	/// </summary>
	public ChallengeRewardDropRateData m_EasyRandomMissionChallengeRewardDropRateData;
	public ChallengeRewardDropRateData m_RegularRandomMissionChallengeRewardDropRateData;
	public ChallengeRewardDropRateData m_HardRandomMissionChallengeRewardDropRateData;

	[Header("Use ContextMenu:CreateMissionNameList to fill")]
	public List<RData> m_MissionDataRDataList;
	/// <summary>
	/// A mission's position in this list is the index used for m_ChallengeSaveList,
	/// m_LastChallengeSaveList and m_RewardCompletionSaveList.
	/// </summary>
	private List<MissionData> m_MissionDataList;
	/// <summary>
	/// Indexed by the rarity enum's integer value; COMMON never reads it, because that rarity uses
	/// the challenge's own reward color instead.
	/// </summary>
	public List<Color> m_RarityStudColor;
	/// <summary>
	/// Both stud color lists are indexed by the power color's integer value minus one, so the color
	/// whose value is 1 maps to element 0.
	/// </summary>
	public List<Color> m_ChallengeStudColor;
	public List<Color> m_ChallengeNonCraftableStudColor;
	public ChallengeBitData m_ChallengeBitData;

	public int m_MusicAccelerationTimerBeforeEnd = 30;
	public float m_MusicAccelerationSpeed = 1.5f;

	/// <summary>
	/// Set by either SetCurrentChallengeRarety overload and read for the stud color and the rarity
	/// name.
	/// </summary>
	private EChallengeRarity m_CurrentChallengeRarity = EChallengeRarity.COMMON;

	/// <summary>
	/// One list per mission index holding the unique ids of completed challenges; this list is
	/// written to and read from the save data.
	/// </summary>
	private List<List<int>> m_ChallengeSaveList;
	/// <summary>
	/// Same shape as m_ChallengeSaveList, seeded from it on load and extended by
	/// CompleteLastChallenge; it decides replay drop rates and pending last-challenge feedback, and
	/// is not written to saves.
	/// </summary>
	private List<List<int>> m_LastChallengeSaveList;
	/// <summary>
	/// One flag per mission index, set once the reward for completing every challenge of that
	/// mission has been granted.
	/// </summary>
	private List<bool> m_RewardCompletionSaveList;

	private ChallengeData m_CurrentChallenge;
	/// <summary>
	/// Holds only the unique id of the challenge played in the mission that just ended; set by
	/// CloneCurrentChallengeInLast and cleared by ResetLastChallenge.
	/// </summary>
	private ChallengeData m_LastChallenge;

	private MissionData m_MissionDataChallengeTrigger;

	private MissionData m_ScrollListMissionData;

	/// <summary>
	/// Shared by the timer and the curse coroutines, so starting either one stops whatever is
	/// stored here first.
	/// </summary>
	private Coroutine m_Timer;
	private Coroutine m_LoadReminderNotification;

	private bool m_LastHasFailedChallenge;

	/// <summary>
	/// -1 means no mission is selected, and the challenge queries then answer false or null.
	/// </summary>
	private int m_CurrentMissionIndex;
	/// <summary>
	/// Seconds counted by the running coroutine; paused battle time is not added.
	/// </summary>
	public float m_ElapsedTime;

	/// <summary>
	/// Reset by SetCurrentChallenge and recomputed by CheckIfChallengeCompleted.
	/// </summary>
	private bool m_IsChallengeDoneInCurrentMission;

	public RData m_ChallengeSoundBank;

	public bool m_FirstTimeCraftingPopup;

	/// <summary>
	/// HasCompletedAllChallengesFor demands exactly this many completed challenges.
	/// </summary>
	private const int MAX_CHALLENGE_TO_COMPLETE = 5;

	public MissionData MissionDataChallengeTrigger
	{
		get { return m_MissionDataChallengeTrigger; }
		private set { m_MissionDataChallengeTrigger = value; }
	}

	public MissionData ScrollListMissionData
	{
		get {return m_ScrollListMissionData;}
		set {m_ScrollListMissionData = value;}
	}

	protected override void Init()
	{
	}

	/// <summary>
	/// Builds the mission list and one empty save entry per mission, so all three per-mission lists
	/// start with the same length as the mission list. It must run before the save loaders, which
	/// pad against these counts.
	/// </summary>
	public void InitChallengeManager()
	{
		int missionCount = m_MissionDataRDataList.Count;

		m_RewardCompletionSaveList = new List<bool>(missionCount);

		m_MissionDataList = new List<MissionData>();
		for (int n = 0; n < missionCount; n++)
		{
			m_MissionDataList.Add(m_MissionDataRDataList[n].target as MissionData);
			m_RewardCompletionSaveList.Add(false);
		}
		m_MissionDataRDataList.Clear();

		m_CurrentMissionIndex = -1;

		m_ChallengeSaveList = new List<List<int>>();
		m_LastChallengeSaveList = new List<List<int>>();

		for (int n = 0; n < m_MissionDataList.Count; n++)
		{
			m_ChallengeSaveList.Add(new List<int>());
			m_LastChallengeSaveList.Add(new List<int>());
		}

		m_CurrentChallenge = null;
	}

	/// <summary>
	/// A null or empty save keeps the empty lists from InitChallengeManager. Otherwise the loaded
	/// list is adopted as it is, and both it and the last-challenge list are padded with empty
	/// lists up to the mission count. For example, a save with 10 missions loaded into a game with
	/// 12 gets two empty lists appended to each.
	/// </summary>
	public void LoadChallengeSaved(List<List<int>> aChallengeSaveList)
	{
		if (aChallengeSaveList != null && aChallengeSaveList.Count > 0)
		{
			m_ChallengeSaveList = aChallengeSaveList;
			while (m_ChallengeSaveList.Count < m_MissionDataList.Count)
			{
				m_ChallengeSaveList.Add(new List<int>());
				m_LastChallengeSaveList.Add(new List<int>());
			}

			List<int> l_List;
			int l_ChallengeIndex;
			// Copies every saved id into the last-challenge list once, so challenges finished in
			// an earlier session count as replays when drop rates are chosen.
			for (int i = 0; i < m_ChallengeSaveList.Count; i++)
			{
				l_List = m_ChallengeSaveList[i];
				for (int j = 0; j < l_List.Count; j++)
				{
					l_ChallengeIndex = l_List[j];
					if (!m_LastChallengeSaveList[i].Contains(l_ChallengeIndex))
					{
						m_LastChallengeSaveList[i].Add(l_ChallengeIndex);
					}
				}
			}
		}
	}

	/// <summary>
	/// Pads the loaded flags with false up to the current mission count and adopts that list. It
	/// then grants any reward still owed: a mission with all challenges done but no flag gets its
	/// reward and the flag. This relies on LoadChallengeSaved having run first, which is the order
	/// ApplyFromSaveGameData uses.
	/// </summary>
	public void LoadRewardCompletionSaved(List<bool> aRewardCompletionSaveList)
	{
		if (aRewardCompletionSaveList != null && aRewardCompletionSaveList.Count > 0)
		{
			while (m_RewardCompletionSaveList.Count > aRewardCompletionSaveList.Count)
			{
				aRewardCompletionSaveList.Add(false);
			}
			m_RewardCompletionSaveList = aRewardCompletionSaveList;
			int missionCount = m_RewardCompletionSaveList.Count;

			for(int i = 0; i < missionCount; i++)
			{
				MissionData l_MissionData = GetMissionDataByIndex(i);
				if(HasCompletedAllChallengesFor(l_MissionData) && !HasRewardCompletionDoneFor(i))
				{
					GiveChallengeCompletionReward(l_MissionData);
					CompleteRewardCompletion(i);
				}
			}
		}
	}
	protected void OnDestroy()
	{
		// The coroutines are stopped before m_CurrentChallenge is cleared, because both stop
		// methods only act when the current challenge has the matching type.
		StopChallengeTimer();
		StopChallengeCurse();

		if(m_ChallengeSaveList != null)
		{
			m_ChallengeSaveList.Clear();
			m_ChallengeSaveList = null;
		}

		if(m_LastChallengeSaveList != null)
		{
			m_LastChallengeSaveList.Clear();
			m_LastChallengeSaveList = null;
		}

		if(m_RewardCompletionSaveList != null)
		{
			m_RewardCompletionSaveList.Clear();
			m_RewardCompletionSaveList = null;
		}

		m_CurrentChallenge = null;

		base.OnDestroy();
	}

	#region CHALLENGE TIMER

	/// <summary>
	/// Acts only for a TIMER challenge and only while the combat HUD exists. It resets the elapsed
	/// time and starts the HUD visual.
	/// </summary>
	public void StartChallengeTimer()
	{
		if(CurrentChallengeId != EChallenge.TIMER)
		{
			return;
		}

		CombatHUD l_CombatHUD = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.CombatHUD).m_Screen) as CombatHUD;
		if(l_CombatHUD == null)
		{
			return;
		}

		m_ElapsedTime = 0f;
		l_CombatHUD.m_ChallengeTimerSection.SetActive(true);
		l_CombatHUD.m_ChallengeTimer.StartTimerVisual(false);

		// In a boss mission's first fight the coroutine is not started here;
		// StartTimerAfterIntroCutscene starts it once the intro has played.
		if(GetCurrentMission().BattleType == EBattleType.BOSS && MonoSingleton<EnemySpawnManager>.Instance.TotalFightCount == 1)
		{
			// Start animation at game intro, start timer after cutscene end
			return;
		}

		StartTimer();
	}

	/// <summary>
	/// Stops any coroutine already stored so that only one of them adds to m_ElapsedTime. It does
	/// not reset the time, so after InterruptChallengeTimer the count resumes from where it
	/// stopped.
	/// </summary>
	private void StartTimer()
	{
		if(m_Timer != null)
		{
			StopCoroutine(m_Timer);
		}

		m_Timer = StartCoroutine(UpdateChallengeTimer());
	}

	/// <summary>
	/// Runs until it is stopped with StopCoroutine, adding each frame's delta time only while
	/// CombatManager reports the battle as not paused.
	/// </summary>
	public IEnumerator UpdateChallengeTimer()
	{
		while(true)
		{
			if(!MonoSingleton<CombatManager>.Instance.IsBattlePaused())
			{
				m_ElapsedTime += Time.deltaTime;
			}

			yield return null;
		}
	}


	public void StartTimerAfterIntroCutscene()
	{
		if(CurrentChallengeId != EChallenge.TIMER)
		{
			return;
		}

		StartTimer();
	}


    /// <summary>
    /// Compares whole elapsed seconds with the challenge limit: at 59.9 s against a 60 s limit, the
    /// floor of 59 is below 60, so the timer has not elapsed. It needs a current challenge to be
    /// set.
    /// </summary>
    public bool HasTimerElapsed()
    {
        return MonoSingleton<ChallengeManager>.Instance.ElapsedTimeToInt >= MonoSingleton<ChallengeManager>.Instance.CurrentChallenge.m_Time;
    }

    /// HIDE
    public void HideChallengeReminderNotification()
    {
        // Only hides a reminder screen that already exists; it never creates one.
        ChallengeReminderNotification challengeReminderNotificationScreen = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.ChallengeReminderNotification].m_Screen) as ChallengeReminderNotification;
        if (challengeReminderNotificationScreen != null)
        {
            challengeReminderNotificationScreen.HideNotification();
        }
    }

    // SHOW 
    public void ShowChallengeReminderNotification()
    {
		// Like the hide method, this only works on a reminder screen that already exists;
		// ShowChallengeReminder is the path that creates it.
		ChallengeReminderNotification challengeReminderNotificationScreen = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.ChallengeReminderNotification].m_Screen) as ChallengeReminderNotification;
		if (challengeReminderNotificationScreen != null)
		{
			challengeReminderNotificationScreen.ShowNotification();
		}
    }

	/// <summary>
	/// Stops counting but leaves m_ElapsedTime, the HUD visual and any pending reminder untouched,
	/// unlike StopChallengeTimer.
	/// </summary>
	public void InterruptChallengeTimer()
	{
		if(CurrentChallengeId != EChallenge.TIMER)
		{
			return;
		}

		if(m_Timer == null)
		{
			return;
		}

		StopCoroutine(m_Timer);
		m_Timer = null;
	}

	/// <summary>
	/// Besides stopping the count, cancels a pending reminder load and tells the HUD timer whether
	/// the challenge succeeded. If no timer coroutine is running it returns early, and the HUD is
	/// not updated.
	/// </summary>
	public void StopChallengeTimer(bool aSuccess = true)
	{
		if(CurrentChallengeId != EChallenge.TIMER)
		{
			return;
		}

		if(m_Timer == null)
		{
			return;
		}

		StopCoroutine(m_Timer);
		m_Timer = null;
		if(m_LoadReminderNotification != null)
		{
			StopCoroutine(m_LoadReminderNotification);
			m_LoadReminderNotification = null;
		}

		CombatHUD aCombatHUD = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.CombatHUD).m_Screen) as CombatHUD;
		if(aCombatHUD == null)
		{
			return;
		}

		aCombatHUD.m_ChallengeTimer.StopTimerVisual(aSuccess);
	}

	/// <summary>
	/// Restarts only the HUD timer visual; the elapsed time and the coroutine are not touched.
	/// </summary>
	public void StartChallengeVisual()
	{
		CombatHUD aCombatHUD = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.CombatHUD).m_Screen) as CombatHUD;
		if(aCombatHUD == null)
		{
			return;
		}

		aCombatHUD.m_ChallengeTimer.StartTimerVisual(false);
	}

	/// <summary>
	/// Replaces any reminder load still in progress and remembers the failure flag so that
	/// ShowLastReminderNotification can show the reminder again later.
	/// </summary>
	public void ShowChallengeReminder(bool aHasFailedChallenge, bool aIsVisibleAtStart, Action OnHideChallengeReminderCallback = null)
	{
		if(m_LoadReminderNotification != null)
		{
			StopCoroutine(m_LoadReminderNotification);
		}

		m_LoadReminderNotification = StartCoroutine(LoadReminderNotification(aHasFailedChallenge, aIsVisibleAtStart, OnHideChallengeReminderCallback));
		m_LastHasFailedChallenge = aHasFailedChallenge;
	}

	/// <summary>
	/// If the reminder screen already exists, this only turns its failed feedback on, never off,
	/// and neither changes its visibility nor attaches the callback. Otherwise it creates the
	/// widget, waits for it to load, applies the start visibility and subscribes the hide callback.
	/// </summary>
	private IEnumerator LoadReminderNotification(bool aHasFailedChallenge, bool aIsVisibleAtStart, Action OnHideChallengeReminderCallback = null)
	{
		ChallengeReminderNotification challengeReminderNotificationScreen = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.ChallengeReminderNotification].m_Screen) as ChallengeReminderNotification;
		if(challengeReminderNotificationScreen != null)
		{
			if(aHasFailedChallenge)
			{
				challengeReminderNotificationScreen.m_FailedFeedback.SetActive(true);
			}
		}
		else
		{
			Coroutine<UIScreen> challengeReminderNotification = UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.ChallengeReminderNotification, new object[] { aHasFailedChallenge });
			yield return challengeReminderNotification.coroutine;

			GameObject challengeReminderNotificationGO = challengeReminderNotification.Value.gameObject;
			challengeReminderNotificationGO.SetActive(aIsVisibleAtStart);

			ChallengeReminderNotification challengeReminderNotificationComponent = challengeReminderNotificationGO.GetComponent<ChallengeReminderNotification>();
			challengeReminderNotificationComponent.OnHideChallengeReminder += OnHideChallengeReminderCallback;
		}
	}

	public void ShowLastReminderNotification()
	{
		// Shows the reminder visible from the start and with no hide callback.
		ShowChallengeReminder(m_LastHasFailedChallenge, true);
	}

	#endregion

	#region CHALLENGE CURSE

	/// <summary>
	/// Acts only for a CURSE challenge. It reuses m_Timer and m_ElapsedTime, replacing any
	/// coroutine already stored there.
	/// </summary>
	public void StartChallengeCurse()
	{
		if(CurrentChallengeId != EChallenge.CURSE)
		{
			return;
		}

		if(m_Timer != null)
		{
			StopCoroutine(m_Timer);
		}

		m_ElapsedTime = 0f;
		m_Timer = StartCoroutine(UpdateCurse());
	}

	/// <summary>
	/// The tick length, the damage ratio and the color are read once when the coroutine starts, so
	/// later edits to the current challenge have no effect until it is restarted.
	/// </summary>
	private IEnumerator UpdateCurse()
	{
		float curseDamageTick = ChallengeManager.Instance.CurrentChallenge.m_CurseDamageTick;
		float curseDamageRatio = ChallengeManager.Instance.CurrentChallenge.m_CurseDamageRatio;
		Color curseDamageColor = ChallengeManager.Instance.CurrentChallenge.m_CurseDamageColor;

		while(true)
		{
			if(!MonoSingleton<CombatManager>.Instance.IsBattlePaused())
			{
				m_ElapsedTime += Time.deltaTime;
				// Each time the unpaused time reaches one tick, the controlled knight takes
				// damage. The counter then restarts at zero, dropping any overshoot, and this
				// happens even when there is no target, so ticks keep their pace.
				if(m_ElapsedTime >= curseDamageTick)
				{
					CharacterController target = MonoSingleton<CombatManager>.Instance.GetControlledKnight();
					if(target)
					{
						// Damage is a percentage of max HP, rounded up: with MaxHP 250 and a ratio
						// of 3, 7.5 becomes 8.
						int curseDamage = Mathf.CeilToInt(target.MaxHP * curseDamageRatio / 100f);
						// Capped at the current HP so HP never goes below zero: with 5 HP left,
						// the 8 damage becomes 5, HP reaches 0 and the knight is sent KO below.
						curseDamage = curseDamage > target.HP ? target.HP : curseDamage;

						//Damage anim
						MonoSingleton<CombatManager>.Instance.ShowDamage(target.VisualReference.OverheadTransform.transform.position, curseDamage, curseDamageColor, 0.02f);
						target.HP -= curseDamage;

						//Effect

						EFX l_EfxType = target is MechController ? EFX.CURSE_DAMAGE_MECH:EFX.CURSE_DAMAGE_KNIGHT;
						PlayingFX l_FX = MonoSingleton<FXManager>.Instance.PlayFX(l_EfxType, 1f, "CombatSpecific");
						l_FX.transform.parent = (target.VisualReference as KnightVisualReference).SpecialEffectBone;
						l_FX.transform.localPosition = Vector3.zero;
						l_FX.transform.localRotation = Quaternion.identity;

						//Sound
						MonoSingleton<GameAudioManager>.Instance.Play3DSound("CurseDamage_SFX", (target.VisualReference as KnightVisualReference).SpecialEffectBone.position, 0f, 500);

						if(target.IsDead())
						{
							target.GoKO();
						}
					}

					m_ElapsedTime = 0f;
				}
			}

			yield return null;
		}
	}

	/// <summary>
	/// Stops the curse only when the current challenge is a curse and a coroutine is running;
	/// m_ElapsedTime keeps its value.
	/// </summary>
	public void StopChallengeCurse()
	{
		if(CurrentChallengeId != EChallenge.CURSE)
		{
			return;
		}

		if(m_Timer == null)
		{
			return;
		}

		StopCoroutine(m_Timer);
		m_Timer = null;
	}

	#endregion

	#region MISSION MANAGEMENT

	/// <summary>
	/// Returns the missions of the given zone that ProgressionManager reports as completed, in
	/// mission list order; the list is empty when none match.
	/// </summary>
	public List<MissionData> GetMissionDataListByZone(EZoneIndex a_ZoneIndex)
	{
		List<MissionData> l_MissionDataList = new List<MissionData>();
		MissionData l_MissionData;
		int missionDataCount = m_MissionDataList.Count;
		for(int n = 0; n < missionDataCount; n++)
		{
			l_MissionData = m_MissionDataList[n];
			if(l_MissionData.m_ZoneIndex == a_ZoneIndex && MonoSingleton<ProgressionManager>.Instance.IsMissionCompleted(l_MissionData.Id))
			{
				l_MissionDataList.Add(l_MissionData);
			}
		}

		return l_MissionDataList;
	}

	/// <summary>
	/// A mission missing from the list gives index -1, which makes GetCurrentMission return null
	/// and the challenge queries return false.
	/// </summary>
	public void SetCurrentMission(MissionData a_Mission)
	{
		m_CurrentMissionIndex = m_MissionDataList.IndexOf(a_Mission);
	}

	public MissionData GetCurrentMission()
	{
		return m_CurrentMissionIndex >= 0 ? m_MissionDataList[m_CurrentMissionIndex] : null;
	}

	private MissionData GetMissionDataByIndex(int aIndex)
	{
		return m_MissionDataList[aIndex];
	}

	#endregion

	#region CHALLENGE MANAGEMENT

	/// <summary>
	/// Needs SetCurrentMission to have been called first. With no mission, or no challenge matching
	/// the unique id, the current challenge becomes null and its id reads as NONE.
	/// </summary>
	public void SetCurrentChallenge(int a_ChallengeIndex)
	{
		m_IsChallengeDoneInCurrentMission = false;

		m_CurrentChallenge = m_CurrentMissionIndex != -1 ? m_MissionDataList[m_CurrentMissionIndex].GetChallengeByUniqueId(a_ChallengeIndex) : null;
	}

	/// <summary>
	/// Looks up the given mission's position, so this works for any listed mission; a mission not
	/// in the list answers false.
	/// </summary>
	public bool IsChallengeDoneForMission(MissionData a_Mission, int a_ChallengeIndex)
	{
		int l_MissionIndex = m_MissionDataList.IndexOf(a_Mission);
		return l_MissionIndex != -1 ? m_ChallengeSaveList[l_MissionIndex].Contains(a_ChallengeIndex) : false;
	}

	public bool IsChallengeDone(int a_ChallengeIndex)
	{
		return m_CurrentMissionIndex != -1 ? m_ChallengeSaveList[m_CurrentMissionIndex].Contains(a_ChallengeIndex) : false;
	}

	/// <summary>
	/// NONE and RANDOM_MISSION challenges are never saved. Otherwise the unique id is added to the
	/// current mission's list once, which relies on a valid current mission index.
	/// </summary>
	private void CompleteCurrentChallenge()
	{
		if(CurrentChallengeId == EChallenge.NONE || ChallengeManager.Instance.CurrentChallengeId== EChallenge.RANDOM_MISSION)
		{
			// No challenge to complete
			return;
		}

		if(!m_ChallengeSaveList[m_CurrentMissionIndex].Contains(m_CurrentChallenge.m_UniqueId))
		{
			m_ChallengeSaveList[m_CurrentMissionIndex].Add(m_CurrentChallenge.m_UniqueId);
		}
	}

	public bool IsLastChallengeDone(int a_ChallengeIndex)
	{
        return m_CurrentMissionIndex != -1 ? m_LastChallengeSaveList[m_CurrentMissionIndex].Contains(a_ChallengeIndex) : false;
	}

	/// <summary>
	/// Records the current challenge id in the last-challenge list, so later rewards use replay
	/// rates and HasLastChallengeFeedback stops reporting it.
	/// </summary>
	public void CompleteLastChallenge()
	{
		if(CurrentChallengeId == EChallenge.NONE || ChallengeManager.Instance.CurrentChallengeId== EChallenge.RANDOM_MISSION)
		{
			// No challenge to complete
			return;
		}

		if(!m_LastChallengeSaveList[m_CurrentMissionIndex].Contains (m_CurrentChallenge.m_UniqueId))
		{
			m_LastChallengeSaveList[m_CurrentMissionIndex].Add(m_CurrentChallenge.m_UniqueId);
		}
	}

	public void ResetLastChallenge()
	{
		m_LastChallenge = null;
	}

	public ChallengeData GetLastChallenge()
	{
		return m_LastChallenge;
	}

	public bool HasLastChallengeFeedback()
	{
		// Feedback is pending while the last challenge's id is not yet in the current mission's
		// last-challenge list.
		ChallengeData l_LastChallenge = GetLastChallenge();
		if (l_LastChallenge == null)
		{
			return false;
		}

		return !IsLastChallengeDone(l_LastChallenge.m_UniqueId);
	}

	//Current Challenge become last challenge
	private void CloneCurrentChallengeInLast()
	{
		// NONE and RANDOM_MISSION leave m_LastChallenge as it was. Only the unique id is carried
		// over, which is the field HasLastChallengeFeedback reads.
		if (CurrentChallenge == null || CurrentChallengeId == EChallenge.NONE || ChallengeManager.Instance.CurrentChallengeId== EChallenge.RANDOM_MISSION)
		{
			// No challenge to complete
			return;
		}

		m_LastChallenge = new ChallengeData(CurrentChallenge.m_UniqueId);
	}

	public bool IsChallengeDoneInCurrentMission()
	{
		return m_IsChallengeDoneInCurrentMission;
	}

	/// <summary>
	/// Takes a position in the reward flag list; IsCompletionReadyFor passes the mission's
	/// MissionChallengeId, while LoadRewardCompletionSaved passes the mission list index.
	/// </summary>
	public bool HasRewardCompletionDoneFor(int aMissionId)
	{
		return m_RewardCompletionSaveList[aMissionId];
	}

	public void CompleteRewardCompletion(int aMissionId)
	{
		m_RewardCompletionSaveList[aMissionId] = true;
	}

	/// <summary>
	/// Walks at most five challenges and stops at the first missing one. It is true only when five
	/// exist and all are done, so a mission with four challenges, all done, counts 4 and never
	/// qualifies.
	/// </summary>
	public bool HasCompletedAllChallengesFor(MissionData aMissionData)
	{
		ChallengeData l_Challenge = null;
		int l_CompletedChallengeCount = 0;
		for(int n = 0; n < MAX_CHALLENGE_TO_COMPLETE; n++)
		{
			l_Challenge = aMissionData.GetChallengeByIndex(n);
			if(l_Challenge == null)
			{
				break;
			}

			if(ChallengeManager.Instance.IsChallengeDoneForMission(aMissionData, l_Challenge.m_UniqueId))
			{
				l_CompletedChallengeCount++;
			}
		}

		return l_CompletedChallengeCount == MAX_CHALLENGE_TO_COMPLETE;
	}

	/// <summary>
	/// Rolls or picks a rarity with GetChallengeCompletionRarity, adds one stud of it to the
	/// challenge inventory and returns it to the caller.
	/// </summary>
	public EChallengeRarity GiveChallengeCompletionReward(MissionData aMissionData)
	{
		EChallengeRarity l_Rarity = GetChallengeCompletionRarity(aMissionData);
		InventoryManager.Challenge.AddStudsWithQuantity(l_Rarity, 1, false);

		return l_Rarity;
	}

	public bool IsCompletionReadyFor(MissionData aMissionData)
	{
		return HasCompletedAllChallengesFor(aMissionData) && !HasRewardCompletionDoneFor(aMissionData.MissionChallengeId);
	}

	/// <summary>
	/// The last challenge is captured before the KO check, so it is recorded even when the mission
	/// ends with a knight down. A KO leaves the done flag false.
	/// </summary>
	public void CheckIfChallengeCompleted(bool aKnightKO = false)
	{
		m_IsChallengeDoneInCurrentMission = false;

		//Create last challenge
		CloneCurrentChallengeInLast();

		//If one player die, we don't give any reward
		if(aKnightKO)
		{
			return;
		}

		//Mission test end
		if(CurrentChallengeId != EChallenge.NONE)
		{
			if(CurrentChallengeId == EChallenge.TIMER)
			{
				// A TIMER challenge counts in whole seconds: with a 90 s limit, 89.7 s floors to
				// 89 and succeeds, while 90.2 s floors to 90 and fails.
				if(ElapsedTimeToInt < CurrentChallenge.m_Time)
				{
					m_IsChallengeDoneInCurrentMission = true;
				}
			}
			else
			{
				// Every other challenge type is met just by ending the mission without a KO.
				// RANDOM_MISSION also sets the flag, but CompleteCurrentChallenge does not save
				// it.
				m_IsChallengeDoneInCurrentMission = true;
			}

			if(m_IsChallengeDoneInCurrentMission)
			{
				CompleteCurrentChallenge();
			}
		}
	}

	public bool IsChallengeActive()
	{
		return CurrentChallengeId != EChallenge.NONE;
	}

	private Color GetCurrentChallengeStudColor()
	{
		return GetStudColor(m_CurrentChallenge.m_RewardColor);
	}

	/// <summary>
	/// Picks the craftable or non-craftable palette; the index is the color's value minus one.
	/// </summary>
	public Color GetStudColor(EPowerColor aPowerColor, bool aCraftable = true)
	{
		if(aCraftable)
		{
			return m_ChallengeStudColor[(int)aPowerColor-1];
		}
		else
		{
			return m_ChallengeNonCraftableStudColor[(int)aPowerColor-1];
		}
	}

	/// <summary>
	/// COMMON uses the current challenge's reward color, so a current challenge must be set; every
	/// other rarity uses its own rarity color.
	/// </summary>
	public Color GetCurrentChallengeRarityStudColor()
	{
		if(m_CurrentChallengeRarity == EChallengeRarity.COMMON)
		{
			return GetCurrentChallengeStudColor();
		}

		return m_RarityStudColor[(int)m_CurrentChallengeRarity];
	}

	public EChallengeRarity GetCurrentChallengeRarity()
	{
		return m_CurrentChallengeRarity;
	}

	/// <summary>
	/// Rolls a new rarity from the drop table that fits the current mission and its replay state.
	/// </summary>
	public void SetCurrentChallengeRarety()
	{
		ChallengeRewardDropRateData l_DropRateData = GetCurrentDropRateData();

		m_CurrentChallengeRarity = ComputeChallengeRarity(l_DropRateData);
	}

	public void SetCurrentChallengeRarety(EChallengeRarity aRarety)
	{
		m_CurrentChallengeRarity = aRarety;
	}

	/// <summary>
	/// Random battles get a fixed rarity by type: HARD gives gold, REGULAR gives silver and any
	/// other type gives bronze. Story missions roll from their zone's completion table.
	/// </summary>
	public EChallengeRarity GetChallengeCompletionRarity(MissionData aMissionData)
	{
		if(aMissionData.m_IsRandomBattle)
		{
			EChallengeRarity l_ChallengeRarety = EChallengeRarity.BRONZE;

			if(aMissionData.BattleType == EBattleType.HARD)
			{
				l_ChallengeRarety = EChallengeRarity.GOLD;
			}
			else if(aMissionData.BattleType == EBattleType.REGULAR)
			{
				l_ChallengeRarety = EChallengeRarity.SILVER;
			}
			else if(aMissionData.BattleType == EBattleType.EASY)
			{
				l_ChallengeRarety = EChallengeRarity.BRONZE;
			}

			return l_ChallengeRarety;
		}	
		ChallengeRewardDropRateData l_DropRateData = GetChallengeRewardByMission(aMissionData).m_RewardChallengeCompletionValue;
		return ComputeChallengeRarity(l_DropRateData);
	}

	/// <summary>
	/// With a current mission, one of four tables of the zone's reward is chosen from two tests:
	/// boss or not, and whether the current challenge id is already in the last-challenge list,
	/// meaning a replay. That path needs a current challenge. Without a mission, the random mission
	/// tables are used.
	/// </summary>
	private ChallengeRewardDropRateData GetCurrentDropRateData()
	{
		MissionData l_MissionData = GetCurrentMission();

		//Mission
		if(l_MissionData)
		{
			bool  l_IsChallengeDoneInLastMission = IsLastChallengeDone(m_CurrentChallenge.m_UniqueId);
			bool  l_IsABossMission = l_MissionData.BattleType == EBattleType.BOSS;
			ChallengeRewardDropRateData l_rewardRateData = null;

			ChallengeReward l_ChallengeReward = GetChallengeRewardByMission(l_MissionData);

			if(l_IsABossMission)
			{
				if(l_IsChallengeDoneInLastMission)
				{
					l_rewardRateData = l_ChallengeReward.m_BossRewardReplayValue;
				}
				else
				{
					l_rewardRateData = l_ChallengeReward.m_BossRewardValue;
				}
			}
			else
			{
				if(l_IsChallengeDoneInLastMission)
				{
					l_rewardRateData = l_ChallengeReward.m_RewardReplayValue;
				}
				else
				{
					l_rewardRateData = l_ChallengeReward.m_RewardValue;
				}
			}

			return l_rewardRateData;
		}
		else
		{
			return GetCurrentRandomMissionDropRateData();
		}
	}

	/// <summary>
	/// Reads the mission from CombatManager rather than the mission index. Battle types are grouped
	/// into easy, regular and hard tables; a non-random mission or any other type gets a freshly
	/// constructed table.
	/// </summary>
	private ChallengeRewardDropRateData GetCurrentRandomMissionDropRateData()
	{
		MissionData l_MissionData = MonoSingleton<CombatManager>.Instance.MissionData;
		if(l_MissionData != null && l_MissionData.m_IsRandomBattle)
		{
			switch(l_MissionData.BattleType)
			{
			case EBattleType.EASY:
			case EBattleType.MECH_EASY:
				return m_EasyRandomMissionChallengeRewardDropRateData;
			case EBattleType.MECH_REGULAR:
			case EBattleType.REGULAR:
			case EBattleType.DAILY:
				return m_RegularRandomMissionChallengeRewardDropRateData;
			case EBattleType.HARD:
			case EBattleType.BOSS:
			case EBattleType.MECH_HARD:
			case EBattleType.BOSS_GAUNTLET:
			case EBattleType.MECH_FORBIDDEN:
				return m_HardRandomMissionChallengeRewardDropRateData;
			}
		}

		return new ChallengeRewardDropRateData();
	}

	private ChallengeReward GetChallengeRewardByMission(MissionData aMissionData)
	{
		return GetChallengeRewardByZone(aMissionData.m_ZoneIndex);
	}

	/// <summary>
	/// Returns the first reward entry for the zone, or null when the zone has none.
	/// </summary>
	private ChallengeReward GetChallengeRewardByZone(EZoneIndex aZoneIndex)
	{
		for(int n = 0; n < m_ChallengeRewardList.Count; n++)
		{
			ChallengeReward challengeReward = m_ChallengeRewardList[n];

			if(challengeReward.m_ZoneIndex == aZoneIndex)
			{
				return challengeReward;
			}
		}

		return null;
	}

	/// <summary>
	/// Compares one roll in [0, 1] against running sums in the order gold, silver, bronze. With
	/// rates of 0.1, 0.2 and 0.3, a roll of 0.05 gives gold, 0.25 gives silver (sum 0.3), 0.55
	/// gives bronze (sum 0.6) and 0.8 gives COMMON. The comparison is strict, so a roll equal to a
	/// sum falls to the next tier.
	/// </summary>
	private EChallengeRarity ComputeChallengeRarity(ChallengeRewardDropRateData aDropRateData)
	{
		ChallengeRewardDropRateData dropRateData = aDropRateData;
		float l_Random = UnityEngine.Random.Range(0f, 1f);
		float l_DropRateSum = 0f;
		l_DropRateSum += dropRateData.m_GoldDropRate;
		if(l_DropRateSum > l_Random)
		{
			return EChallengeRarity.GOLD;	
		}

		l_DropRateSum += dropRateData.m_SilverDropRate;

		if(l_DropRateSum > l_Random)
		{
			return EChallengeRarity.SILVER;
		}

		l_DropRateSum += dropRateData.m_BronzeDropRate;
		if(l_DropRateSum > l_Random)
		{
			return EChallengeRarity.BRONZE;
		}

		return EChallengeRarity.COMMON;
	}

	/// <summary>
	/// Overwrites the given rarity's rate in every zone's normal and boss replay tables only;
	/// first-play tables are untouched, and COMMON changes nothing.
	/// </summary>
	public void SetDropRateToAllChallengeReward(EChallengeRarity aRarity, float aValue)
	{
		for(int n = 0; n < m_ChallengeRewardList.Count; n++)
		{
			ChallengeReward challengeReward = m_ChallengeRewardList[n];

			switch(aRarity)
			{
			case EChallengeRarity.GOLD:
				challengeReward.m_BossRewardReplayValue.m_GoldDropRate = aValue;
				challengeReward.m_RewardReplayValue.m_GoldDropRate = aValue;
				break;
			case EChallengeRarity.SILVER:
				challengeReward.m_BossRewardReplayValue.m_SilverDropRate = aValue;
				challengeReward.m_RewardReplayValue.m_SilverDropRate = aValue;
				break;
			case EChallengeRarity.BRONZE:
				challengeReward.m_BossRewardReplayValue.m_BronzeDropRate = aValue;
				challengeReward.m_RewardReplayValue.m_BronzeDropRate = aValue;
				break;
			}
		}
	}

	#endregion

	#region WORLDMAP SCROLLLIST

	/// <summary>
	/// Does nothing when the world map does not exist, and removes the challenge compass when no
	/// mission is selected. The gate is looked up by mission id, then searched from the position of
	/// m_Fortrex; if both fail, any existing compass stays.
	/// </summary>
	public void AddCompass()
	{
		if(!MonoSingleton<WorldMapManager>.IsInstantiated)
		{
			return;
		}

		if(ScrollListMissionData == null)
		{
			MonoSingleton<WorldMapManager>.Instance.WorldMapHud.DestroyCompass(Compass.EType.CHALLENGE);
			return;
		}

		Transform l_Gate = MonoSingleton<MissionManager>.Instance.GetMissionTransform(ScrollListMissionData.Id);
		if(l_Gate == null)
		{
			l_Gate = MonoSingleton<MissionManager>.Instance.FindGateByMissionId(MonoSingleton<WorldMapManager>.Instance.m_Fortrex.gameObject.transform.position, ScrollListMissionData.Id);
		}

		if(l_Gate == null)
		{
			return;
		}

		MonoSingleton<WorldMapManager>.Instance.WorldMapHud.AddCompass(l_Gate, Compass.EType.CHALLENGE);
	}

	/// <summary>
	/// Notifies subscribers that the scroll list must be refreshed.
	/// </summary>
	public void UpdateScrollList()
	{
		if(m_OnScrollUpdated != null)
		{
			m_OnScrollUpdated();
		}
	}

	#endregion

	public string GetCurrentChallengeDescription()
	{
		return GetDescription(CurrentChallenge);
	}

	/// <summary>
	/// Fills the localized template's placeholders according to the challenge type; a null
	/// challenge gives the literal "CHALLENGE_NOT_FOUND".
	/// </summary>
	public static string GetDescription(ChallengeData a_ChallengeData)
	{
		if(a_ChallengeData != null)
		{
			string l_Description = LocalizationManager.GetTermTranslation(a_ChallengeData.m_ChallengeDescLocId);
			switch(a_ChallengeData.m_Id)
			{
			case EChallenge.TIMER:
				// Formats total minutes and seconds rather than wrapping at an hour: 125 s gives
				// "02:05", and 3700 s gives "61:40".
				TimeSpan l_TimeSpan = new TimeSpan(0, 0, a_ChallengeData.m_Time);
                l_Description = l_Description.Replace("{0}", ObreVik.StringMaker.Concat(((int)(l_TimeSpan.TotalMinutes * 60) / 60).ToString("00"), ":", l_TimeSpan.Seconds.ToString("00")));
				break;
			case EChallenge.ENEMY_MORE_DAMAGE:
				// Ratios are shown as percentages, so 0.25 is written as 25.
				l_Description = l_Description.Replace("{0}", (a_ChallengeData.m_EnemyDamageRatio * 100).ToString());
				break;
			case EChallenge.ENEMY_MORE_HEALTH:
				l_Description = l_Description.Replace("{0}", (a_ChallengeData.m_EnemyHealthRatio * 100).ToString());
				break;
			case EChallenge.KNIGHT_IS_SLOWER:
				l_Description = l_Description.Replace("{0}", (a_ChallengeData.m_KnightSpeedRatio * 100).ToString());
				break;
			case EChallenge.SINGLE_FORCED:
			case EChallenge.TEAM_FORCED:
				for(int n = 0, nMax = a_ChallengeData.m_KnightList.Length; n < nMax; n++)
				{
					// Each {n} becomes the localized name of the knight type that matches the n-th
					// mech type.
					l_Description = l_Description.Replace("{"+ n +"}", LocalizationManager.GetTermTranslation(ObreVik.StringMaker.Concat(KNIGHT_NAME_LOC_ID, MechUtil.GetKnightTypeByMechType(a_ChallengeData.m_KnightList[n]).ToString())));
				}
				break;
			case EChallenge.ENEMY_IMMUNITY:
				for(int n = 0, nMax = a_ChallengeData.m_EnemyImmunityList.Length; n < nMax; n++)
				{
					// The full list length is passed so that every color name uses the plural key
					// when more than one color is listed.
					l_Description = l_Description.Replace("{"+ n +"}", LocalizationManager.GetTermTranslation(ObreVik.StringMaker.Concat(COLOR_NAME_LOC_ID, ConvertPowerColorToString(a_ChallengeData.m_EnemyImmunityList[n], nMax))));
				}
				break;
			case EChallenge.CURSE:
				// {0} is the percentage of max HP and {1} the tick in seconds, the same units
				// UpdateCurse uses.
				l_Description = l_Description.Replace("{0}", a_ChallengeData.m_CurseDamageRatio.ToString());
				l_Description = l_Description.Replace("{1}", a_ChallengeData.m_CurseDamageTick.ToString());
				break;
			case EChallenge.RANDOM_MISSION:
				break;
			}

			return l_Description;
		}

		return "CHALLENGE_NOT_FOUND";
	}

	/// <summary>
	/// The onboarding zone shares the Knightonia banner, and any zone not listed gets an empty
	/// string.
	/// </summary>
	public static string GetChallengeBannerId(EZoneIndex a_ZoneIndex)
	{
		switch(a_ZoneIndex)
		{
		case EZoneIndex.ON_BOARDING:
		case EZoneIndex.KNIGHTONIA:
			return "UiChallengeZoneKnightonia_Ui";
		case EZoneIndex.AURUMVILLE:
			return "UiChallengeZoneAurumville_Ui";
		case EZoneIndex.WASTELAND:
			return "UiChallengeZoneWasteland_Ui";
		case EZoneIndex.ROCKLAND:
			return "UiChallengeZoneRockland_Ui";
		case EZoneIndex.INSIDEFORTREX:
			return "UiChallengeZoneInsideFortrex_Ui";
		case EZoneIndex.LAVALAND:
			return "UiChallengeZoneLavaland_Ui";
		}

		return string.Empty;
	}

	/// <summary>
	/// Builds a color key suffix, adding "plural" when aLength is above 1. An unlisted color
	/// returns "Black" at once, with no plural suffix.
	/// </summary>
	public static string ConvertPowerColorToString(EPowerColor a_PowerColor, int aLength = 1)
	{
		string l_PowerColor;
		switch(a_PowerColor)
		{
		case EPowerColor.RED:
			l_PowerColor = "Red";
			break;
		case EPowerColor.GREEN:
			l_PowerColor = "Green";
			break;
		case EPowerColor.BLUE:
			l_PowerColor = "Blue";
			break;
		case EPowerColor.YELLOW:
			l_PowerColor = "Yellow";
			break;
		case EPowerColor.WHITE:
			l_PowerColor = "White";
			break;
		default:
			return "Black";
		}

		if(aLength > 1)
		{
			l_PowerColor += "plural";
		}
		return l_PowerColor;
	}

	public string GetLastStudColorToString()
	{
		return ConvertChallengeRarityToString(m_CurrentChallengeRarity);
	}

	/// <summary>
	/// COMMON and any other unlisted rarity fall back to the current challenge's reward color, so a
	/// current challenge must be set.
	/// </summary>
	public string ConvertChallengeRarityToString(EChallengeRarity aChallengeRarity)
	{
		switch(aChallengeRarity)
		{
			case EChallengeRarity.GOLD:
				return "Gold";
			case EChallengeRarity.SILVER:
				return "Silver";
			case EChallengeRarity.BRONZE:
				return "Bronze";
			default:
				return ConvertPowerColorToString(m_CurrentChallenge.m_RewardColor);
		}
	}

	/// <summary>
	/// A non-empty color list from CheatManagerNex takes priority. Otherwise the list comes from an
	/// ENEMY_IMMUNITY challenge, and it is null for any other challenge type.
	/// </summary>
	public EPowerColor[] GetColorImmunityList
	{
		get
		{
            if (MonoSingleton<CheatManagerNex>.Instance.m_PowerColorList.Count > 0)
            {
                return MonoSingleton<CheatManagerNex>.Instance.m_PowerColorList.ToArray();
            }

            return CurrentChallengeId == EChallenge.ENEMY_IMMUNITY ? m_CurrentChallenge.m_EnemyImmunityList : null;
		}
	}

	public ChallengeData CurrentChallenge
	{
		get
		{
			return m_CurrentChallenge; 
		}

		set
		{
			m_CurrentChallenge = value;
		}
	}

	public EChallenge CurrentChallengeId
	{
		get
		{
			return CurrentChallenge != null ? CurrentChallenge.m_Id : EChallenge.NONE;
		}
	}

	/// <summary>
	/// Replaces {R} in the texture linkage with the upper-cased retina value from
	/// AssetBundleManager; with no challenge or an empty linkage it returns an empty string.
	/// </summary>
	public string CurrentChallengeLinkageTexture
	{
		get
		{
			return (CurrentChallenge != null && CurrentChallenge.m_TextureLinkage.Length > 0) ? CurrentChallenge.m_TextureLinkage.Replace("{R}", MonoSingleton<AssetBundleManager>.Instance.CurrentRetinaValue.ToUpper()) : String.Empty;
		}
	}

	public bool IsColorInImmunityList(EPowerColor aColor)
	{
		bool l_Found = false;

		// True when any entry matches the color; a null immunity list always gives false.
		EPowerColor[] immunityList = GetColorImmunityList;
		if(immunityList != null)
		{
			for(int n = 0; n < immunityList.Length; n++)
			{
				if(immunityList[n] == aColor)
				{
					l_Found = true;
				}
			}
		}

		return l_Found;
	}

	/// <summary>
	/// Floors the elapsed time, so every challenge check works in whole seconds.
	/// </summary>
	public int ElapsedTimeToInt
	{
		get{return Mathf.FloorToInt(m_ElapsedTime);}
	}

	/// <summary>
	/// Both properties hand out the live lists rather than copies.
	/// </summary>
	public List<List<int>> ChallengeSaveList
	{
		get{return m_ChallengeSaveList;}
	}

	public List<bool> ChallengeRewardCompletionSaveList
	{
		get{return m_RewardCompletionSaveList;}
	}

	/// <summary>
	/// Challenges must load before reward flags, because the reward loader grants rewards owed from
	/// the completed challenges.
	/// </summary>
	public void ApplyFromSaveGameData(SaveGameData aSaveData)
	{
		ProgressionSaveData l_ProgressionSaveData = aSaveData.m_ProgressionData;
		LoadChallengeSaved(l_ProgressionSaveData.m_ChallengeSaveList);
		LoadRewardCompletionSaved(l_ProgressionSaveData.m_ChallengeRewardCompletionSaveList);
	}

	/// <summary>
	/// Clears the save's challenge list and fills it with a new list per mission, so later progress
	/// does not change the written data; the reward flags are also copied into a new list.
	/// </summary>
	public void ApplyToSaveGameData(SaveGameData aSaveData)
	{
		int l_MissionCount = m_ChallengeSaveList.Count;

		List<List<int>> l_ChallengeSaveList = aSaveData.m_ProgressionData.m_ChallengeSaveList;

		l_ChallengeSaveList.Clear();

		for(int n = 0; n < l_MissionCount; n++)
		{
			l_ChallengeSaveList.Add(new List<int>(m_ChallengeSaveList[n]));
		}

		aSaveData.m_ProgressionData.m_ChallengeRewardCompletionSaveList = new List<bool>(m_RewardCompletionSaveList);
	}

	/// <summary>
	/// Results are appended to the merged save's lists, which are not cleared first.
	/// </summary>
	public void MergeSaveGameData(SaveGameData aLocalSaveData, SaveGameData aCloudSaveData, SaveGameData aMergedSaveData)
	{
		ProgressionSaveData l_LocalProgressionSaveData = aLocalSaveData.m_ProgressionData;
		ProgressionSaveData l_CloudProgressionSaveData = aCloudSaveData.m_ProgressionData;

		ProgressionSaveData l_MergedProgressionSaveData = aMergedSaveData.m_ProgressionData;

		MergeChallengeList(l_LocalProgressionSaveData.m_ChallengeSaveList, l_CloudProgressionSaveData.m_ChallengeSaveList, l_MergedProgressionSaveData.m_ChallengeSaveList);

		MergeRewardCompletionList(l_LocalProgressionSaveData.m_ChallengeRewardCompletionSaveList, l_CloudProgressionSaveData.m_ChallengeRewardCompletionSaveList, l_MergedProgressionSaveData.m_ChallengeRewardCompletionSaveList);
	}

	/// <summary>
	/// Copies each local mission list, then unions the cloud ids into the same index, or appends
	/// the cloud list where cloud has more missions. For example, local [[1,2],[3]] and cloud
	/// [[2,4],[3],[5]] give [[1,2,4],[3],[5]]. Duplicates already inside the local lists are kept.
	/// </summary>
	private void MergeChallengeList(List<List<int>> aLocalChallengeList, List<List<int>> aCloudChallengeList, List<List<int>> aMergedChallengeList)
	{
		int l_LocalMissionCount = aLocalChallengeList.Count;
		int l_CloudMissionCount = aCloudChallengeList.Count;

		int l_ChallengeCount;

		for(int n = 0; n < l_LocalMissionCount; n++)
		{
			List<int> l_List = new List<int>();

			List<int> l_LocalChallengeList = aLocalChallengeList[n];
			l_ChallengeCount = l_LocalChallengeList.Count;

			for(int i = 0; i < l_ChallengeCount; i++)
			{
				l_List.Add(l_LocalChallengeList[i]);
			}

			aMergedChallengeList.Add(l_List);
		}

		for(int n = 0; n < l_CloudMissionCount; n++)
		{
			List<int> l_List = new List<int>();

			List<int> l_CloudChallengeList = aCloudChallengeList[n];
			l_ChallengeCount = l_CloudChallengeList.Count;

			for(int i = 0; i < l_ChallengeCount; i++)
			{
				l_List.Add(l_CloudChallengeList[i]);
			}

			if(n < aMergedChallengeList.Count)
			{
				for(int i = 0; i < l_List.Count; i++)
				{
					if(!aMergedChallengeList[n].Contains(l_List[i]))
					{
						aMergedChallengeList[n].Add(l_List[i]);
					}
				}
			}
			else
			{
				aMergedChallengeList.Add(l_List);
			}
		}

	}

	/// <summary>
	/// ORs the flags index by index up to the longer list, so a side that is missing a mission
	/// counts as false. For example, local [true,false] and cloud [false,false,true] give
	/// [true,false,true].
	/// </summary>
	private void MergeRewardCompletionList(List<bool> aLocalRewardList, List<bool> aCloudRewardList, List<bool> aMergedRewardList)
	{
		int l_LocalMissionCount = aLocalRewardList.Count;
		int l_CloudMissionCount = aCloudRewardList.Count;
		int l_MaxMissionCount = Mathf.Max(l_LocalMissionCount, l_CloudMissionCount);

		for(int n = 0; n < l_MaxMissionCount; n++)
		{
			bool l_CompletedReward = false;
			if(n < l_LocalMissionCount)
			{
				l_CompletedReward = aLocalRewardList[n];
			}
			if(n < l_CloudMissionCount)
			{
				l_CompletedReward = l_CompletedReward || aCloudRewardList[n];
			}
			aMergedRewardList.Add(l_CompletedReward);
		}
	}
}
