/*
 * Finds the player's character level by comparing ProgressionManager's earned XP against a level
 * table, and uses that level to compute end-of-battle XP and experience bar fill.
 * InitProgressionTables must run before any level member, because every one of them indexes the
 * tables it loads. The level index is recomputed on each access, so results follow EarnedXP as it
 * changes.
 */
using BelmeZa;
using UnityEngine;

public class CharacterLevelManager : MonoSingleton<CharacterLevelManager>
{
	public RData m_XPGainForMissionByLevelResource;

	public RData m_LevelListResource;

	private XPGainForMission[] m_XPGainForMissionByLevel;

	/// <summary>
	/// Indexed by the next fight index, to scale XP when a battle is lost.
	/// </summary>
	private float[] m_XPPercentPerChest;

	private CharacterLevel[] m_LevelList;

	protected override void Init()
	{
	}

	/// <summary>
	/// If a resource is empty, its table stays unassigned, and members that read that table cannot
	/// work.
	/// </summary>
	public void InitProgressionTables()
	{
		if (!RData.IsNullOrEmpty(m_XPGainForMissionByLevelResource))
		{
			XpGainFromMissionTable xpGainFromMissionTable = m_XPGainForMissionByLevelResource.target as XpGainFromMissionTable;
			m_XPGainForMissionByLevel = xpGainFromMissionTable.Table;
			m_XPPercentPerChest = xpGainFromMissionTable.m_XPPercentPerChest;
		}
		if (!RData.IsNullOrEmpty(m_LevelListResource))
		{
			m_LevelList = (m_LevelListResource.target as CharacterLevelTable).Table;
		}
	}

	/// <summary>
	/// Returns the zero-based index of the highest entry whose XPRequired the earned XP has
	/// reached. For example, with XPRequired 0, 100 and 250 and EarnedXP 120, it passes index 0
	/// (120 ≥ 100) and stops at index 1 (120 &lt; 250). Without a ProgressionManager instance, it
	/// runs to the last entry. For an empty table, it returns -1.
	/// </summary>
	public int CharacterLevelIndex
	{
		get
		{
			int levelIndex = 0;
			for (levelIndex = 0; levelIndex < m_LevelList.Length; levelIndex++)
			{
				// Stops at the last entry so the lookahead at levelIndex + 1 never runs past the table.
				if (levelIndex + 1 >= m_LevelList.Length)
				{
					break;
				}
				if (MonoSingleton<ProgressionManager>.IsInstantiated && MonoSingleton<ProgressionManager>.Instance.EarnedXP < m_LevelList[levelIndex + 1].XPRequired)
				{
					break;
				}
			}
			return Mathf.Min(levelIndex, m_LevelList.Length - 1);
		}
	}

	/// <summary>
	/// One-based level number.
	/// </summary>
	public int CharacterLevel
	{
		get
		{
			return CharacterLevelIndex + 1;
		}
	}

	/// <summary>
	/// XP is the current level's span times a rate chosen by difficulty. The challenge rate applies
	/// when a challenge is active or the mission has been completed more than once. Example: spans
	/// 100 to 250 at rate 0.2 give 30, and a loss with a chest percent of 0.5 gives 15. At the top
	/// level, both lookups clamp to the last entry, so the result is 0.
	/// </summary>
	public int GetEndBattleXP(EMissionDifficulty aMissionDifficulty, int aMissionId, bool aBattleWon)
	{
		bool useChallengeRate = MonoSingleton<ChallengeManager>.Instance.CurrentChallengeId != EChallenge.NONE || MonoSingleton<ProgressionManager>.Instance.IsMissionCompletedMoreThanOnce(aMissionId);
		float xp = 0f;
		int currentLevelXPRequired = GetLevelXPRequired(CharacterLevelIndex);
		int nextLevelXPRequired = GetLevelXPRequired(CharacterLevelIndex + 1);
		int fightIndex = 0;
		float xpRate = 0f;
		if (useChallengeRate)
		{
			xpRate = m_XPGainForMissionByLevel[(int)aMissionDifficulty].m_ChallengeCompleted;
		}
		else
		{
			xpRate = m_XPGainForMissionByLevel[(int)aMissionDifficulty].m_MissionCompleted;
		}
		xp = (nextLevelXPRequired - (float)currentLevelXPRequired) * xpRate;
		if (!aBattleWon)
		{
			// A negative fight index is raised to 0, so the chest table is never read below its
			// start.
			fightIndex = Mathf.Max(0, MonoSingleton<EnemySpawnManager>.Instance.GetNextFightIndex(true));
			xp *= m_XPPercentPerChest[fightIndex];
		}
		// The cast truncates, so 15.9 becomes 15.
		return (int)xp;
	}

	/// <summary>
	/// Clamps only at the top, so a level past the table reads the last entry.
	/// </summary>
	private int GetLevelXPRequired(int aLevel)
	{
		if (aLevel >= m_LevelList.Length)
		{
			aLevel = m_LevelList.Length - 1;
		}
		return m_LevelList[aLevel].XPRequired;
	}

	/// <summary>
	/// The highest sum of the four slot levels across the five knights.
	/// </summary>
	public int EquipmentLevels
	{
		get
		{
			int highestKnightLevels = 0;
			highestKnightLevels = Mathf.Max(EquipmentLevelsByKnight(EKnightType.Aaron), EquipmentLevelsByKnight(EKnightType.Axl));
			highestKnightLevels = Mathf.Max(highestKnightLevels, EquipmentLevelsByKnight(EKnightType.Clay));
			highestKnightLevels = Mathf.Max(highestKnightLevels, EquipmentLevelsByKnight(EKnightType.Lance));
			return Mathf.Max(highestKnightLevels, EquipmentLevelsByKnight(EKnightType.Macy));
		}
	}

	public CharacterLevel CurrentLevel
	{
		get
		{
			return m_LevelList[CharacterLevelIndex];
		}
	}

	/// <summary>
	/// Returns the same entry as CurrentLevel.
	/// </summary>
	public CharacterLevel LastLevel
	{
		get
		{
			return m_LevelList[CharacterLevelIndex];
		}
	}

	/// <summary>
	/// At the top level, this falls back to the last entry, which is also CurrentLevel.
	/// </summary>
	public CharacterLevel NextLevel
	{
		get
		{
			if (CharacterLevelIndex + 1 < m_LevelList.Length)
			{
				return m_LevelList[CharacterLevelIndex + 1];
			}
			return m_LevelList[m_LevelList.Length - 1];
		}
	}

	public bool IsMaxCharacterLevel
	{
		get
		{
			return CharacterLevel == m_LevelList.Length;
		}
	}

	private int EquipmentLevelsByKnight(EKnightType aKnightType)
	{
		int knightLevels = MonoSingleton<ProgressionManager>.Instance.EquipmentProgression.GetCurrentEquipmentSlotLevelForKnight(EBlueprintEquipmentSlotType.Armor, aKnightType);
		knightLevels += MonoSingleton<ProgressionManager>.Instance.EquipmentProgression.GetCurrentEquipmentSlotLevelForKnight(EBlueprintEquipmentSlotType.Helmet, aKnightType);
		knightLevels += MonoSingleton<ProgressionManager>.Instance.EquipmentProgression.GetCurrentEquipmentSlotLevelForKnight(EBlueprintEquipmentSlotType.ShoulderPads, aKnightType);
		return knightLevels + MonoSingleton<ProgressionManager>.Instance.EquipmentProgression.GetCurrentEquipmentSlotLevelForKnight(EBlueprintEquipmentSlotType.Weapon, aKnightType);
	}

	/// <summary>
	/// Returns the fraction of the current level span covered by earned XP plus aExperienceToAdd,
	/// capped at 1 but not raised to 0. Example: levels 100 to 250 with 160 earned and 20 added
	/// give 80/150 ≈ 0.53.
	/// </summary>
	public float GetExperienceBarFillAmount(int aExperienceToAdd = 0)
	{
		if (IsMaxCharacterLevel)
		{
			return 1f;
		}
		float nextLevelXP = NextLevel.XPRequired;
		float currentLevelXP = CurrentLevel.XPRequired;
		float earnedXP = MonoSingleton<ProgressionManager>.Instance.EarnedXP;
		float xpIntoLevel = earnedXP - currentLevelXP;
		float levelSpan = nextLevelXP - currentLevelXP;
		float result = 0f;
		// A zero span returns 0 instead of dividing.
		if (levelSpan != 0f)
		{
			result = (xpIntoLevel + aExperienceToAdd) / levelSpan;
			if (result > 1f)
			{
				result = 1f;
			}
		}
		return result;
	}
}
