/*
 * Lets the user pick one EPower value by typing part of its name. OnInputUpdate shows a matching
 * name as the suggestion, and OnSuggestClick turns that suggestion into m_PowerSelected and raises
 * OnPowerSelected for listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

//--------------------------------------------------------------------------------------------------------//
public class DebugComboPowerSelection : MonoBehaviour
{
	public System.Action OnPowerSelected;

	public InputField m_Input = null;

	public ImageIgloo m_SuggestionImage = null;
	public Text m_SuggestionText = null;

	public ImageIgloo m_SelectedImage = null;
	public Text m_SelectedText = null;

	[HideInInspector]
	public EPower m_PowerSelected = EPower.NONE;

	public Text m_CategoryText = null;

	private bool m_SuggestionValid = false;

	// WARNING : Hardcoded bad practice
	private const string VALID_SPRITE = "UiBtnGreenNormal_Ui";

	//----------------------------------------------------------------------
	private void Awake()
	{
		m_PowerSelected = EPower.NONE;
		m_SuggestionValid = false;
    }
	//----------------------------------------------------------------------
	public void OnInputUpdate()
	{
		Array allPowersValues = Enum.GetValues(typeof(EPower));

		foreach (EPower curPower in allPowersValues)
		{
			// Every enum value is tested and the last match wins. With empty input every value
			// matches, so the last declared value is shown, and if nothing matches the previous
			// suggestion stays.
			if (curPower.ToString().ToLower().Contains(m_Input.text.ToLower()))
			{
				m_SuggestionImage.ChangeSprite(VALID_SPRITE);
				m_SuggestionValid = true;
				m_SuggestionText.text = curPower.ToString().ToLower();
			}
		}
	}
	//----------------------------------------------------------------------
	public void OnSuggestClick()
	{
		if (m_SuggestionValid == false)
			return;

		m_SelectedText.text = m_SuggestionText.text;

		Array allPowersValues = Enum.GetValues(typeof(EPower));

		for (int i = 0; i < allPowersValues.Length; ++i)
		{
			EPower curPower = (EPower)allPowersValues.GetValue(i);

			// The suggestion text is lowercased, so the lookup compares whole names
			// case-insensitively. The event fires only when a value matches exactly.
			if (curPower.ToString().ToLower() == m_SelectedText.text.ToLower())
			{
				m_SelectedImage.ChangeSprite(VALID_SPRITE);
				m_PowerSelected = curPower;

				if (OnPowerSelected != null)
					OnPowerSelected();

				break;
			}
		}
	}
	//----------------------------------------------------------------------
}
