using BelmeZa;
using UnityEngine;

public class CharacterLevelManager : MonoSingleton<CharacterLevelManager>
{
	public RData m_XPGainForMissionByLevelResource;

	public RData m_LevelListResource;

	private XPGainForMission[] m_XPGainForMissionByLevel;

	private float[] m_XPPercentPerChest;

	private CharacterLevel[] m_LevelList;

	protected override void Init()
	{
	}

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

	public int CharacterLevelIndex
	{
		get
		{
			int num = 0;
			for (num = 0; num < m_LevelList.Length; num++)
			{
				// Stops at the last entry so the lookahead at num + 1 never runs past the table.
				if (num + 1 >= m_LevelList.Length)
				{
					break;
				}
				// Without a ProgressionManager the loop never breaks early and the result is the
				// top level.
				if (MonoSingleton<ProgressionManager>.IsInstantiated && MonoSingleton<ProgressionManager>.Instance.EarnedXP < m_LevelList[num + 1].XPRequired)
				{
					break;
				}
			}
			// Example: with thresholds 0, 100, 250 and 120 earned XP, the index is 1.
			return Mathf.Min(num, m_LevelList.Length - 1);
		}
	}

	public int CharacterLevel
	{
		get
		{
			return CharacterLevelIndex + 1;
		}
	}

	public int GetEndBattleXP(EMissionDifficulty aMissionDifficulty, int aMissionId, bool aBattleWon)
	{
		// Any active challenge or a repeat clear of the mission uses the reduced challenge rate.
		bool flag = MonoSingleton<ChallengeManager>.Instance.CurrentChallengeId != EChallenge.NONE || MonoSingleton<ProgressionManager>.Instance.IsMissionCompletedMoreThanOnce(aMissionId);
		float num = 0f;
		int levelXPRequired = GetLevelXPRequired(CharacterLevelIndex);
		int levelXPRequired2 = GetLevelXPRequired(CharacterLevelIndex + 1);
		int num2 = 0;
		float num3 = 0f;
		if (flag)
		{
			num3 = m_XPGainForMissionByLevel[(int)aMissionDifficulty].m_ChallengeCompleted;
		}
		else
		{
			num3 = m_XPGainForMissionByLevel[(int)aMissionDifficulty].m_MissionCompleted;
		}
		// Experience is a fraction of the current level's span, e.g. span 150 at rate 0.2 gives
		// 30.
		num = (levelXPRequired2 - (float)levelXPRequired) * num3;
		if (!aBattleWon)
		{
			// A negative fight index is clamped to 0 so it can index the per-chest table.
			num2 = Mathf.Max(0, MonoSingleton<EnemySpawnManager>.Instance.GetNextFightIndex(true));
			num *= m_XPPercentPerChest[num2];
		}
		// The cast truncates toward zero, so 29.9 becomes 29.
		return (int)num;
	}

	private int GetLevelXPRequired(int aLevel)
	{
		// Past the top level the last threshold repeats, so the span there is 0 and no experience
		// is earned.
		if (aLevel >= m_LevelList.Length)
		{
			aLevel = m_LevelList.Length - 1;
		}
		return m_LevelList[aLevel].XPRequired;
	}

	public int EquipmentLevels
	{
		get
		{
			int num = 0;
			// This takes the highest per-knight total, not the sum across knights.
			num = Mathf.Max(EquipmentLevelsByKnight(EKnightType.Aaron), EquipmentLevelsByKnight(EKnightType.Axl));
			num = Mathf.Max(num, EquipmentLevelsByKnight(EKnightType.Clay));
			num = Mathf.Max(num, EquipmentLevelsByKnight(EKnightType.Lance));
			return Mathf.Max(num, EquipmentLevelsByKnight(EKnightType.Macy));
		}
	}

	public CharacterLevel CurrentLevel
	{
		get
		{
			return m_LevelList[CharacterLevelIndex];
		}
	}

	public CharacterLevel LastLevel
	{
		get
		{
			return m_LevelList[CharacterLevelIndex];
		}
	}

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
		int num = MonoSingleton<ProgressionManager>.Instance.EquipmentProgression.GetCurrentEquipmentSlotLevelForKnight(EBlueprintEquipmentSlotType.Armor, aKnightType);
		num += MonoSingleton<ProgressionManager>.Instance.EquipmentProgression.GetCurrentEquipmentSlotLevelForKnight(EBlueprintEquipmentSlotType.Helmet, aKnightType);
		num += MonoSingleton<ProgressionManager>.Instance.EquipmentProgression.GetCurrentEquipmentSlotLevelForKnight(EBlueprintEquipmentSlotType.ShoulderPads, aKnightType);
		return num + MonoSingleton<ProgressionManager>.Instance.EquipmentProgression.GetCurrentEquipmentSlotLevelForKnight(EBlueprintEquipmentSlotType.Weapon, aKnightType);
	}

	public float GetExperienceBarFillAmount(int aExperienceToAdd = 0)
	{
		if (IsMaxCharacterLevel)
		{
			return 1f;
		}
		float num = NextLevel.XPRequired;
		float num2 = CurrentLevel.XPRequired;
		float num3 = MonoSingleton<ProgressionManager>.Instance.EarnedXP;
		float num4 = num3 - num2;
		float num5 = num - num2;
		float result = 0f;
		// A zero span would divide by zero, so the bar stays empty.
		if (num5 != 0f)
		{
			// Adding preview experience lets the bar show a gain before it is recorded; the result
			// is capped at full but may be negative.
			result = (num4 + aExperienceToAdd) / num5;
			if (result > 1f)
			{
				result = 1f;
			}
		}
		return result;
	}
}
