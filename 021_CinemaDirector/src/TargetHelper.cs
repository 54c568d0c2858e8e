/*
 * Keeps m_Targets in step with the list RefreshTargetRule returns, firing OnCharacterRemoved and
 * OnCharacterAdded only for characters that actually leave or join. UpdateTargets computes the
 * difference, while RemoveTarget and ClearTargets remove entries with the same notification.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TargetHelper
{
	public System.Action<CharacterController> OnCharacterAdded;
	
	public System.Action<CharacterController> OnCharacterRemoved;
	
	public System.Func<List<CharacterController>> RefreshTargetRule;
	
	private const int INDEX_NOT_FOUND = -1;
	
	public List<CharacterController> m_Targets = new List<CharacterController>();
	
	public TargetHelper()
	{
	}
	
	public void UpdateTargets()
	{
		if (this.RefreshTargetRule != null)
		{
			// The returned list is edited in place: matched entries are removed from it, leaving
			// only new arrivals. Example: current [A,B,C] with new [B,D] removes C, matches B,
			// removes A, then adds D, giving [B,D].
			List<CharacterController> lNewTargets = this.RefreshTargetRule();
			// Walks backward so RemoveAt does not shift entries not yet visited.
			for (int i = this.m_Targets.Count - 1; i >= 0; i--)
			{
				int lSameIndex = this.FindIndex(lNewTargets, this.m_Targets[i]);
				if (lSameIndex == INDEX_NOT_FOUND)
				{
					this.RemoveTarget(this.m_Targets, i);
				}
				else
				{
					// If the new list holds a character twice, only one copy is matched here and
					// the other is added below as a second entry.
					lNewTargets.RemoveAt(lSameIndex);
				}
			}
			for (int j = 0; j < lNewTargets.Count; j++)
			{
				this.AddTarget(this.m_Targets, lNewTargets[j]);
			}
		}
	}
	
	public void RemoveTarget(CharacterController aCharacter)
	{
		int lIndex = this.FindIndex(this.m_Targets, aCharacter);
		if (lIndex != INDEX_NOT_FOUND)
		{
			this.RemoveTarget(this.m_Targets, lIndex);
		}
	}
	
	public void ClearTargets()
	{
		for (int i = this.m_Targets.Count - 1; i >= 0; i--)
		{
			this.RemoveTarget(this.m_Targets, i);
		}
	}
	
	private int FindIndex(List<CharacterController> aList, CharacterController aItem)
	{
		for (int i = 0; i < aList.Count; i++)
		{
			if (aList[i] == aItem)
			{
				return i;
			}
		}
		return INDEX_NOT_FOUND;
	}
	
	private void RemoveTarget(List<CharacterController> aList, int aIndex)
	{
		// The item is read before removal so the callback receives it after the list no longer
		// holds it.
		CharacterController lRemovedItem = aList[aIndex];
		aList.RemoveAt(aIndex);
		if (this.OnCharacterRemoved != null)
		{
			this.OnCharacterRemoved(lRemovedItem);
		}
	}
	
	private void AddTarget(List<CharacterController> aList, CharacterController aItem)
	{
		aList.Add(aItem);
		if (this.OnCharacterAdded != null)
		{
			this.OnCharacterAdded(aItem);
		}
	}
}
