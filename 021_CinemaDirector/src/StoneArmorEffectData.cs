using UnityEngine;

/// <summary>
/// Stone Armor effect.
/// </summary>
public class StoneArmorEffectData : StatusEffectData {
    /// <summary>
    /// Whether stone armor should continually regenerate
    /// </summary>
    public bool m_IsRegenerating;
}
