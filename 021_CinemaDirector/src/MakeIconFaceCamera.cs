/*
 * Each frame turns m_Icon toward the combat camera with world up; does nothing when unassigned.
 */
using BelmeZa;
using UnityEngine;

public class MakeIconFaceCamera : MonoBehaviour
{
	public GameObject m_Icon;

	void Update()
	{
		if ( m_Icon == null )
			return;

		m_Icon.transform.LookAt(MonoSingleton<CombatManager>.Instance.GetCombatCamera.transform, Vector3.up);
	}
}
