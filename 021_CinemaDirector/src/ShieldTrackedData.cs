/*
 * Pairs a tracked shield with its distance, which defaults to float.MaxValue, and an index that
 * starts at -1.
 */
using UnityEngine;

public class ShieldTrackedData
{
	public GameObject m_TrackedShield;
	public float m_DistanceToTarget;
	public int m_TrackedIndex = -1;

	public ShieldTrackedData(GameObject aTrackedShield, float aDistanceToTarget = float.MaxValue)
	{
		m_TrackedShield = aTrackedShield;
		m_DistanceToTarget = aDistanceToTarget;
	}
}
