/*
 * Static debugging helpers fall into two groups. Assertion checks pause the Unity editor and throw
 * when a condition fails. Feed methods write lines about the device, paths, servers, quality
 * settings, tutorial progress and memory snapshots into sections of DebugNexDisplayManager. The
 * feed methods fetch their section through the manager's indexer, which creates it on demand, and
 * then append permanent lines. Calls to Conditional members vanish when ENABLE_ASSERT or
 * ENABLE_DEBUG_UTIL is undefined, while the tutorial and memory profiler feeds and the color
 * helpers stay in every build.
 */
using UnityEngine;
using System;
using BelmeZa;
/*

The goal of this class is to provide debugging utilities for KnightLogic related tasks 
*/
public class DebugNexUtil 
{
	#region Dev Tools

	//Better than Unity assertion , You can use this anywhere in code 
	[System.Diagnostics.Conditional("ENABLE_ASSERT")]
	public static void Assert(bool aConditionToValidate , string aErrorMessage)
	{
		// On a false condition, Debug.Break pauses the editor and an Exception carrying the
		// message is thrown at the caller. Without ENABLE_ASSERT, every call is removed along with
		// its argument expressions, so conditions must not contain side effects the game needs.
		if(!(aConditionToValidate))
		{
			Debug.Break();
			throw new Exception(aErrorMessage);
		}
		
	}
	
	//Better than Unity assertion , You can use this anywhere in code 
	[System.Diagnostics.Conditional("ENABLE_ASSERT")]
	public static void AssertIsNotNull(object aObject , string aErrorMessage)
	{
		// The parameter is typed object, so this is a plain reference check: Unity's overloaded
		// null comparison is not used, and a destroyed Unity object still passes.
		if(aObject == null)
		{
			Debug.Break();
			throw new Exception(aErrorMessage);
		}
		
	}
	
	//Better than Unity assertion , You can use this anywhere in code 
	[System.Diagnostics.Conditional("ENABLE_ASSERT")]
	public static void AssertIsNull(object aObject , string aErrorMessage)
	{
		
		// Mirror of AssertIsNotNull: it pauses and throws when the reference is non-null.
		if(aObject != null)
		{
			Debug.Break();
			throw new Exception(aErrorMessage);
		}
	}


	#endregion

	[System.Diagnostics.Conditional("ENABLE_DEBUG_UTIL")]
	public static void FeedDebugNexDisplayBrightnessDuringScan(float aCurrentBrightness)
	{
	}

	#region Hits & summons feedback
	[System.Diagnostics.Conditional("ENABLE_DEBUG_UTIL")]
	public static void LogDamage()
	{
	
	}
	#endregion


	#region DebugNexDisplay methods

	[System.Diagnostics.Conditional("ENABLE_DEBUG_UTIL")]
	public static void FeedDebugNexDisplayWithCurrentKnightData()
	{
	}

	[System.Diagnostics.Conditional("ENABLE_DEBUG_UTIL")]
	public static void FeedDebugNexDisplayWithEachKnightEquipmentInfo()
	{
		// Indices 0 to 4 are cast straight to EKnightType, so this assumes the five knight types
		// occupy those values; only unlocked types pass the check.
		for(int typeIndex = 0 ; typeIndex < 5 ; typeIndex ++)
		{
			EKnightType l_KnightTypeToCheck = (EKnightType)typeIndex;
			if(ProgressionManager.Instance.IsKnightTypeUnlocked(l_KnightTypeToCheck))
			{
			}
		}
	}

	[System.Diagnostics.Conditional("ENABLE_DEBUG_UTIL")]
	public static void FeedDebugNexDisplayPower()
	{
		PowerQuestProgressionManager l_PowerQuestProgressionManager = ProgressionManager.Instance.PowerQuestProgression;


	}

	public static void RefreshDebugNexDisplaySection()
	{
	}

	[System.Diagnostics.Conditional("ENABLE_DEBUG_UTIL")]
	public static void FeedDebugNexDisplayWithKnightEquipmentInfo(EKnightType aKnightType)
	{
		KnightEquipmentProgressionManager l_TotalEquipmentProgression = ProgressionManager.EquipmentProgressionManager;
		// Colors are chosen per knight by GetDebugNexColorForKnigh, and -1 marks permanent lines.
		EDebugNexDisplayColor l_Color = GetDebugNexColorForKnigh(aKnightType);
		float l_Duration = -1f;

		// Slots 0 to 3 are cast to EBlueprintEquipmentSlotType, and each slot's progression data
		// for this knight is fetched in turn.
		for(int SlotTypeIndex = 0 ; SlotTypeIndex < 4 ; SlotTypeIndex ++)
		{
			EBlueprintEquipmentSlotType l_SlotType = (EBlueprintEquipmentSlotType)SlotTypeIndex;
			KnightEquipmentProgressionData l_EquipmentProgressionData = l_TotalEquipmentProgression.GetEquipmentSlotProgressionForKnight(l_SlotType,aKnightType);
		}


		// Builds one tab-separated line of this knight's four equipment bonuses: attack, critical
		// chance, defense and hit points, each shown as a label, a colon and its value.
		string l_Line = "AttackPowerBonus: "+l_TotalEquipmentProgression.GetEquipmentBonus(aKnightType, ECharacterStatsType.Attack);
		l_Line+= "\tCritChanceBonus: "+l_TotalEquipmentProgression.GetEquipmentBonus(aKnightType, ECharacterStatsType.CriticalChance);
		l_Line+= "\tDefenseBonus: "+l_TotalEquipmentProgression.GetEquipmentBonus(aKnightType, ECharacterStatsType.Defense);
		l_Line+= "\tHitPointBonus: "+l_TotalEquipmentProgression.GetEquipmentBonus(aKnightType, ECharacterStatsType.HitPoint);
	}

	[System.Diagnostics.Conditional("ENABLE_DEBUG_UTIL")]
	public static void FeedDebugNexDisplayWithEquipmentInfo(EKnightType aKnightType , KnightEquipmentProgressionData aEquipmentProgressionData, EBlueprintEquipmentSlotType aEquipmentSlotType, EDebugNexDisplayColor aColor )
	{
		// The line starts with the knight name, then a tab, the slot name and a colon, then
		// Level:N, then each stat modifier type with its bonus, all separated by tabs.
		string l_Line = aKnightType.ToString();
		float l_Duration = -1f;
		l_Line+= "\t"+aEquipmentSlotType.ToString()+": ";

		l_Line+= "Level:"+aEquipmentProgressionData.Level;
		l_Line+= "\t"+aEquipmentProgressionData.FirstStatModifierType.ToString()+": "+aEquipmentProgressionData.FirstStatBonus;
		l_Line+= "\t"+aEquipmentProgressionData.SecondStatModifierType.ToString()+": "+aEquipmentProgressionData.SecondStatBonus;
	}



	[System.Diagnostics.Conditional("ENABLE_DEBUG_UTIL")]
	public static void FeedSystemDebugNexDisplay()
	{
		// Each call appends another copy of these lines, because the section is fetched or created
		// but not cleared first.
		DebugNexDisplaySection l_Section = DebugNexDisplayManager.Instance[EDebugNexDisplaySection.System];

		l_Section.AddLine("Device In Use: "+SystemInfo.deviceModel, -1f, EDebugNexDisplayColor.Default);
		l_Section.AddLine("Bundle identifier: "+Application.bundleIdentifier, -1f, EDebugNexDisplayColor.Default);
		l_Section.AddLine("Persistent data path: "+Application.persistentDataPath, -1f, EDebugNexDisplayColor.Default);
		l_Section.AddLine("Streaming assets path: "+Application.streamingAssetsPath, -1f, EDebugNexDisplayColor.Default);
		l_Section.AddLine("Data path: "+Application.dataPath, -1f, EDebugNexDisplayColor.Default);
		l_Section.AddLine("Platform: "+Application.platform.ToString(), -1f, EDebugNexDisplayColor.Default);
		l_Section.AddLine("Unity Version: "+Application.unityVersion, -1f, EDebugNexDisplayColor.Default);

		// Shows the server addresses currently configured in Where2GoManager.
		l_Section.AddLine("Asset server: "+ Where2GoManager.Instance.AssetServerURL, -1f, EDebugNexDisplayColor.Default);
		l_Section.AddLine("Game server: "+Where2GoManager.Instance.GameServerURL, -1f, EDebugNexDisplayColor.Default);
		l_Section.AddLine("LegoId server: "+Where2GoManager.Instance.LegoIdServerURL, -1f, EDebugNexDisplayColor.Default);

		// Shows Unity's own quality level index next to the game's quality manager value, so the
		// two can be compared.
		l_Section.AddLine("QualitySetting Unity Quality: "+UnityEngine.QualitySettings.GetQualityLevel(), -1f, EDebugNexDisplayColor.Default);
		l_Section.AddLine("QualityManager Quality: "+QualityManagerNex.Instance.GetQuality(), -1f, EDebugNexDisplayColor.Default);
	}


	[System.Diagnostics.Conditional("ENABLE_DEBUG_UTIL")]
	public static void FeedDebugNexDisplayWithLegoID()
	{
		DebugNexDisplaySection l_Section = DebugNexDisplayManager.Instance[EDebugNexDisplaySection.LegoID];
	}


	public static void FeedTutorialDebugNexDisplay()
	{
		// Not conditional, so it is compiled in every build; it shows the current sub-step and the
		// current single tutorial step.
		TutorialManager l_TutorialManager = TutorialManager.Instance;
		DebugNexDisplaySection l_Section = DebugNexDisplayManager.Instance[EDebugNexDisplaySection.Tutorial];
		l_Section.AddLine("Current tutorial step: " + l_TutorialManager.GetCurrentSubStep().ToString(), -1f, EDebugNexDisplayColor.Default);
		l_Section.AddLine("Current single tutorial step: " + l_TutorialManager.CurrentSingleTutorialStep.ToString(), -1f, EDebugNexDisplayColor.Default);
	}

	public static void FeedMemoryProfilerDisplaySection()
	{
		// Shows the snapshots in a fixed order: scene-switch snapshots first, then the combat
		// loading ones. Each snapshot gets an orange header with its enum name, followed by its
		// formatted data in the default color.
		MemoryProfiler l_MemoryProfiler = ApplicationManager.Instance.MemoryProfiler;
		GlobalMemorySnapshotData l_SnapShot ;
		
		l_SnapShot = l_MemoryProfiler.GetMemorySnapshotByType(EGlobalMemorySnapshotType.BeforeSwitchingScene);
		DebugNexDisplaySection l_Section = DebugNexDisplayManager.Instance[EDebugNexDisplaySection.MemoryProfiler];
		l_Section.AddLine(EGlobalMemorySnapshotType.BeforeSwitchingScene.ToString(), -1f, EDebugNexDisplayColor.orange);
		l_Section.AddLine(l_SnapShot.FormatDataForDisplay(), -1f, EDebugNexDisplayColor.Default);
		
		
		l_SnapShot = l_MemoryProfiler.GetMemorySnapshotByType(EGlobalMemorySnapshotType.InEmptyScene);
		l_Section.AddLine(EGlobalMemorySnapshotType.InEmptyScene.ToString(), -1f, EDebugNexDisplayColor.orange);
		l_Section.AddLine(l_SnapShot.FormatDataForDisplay(), -1f, EDebugNexDisplayColor.Default);
		
		
		l_SnapShot = l_MemoryProfiler.GetMemorySnapshotByType(EGlobalMemorySnapshotType.AfterSwitchingScene);
		l_Section.AddLine(EGlobalMemorySnapshotType.AfterSwitchingScene.ToString(), -1f, EDebugNexDisplayColor.orange);
		l_Section.AddLine(l_SnapShot.FormatDataForDisplay(), -1f, EDebugNexDisplayColor.Default);
		
		
		l_SnapShot = l_MemoryProfiler.GetMemorySnapshotByType(EGlobalMemorySnapshotType.AfterAllLoadingCompleted );
		l_Section.AddLine(EGlobalMemorySnapshotType.AfterAllLoadingCompleted.ToString(), -1f, EDebugNexDisplayColor.orange);
		l_Section.AddLine(l_SnapShot.FormatDataForDisplay(), -1f, EDebugNexDisplayColor.Default);
		
		
		// An orange divider, a blank line and a heading split the scene-switch snapshots from the
		// combat loading snapshots.
		l_Section.AddDivider(EDebugNexDisplayColor.orange);
		l_Section.AddEmptyLine();
		l_Section.AddLine("Combat loading specific section:", -1f, EDebugNexDisplayColor.Default);
		
		l_SnapShot = l_MemoryProfiler.GetMemorySnapshotByType(EGlobalMemorySnapshotType.AfterCombatSFXLoaded);
		l_Section.AddLine(EGlobalMemorySnapshotType.AfterCombatSFXLoaded.ToString(), -1f, EDebugNexDisplayColor.orange);
		l_Section.AddLine(l_SnapShot.FormatDataForDisplay(), -1f, EDebugNexDisplayColor.Default);
		
		
		l_SnapShot = l_MemoryProfiler.GetMemorySnapshotByType(EGlobalMemorySnapshotType.AfterFightDataLoaded);
		l_Section.AddLine(EGlobalMemorySnapshotType.AfterFightDataLoaded.ToString(), -1f, EDebugNexDisplayColor.orange);
		l_Section.AddLine(l_SnapShot.FormatDataForDisplay(), -1f, EDebugNexDisplayColor.Default);
		
		
		l_SnapShot = l_MemoryProfiler.GetMemorySnapshotByType(EGlobalMemorySnapshotType.AfterKnightsDataLoaded);
		l_Section.AddLine(EGlobalMemorySnapshotType.AfterKnightsDataLoaded.ToString(), -1f, EDebugNexDisplayColor.orange);
		l_Section.AddLine(l_SnapShot.FormatDataForDisplay(), -1f, EDebugNexDisplayColor.Default);
		
		
		l_SnapShot = l_MemoryProfiler.GetMemorySnapshotByType(EGlobalMemorySnapshotType.AfterEnemiesDataLoaded);
		l_Section.AddLine(EGlobalMemorySnapshotType.AfterEnemiesDataLoaded.ToString(), -1f, EDebugNexDisplayColor.orange);
		l_Section.AddLine(l_SnapShot.FormatDataForDisplay(), -1f, EDebugNexDisplayColor.Default);

		
		l_SnapShot = l_MemoryProfiler.GetMemorySnapshotByType(EGlobalMemorySnapshotType.AfterPowersDataLoaded);
		l_Section.AddLine(EGlobalMemorySnapshotType.AfterPowersDataLoaded.ToString(), -1f, EDebugNexDisplayColor.orange);
		l_Section.AddLine(l_SnapShot.FormatDataForDisplay(), -1f, EDebugNexDisplayColor.Default);
		
		
		l_SnapShot = l_MemoryProfiler.GetMemorySnapshotByType(EGlobalMemorySnapshotType.AfterCombatPoolDataLoaded);
		l_Section.AddLine(EGlobalMemorySnapshotType.AfterCombatPoolDataLoaded.ToString(), -1f, EDebugNexDisplayColor.orange);
		l_Section.AddLine(l_SnapShot.FormatDataForDisplay(), -1f, EDebugNexDisplayColor.Default);
		
		
		l_SnapShot = l_MemoryProfiler.GetMemorySnapshotByType(EGlobalMemorySnapshotType.AfterFightLevelDataLoaded);
		l_Section.AddLine(EGlobalMemorySnapshotType.AfterFightLevelDataLoaded.ToString(), -1f, EDebugNexDisplayColor.orange);
		l_Section.AddLine(l_SnapShot.FormatDataForDisplay(), -1f, EDebugNexDisplayColor.Default);
		
		
		l_SnapShot = l_MemoryProfiler.GetMemorySnapshotByType(EGlobalMemorySnapshotType.AfterCombatUILoaded);
		l_Section.AddLine(EGlobalMemorySnapshotType.AfterCombatUILoaded.ToString(), -1f, EDebugNexDisplayColor.orange);
		l_Section.AddLine(l_SnapShot.FormatDataForDisplay(), -1f, EDebugNexDisplayColor.Default);
		
	}

	/// <summary>
	/// Matches a callback taking a result and a time. The result is not checked, and the time is
	/// appended to the same section that the method above fetches.
	/// </summary>
	private static void OnGetTime(EAsyncResult aSyncResult, DateTime aTime)
	{
		DebugNexDisplaySection l_Section = DebugNexDisplayManager.Instance[EDebugNexDisplaySection.LegoID];
		l_Section.AddLine("CloudService Time: "+aTime, -1f, EDebugNexDisplayColor.Default);

	}

	/// <summary>
	/// Maps the five named knight types to colors; any other value stays Default, which
	/// GetLineContent renders without a color tag.
	/// </summary>
	public static EDebugNexDisplayColor GetDebugNexColorForKnigh(EKnightType aKinghtType)
	{
		EDebugNexDisplayColor l_Color = EDebugNexDisplayColor.Default;
		switch(aKinghtType)
		{
		case EKnightType.Clay:
			l_Color = EDebugNexDisplayColor.blue;
			break;
		case EKnightType.Aaron:
			l_Color = EDebugNexDisplayColor.green;
			break;
		case EKnightType.Macy:
			l_Color = EDebugNexDisplayColor.red;
			break;
		case EKnightType.Lance:
			l_Color = EDebugNexDisplayColor.white;
			break;
		case EKnightType.Axl:
			l_Color = EDebugNexDisplayColor.yellow;
			break;
		
		}

		return l_Color;
	}


	/// <summary>
	/// Lime for true and red for false, for pass or fail style lines.
	/// </summary>
	public static EDebugNexDisplayColor GetConditionalDebugNexColor(bool aCondition)
	{
		if(aCondition)
		{
			return EDebugNexDisplayColor.lime;
		}
		else
		{
			return EDebugNexDisplayColor.red;
		}
	}
	#endregion




}
