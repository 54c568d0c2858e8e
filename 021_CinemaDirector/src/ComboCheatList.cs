/*
 * Lists combo categories for one slot of ComboCheatCategorySelector. The selector sets m_Id and
 * LabelToChange before opening this list. A click writes the chosen name into that label, reports
 * the choice back by slot id, and hides the list.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ComboCheatList : CheatSectionPanel
{
	#region Public Properties
	public ComboCheatCategorySelector m_ComboSelector;
	public int m_Id;
	private Text m_LabelToChange;
	#endregion
	#region Private Properties


	#endregion
	#region Methods
	public void OnCategoryClicked(string aCategoryID)
	{
		// The button's text is upper-cased and spaces become underscores, so "Fire Power" is
		// parsed as FIRE_POWER. Enum.Parse throws if no EComboCategory has that name.
		EComboCategory l_Category = (EComboCategory)Enum.Parse(typeof(EComboCategory), aCategoryID.ToUpper().Replace(" ", "_"));
		ComboCategoryData l_Data = EComboCategoryMap.GetComboCategoryData(l_Category);
		m_LabelToChange.text = l_Data.m_CategoryName;
		m_ComboSelector.UpdateCategories(l_Category, m_Id);
		gameObject.SetActive(false);
	}	
	#endregion
	#region OnClick
	public void OnMerlokCategoryClicked()
	{
		m_ComboSelector.UpdateMerlokCategory(m_Id);
		m_LabelToChange.text = "Merlok";
		gameObject.SetActive(false);
	}
	#endregion

	#region Accessors

	/// <summary>
	/// Setter only; the label must be assigned by the selector before any click here, or the text
	/// assignments fail on null.
	/// </summary>
	public Text LabelToChange{set{ m_LabelToChange = value;}}
	#endregion
}
