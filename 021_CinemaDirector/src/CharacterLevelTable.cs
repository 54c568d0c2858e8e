using UnityEngine;

/// <summary>
/// Team levels in order, level 1 first.
/// </summary>
public class CharacterLevelTable : ScriptableObject
{
    public CharacterLevel[] Table;
}
