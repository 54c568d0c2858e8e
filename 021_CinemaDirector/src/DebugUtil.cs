/*
 * Gathers debug helpers: assertions that exist only in builds defining ENABLE_ASSERT, and feeders
 * that write game, system, ID service and memory state into named sections of DebugDisplayManager.
 * Every feeder except OnGetTime first returns when AppDebugIniUtility reports debug disabled, so
 * calls cost almost nothing in normal play. Most feeders register their section, clear it, then
 * append lines, so each call rebuilds that section; the brightness feeder only appends.
 * RefreshDebugDisplaySections rebuilds up to five sections in a fixed order, while the knight
 * equipment feeders are called separately. The ID section finishes asynchronously, because a cloud
 * time request appends one more line through OnGetTime when it answers.
 */
using System;
using System.Diagnostics; // For compile time choice
using BelmeZa;
using UnityEngine;

/// <summary>
/// static class garathering all usefull debug information and their access
/// 
/// If Define "ENABLE_ASSERT" is set, Assert method will throw Exceptions
/// </summary>
public class  DebugUtil
{
//// Assert methods

    [Conditional("ENABLE_ASSERT")]
    public static void Assert(bool aConditionToValidate, string aErrorMessage)
    {
        // Because of the Conditional attribute, calls to this method are removed by the compiler,
        // together with the evaluation of their arguments, wherever ENABLE_ASSERT is not defined
        // at the call site. Arguments must therefore have no side effects the game relies on.
        if(aConditionToValidate)
        {
            return;
        }

        // On failure, Debug.Break asks the Unity editor to pause, and then the exception carrying
        // the message unwinds the caller. A true condition returns before either of these happens.
        UnityEngine.Debug.Break();
        throw new Exception(aErrorMessage);
    }

    [Conditional("ENABLE_ASSERT")]
    public static void AssertIsNotNull(object aObject, string aErrorMessage)
    {
        // The parameter is typed object, so this is a plain reference comparison. A destroyed
        // Unity object that is still referenced passes this check, because UnityEngine.Object's
        // null overload is not used here.
        if(aObject != null)
        {
            return;
        }

        UnityEngine.Debug.Break();
        throw new Exception(aErrorMessage);
    }

    [Conditional("ENABLE_ASSERT")]
    public static void AssertIsNull(object aObject, string aErrorMessage)
    {
        // Mirror of AssertIsNotNull: it passes only when the reference is null, using the same
        // plain reference comparison.
        if(aObject == null)
        {
            return;
        }

        UnityEngine.Debug.Break();
        throw new Exception(aErrorMessage);
    }
    
    public static void FeedDebugDisplayBrightnessDuringScan(float aCurrentBrightness)
    {
        // Unlike the other feeders, this one never clears its section, so every call during a scan
        // appends another line. It also passes 10.0f as the display time where the others pass
        // -1.0f.
        if(AppDebugIniUtility.Instance.IsDebugEnabled == false)
        {
            return;
        }

        DebugDisplayManager.AddSection(EDebugDisplaySection.BrightnessDebug);
        DebugDisplayManager.AddLine(EDebugDisplaySection.BrightnessDebug, "Current brightness: " + aCurrentBrightness, 10.0f, EDebugDisplayColor.Default);
    }

    [Conditional("ENABLE_DEBUG_UTIL")]
    public static void LogDamage()
    {
    }

    [Conditional("ENABLE_DEBUG_UTIL")]
    public static void FeedDebugDisplayWithCurrentKnightData()
    {
    }

    public static void FeedDebugDisplayWithEachKnightEquipmentInfo()
    {
        if(AppDebugIniUtility.Instance.IsDebugEnabled == false)
        {
            return;
        }

        // Register the section, then empty it, so this call rebuilds the whole listing instead of
        // stacking a second copy under the previous one.
        DebugDisplayManager.AddSection(EDebugDisplaySection.KnightEquipmentInfo);
        DebugDisplayManager.ClearSectionContent(EDebugDisplaySection.KnightEquipmentInfo);

        // The header line shows the overall equipment level as computed by the equipment
        // progression manager.
        DebugDisplayManager.AddLine(EDebugDisplaySection.KnightEquipmentInfo, "EquipmentLevel: " + ProgressionManager.EquipmentProgressionManager.ComputeEquipmentLevel() + ":", -1.0f, EDebugDisplayColor.Default);

        // feed data for each knight
        int aNbOfKnightTypes = 11;
        // Knight types are visited by casting the integers 0 to 10 to EKnightType, which relies on
        // those values being the enum's members. Locked knights are skipped. Each unlocked knight
        // adds five lines (four slot lines plus one bonus line), so three unlocked knights give 1
        // + 15 = 16 lines in the section.
        for(int aKnightTypeCounter = 0; aKnightTypeCounter < aNbOfKnightTypes; aKnightTypeCounter++)
        {
            EKnightType aKnightType = (EKnightType)aKnightTypeCounter;
            if(MonoSingleton<ProgressionManager>.Instance.IsKnightTypeUnlocked(aKnightType))
            {
                // The callee checks the debug flag again and appends to the section that was just
                // cleared here. When it is called on its own, it only appends.
                FeedDebugDisplayWithKnightEquipmentInfo(aKnightType);
            }
        }
    }

    public static void FeedDebugDisplayPower()
    {
        if(AppDebugIniUtility.Instance.IsDebugEnabled == false)
        {
            return;
        }

        // The section is rebuilt from empty on each call and lists the six power quest bonus
        // fields read directly from the progression manager.
        DebugDisplayManager.AddSection(EDebugDisplaySection.PowerDebug);
        DebugDisplayManager.ClearSectionContent(EDebugDisplaySection.PowerDebug);

        PowerQuestProgressionManager aPowerQuestProgression = MonoSingleton<ProgressionManager>.Instance.PowerQuestProgression;
        DebugDisplayManager.AddLine(EDebugDisplaySection.PowerDebug, "m_PowerQuestAttackBonus: " + aPowerQuestProgression.m_PowerQuestAttackBonus, -1.0f, EDebugDisplayColor.Default);
        DebugDisplayManager.AddLine(EDebugDisplaySection.PowerDebug, "m_PowerQuestDefenseBonus: " + aPowerQuestProgression.m_PowerQuestDefenseBonus, -1.0f, EDebugDisplayColor.Default);
        DebugDisplayManager.AddLine(EDebugDisplaySection.PowerDebug, "m_PowerQuestHPBonus: " + aPowerQuestProgression.m_PowerQuestHPBonus, -1.0f, EDebugDisplayColor.Default);
        DebugDisplayManager.AddLine(EDebugDisplaySection.PowerDebug, "m_PowerQuestSpeedBonus: " + aPowerQuestProgression.m_PowerQuestSpeedBonus, -1.0f, EDebugDisplayColor.Default);
        DebugDisplayManager.AddLine(EDebugDisplaySection.PowerDebug, "m_PowerQuestPowerDamageBonus: " + aPowerQuestProgression.m_PowerQuestPowerDamageBonus, -1.0f, EDebugDisplayColor.Default);
        DebugDisplayManager.AddLine(EDebugDisplaySection.PowerDebug, "m_PowerQuestCriticalChanceBonus: " + aPowerQuestProgression.m_PowerQuestCriticalChanceBonus, -1.0f, EDebugDisplayColor.Default);
    }

    public static void RefreshDebugDisplaySections()
    {
        // Runs in the order tutorial, system, power, memory profiler (only while profiling is
        // enabled) and ID. Knight equipment and brightness sections are not refreshed here. Each
        // callee checks the debug flag itself.
        FeedTutorialDebugDisplay();
        FeedSystemDebugDisplay();
        FeedDebugDisplayPower();
        if(MonoSingleton<ApplicationManager>.Instance.MemoryProfiler.EnableMemoryProfiling)
        {
            FeedMemoryProfilerDisplaySection();
        }

        FeedDebugDisplayWithLegoID();
    }

    /// <summary>
    /// Feed the debug display
    /// </summary>
    /// <param name="aKnightType"></param>
    public static void FeedDebugDisplayWithKnightEquipmentInfo(EKnightType aKnightType)
    {
        if(AppDebugIniUtility.Instance.IsDebugEnabled == false)
        {
            return;
        }

        KnightEquipmentProgressionManager aEquipmentManager = ProgressionManager.EquipmentProgressionManager;
        
        // Every line for this knight, slot lines and bonus line alike, shares one colour so the
        // knight's block stands out. Types without a mapped colour get Default.
        EDebugDisplayColor aDebugColor = GetDebugColorForKnigh(aKnightType);

        float aTimeToDisplay = -1.0f;

        // Slot indices 0 to 3 are cast to EBlueprintEquipmentSlotType, so exactly four slot lines
        // are written, in that order, whatever the enum holds beyond them.
        for(int aEquipmentSlotIndex = 0; aEquipmentSlotIndex < 4; aEquipmentSlotIndex++)
        {
            EBlueprintEquipmentSlotType aEquipmentSlotType = (EBlueprintEquipmentSlotType)aEquipmentSlotIndex;

            KnightEquipmentProgressionData aEquipmentData = aEquipmentManager.GetEquipmentSlotProgressionForKnight(aEquipmentSlotType, aKnightType);
            FeedDebugDisplayWithEquipmentInfo(aKnightType, aEquipmentData, aEquipmentSlotType, aDebugColor);
        }

        // The four equipment bonuses are joined with tabs into one line, which is written after
        // the slot lines.
        string aBonusString = "AttackPowerBonus: " + aEquipmentManager.GetEquipmentBonus(aKnightType, ECharacterStatsType.Attack);
        aBonusString += "\tCritChanceBonus: " + aEquipmentManager.GetEquipmentBonus(aKnightType, ECharacterStatsType.CriticalChance);
        aBonusString += "\tDefenseBonus: " + aEquipmentManager.GetEquipmentBonus(aKnightType, ECharacterStatsType.Defense);
        aBonusString += "\tHitPointBonus: " + aEquipmentManager.GetEquipmentBonus(aKnightType, ECharacterStatsType.HitPoint);

        DebugDisplayManager.AddLine(EDebugDisplaySection.KnightEquipmentInfo, aBonusString, aTimeToDisplay, aDebugColor);
    }

    public static void FeedDebugDisplayWithEquipmentInfo(EKnightType aKnightType, KnightEquipmentProgressionData aEquipmentProgressionData, 
        EBlueprintEquipmentSlotType aEquipmentSlotType, EDebugDisplayColor aColor)
    {
        if(AppDebugIniUtility.Instance.IsDebugEnabled == false)
        {
            return;
        }

        // add line
        string aEquipmentInfo = aKnightType.ToString();
        float aTimeToDisplay = -1.0f;
        // Builds one tab-separated line: knight name, slot name, level, then each of the two stat
        // modifier types followed by its bonus value.
        aEquipmentInfo += "\t" + aEquipmentSlotType.ToString() + ": ";
        aEquipmentInfo += "Level:" + aEquipmentProgressionData.Level;
        aEquipmentInfo += "\t" + aEquipmentProgressionData.FirstStatModifierType.ToString() + ": " + aEquipmentProgressionData.FirstStatBonus;
        aEquipmentInfo += "\t" + aEquipmentProgressionData.SecondStatModifierType.ToString() + ": " + aEquipmentProgressionData.SecondStatBonus;

        // This method neither registers nor clears the section. The per-knight loop in
        // FeedDebugDisplayWithEachKnightEquipmentInfo does both once, before any slot lines are
        // added.
        DebugDisplayManager.AddLine(EDebugDisplaySection.KnightEquipmentInfo, aEquipmentInfo, aTimeToDisplay, aColor);
    }

    /// <summary>
    /// Feed the system debug display section with system and app info
    /// </summary>
    public static void FeedSystemDebugDisplay()
    {
        if(AppDebugIniUtility.Instance.IsDebugEnabled == false)
        {
            return;
        }

        DebugDisplayManager.AddSection(EDebugDisplaySection.System);
        DebugDisplayManager.ClearSectionContent(EDebugDisplaySection.System);
        // After AddSection, the section object is fetched through the manager's indexer so lines
        // can be added to it directly.
        DebugDisplaySection aSection = DebugDisplayManager.Instance[EDebugDisplaySection.System];

        // Device in use
        aSection.AddLine("Device In Use: " + SystemInfo.deviceModel, -1.0f, EDebugDisplayColor.Default);

        // Bundle identifier, persistent path
        aSection.AddLine("Bundle identifier: " + Application.bundleIdentifier, -1.0f, EDebugDisplayColor.Default);
        aSection.AddLine("Persistent data path: " + Application.persistentDataPath, -1.0f, EDebugDisplayColor.Default);
        aSection.AddLine("Streaming assets path: " + Application.streamingAssetsPath, -1.0f, EDebugDisplayColor.Default);
        aSection.AddLine("Data path: " + Application.dataPath, -1.0f, EDebugDisplayColor.Default);
        // Platform and Unity version come straight from UnityEngine.Application.
        aSection.AddLine("Platform: " + Application.platform.ToString(), -1.0f, EDebugDisplayColor.Default);
        aSection.AddLine("Unity Version: " + Application.unityVersion, -1.0f, EDebugDisplayColor.Default);

        // Server
        aSection.AddLine("Asset server: " + MonoSingleton<Where2GoManager>.Instance.AssetServerURL, -1.0f, EDebugDisplayColor.Default);
        // Asset, game and ID server URLs are read from the Where2GoManager singleton, so the lines
        // show whatever endpoints that manager holds at refresh time.
        aSection.AddLine("Game server: " + MonoSingleton<Where2GoManager>.Instance.GameServerURL, -1.0f, EDebugDisplayColor.Default);
        aSection.AddLine("LegoId server: " + MonoSingleton<Where2GoManager>.Instance.LegoIdServerURL, -1.0f, EDebugDisplayColor.Default);

        // Quality settings
        aSection.AddLine("QualitySetting Unity Quality: " + UnityEngine.QualitySettings.GetQualityLevel(), -1.0f, EDebugDisplayColor.Default);
        // Unity's quality level index is shown next to the game's own quality manager value, so
        // any mismatch between the two is visible.
        aSection.AddLine("QualityManager Quality: " + MonoSingleton<QualityManagerNex>.Instance.GetQuality(), -1.0f, EDebugDisplayColor.Default);
    }

    /// <summary>
    /// Methods to feed the debug display window with LegoId info
    /// </summary>
    public static void FeedDebugDisplayWithLegoID()
    {
        if(AppDebugIniUtility.Instance.IsDebugEnabled == false)
        {
            return;
        }

        // The info object is read before the section is cleared. The lines below come from it or
        // from the manager's live properties.
        LegoIdManager.LegoIDDebugDisplayInfo aDebugDisplayInfo = MonoSingleton<LegoIdManager>.Instance.DebugDisplayInfo;

        DebugDisplayManager.AddSection(EDebugDisplaySection.LegoID);
        DebugDisplayManager.ClearSectionContent(EDebugDisplaySection.LegoID);
        DebugDisplaySection aSection = DebugDisplayManager.Instance[EDebugDisplaySection.LegoID];

        aSection.AddLine("Configuration EndPoint: " + aDebugDisplayInfo.m_ConfigurationEndpoint, -1.0f, EDebugDisplayColor.Default);
        aSection.AddLine("Configuration Loaded From: " + aDebugDisplayInfo.GetFetchConfigurationString(), -1.0f, EDebugDisplayColor.Default);
        aSection.AddLine("Country: " + aDebugDisplayInfo.m_DetectedCountry, -1.0f, EDebugDisplayColor.Default);
        aSection.AddLine("China Detected: " + aDebugDisplayInfo.m_IsChinaDetected, -1.0f, EDebugDisplayColor.Default);
        aSection.AddLine("China Forced Debug: " + aDebugDisplayInfo.m_IsChinaForcedDebug, -1.0f, EDebugDisplayColor.Default);
        aSection.AddLine("Is Asset Server Path Modified: " + aDebugDisplayInfo.m_IsAssetServerPathModified, -1.0f, EDebugDisplayColor.Default);
        aSection.AddLine("Asset Server Path: " + aDebugDisplayInfo.m_AssetServerPath, -1.0f, EDebugDisplayColor.Default);
        // Dividers split the output into a configuration block, a status block, an optional token
        // block and the raw configuration content.
        aSection.AddDivider(EDebugDisplayColor.white);
        aSection.AddLine("SetupConfigAndURLRequested: " + aDebugDisplayInfo.m_SetupConfigurationAndURLRequested, -1.0f, EDebugDisplayColor.Default);
        aSection.AddLine("Is Initialized: " + MonoSingleton<LegoIdManager>.Instance.IsInitialized, -1.0f, EDebugDisplayColor.Default);
        aSection.AddLine("Is LoggedIn: " + MonoSingleton<LegoIdManager>.Instance.IsTokenRetrieved, -1.0f, EDebugDisplayColor.Default);
        aSection.AddDivider(EDebugDisplayColor.white);

        // Token details are listed only once a token has been retrieved. Otherwise the section
        // goes straight from the status block to the configuration content.
        if(MonoSingleton<LegoIdManager>.Instance.IsTokenRetrieved)
        {
            aSection.AddLine("Token: " + MonoSingleton<LegoIdManager>.Instance.Token, -1.0f, EDebugDisplayColor.Default);
            aSection.AddLine("Token Request: " + aDebugDisplayInfo.m_TokenRequest, -1.0f, EDebugDisplayColor.Default);
            aSection.AddLine("Token Requested: " + aDebugDisplayInfo.m_TokenRequested, -1.0f, EDebugDisplayColor.Default);
            aSection.AddLine("Token Request Completed: " + aDebugDisplayInfo.m_TokenRequestCompleted, -1.0f, EDebugDisplayColor.Default);
            aSection.AddLine("Token Response Valid: " + aDebugDisplayInfo.m_TokenResponseValid, -1.0f, EDebugDisplayColor.Default);
            aSection.AddLine("Token Request Response: " + aDebugDisplayInfo.m_TokenRequestResponse, -1.0f, EDebugDisplayColor.Default);
            aSection.AddDivider(EDebugDisplayColor.white);
        }

        // The raw configuration text is added as a single entry, starting on a new line after its
        // label.
        aSection.AddLine("Configuration Content:\n" + aDebugDisplayInfo.m_ConfigurationContent, -1.0f, EDebugDisplayColor.Default);
        aSection.AddDivider(EDebugDisplayColor.white);
        aSection.AddLine("Requesting CloudService time...", -1.0f, EDebugDisplayColor.Default);
        // GetTime is asynchronous: this method returns with only the request line shown, and
        // OnGetTime appends the answer to the same section later.
        CloudServices.Instance.GetTime(OnGetTime);
    }

    public static void FeedTutorialDebugDisplay()
    {
        if(AppDebugIniUtility.Instance.IsDebugEnabled == false)
        {
            return;
        }

        DebugDisplayManager.AddSection(EDebugDisplaySection.Tutorial);
        DebugDisplayManager.ClearSectionContent(EDebugDisplaySection.Tutorial);
        DebugDisplaySection aSection = DebugDisplayManager.Instance[EDebugDisplaySection.Tutorial];

        // The tutorial section holds a single line: the name of the current onboarding step.
        aSection.AddLine("Current Onboarding step: " + MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep.ToString(), -1.0f, EDebugDisplayColor.Default);
    }

    public static void FeedMemoryProfilerDisplaySection()
    {
        if(AppDebugIniUtility.Instance.IsDebugEnabled == false)
        {
            return;
        }

        MemoryProfiler aMemoryProfiler = MonoSingleton<ApplicationManager>.Instance.MemoryProfiler;
        // Each snapshot type produces an orange title line with the type name, followed by a
        // default-coloured line with the formatted snapshot data. The same local variable is
        // reused for each type in turn.
        GlobalMemorySnapshotData aSnapshotData = aMemoryProfiler.GetMemorySnapshotByType(EGlobalMemorySnapshotType.BeforeSwitchingScene);

        DebugDisplayManager.AddSection(EDebugDisplaySection.MemoryProfiler);
        DebugDisplayManager.ClearSectionContent(EDebugDisplaySection.MemoryProfiler);
        DebugDisplaySection aSection = DebugDisplayManager.Instance[EDebugDisplaySection.MemoryProfiler];

        aSection.AddLine(EGlobalMemorySnapshotType.BeforeSwitchingScene.ToString(), -1.0f, EDebugDisplayColor.orange);
        aSection.AddLine(aSnapshotData.FormatDataForDisplay(), -1.0f, EDebugDisplayColor.Default);

        aSnapshotData = aMemoryProfiler.GetMemorySnapshotByType(EGlobalMemorySnapshotType.InEmptyScene);
        aSection.AddLine(EGlobalMemorySnapshotType.InEmptyScene.ToString(), -1.0f, EDebugDisplayColor.orange);
        aSection.AddLine(aSnapshotData.FormatDataForDisplay(), -1.0f, EDebugDisplayColor.Default);

        aSnapshotData = aMemoryProfiler.GetMemorySnapshotByType(EGlobalMemorySnapshotType.AfterSwitchingScene);
        aSection.AddLine(EGlobalMemorySnapshotType.AfterSwitchingScene.ToString(), -1.0f, EDebugDisplayColor.orange);
        aSection.AddLine(aSnapshotData.FormatDataForDisplay(), -1.0f, EDebugDisplayColor.Default);

        aSnapshotData = aMemoryProfiler.GetMemorySnapshotByType(EGlobalMemorySnapshotType.AfterAllLoadingCompleted);
        aSection.AddLine(EGlobalMemorySnapshotType.AfterAllLoadingCompleted.ToString(), -1.0f, EDebugDisplayColor.orange);
        aSection.AddLine(aSnapshotData.FormatDataForDisplay(), -1.0f, EDebugDisplayColor.Default);

        // A divider, a blank line and a caption separate the four scene-switch snapshots above
        // from the ten combat loading snapshots below.
        aSection.AddDivider(EDebugDisplayColor.orange);
        aSection.AddEmptyLine();
        aSection.AddLine("Combat loading specific section:", -1.0f, EDebugDisplayColor.Default);

        aSnapshotData = aMemoryProfiler.GetMemorySnapshotByType(EGlobalMemorySnapshotType.AfterCombatSFXLoaded);
        aSection.AddLine(EGlobalMemorySnapshotType.AfterCombatSFXLoaded.ToString(), -1.0f, EDebugDisplayColor.orange);
        aSection.AddLine(aSnapshotData.FormatDataForDisplay(), -1.0f, EDebugDisplayColor.Default);

        aSnapshotData = aMemoryProfiler.GetMemorySnapshotByType(EGlobalMemorySnapshotType.AfterFightDataLoaded);
        aSection.AddLine(EGlobalMemorySnapshotType.AfterFightDataLoaded.ToString(), -1.0f, EDebugDisplayColor.orange);
        aSection.AddLine(aSnapshotData.FormatDataForDisplay(), -1.0f, EDebugDisplayColor.Default);

        aSnapshotData = aMemoryProfiler.GetMemorySnapshotByType(EGlobalMemorySnapshotType.AfterKnightsDataLoaded);
        aSection.AddLine(EGlobalMemorySnapshotType.AfterKnightsDataLoaded.ToString(), -1.0f, EDebugDisplayColor.orange);
        aSection.AddLine(aSnapshotData.FormatDataForDisplay(), -1.0f, EDebugDisplayColor.Default);

        aSnapshotData = aMemoryProfiler.GetMemorySnapshotByType(EGlobalMemorySnapshotType.AfterEnemiesDataLoaded);
        aSection.AddLine(EGlobalMemorySnapshotType.AfterEnemiesDataLoaded.ToString(), -1.0f, EDebugDisplayColor.orange);
        aSection.AddLine(aSnapshotData.FormatDataForDisplay(), -1.0f, EDebugDisplayColor.Default);

        aSnapshotData = aMemoryProfiler.GetMemorySnapshotByType(EGlobalMemorySnapshotType.AfterPowersDataLoaded);
        aSection.AddLine(EGlobalMemorySnapshotType.AfterPowersDataLoaded.ToString(), -1.0f, EDebugDisplayColor.orange);
        aSection.AddLine(aSnapshotData.FormatDataForDisplay(), -1.0f, EDebugDisplayColor.Default);

        aSnapshotData = aMemoryProfiler.GetMemorySnapshotByType(EGlobalMemorySnapshotType.AfterCombatIntroLoaded);
        aSection.AddLine(EGlobalMemorySnapshotType.AfterCombatIntroLoaded.ToString(), -1.0f, EDebugDisplayColor.orange);
        aSection.AddLine(aSnapshotData.FormatDataForDisplay(), -1.0f, EDebugDisplayColor.Default);

        aSnapshotData = aMemoryProfiler.GetMemorySnapshotByType(EGlobalMemorySnapshotType.AfterForbiddenDataLoaded);
        aSection.AddLine(EGlobalMemorySnapshotType.AfterForbiddenDataLoaded.ToString(), -1.0f, EDebugDisplayColor.orange);
        aSection.AddLine(aSnapshotData.FormatDataForDisplay(), -1.0f, EDebugDisplayColor.Default);

        aSnapshotData = aMemoryProfiler.GetMemorySnapshotByType(EGlobalMemorySnapshotType.AfterCombatPoolDataLoaded);
        aSection.AddLine(EGlobalMemorySnapshotType.AfterCombatPoolDataLoaded.ToString(), -1.0f, EDebugDisplayColor.orange);
        aSection.AddLine(aSnapshotData.FormatDataForDisplay(), -1.0f, EDebugDisplayColor.Default);

        aSnapshotData = aMemoryProfiler.GetMemorySnapshotByType(EGlobalMemorySnapshotType.AfterFightLevelDataLoaded);
        aSection.AddLine(EGlobalMemorySnapshotType.AfterFightLevelDataLoaded.ToString(), -1.0f, EDebugDisplayColor.orange);
        aSection.AddLine(aSnapshotData.FormatDataForDisplay(), -1.0f, EDebugDisplayColor.Default);

        aSnapshotData = aMemoryProfiler.GetMemorySnapshotByType(EGlobalMemorySnapshotType.AfterCombatUILoaded);
        aSection.AddLine(EGlobalMemorySnapshotType.AfterCombatUILoaded.ToString(), -1.0f, EDebugDisplayColor.orange);
        aSection.AddLine(aSnapshotData.FormatDataForDisplay(), -1.0f, EDebugDisplayColor.Default);
    }

    private static void OnGetTime(EAsyncResult aSyncResult, DateTime aTime)
    {
        // This callback appends to the ID section as it stands when the answer arrives, even if a
        // later refresh has cleared it. It writes the time whatever aSyncResult holds, and it does
        // not check the debug flag.
        DebugDisplaySection aSection = DebugDisplayManager.Instance[EDebugDisplaySection.LegoID];
        aSection.AddLine("CloudService Time: " + aTime, -1.0f, EDebugDisplayColor.Default);
    }
    /// <summary>
    /// Get a color in order to highlight knights in debug displays
    /// </summary>
    /// <param name="aKinghtType"></param>
    /// <returns></returns>
    public static EDebugDisplayColor GetDebugColorForKnigh(EKnightType aKinghtType)
    {
        // Starts at Default, so any knight type without a case below still returns a valid colour.
        // Only five types get a colour of their own.
        EDebugDisplayColor aColor = EDebugDisplayColor.Default;

        switch(aKinghtType)
        {
            case EKnightType.Clay:
            {
                aColor = EDebugDisplayColor.blue;
                break;
            }
            case EKnightType.Aaron:
            {
                aColor = EDebugDisplayColor.green;
                break;
            }
            case EKnightType.Macy:
            {
                aColor = EDebugDisplayColor.red;
                break;
            }
            case EKnightType.Lance:
            {
                aColor = EDebugDisplayColor.white;
                break;
            }
            case EKnightType.Axl:
            {
                aColor = EDebugDisplayColor.yellow;
                break;
            }
        }
        return aColor;
    }

    public static EDebugDisplayColor GetConditionalDebugColor(bool aCondition)
    {
        // Maps a boolean to lime when true and red when false, for status-style lines.
        if(aCondition)
        {
            return EDebugDisplayColor.lime;
        }
        else
        {
            return EDebugDisplayColor.red;
        }
    }
}
