/*
 * Singleton that stores a Fortrex position, cleared back to zero, and a last combat cube ID that
 * starts at -1.
 */
using BelmeZa;
using UnityEngine;

public class NavigationManager : MonoSingleton<NavigationManager>
{
	public Vector3 m_FortrexPos;

	public int m_LastCombatCubeID = -1;

	protected override void Init()
	{
	}

	public void ClearFortrexPosition()
	{
		m_FortrexPos = Vector3.zero;
	}
}
