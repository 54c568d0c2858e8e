/*
 * Inspector-set arena data per enemy: enemy kind, two infection values and an ally flag.
 */
using UnityEngine;

public class EnemyArenaData : MonoBehaviour 
{
	public EEnemy Enemy;
	public float m_InfectionPer5Seconds;
	public float m_InfectionModifierOnDeath;
	public bool m_IsAlly = false;
}
