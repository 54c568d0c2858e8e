/*
 * Forwards a click on a suggestion button to the owning ConsolePanel, passing the button's own
 * GameObject so the panel can read its label.
 */
using UnityEngine;
using UnityEngine.UI;
using BelmeZa;


//--------------------------------------------------------------------------------------------------------//
public class ConsoleSuggestion : MonoBehaviour
{
	[HideInInspector]
	public ConsolePanel consolePanel;

	//----------------------------------------------------------------------
	public void OnClick()
	{
		consolePanel.OnSuggestionClick(gameObject);
	}
	//----------------------------------------------------------------------
}
