/*
 * Holds an enemy's design data on top of CharacterData: name and boss info, size and visuals,
 * attack and phase lists, damage reduction and elite weaknesses, memory-bit drop rate and range, a
 * progression table reference, preload lists, and intro and outro cutscenes.
 */
using System.Collections.Generic;
using BelmeZa;

/// <summary>
/// Design data of an enemy: attacks and phases, loot, size, preloads and cutscenes.
/// </summary>
public class EnemyData : CharacterData
{
    public string Name;
    public LocalizationID m_NameLocID;
    public string BossIconName;
    public bool m_IsBoss;
    public EEnemySize m_EnemySize;
    public RData VisualReference;
    public SoundBankVO m_SoundBankVO;

    public List<EnemyAttack> m_Attack = new List<EnemyAttack>();
    public List<EnemyPhase> m_Phase = new List<EnemyPhase>();
    public float m_DamageReductionPercent;
    public List<EElement> m_EliteElementalWeakness = new List<EElement>();
    public float m_SpawningWaitingTime;
    public float m_RockDeathAnimationTime;
    public float m_Scale2017 = 1f;
    public float m_Scale2017KnightMission = -1f;

    public float m_MemoryBitDropRate;
    public int MemoryBitDropMin;
    public int MemoryBitDropMax;

    public RData m_ProgressionTableData;
    /// <summary>
    /// Not serialized, so it is never stored with the asset and must be assigned at runtime.
    /// </summary>
    [System.NonSerialized] public EnemyProgressionTable ProgressionTable;

    public List<PreloadingData> ToPreload = new List<PreloadingData>();
    public List<EnemyPreloadingData> EnemiesToPreload = new List<EnemyPreloadingData>();
    public List<EPower> PowerToPreload = new List<EPower>();
    public ECutscene m_IntroCutscene;
    public ECutscene m_OutroCutscene;
}
