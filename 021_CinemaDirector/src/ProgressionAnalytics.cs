/*
 * Turns player progression, shop and mission moments into analytics events, each built as a string
 * parameter array through the AnalyticsManager given to the constructor and then logged. Raw
 * figures such as play time, memory bits, team level, completed quests and sonar pings are first
 * reduced to bucket enums by the grouping helpers at the end, so events carry ranges rather than
 * exact values. Most events also attach a snapshot of player state read from singleton managers
 * (wallet, progression, quests, login, shop, crafting) at the moment of the call. The public
 * methods marked Conditional on ENABLE_ANALYTICS disappear from any calling code compiled without
 * that symbol. This #define covers only this file, so callers in other files must define the
 * symbol themselves.
 */
#define ENABLE_ANALYTICS

using System.Diagnostics;
using UnityEngine;

public class ProgressionAnalytics
{
    /// <summary>
    /// Public mission counters that other code can update. In this class they are only read, by
    /// MissionAttempted, which reports their current values. Nothing here resets them between
    /// missions.
    /// </summary>
    public int m_NbOfWeaknessMetByPower = 0;
    public int m_NbOfTimesPlayerChangePower = 0;

    /// <summary>
    /// Set only through AddLegoPopUp. Nothing in this class reads it back.
    /// </summary>
    public EPopUpType IncentivePopUpPopped { get; set; }

    /// <summary>
    /// Every event in this class is built and sent through this manager. It is never null-checked,
    /// so a null passed to the constructor fails on the first log call.
    /// </summary>
    private AnalyticsManager m_Manager;
    /// <summary>
    /// Used by GroupLevelEnum as the exclusive upper bound of the 6–10 team level bucket, so
    /// changing it shifts where levels 10 and 11 land.
    /// </summary>
    private const int USER_CLICK_MAX = 11;

    #region Progression

    public ProgressionAnalytics(AnalyticsManager aManager)
    {
        m_Manager = aManager;
    }

    [Conditional("ENABLE_ANALYTICS")]
    public void LogSaveComboEvent(EPower[] aPowers)
    {
        // Sends one SaveCombo event per power, each with its power as the single parameter. An
        // empty array logs nothing, and a null array throws on Length.
        for (int i = 0; i < aPowers.Length; i++)
        {
            string[] pSaveComboParameters;
            // Calls that create a size-2 array fill slot 2 and leave slot 1 to the manager. Calls
            // that pass false fill from slot 1 instead.
            m_Manager.CreateParameterArray(2, out pSaveComboParameters);
            m_Manager.SetupParameter("Power ID", aPowers[i].ToString(), 2, ref pSaveComboParameters);
            m_Manager.LogEventWithParameters(AnalyticsEvent.SaveCombo.ToString(), pSaveComboParameters);
        }
    }

    [Conditional("ENABLE_ANALYTICS")]
    public void LogFirstSaveComboEvent()
    {
        string[] pFirstSaveComboParameters;
        // Session duration is given in seconds. For example, 9000 seconds becomes 2.5 hours, which
        // PlayTimeGrouping reports as PlayedBetween2And3Hours.
        System.TimeSpan pTotalTIme = System.TimeSpan.FromSeconds(m_Manager.GetNewGameSessionTotalDuration());
        EPlayTimeGrouping pPlaytime = PlayTimeGrouping(pTotalTIme);
        m_Manager.CreateParameterArray(2, out pFirstSaveComboParameters);
        m_Manager.SetupParameter("Playtime", pPlaytime.ToString(), 2, ref pFirstSaveComboParameters);
        m_Manager.LogEventWithParameters(AnalyticsEvent.FirstSaveCombo.ToString(), pFirstSaveComboParameters);
    }

    [Conditional("ENABLE_ANALYTICS")]
    public void LogSubTutorialProgressionStepCompleted(EOnboardingStep aOnboardingStep)
    {
        // Only the listed onboarding steps map to an event. Any other step falls through every
        // branch and logs nothing.
        if (aOnboardingStep == EOnboardingStep.PlayIntroVideo)
        {
            LogOnboardingStep(AnalyticsEvent.Tutorial2016_02IntroVideoAndScan);
        }
        else if (aOnboardingStep == EOnboardingStep.WinMission_1_1)
        {
            LogOnboardingStep(AnalyticsEvent.Tutorial2016_03Mission01Completed);
        }
        else if (aOnboardingStep == EOnboardingStep.ShowArrowOnSecondPower)
        {
            LogOnboardingStep(AnalyticsEvent.Tutorial2016_05SecondPowerReceived);
        }
        else if (aOnboardingStep == EOnboardingStep.GiveThirdPower)
        {
            LogOnboardingStep(AnalyticsEvent.Tutorial2016_07ThirdPowerReceived);
        }
        else if (aOnboardingStep == EOnboardingStep.PlayJestroIntro)
        {
            LogOnboardingStep(AnalyticsEvent.Tutorial2016_08JestroBattleCompleted);
        }
        else if (aOnboardingStep == EOnboardingStep.ShowArrowOnMission_2_1)
        {
            LogOnboardingStep(AnalyticsEvent.Tutorial2017_02IntroVideoAndScan);
        }
        else if (aOnboardingStep == EOnboardingStep.CutSceneKnightsUnite)
        {
            LogOnboardingStep(AnalyticsEvent.Tutorial2017_03Mission01Completed);
        }
        else if (aOnboardingStep == EOnboardingStep.WinMission_2_2)
        {
            LogOnboardingStep(AnalyticsEvent.Tutorial2017_04Mission02Completed);
        }
        else if (aOnboardingStep == EOnboardingStep.UpgradeLvl05)
        {
            LogOnboardingStep(AnalyticsEvent.Tutorial2017_05BattleSuitUpgradeCompleted);
        }
        else if (aOnboardingStep == EOnboardingStep.WinMission_2_3)
        {
            LogOnboardingStep(AnalyticsEvent.Tutorial2017_06Mission03Completed);
        }
        else if (aOnboardingStep == EOnboardingStep.WinMission_2_4)
        {
            LogOnboardingStep(AnalyticsEvent.Tutorial2017_07FirstForbiddenPowerMissionCompleted);
        }
        else if (aOnboardingStep == EOnboardingStep.ClickClaimQuest)
        {
            LogOnboardingStep(AnalyticsEvent.Tutorial2017_08QuestTutorialCompleted);
        }
        else if (aOnboardingStep == EOnboardingStep.WinMission_2_6)
        {
            LogOnboardingStep(AnalyticsEvent.Tutorial2017_09ChallengeTutorialCompleted);
        }
        else if (aOnboardingStep == EOnboardingStep.ExplainSonar)
        {
            LogOnboardingStep(AnalyticsEvent.Tutorial2017_12SonarTutorialCompleted);
        }
        else if (aOnboardingStep == EOnboardingStep.PopupShop)
        {
            LogOnboardingStep(AnalyticsEvent.Tutorial2017_13ShopsTutorialCompleted);
        }
    }

    /// <summary>
    /// Shared by every tutorial step event. It snapshots power count, team level bucket, memory
    /// bits bucket, login state and play time bucket into slots 2 to 6 of a six-entry array.
    /// </summary>
    private void LogOnboardingStep(AnalyticsEvent aEv)
    {
        string[] pTutorialStepParameters;
        System.TimeSpan pTotalTIme = System.TimeSpan.FromSeconds(m_Manager.GetNewGameSessionTotalDuration());
        EPlayTimeGrouping pPlaytime = PlayTimeGrouping(pTotalTIme);
        // Reads the wallet at call time, so the bucket reflects the balance when the step
        // completes, not any earlier value.
        int pMemoryBits = BelmeZa.MonoSingleton<InventoryManager>.Instance.Wallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit);
        EMemoryBitsOwn pMemoryBitsOwn = GroupMemoryBitsOwn(pMemoryBits);
        EGroupLevel pGroupLevel = GroupLevelEnum(BelmeZa.MonoSingleton<ProgressionManager>.Instance.TeamLevel);

        m_Manager.CreateParameterArray(6, out pTutorialStepParameters);
        m_Manager.SetupParameter("Power Count", ProgressionManager.PowerProgressionManager.AvailablePowerProgresionByEPower.Count.ToString(), 2, ref pTutorialStepParameters);
        m_Manager.SetupParameter("Team level", pGroupLevel.ToString(), 3, ref pTutorialStepParameters);
        m_Manager.SetupParameter("Memory bits own", pMemoryBitsOwn.ToString(), 4, ref pTutorialStepParameters);
        m_Manager.SetupParameter("Is user logged", BelmeZa.MonoSingleton<LegoIdManager>.Instance.IsTokenRetrieved ? "Yes" : "No", 5, ref pTutorialStepParameters);
        m_Manager.SetupParameter("Playtime", pPlaytime.ToString(), 6, ref pTutorialStepParameters);
        m_Manager.LogEventWithParameters(aEv, pTutorialStepParameters);
    }

    [Conditional("ENABLE_ANALYTICS")]
    public void LogZoneUnlockEvent(EZone aZone)
    {
        // Zones without a case return here, before any of the follow-up gem, quest or shop events
        // below are sent.
        switch (aZone)
        {
            case (EZone.Aurumville):
                LogZoneUnlock(AnalyticsEvent.ArumvilleZoneUnlock);
                break;
            case (EZone.Lavaland):
                LogZoneUnlock(AnalyticsEvent.LavalandZoneUnlock);
                break;
            case (EZone.Rockland):
                LogZoneUnlock(AnalyticsEvent.RocklandZoneUnlock);
                break;
            case (EZone.Wasteland):
                LogZoneUnlock(AnalyticsEvent.WastelandZoneUnlock);
                break;
            default:
                return;
        }
        // After the zone event, three separate events are sent. Each is keyed by the zone name and
        // carries a single value: the raw owned gem count, the completed quest bucket, or the raw
        // total of shop items bought.
        EQuestCount pQuestCompleted = GroupQuestsEnum(BelmeZa.MonoSingleton<QuestManager>.Instance.GetQuestCompletedCount());
        string[] pNbGem;
        m_Manager.CreateParameterArray(2, out pNbGem);
        m_Manager.SetupParameter(aZone.ToString(), BelmeZa.MonoSingleton<CraftingManager>.Instance.GetOwnedGem().Count.ToString(), 2, ref pNbGem);
        m_Manager.LogEventWithParameters(AnalyticsEvent.GemsCount, pNbGem);

        string[] pQuestCompletedParameter;
        m_Manager.CreateParameterArray(2, out pQuestCompletedParameter);
        m_Manager.SetupParameter(aZone.ToString(), pQuestCompleted.ToString(), 2, ref pQuestCompletedParameter);
        m_Manager.LogEventWithParameters(AnalyticsEvent.QuestCompletedTotalCount, pQuestCompletedParameter);

        string[] pItemBoughtParameter;
        m_Manager.CreateParameterArray(2, out pItemBoughtParameter);
        m_Manager.SetupParameter(aZone.ToString(), BelmeZa.MonoSingleton<ShopManager>.Instance.GetShopItemBoughtTotalCount().ToString(), 2, ref pItemBoughtParameter);
        m_Manager.LogEventWithParameters(AnalyticsEvent.ShopItemBoughtTotalCount, pItemBoughtParameter);
    }

    /// <summary>
    /// Builds the nine-entry zone unlock event, filled from slot 1 because false is passed to
    /// CreateParameterArray. It mixes bucketed values (memory bits, quests, play time) with raw
    /// totals.
    /// </summary>
    private void LogZoneUnlock(AnalyticsEvent aEv)
    {
        string[] pUnlockZoneParameters;
        System.TimeSpan pTotalTIme = System.TimeSpan.FromSeconds(m_Manager.GetNewGameSessionTotalDuration());
        EPlayTimeGrouping pPlaytime = PlayTimeGrouping(pTotalTIme);
        int pMemoryBits = BelmeZa.MonoSingleton<InventoryManager>.Instance.Wallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit);
        EMemoryBitsOwn pMemoryBitsOwn = GroupMemoryBitsOwn(pMemoryBits);
        EQuestCount pQuestCompleted = GroupQuestsEnum(BelmeZa.MonoSingleton<QuestManager>.Instance.GetQuestCompletedCount());
        // Running totals are read from the static EconomyAnalytics, so they reflect whatever that
        // object has accumulated by the time the zone unlocks.
        int pTotalGemCrafted = AnalyticsManager.EconomyAnalytics.m_TotalGemCrafted;

        // Although the local names mention memory bits, the values are the knight and mech
        // blueprint totals, and they are reported under the blueprint labels below.
        int pSpentMemoryBitsForEquipment = AnalyticsManager.EconomyAnalytics.m_TotalKnightBlueprintSpent;
        int pSpentMemoryBitsForVehicle = AnalyticsManager.EconomyAnalytics.m_TotalMechBlueprintSpent;

        m_Manager.CreateParameterArray(9, out pUnlockZoneParameters, false);
        m_Manager.SetupParameter("Power Count", ProgressionManager.PowerProgressionManager.AvailablePowerProgresionByEPower.Count.ToString(), 1, ref pUnlockZoneParameters);
        m_Manager.SetupParameter("Memory bits own", pMemoryBitsOwn.ToString(), 2, ref pUnlockZoneParameters);
        m_Manager.SetupParameter("Nb of Knight blueprint spent", pSpentMemoryBitsForEquipment.ToString(), 3, ref pUnlockZoneParameters);
        m_Manager.SetupParameter("Nb of BattleSuit blueprint spent", pSpentMemoryBitsForVehicle.ToString(), 4, ref pUnlockZoneParameters);
        m_Manager.SetupParameter("Built vehicle count", m_Manager.getVehicleBuiltCount().ToString(), 5, ref pUnlockZoneParameters);
        m_Manager.SetupParameter("Power quests completed", pQuestCompleted.ToString(), 6, ref pUnlockZoneParameters);
        m_Manager.SetupParameter("Playtime", pPlaytime.ToString(), 7, ref pUnlockZoneParameters);
        m_Manager.SetupParameter("Is user logged", BelmeZa.MonoSingleton<LegoIdManager>.Instance.IsTokenRetrieved ? "Yes" : "No", 8, ref pUnlockZoneParameters);
        m_Manager.SetupParameter("Total Gems crafted", pTotalGemCrafted.ToString(), 9, ref pUnlockZoneParameters);
        m_Manager.LogEventWithParameters(aEv, pUnlockZoneParameters);
    }

    [Conditional("ENABLE_ANALYTICS")]
    public void LogQuestLineByType(EQuestType aQuestType)
    {
        string[] pQuestTypeParameter;
        m_Manager.CreateParameterArray(2, out pQuestTypeParameter);
        m_Manager.SetupParameter("Type of completed quest", aQuestType.ToString(), 2, ref pQuestTypeParameter);
        m_Manager.LogEventWithParameters(AnalyticsEvent.QuestLineByQuestType, pQuestTypeParameter);
    }

    [Conditional("ENABLE_ANALYTICS")]
    public void LogBlueprintBoughtByKnightInShop(EKnightType aKnightType, EShopType aShopType)
    {
        string[] pUnlockBlueprintByKnightParameters;
        System.TimeSpan pTotalTIme = System.TimeSpan.FromSeconds(m_Manager.GetNewGameSessionTotalDuration());
        EPlayTimeGrouping pPlaytime = PlayTimeGrouping(pTotalTIme);
        EGroupLevel pGroupLevel = GroupLevelEnum(BelmeZa.MonoSingleton<ProgressionManager>.Instance.TeamLevel);
        int pMemoryBits = BelmeZa.MonoSingleton<InventoryManager>.Instance.Wallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit);
        EMemoryBitsOwn pMemoryBitsOwn = GroupMemoryBitsOwn(pMemoryBits);
        m_Manager.CreateParameterArray(6, out pUnlockBlueprintByKnightParameters);
        // The per-knight counter holds separate tallies for each shop. The switch picks the tally
        // matching the shop type and the event to send with it.
        ShopBlueprintAnalyticCounter pBlueprintCount = BelmeZa.MonoSingleton<ShopManager>.Instance.GetBlueprintBoughtByKnight(aKnightType);
        // If the shop type matches no case, the count stays 0 and the equipment blueprint event is
        // used.
        int pShopBlueprintCount = 0;
        AnalyticsEvent pShopBlueprint = AnalyticsEvent.ShopEquipmentBlueprintBoughtByKnight;
        switch (aShopType)
        {
            case EShopType.KnightBlueprintShop:
                pShopBlueprintCount = pBlueprintCount.m_KnightBlueprintBought;
                pShopBlueprint = AnalyticsEvent.ShopEquipmentBlueprintBoughtByKnight;
                break;
            case EShopType.VehicleBlueprintShop:
                pShopBlueprintCount = pBlueprintCount.m_VehicleBlueprintBought;
                pShopBlueprint = AnalyticsEvent.ShopVehicleBlueprintBoughtByKnight;
                break;
            case EShopType.MechBlueprintShop:
                pShopBlueprintCount = pBlueprintCount.m_MechBlueprintBought;
                pShopBlueprint = AnalyticsEvent.ShopEquipmentBlueprintBoughtByKnight;
                break;
        }
        // The knight type name is the parameter key and its purchase count is the value. Context
        // such as play time, team level, built vehicles and memory bits fills slots 3 to 6.
        m_Manager.SetupParameter(aKnightType.ToString(), pShopBlueprintCount.ToString(), 2, ref pUnlockBlueprintByKnightParameters);
        m_Manager.SetupParameter("Total playtime", pPlaytime.ToString(), 3, ref pUnlockBlueprintByKnightParameters);
        m_Manager.SetupParameter("Team level", pGroupLevel.ToString(), 4, ref pUnlockBlueprintByKnightParameters);
        m_Manager.SetupParameter("Built vehicle count", m_Manager.getVehicleBuiltCount().ToString(), 5, ref pUnlockBlueprintByKnightParameters);
        m_Manager.SetupParameter("Memory bits own", pMemoryBitsOwn.ToString(), 6, ref pUnlockBlueprintByKnightParameters);
        m_Manager.LogEventWithParameters(pShopBlueprint, pUnlockBlueprintByKnightParameters);
    }

    [Conditional("ENABLE_ANALYTICS")]
    public void LogShopItemBoughtByShop(EShopType aShopType)
    {
        // Updates the shop's purchase counter before logging. Because the method is Conditional,
        // call sites compiled without ENABLE_ANALYTICS skip this increment as well as the event.
        BelmeZa.MonoSingleton<ShopManager>.Instance.IncrementShopItemBought(aShopType);

        string[] pItemBoughtParameter;
        m_Manager.CreateParameterArray(2, out pItemBoughtParameter);
        m_Manager.SetupParameter("Most pupular shops", aShopType.ToString(), 2, ref pItemBoughtParameter);
        m_Manager.LogEventWithParameters(AnalyticsEvent.ShopItemBoughtByShop, pItemBoughtParameter);
    }

    [Conditional("ENABLE_ANALYTICS")]
    public void LogStudBoughtByRarityInShop(StudsShopItemData aStudShopItemData)
    {
        string[] pItemBoughtParametersArray;

        m_Manager.CreateParameterArray(2, out pItemBoughtParametersArray);

        // Increments first and then reads the count back, so the reported bucket includes this
        // purchase. For example, the first purchase of a rarity is grouped as 1. This increment
        // also disappears when the Conditional call is compiled out.
        BelmeZa.MonoSingleton<ShopManager>.Instance.IncrementStudsBoughtByRarity(aStudShopItemData);
        int pNbStudBought = BelmeZa.MonoSingleton<ShopManager>.Instance.GetStudsBoughtByRarity(aStudShopItemData);

        string pNbStudBoughtGrop = GroupStudEnum(pNbStudBought).ToString();
        string pStudsTypeBought = GetStudsRarityName(aStudShopItemData);

        m_Manager.SetupParameter(pStudsTypeBought, pNbStudBoughtGrop, 2, ref pItemBoughtParametersArray);
        m_Manager.LogEventWithParameters(AnalyticsEvent.ShopStudsBoughtByRarity, pItemBoughtParametersArray);
    }

    /// <summary>
    /// Common studs are told apart by their color; every other rarity is reported by its rarity
    /// name.
    /// </summary>
    public string GetStudsRarityName(StudsShopItemData aStudShopItemData)
    {
        if (aStudShopItemData.m_ChallengeRarity == EChallengeRarity.COMMON)
        {
            return aStudShopItemData.m_CommonColor.ToString();
        }

        return aStudShopItemData.m_ChallengeRarity.ToString();
    }

    public EStudCount GroupStudEnum(int aNbStudBought)
    {
        // Enum.GetValues returns members sorted by underlying value. The loop therefore returns
        // the smallest bucket whose value is at least the count, treating each member's value as
        // an inclusive upper bound.
        EStudCount[] pEnumArray = (EStudCount[])System.Enum.GetValues(typeof(EStudCount));

        for (int i = 0; i < pEnumArray.Length; i++)
        {
            if (aNbStudBought <= (int)pEnumArray[i])
            {
                return pEnumArray[i];
            }
        }

        // Reached only when the count exceeds every member's value.
        return EStudCount.BoughtMoreThan100;
    }

    [Conditional("ENABLE_ANALYTICS")]
    public void AddLegoPopUp(EPopUpType aPopupPopped)
    {
        // Because the method is Conditional, this assignment is skipped wherever callers are
        // compiled without ENABLE_ANALYTICS.
        IncentivePopUpPopped = aPopupPopped;
    }

    [Conditional("ENABLE_ANALYTICS")]
    public void SonarFoundStud(int aNumberOfPingBeforeFound)
    {
        string[] pFindTheSonarStud;
        m_Manager.CreateParameterArray(2, out pFindTheSonarStud);
        // Buckets are 0–2, 3–10, 11–15 and above 15 pings. For example, 10 pings gives
        // Between3And10Pings and 11 gives Between11And15Pings.
        if (aNumberOfPingBeforeFound < 3)
        {
            m_Manager.SetupParameter("Number of Pings", ESonarPingCount.LessThan3Pings.ToString(), 2, ref pFindTheSonarStud);
        }
        else if (aNumberOfPingBeforeFound <= 10)
        {
            m_Manager.SetupParameter("Number of Pings", ESonarPingCount.Between3And10Pings.ToString(), 2, ref pFindTheSonarStud);
        }
        else if (aNumberOfPingBeforeFound <= 15)
        {
            m_Manager.SetupParameter("Number of Pings", ESonarPingCount.Between11And15Pings.ToString(), 2, ref pFindTheSonarStud);
        }
        else
        {
            m_Manager.SetupParameter("Number of Pings", ESonarPingCount.MoreThan15Pings.ToString(), 2, ref pFindTheSonarStud);
        }
        m_Manager.LogEventWithParameters(AnalyticsEvent.SonarNumberOfPingBeforeFindStud, pFindTheSonarStud);
    }
    #endregion

    #region Mission
    [Conditional("ENABLE_ANALYTICS")]
    public void MissionPlayed(string aMissionId, EChallenge aChallenge, bool aCompleted, bool aQuit = false)
    {
        // Substring checks are ordinal and case-sensitive, so any mission id containing these
        // markers is skipped entirely. A null id throws here.
        if (aMissionId.Contains("TryPower") || aMissionId.Contains("TryCombo"))
            return;

        string[] pMissionPlayedParameter;
        m_Manager.CreateParameterArray(2, out pMissionPlayedParameter);
        // A win is recorded as a key with an empty value. A loss uses the Lose key, with Quit or
        // Fail as the value.
        if (aCompleted)
        {
            m_Manager.SetupParameter("Win", string.Empty, 2, ref pMissionPlayedParameter);
        }
        else
        {
            m_Manager.SetupParameter("Lose", aQuit ? "Quit" : "Fail", 2, ref pMissionPlayedParameter);
        }

        // Challenge events are sent only for real challenges. The second event's name is
        // AnalyticsEvent.Challenge_ concatenated with the challenge name, so each challenge gets
        // its own event.
        if (aChallenge != EChallenge.NONE && aChallenge != EChallenge.RANDOM_MISSION)
        {
            m_Manager.LogEventWithParameters(AnalyticsEvent.ChallengeMissionAttempted, pMissionPlayedParameter);
            m_Manager.LogEventWithParameters(AnalyticsEvent.Challenge_ + aChallenge.ToString(), pMissionPlayedParameter);
        }

        // A NONE challenge reaches only MissionAttempted, while a specific challenge reaches both
        // blocks. A RANDOM_MISSION passes neither check, so it logs nothing at all.
        if (aChallenge != EChallenge.RANDOM_MISSION)
        {
            MissionAttempted(aMissionId, aCompleted, aQuit);
        }
    }

    /// <summary>
    /// Sends the nine-entry mission event, filled from slot 1. Its End Condition uses Lose for a
    /// plain failure, whereas MissionPlayed reports the same case as Fail.
    /// </summary>
    private void MissionAttempted(string aMissionId, bool aCompleted, bool aQuit)
    {
        string[] pMissionPlayedParameter;
        System.TimeSpan pTotalTIme = System.TimeSpan.FromSeconds(m_Manager.GetNewGameSessionTotalDuration());
        EPlayTimeGrouping pPlaytime = PlayTimeGrouping(pTotalTIme);
        int pMemoryBits = BelmeZa.MonoSingleton<InventoryManager>.Instance.Wallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit);
        EMemoryBitsOwn pMemoryBitsOwn = GroupMemoryBitsOwn(pMemoryBits);

        m_Manager.CreateParameterArray(9, out pMissionPlayedParameter, false);
        m_Manager.SetupParameter("Power Count", ProgressionManager.PowerProgressionManager.AvailablePowerProgresionByEPower.Count.ToString(), 1, ref pMissionPlayedParameter);
        m_Manager.SetupParameter("Memory bits own", pMemoryBitsOwn.ToString(), 2, ref pMissionPlayedParameter);
        m_Manager.SetupParameter("Built vehicle count", m_Manager.getVehicleBuiltCount().ToString(), 3, ref pMissionPlayedParameter);
        m_Manager.SetupParameter("Power quests completed", BelmeZa.MonoSingleton<QuestManager>.Instance.GetQuestCompletedCount().ToString(), 4, ref pMissionPlayedParameter);
        m_Manager.SetupParameter("Is user logged", BelmeZa.MonoSingleton<LegoIdManager>.Instance.IsTokenRetrieved ? "Yes" : "No", 5, ref pMissionPlayedParameter);
        m_Manager.SetupParameter("Playtime", pPlaytime.ToString(), 6, ref pMissionPlayedParameter);
        if (aCompleted)
        {
            m_Manager.SetupParameter("End Condition", "Win", 7, ref pMissionPlayedParameter);
        }
        else
        {
            m_Manager.SetupParameter("End Condition", aQuit ? "Quit" : "Lose", 7, ref pMissionPlayedParameter);
        }
        m_Manager.SetupParameter("Nb of Weaknesses met by the powers/combo power", m_NbOfWeaknessMetByPower.ToString(), 8, ref pMissionPlayedParameter);
        m_Manager.SetupParameter("Nb of times player changed his power/combo power", m_NbOfTimesPlayerChangePower.ToString(), 9, ref pMissionPlayedParameter);

        // A mission id equal to the EndGameVideoWatched name is logged under that event name.
        // Every other id is logged as Mission_ followed by the id.
        if (aMissionId == AnalyticsEvent.EndGameVideoWatched.ToString())
        {
            m_Manager.LogEventWithParameters(AnalyticsEvent.EndGameVideoWatched.ToString(), pMissionPlayedParameter);
        }
        else
        {
            m_Manager.LogEventWithParameters(AnalyticsEvent.Mission_ + aMissionId, pMissionPlayedParameter);
        }
    }
    #endregion

    #region "Tools"
    /// <summary>
    /// Each boundary below is an exclusive upper limit. For example, 300 gives Between200And300,
    /// 301 gives Between300And400, and 5001 or more gives MoreThan5000.
    /// </summary>
    public EMemoryBitsSmallAmount GroupMemoryBitsSmallAmount(int aBits)
    {
        EMemoryBitsSmallAmount ret;

        if (aBits < 100)
        {
            ret = EMemoryBitsSmallAmount.LessThan100;
        }
        else if (aBits < 301)
        {
            ret = EMemoryBitsSmallAmount.Between200And300;
        }
        else if (aBits < 401)
        {
            ret = EMemoryBitsSmallAmount.Between300And400;
        }
        else if (aBits < 601)
        {
            ret = EMemoryBitsSmallAmount.Between400And600;
        }
        else if (aBits < 1001)
        {
            ret = EMemoryBitsSmallAmount.Between600And1000;
        }
        else if (aBits < 1601)
        {
            ret = EMemoryBitsSmallAmount.Between1000And1600;
        }
        else if (aBits < 3001)
        {
            ret = EMemoryBitsSmallAmount.Between1600And3000;
        }
        else if (aBits < 5001)
        {
            ret = EMemoryBitsSmallAmount.Between3000And5000;
        }
        else
        {
            ret = EMemoryBitsSmallAmount.MoreThan5000;
        }

        return ret;
    }

    /// <summary>
    /// The upper limits are effectively inclusive at the round number. For example, 3000 gives
    /// OwnsBetween2000And3000, 3001 gives OwnsBetween3000And4000, and 16001 or more gives
    /// OwnsMoreThan16000.
    /// </summary>
    public EMemoryBitsOwn GroupMemoryBitsOwn(int aBits)
    {
        EMemoryBitsOwn ret;

        if (aBits < 2000)
        {
            ret = EMemoryBitsOwn.OwnsLessThan2000;
        }
        else if (aBits < 3001)
        {
            ret = EMemoryBitsOwn.OwnsBetween2000And3000;
        }
        else if (aBits < 4001)
        {
            ret = EMemoryBitsOwn.OwnsBetween3000And4000;
        }
        else if (aBits < 6001)
        {
            ret = EMemoryBitsOwn.OwnsBetween4000And6000;
        }
        else if (aBits < 8001)
        {
            ret = EMemoryBitsOwn.OwnsBetween6000And8000;
        }
        else if (aBits < 12001)
        {
            ret = EMemoryBitsOwn.OwnsBetween8000And12000;
        }
        else if (aBits < 16001)
        {
            ret = EMemoryBitsOwn.OwnsBetween12000And16000;
        }
        else
        {
            ret = EMemoryBitsOwn.OwnsMoreThan16000;
        }

        return ret;
    }

    /// <summary>
    /// Compares fractional TotalHours against each limit. Exactly 2 hours goes to
    /// PlayedBetween2And3Hours, and 15.9 hours goes to PlayedBetween12And16Hours.
    /// </summary>
    public EPlayTimeGrouping PlayTimeGrouping(System.TimeSpan aTime)
    {
        EPlayTimeGrouping ret;

        if (aTime.TotalHours < 2)
        {
            ret = EPlayTimeGrouping.PlayedLessThan2Hours;
        }
        else if (aTime.TotalHours < 3)
        {
            ret = EPlayTimeGrouping.PlayedBetween2And3Hours;
        }
        else if (aTime.TotalHours < 4)
        {
            ret = EPlayTimeGrouping.PlayedBetween3And4Hours;
        }
        else if (aTime.TotalHours < 6)
        {
            ret = EPlayTimeGrouping.PlayedBetween4And6Hours;
        }
        else if (aTime.TotalHours < 8)
        {
            ret = EPlayTimeGrouping.PlayedBetween6And8Hours;
        }
        else if (aTime.TotalHours < 12)
        {
            ret = EPlayTimeGrouping.PlayedBetween8And12Hours;
        }
        else if (aTime.TotalHours < 16)
        {
            ret = EPlayTimeGrouping.PlayedBetween12And16Hours;
        }
        else
        {
            ret = EPlayTimeGrouping.PlayedMoreThan16Hours;
        }

        return ret;
    }

    /// <summary>
    /// Limits are inclusive, so 0 or any negative count also yields GauntletReplayedOnce. For
    /// example, 5 tries gives GauntletReplayed5To8Times and 129 gives the top bucket.
    /// </summary>
    public EGauntletBossReplay GauntletReplayGrouping(int aNbTry)
    {
        EGauntletBossReplay _pGauntletReplayed;

        if (aNbTry <= 1)
        {
            _pGauntletReplayed = EGauntletBossReplay.GauntletReplayedOnce;
        }
        else if (aNbTry <= 2)
        {
            _pGauntletReplayed = EGauntletBossReplay.GauntletReplayedTwice;
        }
        else if (aNbTry <= 4)
        {
            _pGauntletReplayed = EGauntletBossReplay.GauntletReplayed3To4Times;
        }
        else if (aNbTry <= 8)
        {
            _pGauntletReplayed = EGauntletBossReplay.GauntletReplayed5To8Times;
        }
        else if (aNbTry <= 16)
        {
            _pGauntletReplayed = EGauntletBossReplay.GauntletReplayed9To16Times;
        }
        else if (aNbTry <= 32)
        {
            _pGauntletReplayed = EGauntletBossReplay.GauntletReplayed17To32Times;
        }
        else if (aNbTry <= 128)
        {
            _pGauntletReplayed = EGauntletBossReplay.GauntletReplayed33To128Times;
        }
        else
        {
            _pGauntletReplayed = EGauntletBossReplay.GauntletReplayedMoreThan129Times;
        }

        return _pGauntletReplayed;
    }

    /// <summary>
    /// Limits are exclusive. For example, 5 quests gives CompletedBetween4And10Quests, and 0 falls
    /// into the first bucket.
    /// </summary>
    public EQuestCount GroupQuestsEnum(int aQuests)
    {
        EQuestCount pQuestEnum;

        if (aQuests < 3)
        {
            pQuestEnum = EQuestCount.CompletedBetween1And3Quests;
        }
        else if (aQuests < 10)
        {
            pQuestEnum = EQuestCount.CompletedBetween4And10Quests;
        }
        else if (aQuests < 20)
        {
            pQuestEnum = EQuestCount.CompletedBetween11And20Quests;
        }
        else if (aQuests < 50)
        {
            pQuestEnum = EQuestCount.CompletedBetween21And50Quests;
        }
        else if (aQuests < 100)
        {
            pQuestEnum = EQuestCount.CompletedBetween51And100Quests;
        }
        else if (aQuests < 150)
        {
        pQuestEnum = EQuestCount.CompletedBetween101And150Quests;
        }
        else
        {
            pQuestEnum = EQuestCount.CompletedMoreThan150Quests;
        }

        return pQuestEnum;
    }

    /// <summary>
    /// Level 10 gives GroupLevelBetween6And10 and level 11 gives GroupLevelBetween11And15, because
    /// USER_CLICK_MAX is 11.
    /// </summary>
    public EGroupLevel GroupLevelEnum(int aLevel)
    {
        EGroupLevel pGroupLevel;

        if (aLevel < 6)
        {
            pGroupLevel = EGroupLevel.GroupLevelUnder6;
        }
        else if (aLevel < USER_CLICK_MAX)
        {
            pGroupLevel = EGroupLevel.GroupLevelBetween6And10;
        }
        else if (aLevel < 16)
        {
            pGroupLevel = EGroupLevel.GroupLevelBetween11And15;
        }
        else if (aLevel < 26)
        {
            pGroupLevel = EGroupLevel.GroupLevelBetween16And25;
        }
        else if (aLevel < 51)
        {
            pGroupLevel = EGroupLevel.GroupLevelBetween26And50;
        }
        else if (aLevel < 76)
        {
            pGroupLevel = EGroupLevel.GroupLevelBetween51And75;
        }
        else
        {
            pGroupLevel = EGroupLevel.GroupLevel76AndAbove;
        }

        return pGroupLevel;
    }
    #endregion
}
