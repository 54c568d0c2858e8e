/*
 * Serializable inspector defaults for an incinerate attack: fireball count, range, stun duration
 * and ball height.
 */
using UnityEngine;

[System.Serializable]
public class IncinerateAttackData
{
	public int m_IncinerateFireBallsCount = 10;

	public float m_IncinerateAttackRange = 8;
	public float m_IncinerateAttackStunDuration = 3;
	public float m_IncinerateBallHeight = 10;
}
