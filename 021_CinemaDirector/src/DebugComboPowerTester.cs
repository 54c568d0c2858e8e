/*
 * Debug screen that takes one power from each DebugComboPowerSelection, shows how the combo
 * manager sorts them, and on Apply reloads the combo powers with that set. Start subscribes to
 * each selector's OnPowerSelected and OnDestroy unsubscribes. OnPowerSelected marks the set valid
 * only when no selector is still NONE. LoadComboPower is a coroutine that tears down the current
 * combo state, writes the three scan powers, initialises them with or without sorting depending on
 * the sort toggle, reloads sound banks and FX pools, and then hides the screen and updates the
 * mech's shield texture.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;
using BelmeZa;


//--------------------------------------------------------------------------------------------------------//
public class DebugComboPowerTester : UIScreen
{
	public List<DebugComboPowerSelection> m_PowerSelection = null;

	public ImageIgloo m_ApplyImage = null;

	public Text m_SortLabel = null;

	// WARNING : Hardcoded bad practice
	private const string IS_SORTING_DEBUG_TEXT = "SORT";
	private const string IS_NOT_SORTING_DEBUG_TEXT = "NO SORT";

	private const string VALID_SPRITE = "UiBtnGreenNormal_Ui";

	/// <summary>
	/// Becomes true only once every selector holds a power other than NONE, and gates
	/// OnApplyButton.
	/// </summary>
	bool m_PowersAreValid = false;

	/// <summary>
	/// Chooses between InitComboPower and InitComboPowerWithoutSort when loading.
	/// </summary>
	bool m_IsSorting = false;

	//----------------------------------------------------------------------
	void Start()
	{
		m_IsSorting = false;
		m_SortLabel.text = m_IsSorting ? IS_SORTING_DEBUG_TEXT : IS_NOT_SORTING_DEBUG_TEXT;

		m_PowersAreValid = false;

		for (int i = 0; i < m_PowerSelection.Count; ++i)
		{
			m_PowerSelection[i].OnPowerSelected += OnPowerSelected;
		}
	}

	//----------------------------------------------------------------------
	void OnPowerSelected()
	{
		// Any selector still on NONE marks the set invalid and returns before the sort preview.
		for (int i = 0; i < m_PowerSelection.Count; ++i)
		{
			if (m_PowerSelection[i].m_PowerSelected == EPower.NONE)
			{
				m_PowersAreValid = false;
				return;
			}
		}

		m_PowersAreValid = true;

		m_ApplyImage.ChangeSprite(VALID_SPRITE);

		List<GenericPowerData> powerDatas = new List<GenericPowerData>();

		for (int i = 0; i < m_PowerSelection.Count; ++i)
			powerDatas.Add(EPowerMap.GetPowerData(m_PowerSelection[i].m_PowerSelected));

		List<EPower> sortedPowerDatas = MonoSingleton<ComboPowerManager>.Instance.SortScannedPowerForCombo(powerDatas);

		// Labels are written by index in sorted order, so slot i shows the category and name of
		// sorted power i, which can differ from the power picked in that slot.
		for (int i = 0; i < sortedPowerDatas.Count; ++i)
		{
			m_PowerSelection[i].m_CategoryText.text = EPowerMap.GetPowerData(sortedPowerDatas[i]).m_Category.ToString().ToLower() + "\nFrom:\n" + sortedPowerDatas[i].ToString().ToLower();
        }
	}

	//----------------------------------------------------------------------
	public void OnCloseButton()
	{
		MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
	}

	//----------------------------------------------------------------------
	public void OnApplyButton()
	{
		if (m_PowersAreValid == false)
			return;

		StartCoroutine(LoadComboPower());
	}

	public void OnSortButton()
	{
		m_IsSorting = !m_IsSorting;
		m_SortLabel.text = m_IsSorting ? IS_SORTING_DEBUG_TEXT : IS_NOT_SORTING_DEBUG_TEXT;
	}

	//----------------------------------------------------------------------
	IEnumerator LoadComboPower()
	{
		// Current combo powers, their sound banks and FX pools are cleared before the new set is
		// loaded.
		MonoSingleton<ComboPowerManager>.Instance.StopComboPower(true);
		MonoSingleton<ComboPowerManager>.Instance.UnloadComboPowersSoundBanks();
		MonoSingleton<FXManager>.Instance.RemoveAllPowerPools();

		List<EPower> powers = new List<EPower>();
		// Exactly the first three selectors are used, so the list needs at least three entries.
		powers.Add(m_PowerSelection[0].m_PowerSelected);
		powers.Add(m_PowerSelection[1].m_PowerSelected);
		powers.Add(m_PowerSelection[2].m_PowerSelected);

		MonoSingleton<ComboPowerManager>.Instance.m_ScanPower1 = powers[0];
		MonoSingleton<ComboPowerManager>.Instance.m_ScanPower2 = powers[1];
		MonoSingleton<ComboPowerManager>.Instance.m_ScanPower3 = powers[2];

		if (m_IsSorting)
			yield return MonoSingleton<ComboPowerManager>.Instance.InitComboPower(powers);
		else
			yield return MonoSingleton<ComboPowerManager>.Instance.InitComboPowerWithoutSort(powers);
		
		// Sound banks load after initialisation, and the FX pool loads only after the combo data
		// has been added to it.
		yield return MonoSingleton<ComboPowerManager>.Instance.LoadComboPowersSoundBanks();

		MonoSingleton<ComboPowerManager>.Instance.AddComboPowerDataToPool();
		yield return MonoSingleton<FXManager>.Instance.LoadPowerPool();

		// The screen hides only after every load step has finished.
		MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);

		UpdateShieldTexture();
	}

	//----------------------------------------------------------------------
	void UpdateShieldTexture()
	{
		// Both the manager and the controlled mech are checked, so outside combat the shield is
		// left alone.
		if (MonoSingleton<CombatManager>.Instance)
		{
			MechController mcController = MonoSingleton<CombatManager>.Instance.GetControlledMech();
			if (mcController)
			{
				// Shield texture
				MechVisualController mcVisualController = mcController.GetComponent<MechVisualController>();
				// Uses the three scan powers written at the start of LoadComboPower.
				mcVisualController.ChangeShieldTexture(PowerUtil.GetPowerShieldTexture(MonoSingleton<ComboPowerManager>.Instance.m_ScanPower1), PowerUtil.GetPowerShieldTexture(MonoSingleton<ComboPowerManager>.Instance.m_ScanPower2), PowerUtil.GetPowerShieldTexture(MonoSingleton<ComboPowerManager>.Instance.m_ScanPower3));
            }
        }
	}

	//----------------------------------------------------------------------
	void OnDestroy()
	{
		// Unsubscribing keeps selectors from calling into this destroyed screen.
		for (int i = 0; i < m_PowerSelection.Count; ++i)
		{
			m_PowerSelection[i].OnPowerSelected -= OnPowerSelected;
        }
    }
	//----------------------------------------------------------------------
}
