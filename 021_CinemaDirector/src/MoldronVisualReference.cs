/*
 * Scene references for the Moldron's visuals: a boulder object, a shield bone and three rock spawn
 * points.
 */
using UnityEngine;

public class MoldronVisualReference : EnemyVisualReference 
{
	public GameObject m_Boulder;
	
	public Transform m_ShieldBone;
	
	public Transform m_RockSpawn1;
	public Transform m_RockSpawn2;
	public Transform m_RockSpawn3;
}
