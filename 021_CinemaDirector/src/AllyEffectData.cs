/*
 * Settings AllyEffect reads: the enemy to turn, the knight, and the layer switch flag.
 */
using UnityEngine;

public class AllyEffectData : StatusEffectData
{
	public EnemyController m_Enemy;
	public CharacterController m_Knight;
	public bool m_WantLayerSwitch = true;
}
