/*
 * Serializable settings that a challenge bit copies into its lootable fields and spawn force.
 */
using UnityEngine;

[System.Serializable]
public class ChallengeBitData
{
    public float m_BlinkTime;
    public float m_LootDistance = 3.0f;
    public float m_TimeBeforeLootable = 1.0f;
    public float m_LifeTime = -1.0f;
    public float m_ExplosionForce = 25.0f;
}
