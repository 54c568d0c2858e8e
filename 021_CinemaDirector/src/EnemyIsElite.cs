/*
 * Serializable pair stating whether one enemy type counts as elite.
 */
using UnityEngine;
[System.Serializable]
public class EnemyIsElite 
{
	public EEnemy 			Enemy;
	public bool				IsElite;
}
