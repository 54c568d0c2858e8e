/*
 * Serializable phase: health percentage, attack indices, and an enter attack that defaults to -1.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EnemyPhase
{
    public float m_HealthPercentage;
    public List<int> m_Attack;

    public int m_EnterPhaseAttack = -1;

    public EnemyPhase()
    {

    }
}
