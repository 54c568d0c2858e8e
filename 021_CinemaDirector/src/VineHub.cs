/*
 * Groups the vine linkers of one spawned vine FX and forwards each state change to all of them.
 * Entering the pool sets every linker to None, which disables all three of its point caches.
 */
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class VineHub : MonoBehaviour, IPoolableObject
{
	public List<VinePointCacheLinker> m_ListVines;

	public void SetAllVinesNextState(VinePointCacheState aState)
	{
		for (int i = 0; i < m_ListVines.Count; i++) 
		{
			m_ListVines [i].SetNextPointCacheState (aState);
		}
	}

	public void SetAllVinesToState(VinePointCacheState aState)
	{
		for (int i = 0; i < m_ListVines.Count; i++) 
		{
			m_ListVines [i].SetPointCacheState (aState);
		}
	}

	#region Callbacks

	private void resetAllVines()
	{
		for (int i = 0; i < m_ListVines.Count; i++) 
		{
			m_ListVines [i].SetPointCacheState(VinePointCacheState.None);
		}
	}

	public void OnExitPool(){}
	public void OnEnterPool()
	{
		resetAllVines ();
	}

	#endregion
}
