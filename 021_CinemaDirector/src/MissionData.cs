/*
 * Holds mission configuration. MissionData is a ScriptableObject with scene, zone, battle,
 * forbidden power, music, challenge and combat zone settings. Small serializable types hold its
 * loot tables, challenges and enemy waves. MissionData finds challenges by a linear search on
 * sorting index or unique id, and gathers elite enemy types from every combat zone and wave. Its
 * Id is MissionOrder, the same value GateZone collects to tell which missions a gate leads to.
 */
using BelmeZa;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MissionDataLootTable
{
    public RData m_LootTable = null;
    /// <summary>
    /// Defaults to 3 drops per level unless set in the asset.
    /// </summary>
    public int m_MaximumPossibleDropsInLevel = 3;
    public bool m_CanSpawnBlueprintCarrier = true;
}

public class MissionData : ScriptableObject
{
    public const int CHALLENGE_MAX_COUNT = 5;
    public LocalizationID m_MissionNameID = null;
    public LocalizationID m_MissionDescriptionID = null;
    public EScene m_Scene;
    public bool m_IsInverseScene = false;
    public RData m_SceneLevelDesign = null;
    [ReadOnly]
    public EZone m_MissionZone;
    [ReadOnly]
    public EZoneIndex m_ZoneIndex;
    [ReadOnly]
    public int m_IndexInZone;

    public RData m_IntroSequence = null;
    public EBattleType BattleType;
    public EMissionDifficulty MissionDifficulty;
    public EForbiddenPower m_ForbiddenPower;
    public EPowerColor ForbiddenPowerColor;
    public EEnemy MinibossEnemyType;
    public int BattleLevelRequirement = 0;
    public List<EKnightType> KnightRequirement;
    [ReadOnly]
    public int MissionOrder = 0;

    [HideInInspector]
    public ChallengeData[] m_ChallengeDataList = null;

    public EScene m_OverrideEndLevelNextScene;

    public ELoadingScreenSprite m_LoadingScreenSprite;

    public EMusic m_PreCombatMusic = EMusic.InWorldMap;
    public EMusic m_MissionIntroMusic = EMusic.KnightoniaInBetweenBattleMusic;

    public EAmbientSounds m_AmbientSound = EAmbientSounds.NONE;
    public List<CombatZoneConfig> m_CombatZoneConfigList = new List<CombatZoneConfig>();

    public EChallengeRarity m_LavalandStudReward;
    [HideInInspector]
    public bool m_IsRandomBattle = false;
    public bool m_IsForbiddenMissionShown = false;

    public EFortrexIntroType m_FortrexIntroType = EFortrexIntroType.RandomBetweenFunnyAndFortrex;

    /// <summary>
    /// Defaults to -1 until assigned.
    /// </summary>
    [ReadOnly]
    public int MissionChallengeId = -1;

    public EKnightType m_KnightSpecificBattle = EKnightType.None;

#region Mission Locking
    /// <summary>
    /// An auto-property with a private setter, so Unity does not serialize it. It holds a runtime
    /// value that only SetMissionLock changes.
    /// </summary>
    public EMissionLock MissionLock { get; private set; }

    public void SetMissionLock(EMissionLock aMissionLock)
    {
        MissionLock = aMissionLock;
    }
#endregion
    public int Id { get { return MissionOrder; } }

    /// <summary>
    /// Returns the first challenge whose m_SortingIndex matches, or null when the list is null or
    /// nothing matches. With duplicate indices, the earliest entry in the array wins.
    /// </summary>
    public ChallengeData GetChallengeByIndex(int a_Index)
    {
        if (m_ChallengeDataList != null)
        {
            for (int i = 0, lLen = m_ChallengeDataList.Length; i < lLen; ++i)
            {
                if (m_ChallengeDataList[i].m_SortingIndex == a_Index)
                {
                    return m_ChallengeDataList[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Same linear search as GetChallengeByIndex, matched on m_UniqueId.
    /// </summary>
    public ChallengeData GetChallengeByUniqueId(int a_Id)
    {
        if (m_ChallengeDataList != null)
        {
            for (int i = 0, lLen = m_ChallengeDataList.Length; i < lLen; ++i)
            {
                if (m_ChallengeDataList[i].m_UniqueId == a_Id)
                {
                    return m_ChallengeDataList[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Returns one entry for each elite spawn entry, in zone, wave and spawn order. An enemy type
    /// appears more than once if several elite entries use it, and the list is empty when there are
    /// none.
    /// </summary>
    public List<EEnemy> GetAllElite()
    {
        List<EEnemy> lEliteEnemyList = new List<EEnemy>();
        for (int i = 0; i < m_CombatZoneConfigList.Count; ++i)
        {
            for (int j = 0; j < m_CombatZoneConfigList[i].m_EnemyWaveList.Count; ++j)
            {
                for (int k = 0; k < m_CombatZoneConfigList[i].m_EnemyWaveList[j].EnemyInfo.Count; ++k)
                {
                    if (m_CombatZoneConfigList[i].m_EnemyWaveList[j].EnemyInfo[k].IsElite)
                    {
                        lEliteEnemyList.Add(m_CombatZoneConfigList[i].m_EnemyWaveList[j].EnemyInfo[k].Enemy);
                    }
                }
            }
        }
        return lEliteEnemyList;
    }
}

[Serializable]
public class ChallengeData
{
    public const int REWARD_LIST_LENGTH = 3;
    public const int MAX_ENEMY_IMMUNITY_COUNT = 3;
    public int m_UniqueId;
    [Range(0,100)]
    public int m_SortingIndex = 0;

    [SerializeField]
    public EChallenge m_Id;
    public EPowerColor m_RewardColor;


    public EKnightType[] m_KnightList = null;
    public EPowerColor[] m_EnemyImmunityList = null;
    [Range(0.0f, 10.0f)]
    public float m_EnemyDamageRatio;
    [Range(0.0f, 10.0f)]
    public float m_EnemyHealthRatio;
    [Range(0.0f, 0.5f)]
    public float m_KnightSpeedRatio = 0.0f;
    [Range(0.0f, 100.0f)]
    public float m_CurseDamageRatio = 0.0f;
    /// <summary>
    /// Defaults to 0, as does m_CurseDamageRatio.
    /// </summary>
    public float m_CurseDamageTick = 0.0f;
    public Color m_CurseDamageColor;
    public string m_TextureLinkage = null;
    public string m_RewardTextureLinkage = null;
    public string m_ChallengeDescLocId = null;
    /// <summary>
    /// The inspector limits this to 1–3600, and the field starts at 1.
    /// </summary>
    [Range(1, 3600)]
    public int m_Time = 1;
    public EChallengeRarity m_Rarity;

    /// <summary>
    /// Only the unique id is set here. Every other field keeps its initializer or its type default.
    /// </summary>
    public ChallengeData(int aUniqueId)
    {
        m_UniqueId = aUniqueId;
    }
}

[Serializable]
public class InitialEnemyWave
{
    public int QuantityToSpawn;
    public float DelayBetweenSpawn;
    public List<EnemySpawnData> EnemyInfo;
    public ENextWaveCondition NextWaveCondition;
    /// <summary>
    /// Defaults to 5 unless set per wave.
    /// </summary>
    public float NextWaveDelay = 5.0f;
}
