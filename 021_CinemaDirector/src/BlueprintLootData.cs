using UnityEngine;

/// <summary>
/// Designer asset for the blueprint tokens dropped in combat: pickup timings and the token colour
/// of each rarity.
/// </summary>
public class BlueprintLootData : ScriptableObject
{
    public float m_LootDistance = 8.0f;
    public float m_BlinkTime = 2.0f;
    public float m_LifeTime = 5.0f;
    public float m_TimeBeforeLootable = -1.0f;

    /// <summary>
    /// Indexed by ERarity.
    /// </summary>
    public Color[] m_BlueprintColors;

    public Color GetBlueprintColor(ERarity aRarity)
    {
        return m_BlueprintColors[(int)aRarity];
    }
}
