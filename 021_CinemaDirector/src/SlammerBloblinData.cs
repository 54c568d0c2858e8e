using UnityEngine;
using BelmeZa;

public class SlammerBloblinData : EnemyData
{
    // Exposed...
    public float PoundDuration = 1.0f; // Duration of Pounding.
    [Range(0, 6)]
    public int GoblinToSpawn = 3;
    /// <summary>
    /// Seconds between pounds while in range.
    /// </summary>
    public float m_PoundAttackCooldown = 2.5f; // Bloblin will attack after this cooldown.
    /// <summary>
    /// Used both as the distance that stops movement and as the distance that allows a pound.
    /// </summary>
    public float m_PoundAttackRange = 5; // Bloblin will attack after this range.
    public int m_TotalJumps = 3; // Number of jump the Bloblin will do before stopping
    public RData m_BluefireBig;
}
