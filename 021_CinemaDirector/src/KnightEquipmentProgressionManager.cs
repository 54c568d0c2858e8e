using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using UnityEngine;
using BelmeZa;

/// <summary>
/// The KnightEquipmentProgressionManager is used to manage the equipment progression of each knight. This means that for every knight there will be 4
/// equipment slot. Each of this equipment slot will have a current level and a next upgrade progression. The progression stored contain the information
/// of how much blueprint material is necessary for the upgrade, the cost in currency (currency will always be memory but we should add this information
/// in case it one day changed).
/// The equipment slot also need to store informations that are linked directly to the player. These informations are limited to the upgrade progression
/// data and the equipment stat modifier (for example, a specific weapon might give a 10% bonus to life attack. These informations are given when the
/// slot is initialized for the player and are specific to the player.

/// This script is held by the player profile since this is information linked to player progression
/// </summary>
[Serializable]
public class KnightEquipmentProgressionManager : ISavedGameDataApplicator
{
    public const int MAX_KNIGHT_LEVEL_VISUAL = 5;
    public const int MAX_MECH_LEVEL_VISUAL = 3;
    public const int GOLDEN_CLAY_LEVEL_VISUAL = 4;

    public event System.Action<EBlueprintEquipmentSlotType, EKnightType, KnightEquipmentProgressionData, bool> OnKnightEquipmentUpgradeComplete;

    // Each Knight have its own progression table
    // Each knight have 4 type of equipment
    // Each equipment follow a linear progression but can have different material/currency to upgrade them
    public KnightEquipmentProgressionTables ClayProgression;
    public KnightEquipmentProgressionTables AxlProgression;
    public KnightEquipmentProgressionTables AaronProgression;
    public KnightEquipmentProgressionTables LanceProgression;
    public KnightEquipmentProgressionTables MacyProgression;

    public KnightEquipmentProgressionTables ClayMechProgression;
    public KnightEquipmentProgressionTables AxlMechProgression;
    public KnightEquipmentProgressionTables AaronMechProgression;
    public KnightEquipmentProgressionTables LanceMechProgression;
    public KnightEquipmentProgressionTables MacyMechProgression;

    // This is the progression that include the data that is related to the player progression
    private Dictionary<EKnightType, KnightEquipmentProgression> mCurrentProgression;

    // To prevent having to access each individual progression manually, just store each of this progression
    // tables in a dictionary so we can access it easily
    private Dictionary<EKnightType, KnightEquipmentProgressionTables> mProgressionTablesByKnight;

    private InventoryManager mInventoryManager;

    public void Init(InventoryManager inventoryManager)
    {
        mInventoryManager = inventoryManager;

        // The capacity is 11, while the ten knight types below are registered. Any knight type not
        // registered here throws KeyNotFoundException in every table lookup.
        mCurrentProgression = new Dictionary<EKnightType, KnightEquipmentProgression>(11);
        mProgressionTablesByKnight = new Dictionary<EKnightType, KnightEquipmentProgressionTables>(11);

        ClayProgression.Init();
        mProgressionTablesByKnight[EKnightType.Clay] = ClayProgression;

        AxlProgression.Init();
        mProgressionTablesByKnight[EKnightType.Axl] = AxlProgression;

        AaronProgression.Init();
        mProgressionTablesByKnight[EKnightType.Aaron] = AaronProgression;

        LanceProgression.Init();
        mProgressionTablesByKnight[EKnightType.Lance] = LanceProgression;

        MacyProgression.Init();
        mProgressionTablesByKnight[EKnightType.Macy] = MacyProgression;



        // Only the tables are registered at this point. Player progression per knight is created
        // later by InitKnightProgression.
        mProgressionTablesByKnight[EKnightType.ClayMech] = ClayMechProgression;
        ClayMechProgression.Init();

        mProgressionTablesByKnight[EKnightType.AxlMech] = AxlMechProgression;
        AxlMechProgression.Init();

        mProgressionTablesByKnight[EKnightType.AaronMech] = AaronMechProgression;
        AaronMechProgression.Init();

        mProgressionTablesByKnight[EKnightType.LanceMech] = LanceMechProgression;
        LanceMechProgression.Init();

        mProgressionTablesByKnight[EKnightType.MacyMech] = MacyMechProgression;
        MacyMechProgression.Init();
    }

    public void ClearCurrentProgression()
    {
        mCurrentProgression.Clear();
    }

    /// <summary>
    /// Should be called at the start of each run
    /// </summary>
    public void InitKnightProgression(EKnightType aKnight, bool aClearIfExist = false)
    {
        // An existing knight keeps its object. It is reset only when asked, and its next-level and
        // stat-modifier data are not rebuilt here.
        if (mCurrentProgression.ContainsKey(aKnight))
        {
            if (aClearIfExist)
            {
                mCurrentProgression[aKnight].Reset();
            }

            return;
        }

        // this should be done at the start of a new run whenever we switch player
        KnightEquipmentProgression knightProgression = new KnightEquipmentProgression();
        mCurrentProgression[aKnight] = knightProgression;

        // The next-level data must be set up before anyone calls UpgradeEquipment or
        // CanUpdateEquipment for this knight.
        InitNextLevelProgressionData(aKnight, knightProgression);
        InitEquipmentSlotStatModifierData(aKnight, knightProgression);
    }

    /// <summary>
    /// This need to exist on its own in the case the player change of equipment but still keep the same progression.
    /// This happen for example in very short run since it was decided that we don't need to revert back player equipment to their initial state
    /// </summary>
    public void InitNextLevelProgressionData(EKnightType aKnightType, KnightEquipmentProgression aProgression)
    {
        EBlueprintEquipmentSlotType equipmentSlotType;
        // The slots are assumed to be enum values 0 to 3, matching the four entries in
        // ProgressionByEquipmentSlot.
        for (int equipmentSlotTypeInt = 0; equipmentSlotTypeInt < 4; ++equipmentSlotTypeInt)
        {
            equipmentSlotType = (EBlueprintEquipmentSlotType)equipmentSlotTypeInt;
            InitNextEquipmentLevelBySlot(aKnightType, aProgression, equipmentSlotType);
        }
    }

    /// <summary>
    /// Return the whole list of local equipment data for the specified slot type and Knight type
    /// </summary>
    public EquipmentProgressionTable GetProgressionTableBySlotType(EBlueprintEquipmentSlotType aSlotType, EKnightType aKnightType)
    {
        return mProgressionTablesByKnight[aKnightType].ProgressionTableByEquipmentSlot[aSlotType];
    }

    /// <summary>
    /// Setup all the equipment slot stat modifier based on the data that are stored for the specified knight type
    /// </summary>
    void InitEquipmentSlotStatModifierData(EKnightType aKnightType, KnightEquipmentProgression aProgression)
    {
        for (int iSlotType = 0; iSlotType < 4; ++iSlotType)
        {
            EBlueprintEquipmentSlotType slotType = (EBlueprintEquipmentSlotType)iSlotType;
            KnightEquipmentProgressionTables knightProgressionTables = mProgressionTablesByKnight[aKnightType];
            EquipmentProgressionTable equipTable = knightProgressionTables.ProgressionTableByEquipmentSlot[slotType];

            KnightEquipmentProgressionData knightProgressionData = aProgression.ProgressionByEquipmentSlot[iSlotType];
            knightProgressionData.SetFirstStatModifierType(equipTable.ModifierBonusCategory, equipTable.FirstModifierBonusType);
            knightProgressionData.SetSecondStatModifierType(equipTable.ModifierBonusCategory, equipTable.SecondModifierBonusType);
            knightProgressionData.UpdateMaxStatsValue(equipTable.Max1stModifierValue, equipTable.Max2ndModifierValue);
            knightProgressionData.SetItemRarity(equipTable.EquipmentRarity);
        }
    }

    /// <summary>
    /// Use the progression tables to determine what will be the next level progress data (the materia/currency needed to upgrade)
    /// </summary>
    void InitNextEquipmentLevelBySlot(EKnightType aKnightType, KnightEquipmentProgression aProgression, EBlueprintEquipmentSlotType aSlotType, ItemProgressionEntry aNextLevelData = null)
    {
        int equipmentMaxLevel = GetEquipmentMaximumLevelByEquipmentSlotTypeForKnight(aSlotType, aKnightType);

        // find the progression data that the player would need to upgrade his current equipment
        int blueprintCount = 0;
        // A caller that already holds the entry can pass it in and skip the lookup.
        ItemProgressionEntry nextLevelData = aNextLevelData == null ? GetNextLevelProgressionInfoForSlot(aSlotType, aKnightType, out blueprintCount) : aNextLevelData;
        aProgression.UpdateNextLevelProgression(aSlotType, nextLevelData, equipmentMaxLevel);
    }

    /// <summary>
    /// Get Next Level progression data (material needed and cost of the upgrade)
    /// </summary>
    public ItemProgressionEntry GetNextLevelProgressionInfoForSlot(EBlueprintEquipmentSlotType aSlotType, EKnightType aKnightType, out int aBlueprintCount)
    {
        int equipmentLevel = GetCurrentEquipmentSlotLevelForKnight(aSlotType, aKnightType);

        KnightEquipmentProgressionTables knightProgressionTables = mProgressionTablesByKnight[aKnightType];

        EquipmentProgressionTable equipmentData = knightProgressionTables.ProgressionTableByEquipmentSlot[aSlotType];
        int equipmentMaxLevel = GetEquipmentMaximumLevelByEquipmentSlotTypeForKnight(aSlotType, aKnightType);

        ItemProgressionEntry progressionEntry = null;
        if (equipmentLevel != equipmentMaxLevel)
        {
            // The table is indexed by the current level, so entry N holds the cost of going from
            // level N to N+1. For example, at level 2 of a 5-entry table this reads Table[2], the
            // step to level 3.
            progressionEntry = equipmentData.Table[equipmentLevel];
        }
        else
        {
            // At max level there is no further step, so the last entry is returned instead. For
            // example, level 5 of a 5-entry table reads Table[4]. The result is never past the end
            // of the table.
            progressionEntry = equipmentData.Table[equipmentLevel - 1];
        }

        // This gives 0 once the level reaches the table length, because
        // FindNextUpgradeBlueprintCount returns 0 there.
        aBlueprintCount = FindNextUpgradeBlueprintCount(equipmentData, equipmentLevel);
        return progressionEntry;
    }

    private int FindNextUpgradeBlueprintCount(EquipmentProgressionTable aTable, int aLevel)
    {
        // Past the last entry there is nothing left to buy, so the cost is 0.
        if (aLevel < aTable.Table.Length)
        {
            return aTable.Table[aLevel].BlueprintCost;
        }

        return 0;
    }

    public int GetCurrentEquipmentSlotLevelForKnight(EBlueprintEquipmentSlotType aSlotType, EKnightType aKnightType)
    {
        int equipmentLevel = mCurrentProgression[aKnightType].ProgressionByEquipmentSlot[(int)aSlotType].Level;
        return equipmentLevel;
    }

    public bool UpgradeEquipment(EBlueprintEquipmentSlotType aSlotType, EKnightType aKnightType)
    {
        // Nothing is debited or changed unless both the blueprint count and the MemoryBit wallet
        // cover the next entry.
        bool canUpgradeEquipment = CanUpdateEquipmentInternal(aSlotType, aKnightType);
        if (canUpgradeEquipment)
        {
            KnightEquipmentProgression progression = mCurrentProgression[aKnightType];
            KnightEquipmentProgressionData progressionData = progression.ProgressionByEquipmentSlot[(int)aSlotType];

            // The debit reads NextLevelCurrencyCost and NextLevelBlueprintCost from
            // progressionData. It must run before CompleteUpgrade, which recomputes the next-level
            // entry.
            RemoveUsedResourceForUpgrade(aSlotType, aKnightType, progressionData);

            // This will compute the value of the next equipment level progress entry (all the cost statistic and level for ui display)
            progressionData.CompleteUpgrade();

            // The upgrade is done so the percent is completed in all cases
            // These step are only necessary to update any ui that might be used to display the changes to the player
            CompleteItemUpgrade(aSlotType, aKnightType, true);
        }

        return canUpgradeEquipment;
    }

    private void RemoveUsedResourceForUpgrade(EBlueprintEquipmentSlotType aSlotType, EKnightType aKnightType, KnightEquipmentProgressionData aProgressionData)
    {
        mInventoryManager.Wallet.DebitCurrencyByType(ECurrencyType.MemoryBit, aProgressionData.NextLevelCurrencyCost, EEconomyEventLocation.KnightUpgradeScreen);
        mInventoryManager.ConsumeBlueprintForKnightEquipmentSlot(aKnightType, aSlotType, aProgressionData.NextLevelBlueprintCost);
    }

    private void CompleteItemUpgrade(EBlueprintEquipmentSlotType aSlotType, EKnightType aKnightType, bool aFullEquipmentUpgrade)
    {
        KnightEquipmentProgressionData knightProgressionData = mCurrentProgression[aKnightType].ProgressionByEquipmentSlot[(int)aSlotType];
        // EndUpgrade runs before the lookup below so that the next entry is read for the level
        // just reached.
        knightProgressionData.EndUpgrade();

        int blueprintCount;
        ItemProgressionEntry itemProgressEntry = GetNextLevelProgressionInfoForSlot(aSlotType, aKnightType, out blueprintCount);

        // The progression max level might be set to be limited for tutorial or premium currency packs. We need to update the next level progression if we received our first
        // new statistic or if we increase our max level
        InitNextEquipmentLevelBySlot(aKnightType, mCurrentProgression[aKnightType], aSlotType, itemProgressEntry);

        // Listeners receive the same data object that is stored in mCurrentProgression, not a
        // snapshot.
        if (OnKnightEquipmentUpgradeComplete != null)
        {
            OnKnightEquipmentUpgradeComplete(aSlotType, aKnightType, knightProgressionData, aFullEquipmentUpgrade);
        }
    }

    private bool CanUpdateEquipmentInternal(EBlueprintEquipmentSlotType aSlotType, EKnightType aKnightType)
    {
        bool canUpdateSlot = false;

        int blueprintCount;
        ItemProgressionEntry itemProgressEntry = GetNextLevelProgressionInfoForSlot(aSlotType, aKnightType, out blueprintCount);
        if (itemProgressEntry != null && GetCurrentEquipmentSlotLevelForKnight(aSlotType, aKnightType) < GetEquipmentMaximumLevelByEquipmentSlotTypeForKnight(aSlotType, aKnightType))
        {
            int resourceCount = mInventoryManager.GetBlueprintCountForKnightEquipmentSlot(aKnightType, aSlotType);
            // Blueprints are counted per knight and per slot, so each slot of each knight has its
            // own stock.
            bool hasEnoughResources = resourceCount >= itemProgressEntry.BlueprintCost;
            // Upgrades are always priced in MemoryBit, whatever currency the entry was authored
            // for.
            bool canDebitCurrency = mInventoryManager.Wallet.CanDebitCurrencyByType(ECurrencyType.MemoryBit, itemProgressEntry.CurrencyCost);

            canUpdateSlot = hasEnoughResources && canDebitCurrency;
        }

        return canUpdateSlot;
    }

    public bool CanUpdateEquipment(EBlueprintEquipmentSlotType aSlotType, EKnightType aKnightType)
    {
        return CanUpdateEquipmentInternal(aSlotType, aKnightType);
    }

    /// <summary>
    /// Return the number of levels in the progression table of the specified slot for the specified knight
    /// </summary>
    private int GetEquipmentMaximumLevelByEquipmentSlotTypeForKnight(EBlueprintEquipmentSlotType aSlotType, EKnightType aKnightType)
    {
        int maximumLevel = 0;
        EquipmentProgressionTable equipmentProgTable = null;

        KnightEquipmentProgressionTables knightProgTable = mProgressionTablesByKnight[aKnightType];
        // If the knight has no table, 0 is returned. The maximum level equals the number of table
        // entries.
        if (knightProgTable != null)
        {
            equipmentProgTable = knightProgTable.ProgressionTableByEquipmentSlot[aSlotType];
            maximumLevel = equipmentProgTable.Table.Length;
        }

        return maximumLevel;
    }

    public KnightEquipmentProgression GetKnightProgression(EKnightType aKnightType)
    {
        // Returns null when the knight has not been initialized.
        KnightEquipmentProgression progression = null;
        if (mCurrentProgression.ContainsKey(aKnightType))
        {
            progression = mCurrentProgression[aKnightType];
        }

        return progression;
    }

    public KnightEquipmentProgressionData GetEquipmentSlotProgressionForKnight(EBlueprintEquipmentSlotType aSlotType, EKnightType aKnightType)
    {
        // Returns null for knights that have no progression yet.
        if (!mCurrentProgression.ContainsKey(aKnightType))
        {
            return null;
        }

        KnightEquipmentProgression progression = mCurrentProgression[aKnightType];
        return progression.ProgressionByEquipmentSlot[(int)aSlotType];
    }

    public bool IsEquipmentAtMaxLevel(EKnightType aKnightType, EBlueprintEquipmentSlotType aEquipmentSlot)
    {
        KnightEquipmentProgressionData equipmentProgression = GetEquipmentSlotProgressionForKnight(aEquipmentSlot, aKnightType);
        // The knight must already have progression. Otherwise GetEquipmentSlotProgressionForKnight
        // returns null and this dereference throws.
        bool isAtMaxLevel = equipmentProgression.Level == equipmentProgression.MaxLevel;

        return isAtMaxLevel;
    }

    /// <summary>
    /// Compute the sum of all equipment stat bonus applied to the specified stat type
    /// </summary>
    public float GetEquipmentBonus(EKnightType aKnightType, ECharacterStatsType aStatType)
    {
        float bonus = 0;
        KnightEquipmentProgressionData[] equipmentSlotProgresses = mCurrentProgression[aKnightType].ProgressionByEquipmentSlot;
        for (int slotType = 0; slotType < equipmentSlotProgresses.Length; ++slotType)
        {
            // If both modifiers of a slot target the same stat, both bonuses are added.
            if (equipmentSlotProgresses[slotType].FirstStatModifierType == aStatType)
            {
                bonus += equipmentSlotProgresses[slotType].FirstStatBonus;
            }

            if (equipmentSlotProgresses[slotType].SecondStatModifierType == aStatType)
            {
                bonus += equipmentSlotProgresses[slotType].SecondStatBonus;
            }
        }

        return bonus;
    }

    /// <summary>
    /// Sum of the levels of every equipment slot of every knight
    /// </summary>
    public int ComputeEquipmentLevel()
    {
        int totalLevel = 0;

        // Only knights with progression in memory are counted, so the total depends on which
        // knights were initialized this session.
        foreach (KeyValuePair<EKnightType, KnightEquipmentProgression> kvp in mCurrentProgression)
        {
            KnightEquipmentProgressionData[] progressionDatas = kvp.Value.ProgressionByEquipmentSlot;
            for (int i = 0; i < progressionDatas.Length; ++i)
            {
                totalLevel += progressionDatas[i].Level;
            }
        }

        return totalLevel;
    }

    /// <summary>
    /// Should be called after we load a save game to update the knight progression starting state
    /// </summary>
    public void SetupProgressionAfterLoadedSaveData()
    {
        foreach (KeyValuePair<EKnightType, KnightEquipmentProgression> kvp in mCurrentProgression)
        {
            KnightEquipmentProgression currentProgression = kvp.Value;
            // Knights whose progression is not initialized are skipped and keep whatever state
            // they had.
            if (currentProgression.IsInitialized)
            {
                SetupKnightProgressionAfterLoadedSaveData(kvp.Key, currentProgression);
            }
        }
    }

    private void SetupKnightProgressionAfterLoadedSaveData(EKnightType aKnightType, KnightEquipmentProgression aKnightProgression)
    {
        int equipementSlotCount = aKnightProgression.ProgressionByEquipmentSlot.Length;
        for (int iSlotType = 0; iSlotType < equipementSlotCount; ++iSlotType)
        {
            EBlueprintEquipmentSlotType slotType = (EBlueprintEquipmentSlotType)iSlotType;
            SetupKnightProgressionBySlotType(aKnightProgression, slotType, aKnightType);
        }

        // Stat modifiers are reapplied from the tables after the levels are restored, so table
        // changes since the save take effect.
        InitEquipmentSlotStatModifierData(aKnightType, aKnightProgression);
    }

    // Modify the loaded progression based the data of the tables, which are used to determine following factor:
    //  - The maximum upgrade that this equipment slot can have (level cap increased for character passes)
    //  - The cost to upgrade to the next level (this is for the default one, but it's possible this value is override by a ongoing modifier such as event or bundle)
    private void SetupKnightProgressionBySlotType(KnightEquipmentProgression aKnightProgression, EBlueprintEquipmentSlotType aSlotType, EKnightType aKnightType)
    {
        int slotTypeAsInt = (int)aSlotType;
        KnightEquipmentProgressionData progressData = aKnightProgression.ProgressionByEquipmentSlot[slotTypeAsInt];

        int equipmentMaxLevel = GetEquipmentMaximumLevelByEquipmentSlotTypeForKnight(aSlotType, aKnightType);

        // A saved level above the current table length is brought down to the cap. For example, a
        // saved level of 7 with a 5-entry table becomes 5.
        int clampedLevel = Math.Min(equipmentMaxLevel, progressData.Level);
        progressData.Level = clampedLevel;

        int nextLevelToGet = clampedLevel + 1;
        bool isAtMaxLevel = progressData.Level >= equipmentMaxLevel;

        ItemProgressionEntry currentLevelData = GetEquipmentLevelProgressionForKnight(aSlotType, aKnightType, clampedLevel);
        // At the cap there is no next entry, so the current entry is passed as both values.
        ItemProgressionEntry nextLevelData = isAtMaxLevel ? currentLevelData : GetEquipmentLevelProgressionForKnight(aSlotType, aKnightType, nextLevelToGet);
        progressData.SetupAfterLoadedSaveGame(progressData.Level, currentLevelData, nextLevelData);
    }

    private ItemProgressionEntry GetEquipmentLevelProgressionForKnight(EBlueprintEquipmentSlotType aSlotType, EKnightType aKnightType, int aLevel)
    {
        KnightEquipmentProgressionTables progressionTable = mProgressionTablesByKnight[aKnightType];

        EquipmentProgressionTable equipmentData = progressionTable.ProgressionTableByEquipmentSlot[aSlotType];
        // Here levels are 1-based. Level N maps to Table[N-1], the entry that produced that level,
        // unlike GetNextLevelProgressionInfoForSlot, which reads Table[N].
        return equipmentData.Table[aLevel - 1];
    }

    /// <summary>
    /// Count the number of blueprint the player would need to obtain to reach max level on the valid equipment slot
    /// </summary>
    public int GetTotalBlueprintNecessaryUntilMaxLevel(EBlueprintEquipmentSlotType aSlotType, EKnightType aKnightType)
    {
        KnightEquipmentProgressionTables progressionTable = mProgressionTablesByKnight[aKnightType];

        EquipmentProgressionTable totalSlotProgression = progressionTable.ProgressionTableByEquipmentSlot[aSlotType];
        KnightEquipmentProgressionData playerSlotProgression = GetEquipmentSlotProgressionForKnight(aSlotType, aKnightType);

        int totalBlueprintCost = 0;
        int playerProgressCost = 0;
        var progressEntryData = default(ItemProgressionEntry);

        var isAtRegularProgress = false;

        // Count for the whole equipment slot what's the total blueprint it contain
        for (int level = 0; level < totalSlotProgression.Table.Length; level++)
        {
            progressEntryData = totalSlotProgression.Table[level];
            totalBlueprintCost += progressEntryData.BlueprintCost;
        }

        // Count for the player how many blueprint have already been consumed since he have unlocked the later pieces
        var progressionMaxLevel = Mathf.Min(playerSlotProgression.Level + 1, GetEquipmentMaximumLevelByEquipmentSlotTypeForKnight(aSlotType, aKnightType));
        for (int level = 0; level < progressionMaxLevel; level++)
        {
            progressEntryData = totalSlotProgression.Table[level];
            playerProgressCost += progressEntryData.BlueprintCost;

            // This only matches when the player is below max level. At max level the loop stops at
            // index Level - 1.
            if (level == playerSlotProgression.Level)
            {
                isAtRegularProgress = true;
            }
        }

        // If the player is in the middle of an upgrade and he didn't finish his progression yet, we remove his last progress cost as it will not be owned
        if (isAtRegularProgress && !IsEquipmentAtMaxLevel(aKnightType, aSlotType))
        {
            playerProgressCost -= progressEntryData.BlueprintCost;
        }

        return totalBlueprintCost - playerProgressCost;
    }

    public void ApplyFromSaveGameData(SaveGameData aSaveData)
    {
        List<EquipmentProgressionKnightData> knightEquipmentList = aSaveData.m_ProgressionData.m_EquipmentProgression.m_EquipmentKnightData;
        int knightDataCount = knightEquipmentList.Count;

        for (int iKnightData = 0; iKnightData < knightDataCount; ++iKnightData)
        {
            EquipmentProgressionKnightData knightEquipmentData = knightEquipmentList[iKnightData];
            EKnightType knightType = (EKnightType)knightEquipmentData.m_KnightType;

            KnightEquipmentProgression knightProgression = GetKnightProgression(knightType);
            // Only knights that already have an initialized progression receive saved levels.
            // Saved data for any other knight is ignored.
            if (knightProgression != null && knightProgression.IsInitialized)
            {
                int equipmentCount = knightEquipmentData.m_EquipmentData.Count;
                for (int iEquipment = 0; iEquipment < equipmentCount; ++iEquipment)
                {
                    EquipmentData equipmentData = knightEquipmentData.m_EquipmentData[iEquipment];
                    // Saved equipment entries are matched to slots by list position, so entry i is
                    // slot i. More than four entries would index past the slot array.
                    KnightEquipmentProgressionData progressionData = knightProgression.ProgressionByEquipmentSlot[iEquipment];
                    // Only the level is restored here. SetupProgressionAfterLoadedSaveData must
                    // run afterwards to clamp it and rebuild costs and stats.
                    progressionData.Level = equipmentData.m_Level;
                }
            }
        }
    }

    /// <summary>
    /// When we perform a save merge, we can have net notification about equipment the player was supposed to have. But the
    /// notification are not persistent, therefor when we merge save game data together, we need to regenerate all the notifications.
    /// This need to happen after ApplyFromSaveGameData are called after a merge, so this is delayed to the next frame
    /// </summary>
    public void InitializeNotificationsAfterSaveMerge()
    {
        // The flag is cleared first, so this only runs once per request even if a check below
        // throws.
        SaveManager.Instance.m_NeedToInitializeEquipmentNotifs = false;

        // Locked knights are skipped, so no notification is raised for equipment the player cannot
        // use.
        if (ProgressionManager.Instance.IsKnightTypeUnlocked(EKnightType.Aaron))
        {
            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.Weapon, EKnightType.Aaron))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.AaronWeapon);
            }

            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.Helmet, EKnightType.Aaron))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.AaronHelmet);
            }

            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.Armor, EKnightType.Aaron))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.AaronPants);
            }

            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.ShoulderPads, EKnightType.Aaron))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.AaronChest);
            }
        }

        // Mech knights use a different mapping from slot to notification flow. For example, Weapon
        // raises the Legs flow and ShoulderPads raises the Weapon flow.
        if (ProgressionManager.Instance.IsKnightTypeUnlocked(EKnightType.AaronMech))
        {
            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.Weapon, EKnightType.AaronMech))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.AaronMechLegs);
            }

            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.Helmet, EKnightType.AaronMech))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.AaronMechArms);
            }

            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.Armor, EKnightType.AaronMech))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.AaronMechTorso);
            }

            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.ShoulderPads, EKnightType.AaronMech))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.AaronMechWeapon);
            }
        }



        if (ProgressionManager.Instance.IsKnightTypeUnlocked(EKnightType.Axl))
        {
            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.Weapon, EKnightType.Axl))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.AxlWeapon);
            }

            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.Helmet, EKnightType.Axl))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.AxlHelmet);
            }

            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.Armor, EKnightType.Axl))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.AxlPants);
            }

            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.ShoulderPads, EKnightType.Axl))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.AxlChest);
            }
        }

        if (ProgressionManager.Instance.IsKnightTypeUnlocked(EKnightType.AxlMech))
        {
            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.Weapon, EKnightType.AxlMech))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.AxlMechLegs);
            }

            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.Helmet, EKnightType.AxlMech))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.AxlMechArms);
            }

            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.Armor, EKnightType.AxlMech))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.AxlMechTorso);
            }

            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.ShoulderPads, EKnightType.AxlMech))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.AxlMechWeapon);
            }
        }



        if (ProgressionManager.Instance.IsKnightTypeUnlocked(EKnightType.Clay))
        {
            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.Weapon, EKnightType.Clay))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.ClayWeapon);
            }

            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.Helmet, EKnightType.Clay))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.ClayHelmet);
            }

            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.Armor, EKnightType.Clay))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.ClayPants);
            }

            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.ShoulderPads, EKnightType.Clay))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.ClayChest);
            }
        }

        if (ProgressionManager.Instance.IsKnightTypeUnlocked(EKnightType.ClayMech))
        {
            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.Weapon, EKnightType.ClayMech))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.ClayMechLegs);
            }

            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.Helmet, EKnightType.ClayMech))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.ClayMechArms);
            }

            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.Armor, EKnightType.ClayMech))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.ClayMechTorso);
            }

            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.ShoulderPads, EKnightType.ClayMech))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.ClayMechWeapon);
            }
        }



        if (ProgressionManager.Instance.IsKnightTypeUnlocked(EKnightType.Lance))
        {
            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.Weapon, EKnightType.Lance))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.LanceWeapon);
            }

            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.Helmet, EKnightType.Lance))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.LanceHelmet);
            }

            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.Armor, EKnightType.Lance))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.LancePants);
            }

            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.ShoulderPads, EKnightType.Lance))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.LanceChest);
            }
        }

        if (ProgressionManager.Instance.IsKnightTypeUnlocked(EKnightType.LanceMech))
        {
            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.Weapon, EKnightType.LanceMech))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.LanceMechLegs);
            }

            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.Helmet, EKnightType.LanceMech))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.LanceMechArms);
            }

            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.Armor, EKnightType.LanceMech))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.LanceMechTorso);
            }

            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.ShoulderPads, EKnightType.LanceMech))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.LanceMechWeapon);
            }
        }



        if (ProgressionManager.Instance.IsKnightTypeUnlocked(EKnightType.Macy))
        {
            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.Weapon, EKnightType.Macy))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.MacyWeapon);
            }

            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.Helmet, EKnightType.Macy))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.MacyHelmet);
            }

            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.Armor, EKnightType.Macy))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.MacyPants);
            }

            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.ShoulderPads, EKnightType.Macy))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.MacyChest);
            }
        }

        if (ProgressionManager.Instance.IsKnightTypeUnlocked(EKnightType.MacyMech))
        {
            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.Weapon, EKnightType.MacyMech))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.MacyMechLegs);
            }

            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.Helmet, EKnightType.MacyMech))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.MacyMechArms);
            }

            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.Armor, EKnightType.MacyMech))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.MacyMechTorso);
            }

            if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(EBlueprintEquipmentSlotType.ShoulderPads, EKnightType.MacyMech))
            {
                NotifIconManager.Instance.AddFlow(ENotifIconFlow.MacyMechWeapon);
            }
        }
    }

    public void ApplyToSaveGameData(SaveGameData aSaveData)
    {
        List<EquipmentProgressionKnightData> knightEquipmentList = aSaveData.m_ProgressionData.m_EquipmentProgression.m_EquipmentKnightData;
        // The saved list is rebuilt from scratch, so knights that are no longer unlocked drop out
        // of the save.
        knightEquipmentList.Clear();

        EKnightType knightType;

        EquipmentProgressionKnightData knightProgressionSaveData;
        EquipmentData equipmentData;
        KnightEquipmentProgression knightEquipmentProgression;
        KnightEquipmentProgressionData progressionData;

        ReadOnlyCollection<EKnightType> unlockedKnightTypes = ProgressionManager.Instance.GetUnlockedPlayerList();
        for (int knightIndex = 0; knightIndex < unlockedKnightTypes.Count; ++knightIndex)
        {
            knightType = unlockedKnightTypes[knightIndex];

            knightProgressionSaveData = new EquipmentProgressionKnightData((int)knightType);

            knightEquipmentProgression = GetKnightProgression(knightType);
            // An unlocked knight without initialized progression is still written, but with an
            // empty equipment list. On load this leaves its slots untouched.
            if (knightEquipmentProgression != null && knightEquipmentProgression.IsInitialized)
            {
                for (int slotType = 0; slotType < knightEquipmentProgression.ProgressionByEquipmentSlot.Length; ++slotType)
                {
                    progressionData = knightEquipmentProgression.ProgressionByEquipmentSlot[slotType];

                    equipmentData = new EquipmentData(progressionData);
                    knightProgressionSaveData.m_EquipmentData.Add(equipmentData);
                }
            }

            aSaveData.m_ProgressionData.m_EquipmentProgression.m_EquipmentKnightData.Add(knightProgressionSaveData);
        }
    }

    public void MergeSaveGameData(SaveGameData aLocalSaveData, SaveGameData aCloudSaveData, SaveGameData aMergedSaveData)
    {
        EquipmentProgressionSaveData localSaveProgressionData = aLocalSaveData.m_ProgressionData.m_EquipmentProgression;
        EquipmentProgressionSaveData cloudSaveProgressionData = aCloudSaveData.m_ProgressionData.m_EquipmentProgression;
        EquipmentProgressionSaveData mergedSaveProgressionData = aMergedSaveData.m_ProgressionData.m_EquipmentProgression;

        List<EquipmentProgressionKnightData> localKnightEquipmentProgressionList = localSaveProgressionData.m_EquipmentKnightData;
        List<EquipmentProgressionKnightData> cloudKnightEquipmentProgressionList = cloudSaveProgressionData.m_EquipmentKnightData;
        List<EquipmentProgressionKnightData> mergedKnightEquipmentProgressionList = mergedSaveProgressionData.m_EquipmentKnightData;

        // Local data is the base of the merge. Cloud entries are then folded into it by knight
        // type.
        mergedSaveProgressionData.m_EquipmentKnightData.Clear();

        for (int localIndex = 0; localIndex < localKnightEquipmentProgressionList.Count; ++localIndex)
        {
            mergedKnightEquipmentProgressionList.Add(new EquipmentProgressionKnightData(localKnightEquipmentProgressionList[localIndex]));
        }

        EquipmentProgressionKnightData cloudKnightEquipmentProgression = null;
        EquipmentProgressionKnightData localKnightEquipmentProgression = null;

        for (int cloudIndex = 0; cloudIndex < cloudKnightEquipmentProgressionList.Count; ++cloudIndex)
        {
            cloudKnightEquipmentProgression = cloudKnightEquipmentProgressionList[cloudIndex];

            if (TryFindKnightEquipmentProgression(cloudKnightEquipmentProgression.m_KnightType, mergedKnightEquipmentProgressionList, out localKnightEquipmentProgression))
            {
                MergeKnightEquipmentProgressionData(cloudKnightEquipmentProgression, localKnightEquipmentProgression);
            }
            else
            {
                // A knight present only in the cloud save is added as a whole.
                mergedKnightEquipmentProgressionList.Add(new EquipmentProgressionKnightData(cloudKnightEquipmentProgression));
            }
        }
    }

    private bool TryFindKnightEquipmentProgression(int aKnightType, List<EquipmentProgressionKnightData> aEquipmentList, out EquipmentProgressionKnightData aFoundEquipment)
    {
        int equipmentCount = aEquipmentList.Count;
        bool foundEquipmentProgression = false;
        aFoundEquipment = null;

        for (int iIndex = 0; iIndex < equipmentCount; ++iIndex)
        {
            // The first entry with the given knight type is returned. Any later duplicates are
            // never merged into.
            if (aEquipmentList[iIndex].m_KnightType == aKnightType)
            {
                aFoundEquipment = aEquipmentList[iIndex];
                foundEquipmentProgression = true;
                break;
            }
        }

        return foundEquipmentProgression;
    }

    private void MergeKnightEquipmentProgressionData(EquipmentProgressionKnightData aToMerge, EquipmentProgressionKnightData aMergeInto)
    {
        List<EquipmentData> equipmentListToMerge = aToMerge.m_EquipmentData;
        List<EquipmentData> equipmentListOnMergeTarget = aMergeInto.m_EquipmentData;

        int equipmentCountToMerge = equipmentListToMerge.Count;
        int equipmentCountOnMergeTarget = equipmentListOnMergeTarget.Count;

        EquipmentData equipmentToMerge;
        for (int iEquipment = 0; iEquipment < equipmentCountToMerge; ++iEquipment)
        {
            equipmentToMerge = equipmentListToMerge[iEquipment];

            // Extra cloud slots beyond the local count are appended. Overlapping slots are merged
            // one by one.
            if (iEquipment >= equipmentCountOnMergeTarget)
            {
                aMergeInto.InsertNewEquipmentDataCopy(equipmentToMerge);
            }
            else
            {
                MergeEquipmentData(equipmentToMerge, equipmentListOnMergeTarget[iEquipment]);
            }
        }
    }

    private void MergeEquipmentData(EquipmentData aToMerge, EquipmentData aMergeInto)
    {
        // The higher level wins outright. On equal levels ApplyBestData combines the two entries.
        // A lower cloud level leaves the local entry unchanged.
        if (aToMerge.m_Level > aMergeInto.m_Level)
        {
            aMergeInto.CopyFrom(aToMerge);
        }
        else if (aToMerge.m_Level == aMergeInto.m_Level)
        {
            aMergeInto.ApplyBestData(aToMerge);
        }
    }
}
