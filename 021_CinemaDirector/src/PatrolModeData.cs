/*
 * Serializable patrol tuning values with their inspector defaults.
 */
using UnityEngine;

[System.Serializable]
public class PatrolModeData
{
	public float m_RandomPosPatrolRange = 5.0f;
    public float m_MinDistanceOfKnightDuringPatrol = 5.0f;
	public float m_IdlePatrolTime = 3.0f;
	public float m_UseRandomPosPatrolProbability = 0.5f;
}
