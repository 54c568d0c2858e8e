/*
 * Fills the power quest scroll list each time this object is enabled and empties it when disabled.
 */
using BelmeZa;
using UnityEngine;
using I2.Loc;

public class PowerQuestScreen : MonoBehaviour 
{
	public GameObject m_IconQuest;

	public PowerQuestVirtualScrollList m_PowerQuestVirtualScrollList;

	void OnEnable()
	{
		m_PowerQuestVirtualScrollList.FillScrollWithData();
	}

	void OnDisable()
	{
		m_PowerQuestVirtualScrollList.DeleteAllItems();
	}
}
