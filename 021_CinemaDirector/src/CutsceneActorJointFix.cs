/*
 * Caches every transform under this object at start, then resets each one to unit local scale
 * after the frame's updates and animation.
 */
using UnityEngine;

public class CutsceneActorJointFix : MonoBehaviour
{
	private Transform[] m_Rig;
	private Vector3 m_RigScale;
	
	void Start ()
	{
		m_Rig = GetComponentsInChildren<Transform>();
		m_RigScale = Vector3.one;
	}
	
	void LateUpdate ()
	{
		if(m_Rig == null) 
			return;
		for(int i = 0; i < m_Rig.Length; ++i)
		{
			m_Rig[i].localScale = m_RigScale;
		}
	}
}
