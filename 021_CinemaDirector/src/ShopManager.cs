/*
 * Owns one Shop per EShopType, a shared refresh timer that restocks every shop on a cooldown, and
 * purchase counters that are saved, restored and merged between local and cloud saves. Initialize
 * must run first, since it builds the shop array that the other methods index by shop type.
 * RefreshAllShops restocks each shop and re-arms the timer through TimeManager. When the timer
 * fires, OnTimerCompleted restocks again and raises OnShopRefresh, which queues a shop toast. The
 * save methods match shops to save entries by position, so list entry i stands for shop type i.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class ShopManager : MonoSingleton<ShopManager>, ISavedGameDataApplicator
{
	public RData m_BlueprintShopDataRData;

	private BlueprintShopData m_BlueprintShopData;

	public ShopBlueprintAnalyticCounter[] m_BlueprintFlurryData;

	private Shop[] m_Shops;

	/// <summary>
	/// Set by RefreshAllShops, or by a restored timer that has started. While it is false,
	/// ShowShopOfType restocks everything before opening a shop.
	/// </summary>
	private bool m_Initialized;

	private Coroutine m_TimerRegistrationCoroutine;

	public PersistentTimer m_RefreshTimer = new PersistentTimer("ShopManager");
	/// <summary>
	/// The cooldown is in seconds: 4 × 60 × 60 = 14400, which is four hours.
	/// </summary>
	public int m_ShopRefreshCooldown = 4 * 60 * 60;


	public event Action OnShopRefresh;

	/// <summary>
	/// Eight slots, addressed through GetStudIndexFromStudData. The merge treats any save array
	/// shorter than 8 as unusable.
	/// </summary>
	private int[] m_StudsBoughtByType = new int[8];
	private int[] m_ShopItemBoughtByShopType = new int[(int)EShopType.Count];

	protected override void Init()
	{
	}

	/// <summary>
	/// Builds one Shop for each EShopType value, so m_Shops[(int)type] is always that type's shop.
	/// </summary>
	public void Initialize()
	{
		// Init Blueprint Data
		m_BlueprintShopData = m_BlueprintShopDataRData.target as BlueprintShopData;

		// Init Shop

		m_Shops = new Shop[(int)EShopType.Count];

		for (int i = 0; i < (int)EShopType.Count;i++ )
		{
			m_Shops[i] = new Shop();
			m_Shops[i].Init((EShopType)i);
		}
	}

	private void Update()
	{
	}

	public void RefreshAllShops(bool aForceRefresh = false)
	{
		m_Initialized = true;

		for (int i = 0; i < m_Shops.Length;i++ )
		{
			Shop shop = m_Shops[i];
			shop.RefreshShop();
			// A shop is flagged as having new stock when any item remains after the restock, and
			// is cleared when none does.
			shop.m_HaveNewInventory = !(shop.GetItemCountRemainingInShop() == 0);
		}

		UnregisterTimer();

		// The timer is left unregistered while the shop is locked, unless a forced refresh asks
		// for it.
		if (!OnboardingManager.Instance.IsShopUnlocked && !aForceRefresh)
		{
			return;
		}

		ResetTimer();

		RegisterTimer();
	}

	public void RefreshShopWithType(EShopType aShopType)
	{
		Shop shop = GetShopWithType(aShopType);
		shop.RefreshShop();
		// A single-shop restock never marks its inventory as new.
		shop.m_HaveNewInventory = false;
	}

	public void UnregisterTimer()
	{
		if (TimeManager.Instance.IsTimerListenerRegistered(m_RefreshTimer))
		{
			TimeManager.Instance.UnregisterTimerListener(m_RefreshTimer, OnTimerCompleted);
			// The toast handler is removed only when a listener was actually registered, which
			// pairs with the null check in RegisterTimer.
			OnShopRefresh -= RefreshToastSystem;
		}
	}

	public void RegisterTimer()
	{
		// The toast handler is added only when the event has no subscribers, so repeated calls do
		// not stack duplicate toasts.
		if (OnShopRefresh == null)
		{
			OnShopRefresh += RefreshToastSystem;
		}

		// Any pending registration is stopped first, so two coroutines can never both register the
		// same timer.
		if (m_TimerRegistrationCoroutine != null)
		{
			StopCoroutine(m_TimerRegistrationCoroutine);
		}

		m_TimerRegistrationCoroutine = StartCoroutine(WaitingTimerRegistration());
	}

	public IEnumerator WaitingTimerRegistration()
	{
		// Registration waits, frame by frame, until TimeManager no longer lists this timer,
		// because an unregister may not have taken effect yet.
		while (TimeManager.Instance.IsTimerListenerRegistered(m_RefreshTimer))
		{
			yield return null;
		}

		TimeManager.Instance.RegisterTimerListener(m_RefreshTimer, OnTimerCompleted, false);
	}

	public void ResetTimer()
	{
		ResetTimerWithDuration(m_ShopRefreshCooldown);
	}

	public void ResetTimerWithDuration(int aSecondes)
	{
		m_RefreshTimer.Reset();

		// The duration is built from seconds only; for example, 14400 gives 04:00:00.
		TimeSpan aDuration = new TimeSpan(0, 0, aSecondes);
		m_RefreshTimer.Start(aDuration);
	}

	private void OnTimerCompleted(PersistentTimer aTimer)
	{
		// RefreshAllShops restocks and re-arms the timer before listeners hear of the refresh.
		RefreshAllShops();

		if (OnShopRefresh != null)
		{
			OnShopRefresh();
		}
	}

	public void ShowShopOfType(EShopType aShopType)
	{
		// The first time a shop opens, every shop is restocked if nothing has done so yet.
		if (!m_Initialized)
		{
			RefreshAllShops();
		}

		GetShopWithType(aShopType).m_HaveNewInventory = false;
		UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.ShopUIScreen, aShopType);
	}

	public void RemoveShopNewInventoryStatus(EShopType aShopType)
	{
		GetShopWithType(aShopType).m_HaveNewInventory = false;
	}


	public Shop GetShopWithType(EShopType aShopType)
	{
		return m_Shops[(int)aShopType];
	}

	public string GetShopDescriptionToast()
	{
		string desc = I2.Loc.LocalizationManager.GetTermTranslation("Shop/Delivery/Desc2");
		// The format arguments are the timer's whole hours and leftover minutes, followed by the
		// localized hour and minute labels. For example, a duration of 4:00 passes 4 and 0.
		return string.Format(desc,
		m_RefreshTimer.Duration.Hours,
		m_RefreshTimer.Duration.Minutes,
		TimeManager.Instance.GetHourLocalized(),
		TimeManager.Instance.GetMinuteLocalized());
	}

	public BlueprintShopDataByKnightType GetBlueprintRDataByKnightType(EKnightType aKnightType)
	{
		return m_BlueprintShopData.m_BluePrintItemDataByKnight[(int)aKnightType];
	}

	public EquipmentBlueprint GetEquipmentBluePrint(EKnightType aKnightType, EBlueprintEquipmentSlotType aEquipmentType)
	{
		BlueprintShopDataByKnightType blueprintRDataByKnightType = GetBlueprintRDataByKnightType(aKnightType);
		RData aEquipmentRData = blueprintRDataByKnightType.m_KnightItemRData[(int)aEquipmentType];

		return aEquipmentRData.target as EquipmentBlueprint;
	}

	public EquipmentBlueprint GetMechBluePrint(EKnightType aKnightType, EBlueprintEquipmentSlotType aEquipmentType)
	{
		// The knight type is converted through MechUtil before the lookup, and the result is read
		// from the mech list rather than the knight list.
		BlueprintShopDataByKnightType blueprintRDataByKnightType = GetBlueprintRDataByKnightType(MechUtil.GetKnightTypeByMechType(aKnightType));
		RData aMechRData = blueprintRDataByKnightType.m_MechItemRData[(int)aEquipmentType];

		return aMechRData.target as EquipmentBlueprint;
	}

	public VehicleBlueprint GetVehicleBluePrint(EKnightType aKnightType, EBlueprintVehiclePartType aVehicleType)
	{
		BlueprintShopDataByKnightType blueprintRDataByKnightType = GetBlueprintRDataByKnightType(aKnightType);
		RData aVehicleRData = blueprintRDataByKnightType.m_VehicleItemRData[(int)aVehicleType];

		return aVehicleRData.target as VehicleBlueprint;
	}

	public ShopBlueprintAnalyticCounter GetBlueprintBoughtByKnight(EKnightType aKnightType)
	{
		// Knight type values above 5 are converted through MechUtil.GetKnightTypeByMechType before
		// being used as an index into the counter array.
		if ((int)aKnightType > 5)
		{
			aKnightType = MechUtil.GetKnightTypeByMechType(aKnightType);
		}

		return m_BlueprintFlurryData[(int)aKnightType];
	}

	//////////////////////////////////////////////////
	// BUY SYSTEM
	//////////////////////////////////////////////////


	public void IncrementStudsBoughtByRarity(StudsShopItemData aStudShopItemData)
	{
		int index = GetStudIndexFromStudData(aStudShopItemData);
		m_StudsBoughtByType[index]++;
	}

	public int GetStudsBoughtByRarity(StudsShopItemData aStudShopItemData)
	{
		int index = GetStudIndexFromStudData(aStudShopItemData);
		return m_StudsBoughtByType[index];
	}

	/// <summary>
	/// COMMON studs are indexed by colour, at 3 + (colour − 1); other rarities use their own enum
	/// value. For example, a colour value of 1 gives index 3, and a colour value of 5 gives 7, the
	/// last of the eight slots.
	/// </summary>
	private int GetStudIndexFromStudData(StudsShopItemData aStudShopItemData)
	{
		int res = 0;
		if (aStudShopItemData.m_ChallengeRarity == EChallengeRarity.COMMON)
		{
			res = 3 + ((int)aStudShopItemData.m_CommonColor - 1);
		}
		else
		{
			res = (int)aStudShopItemData.m_ChallengeRarity;
		}

		return res;
	}

	public int GetShopItemBought(EShopType aShopType)
	{
		return m_ShopItemBoughtByShopType[(int)aShopType];
	}

	public void IncrementShopItemBought(EShopType aShopType)
	{
		m_ShopItemBoughtByShopType[(int)aShopType]++;
	}

	public int GetShopItemBoughtTotalCount()
	{
		int res = 0;

		for (int i = 0; i < (int)EShopType.Count; i++)
		{
			res += GetShopItemBought((EShopType)i);
		}

		return res;
	}

	//////////////////////////////////////////////////
	// TOAST
	//////////////////////////////////////////////////

	private void RefreshToastSystem()
	{
		ToastManager.Instance.AddShopToast();
	}

	//////////////////////////////////////////////////
	// SAVE SYSTEM
	//////////////////////////////////////////////////

	public void ApplyFromSaveGameData(SaveGameData aSaveData)
	{
		//Setting Studs bought.
		if (aSaveData.m_StudsBoughtByType != null)
		{
			// Save arrays longer than the live counters are cut off, and shorter ones leave the
			// remaining counters unchanged.
			for (int i = 0; i < aSaveData.m_StudsBoughtByType.Length; i++)
			{
				if (i >= m_StudsBoughtByType.Length)
				{
					break;
				}

				m_StudsBoughtByType[i] = aSaveData.m_StudsBoughtByType[i];
			}
		}

		//Setting Items bought.
		if (aSaveData.m_ShopItemBoughtByShopType != null)
		{
			for (int i = 0; i < aSaveData.m_ShopItemBoughtByShopType.Length; i++)
			{
				if (i >= m_ShopItemBoughtByShopType.Length)
				{
					break;
				}

				m_ShopItemBoughtByShopType[i] = aSaveData.m_ShopItemBoughtByShopType[i];
			}
		}

		// setting blueprints bought.
		if (aSaveData.m_BlueprintFlurryData != null)
		{
			for (int i = 0; i < m_BlueprintFlurryData.Length; i++)
			{
				if (i >= aSaveData.m_BlueprintFlurryData.Length)
				{
					break;
				}

				ShopBlueprintAnalyticCounter blueprintCounter = m_BlueprintFlurryData[i];
				ShopBlueprintAnalyticCounterData blueprintCounterData = aSaveData.m_BlueprintFlurryData[i];

				// Null counter entries in the save are skipped, so the live counter keeps its
				// value.
				if(blueprintCounterData == null)
				{
					continue;
				}

				blueprintCounter.m_KnightBlueprintBought = blueprintCounterData.m_KnightBlueprintBought;
				blueprintCounter.m_VehicleBlueprintBought = blueprintCounterData.m_VehicleBlueprintBought;
				blueprintCounter.m_MechBlueprintBought = blueprintCounterData.m_MechBlueprintBought;
			}
		}

		// A missing timer, or one that never started, ends the restore here. Shop progression is
		// then not restored, and m_Initialized stays false, so the first ShowShopOfType restocks.
		if (aSaveData.m_ShopRefreshTimer == null || aSaveData.m_ShopRefreshTimer.StartTime == DateTime.MinValue)
		{
			return;
		}

		m_Initialized = true;

		MonoSingleton<ShopManager>.Instance.m_RefreshTimer = aSaveData.m_ShopRefreshTimer;

		var timerRemainingTime = MonoSingleton<ShopManager>.Instance.m_RefreshTimer.RemainingTime;

		// The timer counts as expired when its remaining hours or minutes are negative, so it must
		// be overdue by at least a full minute. Being overdue by only seconds does not count.
		bool wasTimerHoured = timerRemainingTime.Hours < 0;
		bool wasTimerMinuted = timerRemainingTime.Minutes < 0;


		if (wasTimerHoured || wasTimerMinuted)
		{
			// An expired saved timer forces a restock, which restarts the cooldown even while the
			// shop is locked.
			MonoSingleton<ShopManager>.Instance.RefreshAllShops(true);
		}

		UnregisterTimer();
		RegisterTimer();

		// Saved stock is restored only when the timer has not expired, so a restock done above is
		// not overwritten by old items.
		if (aSaveData.m_ShopProgressionData != null && !wasTimerHoured && !wasTimerMinuted)
		{
			List<ShopProgressionData> lShopProgressionDatas = aSaveData.m_ShopProgressionData;

			for (int i = 0; i < lShopProgressionDatas.Count; i++)
			{
				// The list entry at position i is applied to the shop at index i, so the saved
				// list must have no more entries than there are shop types.
				Shop currentShop = m_Shops[i];
				ShopProgressionData currentData = lShopProgressionDatas[i];
				ApplyFromSaveGameDataByItems(currentShop, currentData);
			}
		}
	}

	private void ApplyFromSaveGameDataByItems(Shop aShop,ShopProgressionData aData)
	{
		// The order list is emptied first. If the save has no item entries, the shop is left with
		// an empty order and is not refreshed.
		aShop.m_OrderList.Clear();

		List<ShopItemProgressionData> lShopItems = aData.m_ItemsProgression;
		if (lShopItems == null)
		{
			return;
		}

		aShop.m_OrderList = aData.GetItemOrder();
		aShop.m_OwnedList = aData.GetOwnedList();

		aShop.m_HaveNewInventory = aData.m_HaveNewInventory;

		// RefreshShop runs only after the saved order, owned list and new-stock flag are all in
		// place.
		aShop.RefreshShop();
	}

	public void ApplyToSaveGameData(SaveGameData aSaveData)
	{
		// The save holds the live timer object itself.
		aSaveData.m_ShopRefreshTimer = m_RefreshTimer;

		List<ShopProgressionData> lShopProgressionDatas = aSaveData.m_ShopProgressionData;

		// Init list data
		lShopProgressionDatas.Clear();
		// One entry is written per shop, in shop-type order, which lets ApplyFromSaveGameData pair
		// them by index.
		for (int i = 0; i < m_Shops.Length; i++)
		{
			lShopProgressionDatas.Add(new ShopProgressionData());
		}

		for (int i = 0; i < lShopProgressionDatas.Count; i++)
		{
			Shop currentShop = m_Shops[i];
			ShopProgressionData currentData = lShopProgressionDatas[i];

			ShopItem[] lShopItems = currentShop.GetCurrentShopItems();

			// A shop with no current items still keeps its empty entry, so the positions of later
			// shops do not shift.
			if (lShopItems == null)
			{
				continue;
			}

			currentData.m_HaveNewInventory = currentShop.m_HaveNewInventory;

			// Reset All Entries.
			currentData.m_ItemsProgression.Clear();

			for (int j = 0; j < lShopItems.Length; j++)
			{
				// Items without data are left out, so a shop's saved item list can be shorter than
				// its item array.
				if (lShopItems[j].m_ShopItemData == null)
				{
					continue;
				}


				currentData.m_ItemsProgression.Add(new ShopItemProgressionData());
				ShopItem item = lShopItems[j];
				ShopItemData itemData = item.m_ShopItemData;
				ShopItemProgressionData itemProgressionData = currentData.m_ItemsProgression[currentData.m_ItemsProgression.Count - 1];
				itemProgressionData.m_ItemIndex = itemData.m_ItemIndex;
				itemProgressionData.m_Owned = item.m_Owned;
			}
		}

		// Save Studs.
		aSaveData.m_StudsBoughtByType = new int[m_StudsBoughtByType.Length];

		for (int i = 0; i < m_StudsBoughtByType.Length; i++)
		{
			aSaveData.m_StudsBoughtByType[i] = m_StudsBoughtByType[i];
		}

		// Save Item Bought.
		aSaveData.m_ShopItemBoughtByShopType = new int[m_ShopItemBoughtByShopType.Length];

		for (int i = 0; i < m_ShopItemBoughtByShopType.Length; i++)
		{
			aSaveData.m_ShopItemBoughtByShopType[i] = m_ShopItemBoughtByShopType[i];
		}

		// Save Blueprint Data.
		if (aSaveData.m_BlueprintFlurryData == null)
		{
			// The blueprint array is allocated only when the save has none, and every slot is then
			// filled with a new counter object.
			aSaveData.m_BlueprintFlurryData = new ShopBlueprintAnalyticCounterData[m_BlueprintFlurryData.Length];
		}

		for (int i = 0; i < m_BlueprintFlurryData.Length; i++)
		{
			ShopBlueprintAnalyticCounter blueprintCounter = m_BlueprintFlurryData[i];
			ShopBlueprintAnalyticCounterData blueprintCounterData = aSaveData.m_BlueprintFlurryData[i];

			blueprintCounterData = new ShopBlueprintAnalyticCounterData();
			blueprintCounterData.m_KnightBlueprintBought = blueprintCounter.m_KnightBlueprintBought;
			blueprintCounterData.m_VehicleBlueprintBought = blueprintCounter.m_VehicleBlueprintBought;
			blueprintCounterData.m_MechBlueprintBought = blueprintCounter.m_MechBlueprintBought;

			aSaveData.m_BlueprintFlurryData[i] = blueprintCounterData;
		}
	}

	public void MergeSaveGameData(SaveGameData aLocalSaveData, SaveGameData aCloudSaveData, SaveGameData aMergedSaveData)
	{
		// Merge Studs.

		bool isLocalBufferOk = aLocalSaveData.m_StudsBoughtByType != null && aLocalSaveData.m_StudsBoughtByType.Length >= 8;
		bool isRemoteBufferOk = aCloudSaveData.m_StudsBoughtByType != null && aCloudSaveData.m_StudsBoughtByType.Length >= 8;

		aMergedSaveData.m_StudsBoughtByType = new int[8];

		if (isLocalBufferOk && isRemoteBufferOk)
		{
			for (int i = 0; i < aMergedSaveData.m_StudsBoughtByType.Length; i++)
			{
				aMergedSaveData.m_StudsBoughtByType[i] = Math.Max(aLocalSaveData.m_StudsBoughtByType[i], aCloudSaveData.m_StudsBoughtByType[i]);
			}
		}
		else if (isLocalBufferOk)
		{
			for (int i = 0; i < aMergedSaveData.m_StudsBoughtByType.Length; i++)
			{
				aMergedSaveData.m_StudsBoughtByType[i] = aLocalSaveData.m_StudsBoughtByType[i];
			}
		}
		else if (isRemoteBufferOk)
		{
			for (int i = 0; i < aMergedSaveData.m_StudsBoughtByType.Length; i++)
			{
				aMergedSaveData.m_StudsBoughtByType[i] = aCloudSaveData.m_StudsBoughtByType[i];
			}
		}

		//Merge Item Bought by Shop.

		isLocalBufferOk = aLocalSaveData.m_ShopItemBoughtByShopType != null && aLocalSaveData.m_ShopItemBoughtByShopType.Length >= (int)EShopType.Count;
		isRemoteBufferOk = aCloudSaveData.m_ShopItemBoughtByShopType != null && aCloudSaveData.m_ShopItemBoughtByShopType.Length >= (int)EShopType.Count;

		aMergedSaveData.m_ShopItemBoughtByShopType = new int[(int)EShopType.Count];

		if (isLocalBufferOk && isRemoteBufferOk)
		{
			for (int i = 0; i < aMergedSaveData.m_ShopItemBoughtByShopType.Length; i++)
			{
				aMergedSaveData.m_ShopItemBoughtByShopType[i] = Math.Max(aLocalSaveData.m_ShopItemBoughtByShopType[i], aCloudSaveData.m_ShopItemBoughtByShopType[i]);
			}
		}
		else if (isLocalBufferOk)
		{
			for (int i = 0; i < aMergedSaveData.m_ShopItemBoughtByShopType.Length; i++)
			{
				aMergedSaveData.m_ShopItemBoughtByShopType[i] = aLocalSaveData.m_ShopItemBoughtByShopType[i];
			}
		}
		else if (isRemoteBufferOk)
		{
			for (int i = 0; i < aMergedSaveData.m_ShopItemBoughtByShopType.Length; i++)
			{
				aMergedSaveData.m_ShopItemBoughtByShopType[i] = aCloudSaveData.m_ShopItemBoughtByShopType[i];
			}
		}

		// Merge Timers, keeping the one with the shortest remaining time.

		PersistentTimer nRemoteShopTimer = aCloudSaveData.m_ShopRefreshTimer;
		PersistentTimer nLocalShopTimer = aLocalSaveData.m_ShopRefreshTimer;
		PersistentTimer nMergedShopTimer = aMergedSaveData.m_ShopRefreshTimer;


		// When one side has no timer, the other side stands in for it. When both are missing, the
		// merged save's timer stays as it was.
		if (nRemoteShopTimer == null)
		{
			nRemoteShopTimer = nLocalShopTimer;
		}

		if (nLocalShopTimer == null)
		{
			nLocalShopTimer = nRemoteShopTimer;
		}

		if (nLocalShopTimer != null && nRemoteShopTimer != null)
		{
			// The timer with less remaining time wins, so the next restock comes at the earlier of
			// the two moments.
			nMergedShopTimer = nRemoteShopTimer.RemainingTime < nLocalShopTimer.RemainingTime ? nRemoteShopTimer : nLocalShopTimer;
			aMergedSaveData.m_ShopRefreshTimer = nMergedShopTimer;
		}

		// When the cloud save has no shop progression, the merged progression is left as it was,
		// even if the local save has some.
		if(aCloudSaveData.m_ShopProgressionData == null)
		{
			return;
		}

		if(aLocalSaveData.m_ShopProgressionData != null)
		{
			// The merged list starts as a copy of the local entries when they exist, and otherwise
			// of the cloud entries. Each side is then merged into it in turn.
			aMergedSaveData.m_ShopProgressionData.AddRange(aLocalSaveData.m_ShopProgressionData);
		}
		else
		{
			aMergedSaveData.m_ShopProgressionData.AddRange(aCloudSaveData.m_ShopProgressionData);
		}

		List<ShopProgressionData> nShopProgressionLocalData = aLocalSaveData.m_ShopProgressionData;
		List<ShopProgressionData> nShopProgressionRemoteData = aCloudSaveData.m_ShopProgressionData;
		List<ShopProgressionData> nShopProgressionMergedData = aMergedSaveData.m_ShopProgressionData;

		MergeShopProgression(nShopProgressionMergedData, nShopProgressionLocalData);
		MergeShopProgression(nShopProgressionMergedData, nShopProgressionRemoteData);
	}

	private void MergeShopProgression(List<ShopProgressionData> aMergedData,List<ShopProgressionData> aDataToBeMerged)
	{
		List<ShopProgressionData> nListDataToBeMerged = aDataToBeMerged;
		if (nListDataToBeMerged != null && nListDataToBeMerged.Count > 0)
		{
			List<ShopProgressionData> lListDataMerged = aMergedData;
			if (lListDataMerged != null && lListDataMerged.Count > 0)
			{
				for (int i = 0; i < nListDataToBeMerged.Count; i++)
				{
					ShopProgressionData nProgDataToBeMerged = nListDataToBeMerged[i];
					// Entries are paired by position, so the merged list needs at least as many
					// shops as the list being merged in.
					ShopProgressionData nProgDataMerged = lListDataMerged[i];

					// The new-stock flag is kept if either side has it.
					nProgDataMerged.m_HaveNewInventory = nProgDataToBeMerged.m_HaveNewInventory || nProgDataMerged.m_HaveNewInventory;

					for (int j = 0; j < nProgDataToBeMerged.m_ItemsProgression.Count; j++)
					{
						ShopItemProgressionData nItemToBeMerged = nProgDataToBeMerged.m_ItemsProgression[j];

						if(nProgDataMerged.m_ItemsProgression.Count < j)
						{
							nProgDataMerged.m_ItemsProgression.Add(nItemToBeMerged);
						}
						else
						{
							// The incoming item is merged into the entry that FindItem returns.
							// Ownership is kept if either side owns the item, and the incoming
							// item index replaces the merged one. When FindItem returns null, the
							// incoming item is dropped.
							ShopItemProgressionData nItemMerged = nProgDataMerged.FindItem(nItemToBeMerged);

							if(nItemMerged != null)
							{
								nItemMerged.m_Owned = nItemToBeMerged.m_Owned || nItemMerged.m_Owned;
								nItemMerged.m_ItemIndex = nItemToBeMerged.m_ItemIndex;
							}
						}
					}
				}
			}
		}
	}
}
