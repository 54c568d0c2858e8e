using UnityEngine;

/// <summary>
/// The level's entrance: where the characters spawn.
/// </summary>
public class CombatZoneEntrance : MonoBehaviour
{
    public Transform m_CharacterSpawnPoint;
}
