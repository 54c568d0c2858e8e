/*
 * Computes where a vehicle part spawns: this object's position plus an optional per-knight offset
 * and an optional per-part offset.
 */
using System.Collections.Generic;
using UnityEngine;

public class PartToBuildSpawnLocation : MonoBehaviour
{
	[System.Serializable]
	private class KnightPartSpawnDeltaToDefault
	{
		public EKnightType m_Knight = EKnightType.None;
		public Vector3 m_DefaultPositionVar = Vector3.zero;
		public Vector3[] m_PartVar;
	}

	[SerializeField]
	private List<KnightPartSpawnDeltaToDefault> m_KnightPartSpawnDeltas = null;

	public Vector3 GetKnightVehiclePartSpawnPosition(EKnightType aKnight, int aPartId)
	{
		Vector3 outPos = transform.position;

		// The list is searched from the end, so a knight listed twice uses its last entry, and an
		// unlisted knight gets the bare position.
		for (int i = m_KnightPartSpawnDeltas.Count - 1; i >= 0; --i)
		{
			if (m_KnightPartSpawnDeltas[i].m_Knight == aKnight)
			{
				outPos += m_KnightPartSpawnDeltas[i].m_DefaultPositionVar;

				// A part id beyond the array gets only the knight offset; for example, position
				// (0,0,0) with knight offset (1,0,0) and part offset (0,1,0) gives (1,1,0).
				if (aPartId < m_KnightPartSpawnDeltas[i].m_PartVar.Length)
				{
					outPos += m_KnightPartSpawnDeltas[i].m_PartVar[aPartId];
				}

				break;
			}
		}

		return outPos;
	}
}
