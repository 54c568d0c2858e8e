/// <summary>
/// A character's final stats.
/// </summary>
[System.Serializable]
public class CharacterStats
{
    public int Level;
    public int MaxHP;
    public int AttackPower;
    public int Defense;
    public float Speed;
    public float CriticalChance;
    public float m_DamageReductionPercent;

    /// <summary>
    /// Atlas sprite of a stat's icon: "StatIcon_" plus the stat's name.
    /// </summary>
    public static string GetStatSpriteName(ECharacterStatsType aStatType)
    {
        return "StatIcon_" + aStatType;
    }
}
