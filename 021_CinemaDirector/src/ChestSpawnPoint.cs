/*
 * Marker component holding two chest options, with ice allowed by default and a blueprint cap of
 * 1.
 */
using UnityEngine;

public class ChestSpawnPoint : MonoBehaviour
{
    public bool m_CanSpawnIce = true;
    public int m_MaximumBlueprintsToSpawn = 1;
}
