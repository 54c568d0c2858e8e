using System.Collections.Generic;

/// <summary>
/// What every random battle of a set shares: the enemies it can draw and its music.
/// </summary>
[System.Serializable]
public class CommonRandomBattleData
{
    public List<EnemySpawn> m_EnemyAvailableForFight = new List<EnemySpawn>();
    public EMusic m_MissionIntroMusic;
    public EMusic m_MusicToPlayDuringBattle;
    public EMusic m_MusicToPlayBetweenBattle;
}
