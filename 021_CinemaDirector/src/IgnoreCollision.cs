using UnityEngine;

/// <summary>
/// Manage collision ignorance to drop out collider interraction
/// </summary>
public class IgnoreCollision : MonoBehaviour
{
	/// <summary>
	/// List of collision that must be ignore together gameObject must have a collider
	/// </summary>
	public GameObject[] m_ColliderGroupsToIgnore;

	/// <summary>
	/// Runs once, so colliders added after Start are not covered. Every pair of colliders found on
	/// or under the listed objects ignores each other, including pairs within one object's own
	/// children.
	/// </summary>
	private void Start ()
	{
		for (int i = 0; i < m_ColliderGroupsToIgnore.Length; ++i)
		{
			//Collider's GameObject
			Collider lC = m_ColliderGroupsToIgnore[i].GetComponent<Collider>();
			if (lC)
			{
				for (int j = 0; j < m_ColliderGroupsToIgnore.Length; ++j)
				{
					//Second Collider's GameObject
					Collider c = m_ColliderGroupsToIgnore[j].GetComponent<Collider>();
					if (c && lC != c) //ensure it's not the same object to ignore the self collider
						{
						//ignore collision;
						Physics.IgnoreCollision(lC, c);
					}

					//Second group of Collider's GameObject, test in children
					Collider[] lGrC = m_ColliderGroupsToIgnore[j].GetComponentsInChildren<Collider>();
					for (int k = 0; k < lGrC.Length; k++)
					{
						if (lGrC[k] && lC != lGrC[k]) //ensure it's not the same object to ignore the self collider
							{
							//ignore collision;
							Physics.IgnoreCollision(lC, lGrC[k]);
						}
					}
				}
			}

			//For groupes or parented colliders
			Collider[] lCs = m_ColliderGroupsToIgnore[i].GetComponentsInChildren<Collider>();
			// GetComponentsInChildren includes the object's own collider, so pairs from the loop
			// above are set again with the same result.
			for (int j = 0; j < lCs.Length; j++)
			{
				if (lCs[j])
				{
					for (int k = 0; k < m_ColliderGroupsToIgnore.Length; ++k)
					{
						//Second Collider's GameObject
						Collider c = m_ColliderGroupsToIgnore[k].GetComponent<Collider>();
						//Ignore self collision
						if (c && lCs[j] != c)
						{
							//ignore collision;
							Physics.IgnoreCollision(lCs[j], c);
						}

						//Second group of Collider's GameObject, test in children
						Collider[] lGrC = m_ColliderGroupsToIgnore[k].GetComponentsInChildren<Collider>();
						for (int h = 0; h < lGrC.Length; h++)
						{
							if (lGrC[h] && lCs[j] != lGrC[h]) //ensure it's not the same object to ignore the self collider
							{
								//ignore collision;
								Physics.IgnoreCollision(lCs[j], lGrC[h]);
							}
						}
					}
				}
			}
		}
	}
}
