/*
 * Forwards trigger enter and exit events from the required box collider to optional callbacks,
 * each tagged with m_Id; SetEnabled mutes both.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class BoxColliderDelegate : MonoBehaviour
{

    public Action<Collider, int> m_OnCollision;
    public Action<Collider, int> m_OnCollisionEnd;

	[HideInInspector]
	public int m_Id;

    private bool m_Enabled = true;

    public void SetEnabled(bool aEnabled)
	{
		m_Enabled = aEnabled;
	}


	void OnTriggerEnter(Collider aCollider)	
	{
		// Skipped while disabled or when no handler is attached.
		if (m_Enabled && m_OnCollision != null)
			m_OnCollision(aCollider, m_Id);
	}

	void OnTriggerExit(Collider aCollider)	
	{
		if (m_Enabled && m_OnCollisionEnd != null)
			m_OnCollisionEnd(aCollider, m_Id);
	}
}
