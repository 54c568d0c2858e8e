/*
 * Entry panel for combo cheats: it either opens the debug combo-power tester screen and hides the
 * cheats, or swaps to the category selector panel.
 */
using BelmeZa;
using UnityEngine;
using UnityEngine.UI;

public class ComboCheats : CheatSectionPanel
{ 
	#region Public Properties
	public GameObject m_ComboCategorySelector;
	#endregion
	#region Private Properties
	
	
	#endregion
	#region Methods
	public void OnChooseByNameClicked()
	{
		MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.DebugComboPowerTester, null);
		MonoSingleton<CheatManagerNex>.Instance.HideCheats();
	}

	public void OnChooseByListCLicked()
	{
		// Activates the selector and hides this panel; the selector's close, back and apply paths
		// reactivate it.
		m_ComboCategorySelector.SetActive(true);
		gameObject.SetActive(false);
	}
	#endregion
}
