using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Cloning FX: spawns the caster's decoy clones (one template per knight type, indexed by
/// EKnightType) at the given positions and keeps them until cleared.
/// </summary>
public class CloneFX : MonoBehaviour
{
	public KnightClone[] m_ClonePrefabs;

	private List<KnightClone> m_CloneList;

	public List<KnightClone> GetCloneList()
	{
		return m_CloneList;
	}

	public void ClearCloneList()
	{
		for (int i = 0; i < m_CloneList.Count; i++)
		{
			if (m_CloneList[i] != null)
			{
				Destroy(m_CloneList[i].gameObject);
			}
		}
		m_CloneList.Clear();
	}

	public void Spawn(EKnightType aKnightType, List<Vector3> aPositions, int aMaxHP)
	{
		if (m_CloneList == null)
		{
			m_CloneList = new List<KnightClone>();
		}

		for (int i = 0; i < aPositions.Count; i++)
		{
			KnightClone clone = Instantiate(m_ClonePrefabs[(int)aKnightType], aPositions[i], Quaternion.identity, transform);
			clone.HP = aMaxHP;
			m_CloneList.Add(clone);
		}
	}
}
