/*
 * Fills a virtual scroll list with one entry per power quest from the ProgressionManager
 * singleton, each paired with its associated visual.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class PowerQuestVirtualScrollList : MonoBehaviour
{
	public VirtualScrollList m_ScrollList;

	PowerQuestData[] m_PowerQuests;
	int m_NbPowerQuests;

	void InitializeData()
	{
		m_PowerQuests = BelmeZa.MonoSingleton<ProgressionManager>.Instance.PowerQuestProgression.m_PowerQuests.m_Quests;
		m_NbPowerQuests = m_PowerQuests.Length;
	}

	public void DeleteAllItems()
	{
		// Always removes index 0 until the list is empty, cleaning each PowerQuestUIData target
		// before removing it.
		while (m_ScrollList.Count > 0)
		{
			PowerQuestUIData uiData = m_ScrollList.GetItemAt(0).Target as PowerQuestUIData;
			if (uiData != null)
			{
				uiData.CleanPowerQuest();
			}
			m_ScrollList.RemoveItemAt(0);
		}
	}

	void AddInitialItems()
	{
		for (int i = 0; i < m_NbPowerQuests; i++)
		{
			PowerQuestData powerQuest = GetPowerQuestByNumber(i);
			VirtualScrollEntry entry = new VirtualScrollEntry(powerQuest.m_AssociatedVisual, powerQuest);
			m_ScrollList.AddItem(entry);
		}
	}

	/// <summary>
	/// Waits a frame at a time until the list is ready, then clears and refills it, so
	/// FillScrollWithData can be called before the list has initialized.
	/// </summary>
	IEnumerator LoadScrollList()
	{
		while (!m_ScrollList.IsReady)
		{
			yield return null;
		}

		DeleteAllItems();
		AddInitialItems();
	}

	public void FillScrollWithData()
	{
		InitializeData();
		StartCoroutine(LoadScrollList());
	}

	PowerQuestData GetPowerQuestByNumber(int aIndexPowerQuest)
	{
		return m_PowerQuests[aIndexPowerQuest];
	}
}
