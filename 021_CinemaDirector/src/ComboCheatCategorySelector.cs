/*
 * Lets the user pick a combo category, or Merlok, for each of three slots, then turns the picks
 * into three powers and reloads the combo-power system with them. A ComboCheatList is opened per
 * slot and reports back through UpdateCategories or UpdateMerlokCategory, filling m_Categories and
 * m_MerlokCategory. OnApplyClicked resolves m_Powers from those arrays, and the LoadComboPower
 * coroutine consumes m_Powers before returning to the ComboCheats panel.
 */
using BelmeZa;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ComboCheatCategorySelector : CheatSectionPanel
{
	#region Public Properties
	public Text m_Category1Label;
	public Text m_Category2Label;
	public Text m_Category3Label;
	public GameObject m_ComboSelector;
	public ComboCheatList m_ComboList;
	public GameObject m_ComboCheats;
	#endregion
	#region Private Properties
	/// <summary>
	/// Per-slot state, indexed by slot id 0 to 2, which matches the ids passed to
	/// OnCategoryClicked.
	/// </summary>
	EComboCategory[] m_Categories = new EComboCategory[3];
	private List<EComboCategory> m_CategoriesAdded = new List<EComboCategory>();
	private EPower[] m_Powers = new EPower[3];
	private bool[] m_MerlokCategory = new bool[3];
	#endregion
	#region Methods
	public void OnDisable()
	{
		// Disabling the panel stops a LoadComboPower run that is still in progress.
		StopAllCoroutines();
	}

	/// <summary>
	/// Opens the category list for slot aId and points it at that slot's label; an id outside 0 to
	/// 2 leaves the list's previous label in place.
	/// </summary>
	public void OnCategoryClicked(int aId)
	{
		m_ComboSelector.SetActive(true);
		m_ComboList.m_Id = aId;

		switch(aId)
		{
			case 0:
			{
				m_ComboList.LabelToChange = m_Category1Label;
				break;
			}
			case 1:
			{
				m_ComboList.LabelToChange = m_Category2Label;
				break;
			}
			case 2:
			{
				m_ComboList.LabelToChange = m_Category3Label;
				break;
			}
		}
	}
	
	public void OnCloseButton()
	{
		gameObject.SetActive(false);
		m_ComboCheats.SetActive(true);
	}

	public void OnBackButton()
	{
		gameObject.SetActive(false);
		m_ComboCheats.SetActive(true);
	}

	/// <summary>
	/// Scans all EPower values in enum order and fills m_Powers slot by slot, using l_MissingSlots
	/// as the slot index. The first power whose data category equals that slot's category fills it.
	/// If the slot is flagged Merlok, the first power with data and another category sets
	/// THE_SWORD_OF_MERLOK instead. Filling stops after three slots. A slot that is never filled
	/// keeps whatever m_Powers already held.
	/// </summary>
	public void OnApplyClicked()
	{
		int l_MissingSlots = 0;
		EPower[] l_Powers = (EPower[]) Enum.GetValues(typeof(EPower));

		for (int i = 0; i < m_Categories.Length; i++)
		{
			for (int j = 0; j < l_Powers.Length; j++)
			{
				GenericPowerData l_PowerData = EPowerMap.GetPowerData(l_Powers[j]);
                if (l_PowerData != null)
				{
					if (l_PowerData.m_Category == m_Categories[l_MissingSlots])
					{
						m_CategoriesAdded.Add(m_Categories[i]);
						m_Powers[l_MissingSlots] = l_PowerData.PowerID;
						l_MissingSlots++;
						break;
					}
					else
					{
						if (m_MerlokCategory[l_MissingSlots])
						{
							m_Powers[l_MissingSlots] = EPower.THE_SWORD_OF_MERLOK;
							l_MissingSlots++;
							break;
						}

					}
                }

			}
			if (l_MissingSlots >= 3)
			{
				break;
			}
		}

		// Started by name, so StopAllCoroutines in OnDisable can stop it.
		StartCoroutine("LoadComboPower");
	}

	public void UpdateCategories(EComboCategory aCategory, int aId)
	{
		// Picking a normal category clears a Merlok flag set earlier for that slot.
		m_Categories[aId] = aCategory;
		m_MerlokCategory[aId] = false;
	}

	public void UpdateMerlokCategory(int aId)
	{
		m_MerlokCategory[aId] = true;
	}

	IEnumerator LoadComboPower()
	{
		
        

		// The current combo powers, their sound banks and the FX power pools are torn down before
		// the new powers are assigned and loaded.
		MonoSingleton<ComboPowerManager>.Instance.StopComboPower(true);
		MonoSingleton<ComboPowerManager>.Instance.UnloadComboPowersSoundBanks();
		MonoSingleton<FXManager>.Instance.RemoveAllPowerPools();
        
        

		MonoSingleton<ComboPowerManager>.Instance.m_ScanPower1 = m_Powers[0];
		MonoSingleton<ComboPowerManager>.Instance.m_ScanPower2 = m_Powers[1];
		MonoSingleton<ComboPowerManager>.Instance.m_ScanPower3 = m_Powers[2];

        List<GenericPowerData> l_PowerList = new List<GenericPowerData>();
        l_PowerList.Add(EPowerMap.GetPowerData(m_Powers[0]));
        l_PowerList.Add(EPowerMap.GetPowerData(m_Powers[1]));
        l_PowerList.Add(EPowerMap.GetPowerData(m_Powers[2]));


        MonoSingleton<ComboPowerManager>.Instance.InitComboPower(l_PowerList);


        // Each yielded call hands its result back to Unity's coroutine runner before the following
        // step runs.
        yield return MonoSingleton<ComboPowerManager>.Instance.InitComboPowerWithoutSort(new List<EPower>(m_Powers));
        yield return MonoSingleton<ComboPowerManager>.Instance.LoadComboPowersSoundBanks();
		MonoSingleton<ComboPowerManager>.Instance.AddComboPowerDataToPool();
		yield return MonoSingleton<FXManager>.Instance.LoadPowerPool();		
		// The panel only closes and returns to ComboCheats after every load step has run.
		gameObject.SetActive(false);
		m_ComboCheats.SetActive(true);
        
	}
	#endregion
}
