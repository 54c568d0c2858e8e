using System;
using UnityEngine;

/// <summary>
/// Data of the "venom mode" of the Lavaria Ultimate boss.
/// </summary>
[Serializable]
public class VenomBiteAttackData
{
	/// <summary>
	/// Number of venom balls fired, the attack range, and how long the stun lasts.
	/// </summary>
	public VenomBallData 	m_VenomBallData;
	public int				m_VenomBiteBallsCount 			= 10;
	public float 			m_VenomBiteAttackRange 			= 8.0f;
	public float 			m_VenomBiteAttackStunDuration 	= 3.0f;
}
