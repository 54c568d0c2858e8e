/*
 * Holds the four serialized quest arrays and their reward tables, and decides which quest of each
 * EQuestType is displayed. GetQuestDataListByType is the common path: it maps a type to its array,
 * optionally drops owned quests, and sorts Collect quests. Display lookup, completion checks,
 * toasts, new-quest selection and save/merge all go through it. The position of a quest in the
 * unfiltered list (sorted, for Collect) is the index stored in save data, so that ordering must
 * stay stable across sessions. Init creates the tooltip queue and the per-color share counters
 * that later calls index directly.
 */
using BelmeZa;
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;

public class QuestManager : MonoSingleton<QuestManager>, ISavedGameDataApplicator
{
	public MasteryQuestData[]			m_MasteryQuestData;
	public ShareQuestData[]				m_ShareQuestData;
	public CollectPowerQuestData[]		m_PowerQuestData;
	public LongTermQuestData[]			m_LongTermQuestData;

	/// <summary>
	/// Reward tables indexed by a quest's reward-index enum; each entry supplies both the objective
	/// count and the memory-bit payout.
	/// </summary>
	public GenericQuestReward[]			m_MasteryRewardByCount;
	public GenericQuestReward[]			m_ShareRewardByCount;
	public GenericQuestReward[]			m_PowerQuestRewardByCount;

	/// <summary>
	/// Design order of colors that GetNewIndexSortedByTier uses to hand out Master and Share quests
	/// color by color within each tier.
	/// </summary>
	public EPowerColor[]				m_MasterQuestColorOrderByDesign;
	public EPowerColor[]				m_ShareQuestColorOrderByDesign;

	public bool							m_IsSwitchingQuest = false;

	public int							m_TotalQuestDone = 0;

	[HideInInspector]
	public int[]						m_SharedQuestProgression;

	public float						m_QuestTimeOffset = 0.15f;

	[HideInInspector]
	public Queue<ToolTip>				m_ToolTips;

#region Localization
	private const string				QUEST_TYPE_IMAGE_FORMAT = "UI_ICO_{0}TypeQuest_Ui";
	private const string				QUEST_TITLE_FORMAT = "Quest/Title/{0}";
	private const string				QUEST_DESCRIPTION_FORMAT = "Quest/Objective/{0}";
#endregion


	protected override void Init()
	{
		m_ToolTips = new Queue<ToolTip>();
		// RemoveToolTip now runs on every button click until OnDestroy unsubscribes it.
		MonoSingleton<InputManager>.Instance.OnButtonClick += RemoveToolTip;

		int count = 5; // 5 is green/orange/yellow/red/blue
		m_SharedQuestProgression = new int[count];
		for (int i = 0; i < m_SharedQuestProgression.Length; i++)
		{
			m_SharedQuestProgression[i] = 0;
		}
	}

	/// <summary>
	/// Keeps each type's displayed quest, or picks a new one through GetNewQuestByType. Collect is
	/// not flagged here because its displayed quest is always the first unowned entry in sorted
	/// order.
	/// </summary>
	public void Initialize()
	{
		for (int i = 0; i < (int)EQuestType.COUNT; i++)
		{
			EQuestType questType = (EQuestType)i;

			// Get Displayed Quest, set to new if nothing is being displayed
			QuestData questData = GetCurrentDisplayedQuestDataByType(questType);
			if (questData == null)
			{
				questData = MonoSingleton<QuestManager>.Instance.GetNewQuestByType(questType);
			}

			// Set displayed bool
			if (questData != null && questType != EQuestType.Collect)
			{
				questData.m_IsDisplayed = true;
			}
		}
	}

	public void OnDestroy()
	{
		if (MonoSingleton<InputManager>.IsInstantiated)
		{
			MonoSingleton<InputManager>.Instance.OnButtonClick -= RemoveToolTip;
		}
	}

	public string GetQuestTypeImageName(EQuestType aQuestType)
	{
		return string.Format(QUEST_TYPE_IMAGE_FORMAT, aQuestType);
	}

	public string GetQuestTitleText(EQuestType aQuestType)
	{
		return LocalizationManager.GetTermTranslation(string.Format(QUEST_TITLE_FORMAT, aQuestType));
	}

	public string GetQuestDescriptionText(EQuestType aQuestType)
	{
		QuestData questData = GetCurrentDisplayedQuestDataByType (aQuestType);
		// Share objectives of at most one use the term with Singular appended, such as
		// Quest/Objective/ShareSingular.
		if (aQuestType == EQuestType.Share && questData != null && questData.GetObjectiveCount () <= 1)
			return LocalizationManager.GetTermTranslation (string.Format (QUEST_DESCRIPTION_FORMAT, aQuestType + "Singular"));
		return LocalizationManager.GetTermTranslation (string.Format (QUEST_DESCRIPTION_FORMAT, aQuestType));
	}

	/// <summary>
	/// Builds a new list on each call. With the default filter, owned quests are dropped. Collect
	/// lists are sorted with QuestData.CompareTo. A type outside the switch yields null.
	/// </summary>
	public List<QuestData> GetQuestDataListByType(EQuestType aQuestType, bool aFilterOwnedQuest = true)
	{
		List<QuestData> result = null;

		switch (aQuestType)
		{
			case EQuestType.Share:
				result = GetAvailableQuestDataList(m_ShareQuestData, aFilterOwnedQuest);
				break;
			case EQuestType.Master:
				result = GetAvailableQuestDataList(m_MasteryQuestData, aFilterOwnedQuest);
				break;
			case EQuestType.Own:
				result = GetAvailableQuestDataList(m_LongTermQuestData, aFilterOwnedQuest);
				break;
			case EQuestType.Collect:
				result = GetAvailableQuestDataList(m_PowerQuestData, aFilterOwnedQuest);
				result.Sort((QuestData i1, QuestData i2) => { return i1.CompareTo(i2); });
				break;
		}

		return result;
	}

	/// <summary>
	/// For Collect, the first unowned entry counts as displayed whatever its flag. Other types
	/// return the first unowned quest flagged m_IsDisplayed, or null.
	/// </summary>
	public QuestData GetCurrentDisplayedQuestDataByType(EQuestType aQuestType)
	{
		List<QuestData> questData = GetQuestDataListByType(aQuestType);
		if(aQuestType == EQuestType.Collect)
		{
			if(questData.Count > 0)
				return questData[0];
		}
		else
		{
			for (int i = 0; i < questData.Count; i++)
			{
				QuestData iterQuest = questData[i];
				if (iterQuest.m_IsDisplayed)
				{
					return iterQuest;
				}
			}
		}

		return null;
	}

	public bool IsEveryQuestFinishedByType(EQuestType aQuestType)
	{
		// The list already excludes owned quests, so this returns true exactly when no unowned
		// quest of the type remains.
		List<QuestData> questData = GetQuestDataListByType(aQuestType);
		for (int i = 0; i < questData.Count; i++)
		{
			if (questData[i].m_IsOwned == false)
			{
				return false;
			}
		}
		return true;
	}

#region Private Methods

	/// <summary>
	/// Copies entries in array order and skips owned ones only when filtering; the array must be
	/// non-null.
	/// </summary>
	List<QuestData> GetAvailableQuestDataList<T>(T[] childList, bool aFilterOwnedQuest) where T : QuestData
	{
		List<QuestData> availableQuests = new List<QuestData>();
		for (int i = 0; i < childList.Length; i++)
		{
			QuestData data = childList[i];
			if (!data.m_IsOwned || !aFilterOwnedQuest)
			{
				availableQuests.Add(data);
			}
		}
		return availableQuests;
	}

	/// <summary>
	/// Queues at most one toast per displayed quest. m_HasShownToast, which is also saved, stops
	/// the same quest from toasting again.
	/// </summary>
	public void RefreshToastSystem()
	{
		for (int i = 0; i < (int)EQuestType.COUNT ; i++)
		{
			EQuestType questType = (EQuestType)i;
			
			// Get Displayed Quest, set to new if nothing is being displayed
			QuestData questData = GetCurrentDisplayedQuestDataByType(questType);

			if(questData == null)
				continue;

			if (GetCompletionReadyByType(questType) && !questData.m_HasShownToast)
			{
				questData.m_HasShownToast = true;
				MonoSingleton<ToastManager>.Instance.AddQuestToast(questType);
			}
		}
	}

	/// <summary>
	/// True as soon as any type's displayed quest is unowned and has reached its objective.
	/// </summary>
	public bool HasNotifIcon()
	{
		for (int i = 0; i < (int)EQuestType.COUNT ; i++)
		{
			EQuestType questType = (EQuestType)i;

			if (GetCompletionReadyByType(questType))
			{
				return true;
			}
		}

		return false;
	}

	bool GetCompletionReadyByType(EQuestType aQuestType)
	{
		QuestData questData = GetCurrentDisplayedQuestDataByType(aQuestType);
		if (questData != null)
		{
			bool haveRequirementsForCompletion = HasRequirementsForCompletion(aQuestType, questData);
			if (questData.m_IsOwned == false && haveRequirementsForCompletion)
			{
				return true;
			}
		}
		return false;
	}

	bool HasRequirementsForCompletion(EQuestType aQuestType, QuestData aQuestData)
	{
		// Compares progress over objective as a float. For example, 4 of 5 gives 0.8 and is not
		// ready, while 5 of 5 is. 0/0 gives NaN and is treated as 0, so it is not ready. A
		// positive progress over a zero objective gives infinity, which counts as ready.
		int progressValue = aQuestData.GetCurrentProgression();
		int objectiveCount = aQuestData.GetObjectiveCount();
		float progressPercent = progressValue / (float)objectiveCount;
		if (float.IsNaN(progressPercent))
		{
			progressPercent = 0f;
		}
		return progressPercent >= 1f;
	}

	public void AddShareProgression(GenericPowerData aData)
	{
		QuestData shareQuestData = GetCurrentDisplayedQuestDataByType(EQuestType.Share);
		if (shareQuestData != null)
		{
			// Color values start at one, so a color of value 3 increments slot 2. Progress is only
			// counted while some Share quest is displayed.
			int index = (int)aData.PowerColor - 1;
			m_SharedQuestProgression[index]++;
		}
	}

#endregion



	/// <summary>
	/// Puts the next available quest of the same type into the widget. When none is left, the
	/// widget is marked completed instead.
	/// </summary>
	public void RemoveQuest(Quest aOldQuest, EQuestType aQuestType)
	{
		QuestData aNewData = GetNewQuestByType(aQuestType);

		if (aNewData == null)
		{
			aOldQuest.SetCompleted();
		}
		else
		{
			aNewData.m_IsDisplayed = true;
			aOldQuest.SetContent(aQuestType, aNewData);
		}
	}

	// Change quest starting at the end of the list (never activated) and comes back up to the active one
	public void ChangeQuest(Quest aDisplayedQuest)
	{
		// Get Active Quest
		int i = 0;
		QuestData aNewQuestData = null;
		// Finds the entry flagged displayed in the sorted unowned Collect list, then steps forward
		// with wraparound. For example, with three entries and index 2 displayed, the next quest
		// is index 0.
		List<QuestData> allQuestData = GetQuestDataListByType(EQuestType.Collect);
		for (i = 0; i < allQuestData.Count; i++)
		{
			QuestData iteration = allQuestData[i];
			if(iteration.m_IsDisplayed)
			{
				// Increment current data
				i += 1;
				if (i >= allQuestData.Count)
				{
					i = 0;
				}

				// Get Next available
				aNewQuestData = allQuestData[i];
				// Pass list of count so not infinite looping 
				int cpt = 0;
				while (aNewQuestData.m_IsOwned && cpt < allQuestData.Count)
				{
					cpt++;
					i += 1;
					if (i >= allQuestData.Count)
					{
						i = 0;
					}
													
					aNewQuestData = allQuestData[i];

				}

				// All Master but 1 
				if(cpt >= allQuestData.Count && aNewQuestData.m_IsOwned)
					aNewQuestData = null;
			
				break;
			}
		}

		// The widget's current quest is unflagged first. If no flagged entry was found,
		// aNewQuestData is still null and the widget receives null content.
		aDisplayedQuest.QuestData.m_IsDisplayed = false;

		// Has Quest
		if (aNewQuestData != null)
		{
			aNewQuestData.InitializeQuestManagerData();
			aNewQuestData.m_IsDisplayed = true;
		}

		aDisplayedQuest.SetContent(EQuestType.Collect, aNewQuestData);
	}

	/// <summary>
	/// Walks the unfiltered list so positions match the arrays, and returns the first quest that is
	/// neither owned nor already displayed (Collect ignores the displayed flag), after initializing
	/// it. Master and Share are visited in tier order.
	/// </summary>
	public QuestData GetNewQuestByType(EQuestType aQuestType)
	{
		int newIndex;
		List<QuestData> questDataList = GetQuestDataListByType(aQuestType, false);
		bool sortByTier = aQuestType == EQuestType.Master || aQuestType == EQuestType.Share;
		for (int i = 0; i < questDataList.Count; i++)
		{
			newIndex = i;
			if (sortByTier)
			{
				newIndex = GetNewIndexSortedByTier(aQuestType, i);
			}
			QuestData quest = questDataList[newIndex];
			if (quest.m_IsOwned || (quest.m_IsDisplayed && aQuestType != EQuestType.Collect))
			{
				continue;
			}
			quest.InitializeQuestManagerData();

			return quest;
		}

		return null;
	}

	/// <summary>
	/// Assumes the array is laid out in blocks of colorOrder.Length quests per color, ordered by
	/// color value, and maps the i-th pick to a position so picks cycle through colorOrder within
	/// each tier. For example, with 5 colors, pick 7 is tier 1 at color slot 2; if colorOrder[2]
	/// has value 4, the result is 1 + 3 * 5 = 16.
	/// </summary>
	int GetNewIndexSortedByTier(EQuestType aQuestType, int aOldIndex)
	{
		EPowerColor[] colorOrder = null;
		switch (aQuestType)
		{
			case EQuestType.Share:
				colorOrder = m_ShareQuestColorOrderByDesign;
				break;
			case EQuestType.Master:
				colorOrder = m_MasterQuestColorOrderByDesign;
				break;
		}

		if (colorOrder == null)
		{
			return aOldIndex;
		}

		int countQuest = colorOrder.Length;

		int seriesQuestNumber = aOldIndex / countQuest;
		int colorIndex = aOldIndex % countQuest;

		int colorOrderIndex = (int)colorOrder[colorIndex] - 1;
		int newIndex = seriesQuestNumber + colorOrderIndex * countQuest;


		return newIndex;
	}

	public void AddToolTip(string aLocID, Vector2 aOffset, bool aOffsetArrow = false)
	{
		// Runs on CoroutineManager, so the tooltip only appears after its screen has loaded.
		MonoSingleton<CoroutineManager>.Instance.StartCoroutine(AddToolTipToStack(aLocID, aOffset, aOffsetArrow));
	}

	System.Collections.IEnumerator AddToolTipToStack(string aLocID, Vector2 aOffset, bool aOffsetArrow = false)
	{
		Coroutine<UIScreen> toolTipLoad = MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.ToolTips, aLocID);
		yield return toolTipLoad.coroutine;

		ToolTip toolTip = (ToolTip)toolTipLoad.Value;
		// Shifts the tooltip's first child by aOffset in local space before showing it, then
		// queues it for RemoveToolTip.
		GameObject child = toolTip.transform.GetChild(0).gameObject;
		Vector2 newPosition = child.transform.localPosition;
		newPosition.x += aOffset.x;
		newPosition.y += aOffset.y;		
		child.transform.localPosition = newPosition;

		if(aOffsetArrow)
		{
			toolTip.OffsetArrow();
		}

		toolTip.ShowTip();
		m_ToolTips.Enqueue(toolTip);
	}

	public void RemoveToolTip()
	{
		if (m_ToolTips.Count == 0)
		{
			return;
		}

		while (m_ToolTips.Count > 0)
		{
			ToolTip toolTip = m_ToolTips.Dequeue();
			toolTip.RemoveTip();
		}
	}

	/// <summary>
	/// Resets all four arrays; m_SharedQuestProgression is left unchanged.
	/// </summary>
	public void ClearProgression()
	{
		for (int i = 0; i < m_MasteryQuestData.Length; i++)
		{
			m_MasteryQuestData[i].Reset();
		}
		for (int i = 0; i < m_PowerQuestData.Length; i++)
		{
			m_PowerQuestData[i].Reset();
		}
		for (int i = 0; i < m_ShareQuestData.Length; i++)
		{
			m_ShareQuestData[i].Reset();
		}
		for (int i = 0; i < m_LongTermQuestData.Length; i++)
		{
			m_LongTermQuestData[i].Reset();
		}
	}

	// ISavedGameDataApplicator
	public void ApplyFromSaveGameData(SaveGameData aSaveData)
	{
		QuestProgressionData progressionData = aSaveData.m_QuestProgressionData;
		if (progressionData != null)
		{
			if (progressionData.m_ShareQuestProgression != null)
			{
				// Copies as many counters as both arrays hold; a shorter saved array leaves the
				// remaining slots at their current values.
				for (int i = 0; i < m_SharedQuestProgression.Length; i++)
				{
					if (i >= progressionData.m_ShareQuestProgression.Length) // might be a new color
					{
						break;
					}

					m_SharedQuestProgression[i] = progressionData.m_ShareQuestProgression[i];
				}
			}

			for (int i = 0; i < (int)EQuestType.COUNT; i++) // should include EQuestType.Own
			{
				EQuestType questType = (EQuestType)i;
				ApplyFromSaveGameDataByType(aSaveData, questType);
			}
		}
	}
	/// <summary>
	/// Restores flags through the saved m_Index into the unfiltered list, the same ordering
	/// SetSaveDataByQuestType wrote. Reordering an array or changing the Collect sort changes which
	/// quest a save entry refers to.
	/// </summary>
	void ApplyFromSaveGameDataByType(SaveGameData aSaveData, EQuestType aQuestType)
	{
		List<OwnedQuestData> listOwnedQuestData = GetOwnedQuestListByType(aSaveData, aQuestType);
		List<QuestData> questDataList = GetQuestDataListByType(aQuestType, false);
		if (listOwnedQuestData != null)
		{
			for (int i = 0; i < listOwnedQuestData.Count; i++)
			{
				OwnedQuestData data = listOwnedQuestData[i];
				if (data != null)
				{
					QuestData quest = questDataList[data.m_Index];
					quest.m_IsOwned = data.m_IsOwned;
					quest.m_IsDisplayed = data.m_IsDisplayed;
					quest.m_HasShownToast = data.m_HasShownToast;
				}
			}
		}
	}
	/// <summary>
	/// Null for any value other than the four quest types.
	/// </summary>
	List<OwnedQuestData> GetOwnedQuestListByType(SaveGameData aSaveData, EQuestType aQuestType)
	{
		switch (aQuestType)
		{
			case EQuestType.Own:
				return aSaveData.m_OwnedQuestOwnData;
			case EQuestType.Collect:
				return aSaveData.m_OwnedQuestCollectData;
			case EQuestType.Share:
				return aSaveData.m_OwnedQuestShareData;
			case EQuestType.Master:
				return aSaveData.m_OwnedQuestMasterData;
			default:
				break;
		}
		return null;
	}

	/// <summary>
	/// Writes the counters into the saved array, creating a five-slot one when it is absent; the
	/// saved array must be at least as long as m_SharedQuestProgression.
	/// </summary>
	public void ApplyToSaveGameData(SaveGameData aSaveData)
	{
		// Share progression list
		int[] progressValues = aSaveData.m_QuestProgressionData.m_ShareQuestProgression;
		if (progressValues == null)
		{
			progressValues = new int[5]; // 5 is number of colors
			for (int i = 0; i < progressValues.Length; i++)
			{
				progressValues[i] = 0;
			}
			aSaveData.m_QuestProgressionData.m_ShareQuestProgression = progressValues;
		}
		for (int i = 0; i < m_SharedQuestProgression.Length; i++)
		{
			progressValues[i] = m_SharedQuestProgression[i];
		}

		for (int i = 0; i < (int)EQuestType.COUNT; i++)
		{
			EQuestType questType = (EQuestType)i;
			switch (questType)
			{
				case EQuestType.Own:
					aSaveData.m_OwnedQuestOwnData = SetSaveDataByQuestType(questType);
					break;
				case EQuestType.Collect:
					aSaveData.m_OwnedQuestCollectData = SetSaveDataByQuestType(questType);
					break;
				case EQuestType.Share:
					aSaveData.m_OwnedQuestShareData = SetSaveDataByQuestType(questType);
					break;
				case EQuestType.Master:
					aSaveData.m_OwnedQuestMasterData = SetSaveDataByQuestType(questType);
					break;
			}
		}

	}

	/// <summary>
	/// Saves only quests that are owned or displayed, each with its unfiltered index. For example,
	/// if only positions 0 and 3 qualify, two records with m_Index 0 and 3 are written.
	/// </summary>
	List<OwnedQuestData> SetSaveDataByQuestType(EQuestType aQuestType)
	{
		List<OwnedQuestData> listOwnedData = new List<OwnedQuestData>();
		List<QuestData> questDataList = GetQuestDataListByType(aQuestType, false);
		for (int i = 0; i < questDataList.Count; i++)
		{
			QuestData quest = questDataList[i];
			if (!quest.m_IsOwned && !quest.m_IsDisplayed)
			{
				continue;
			}
			OwnedQuestData data = new OwnedQuestData();
			data.m_IsOwned = quest.m_IsOwned;
			data.m_IsDisplayed = quest.m_IsDisplayed;
			data.m_Index = i;
			data.m_HasShownToast = quest.m_HasShownToast;

			listOwnedData.Add(data);
		}
		return listOwnedData;
	}

	/// <summary>
	/// Merges owned-quest records per type, then takes the per-slot maximum of the cloud and local
	/// share counters. A missing side's progression data is replaced by the other side's, a missing
	/// counter array becomes five zeros, and the merged array's length bounds the loop.
	/// </summary>
	public void MergeSaveGameData(SaveGameData aLocalSaveData, SaveGameData aCloudSaveData, SaveGameData aMergedSaveData)
	{
		for (int i = 0; i < (int)EQuestType.COUNT; i++)
		{
			EQuestType questType = (EQuestType)i;
			MergeSaveGameDataByType(aLocalSaveData, aCloudSaveData, aMergedSaveData, questType);
		}

		QuestProgressionData mergedData = aMergedSaveData.m_QuestProgressionData;
		QuestProgressionData cloudData = aCloudSaveData.m_QuestProgressionData;
		QuestProgressionData localData = aLocalSaveData.m_QuestProgressionData;

		if(cloudData == null)
			cloudData = localData;
		if(localData == null)
			localData = cloudData;

		if (cloudData.m_ShareQuestProgression == null)
		{
			cloudData.m_ShareQuestProgression = new int[5]; // 5 is number of colors
		}

		if (localData.m_ShareQuestProgression == null)
		{
			localData.m_ShareQuestProgression = new int[5]; // 5 is number of colors
		}
			
		if (cloudData != null && localData != null)
		{
			int[] cloudShared = cloudData.m_ShareQuestProgression;
			int[] localShared = localData.m_ShareQuestProgression;
			int[] mergedShared = mergedData.m_ShareQuestProgression;
			for (int i = 0; i < mergedData.m_ShareQuestProgression.Length; i++)
			{
				mergedShared[i] = Mathf.Max(cloudShared[i], localShared[i]);
			}
		}
	}

	/// <summary>
	/// Starts from every local record, then folds in cloud records by m_Index. A match becomes
	/// owned if either side owns it, and an owned match is undisplayed and marked toasted;
	/// unmatched cloud records are appended. For example, local record 2 displayed plus cloud
	/// record 2 owned gives 2 owned, not displayed, toast shown. The merged list must be non-null.
	/// </summary>
	void MergeSaveGameDataByType(SaveGameData aLocalSaveData, SaveGameData aCloudSaveData, SaveGameData aMergedSaveData, EQuestType aQuestType)
	{
		List<OwnedQuestData> localOwnedQuestData = GetOwnedQuestListByType(aLocalSaveData, aQuestType);
		List<OwnedQuestData> cloudOwnedQuestData = GetOwnedQuestListByType(aCloudSaveData, aQuestType);
		List<OwnedQuestData> mergedOwnedQuestData = GetOwnedQuestListByType(aMergedSaveData, aQuestType);

		if (localOwnedQuestData == null)
		{
			localOwnedQuestData = new List<OwnedQuestData>();
		}
		mergedOwnedQuestData.AddRange(localOwnedQuestData);

		if (cloudOwnedQuestData != null)
		{
			OwnedQuestData mergedQuest = null;
			OwnedQuestData cloudQuest = null;
			bool exist;
			for (int i = 0; i < cloudOwnedQuestData.Count; i++)
			{
				exist = false;
				cloudQuest = cloudOwnedQuestData[i];
				for (int j = 0; j < mergedOwnedQuestData.Count; j++)
				{
					mergedQuest = mergedOwnedQuestData[j];
					if (mergedQuest.m_Index == cloudQuest.m_Index)
					{
						mergedQuest.m_IsOwned = cloudQuest.m_IsOwned || mergedQuest.m_IsOwned;

						if(mergedQuest.m_IsOwned)
						{
							mergedQuest.m_IsDisplayed = false;
							mergedQuest.m_HasShownToast = true;
						}

						exist = true;
						break;
					}
				}
				if (!exist)
				{
					mergedOwnedQuestData.Add(cloudQuest);
				}
			}
		}
	}

	/// <summary>
	/// Uses unfiltered lists so owned quests are included, and counts them across every type.
	/// </summary>
	public int GetQuestCompletedCount()
	{
		int questCompletedCount = 0;

		for (int i = 0; i < (int)EQuestType.COUNT; i++)
		{
			List<QuestData> quests = GetQuestDataListByType((EQuestType)i, false);
			for (int j = 0; j < quests.Count; ++j)
			{
				if (quests[j].m_IsOwned)
				{
					++questCompletedCount;
				}
			}
		}

		return questCompletedCount;
	}
	
}
