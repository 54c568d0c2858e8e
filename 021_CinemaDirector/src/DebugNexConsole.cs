/*
 * Shows the content and name of the current debug section in a console overlay, and lets the user
 * step between sections and change the font size. When the screen is created inside a combat level
 * with the game not yet paused, it pauses combat. It records that in m_HasPausedTheGame so that
 * OnDestroy resumes only a pause this screen started. A section passed to InitInfos is applied
 * once in Start, after the section list is rebuilt. Update then polls the section name and text
 * every frame.
 */
using BelmeZa;
using UnityEngine;
using UnityEngine.UI;

public class DebugNexConsole : UIScreen
{
	public Text m_SectionLabel;

	public Text m_ConsoleLabel;

	private int m_FontSize;

	/// <summary>
	/// True only when Awake paused the battle itself, so a pause made elsewhere is left alone on
	/// close.
	/// </summary>
	private bool m_HasPausedTheGame;

	private EDebugDisplaySection m_SectionToDisplay = EDebugDisplaySection.None;

	private const int CAMERA_FORCED_DEPTH = 200;

	public override void InitInfos(object aInfos)
	{
		if (aInfos != null)
		{
			m_SectionToDisplay = (EDebugDisplaySection)aInfos;
		}
		base.InitInfos(aInfos);
	}

	private void Awake()
	{
		m_ConsoleLabel.text = string.Empty;
		m_SectionLabel.text = string.Empty;
		// Pauses only when both checks hold: already paused, or outside a combat level, means
		// nothing is touched.
		if (!MonoSingleton<CombatManager>.Instance.IsGamePaused() && MonoSingleton<CombatTransitionManager>.Instance.IsInCombatLevel)
		{
			MonoSingleton<CombatManager>.Instance.OnGamePaused();
			MonoSingleton<CombatManager>.Instance.PauseBattle(false);
			m_HasPausedTheGame = true;
		}
		// Starting point for the font buttons, taken from the label's size as first set up.
		m_FontSize = m_ConsoleLabel.fontSize;
	}

	private void Start()
	{
		RefreshSections();
		RefreshSectionNameDisplay();
		// The console text appears only after a 0.2 second wait.
		StartCoroutine(WaitAndActivateConsoleText());
		// A camera with a higher depth renders later, so raising the first screen camera to 200
		// draws this console over cameras with lower depths.
		m_ScreenCameras[0].depth = CAMERA_FORCED_DEPTH;
	}

	protected void OnDestroy()
	{
		if (m_HasPausedTheGame && MonoSingleton<CombatTransitionManager>.Instance.IsInCombatLevel)
		{
			MonoSingleton<CombatManager>.Instance.OnGamePaused();
			MonoSingleton<CombatManager>.Instance.ResumeBattle();
			m_HasPausedTheGame = false;
		}
	}

	private System.Collections.IEnumerator WaitAndActivateConsoleText()
	{
		yield return new WaitForSeconds(0.2f);
		m_ConsoleLabel.gameObject.SetActive(true);
	}

	private void Update()
	{
		RefreshSectionNameDisplay();
		m_ConsoleLabel.text = DebugDisplayManager.GetCurrentSectionContent();
	}

	public void OnNextButtonClick()
	{
		DebugDisplayManager.NextSection();
		RefreshSectionNameDisplay();
	}

	public void OnPreviousButtonClick()
	{
		DebugDisplayManager.PreviousSection();
		RefreshSectionNameDisplay();
	}

	public void OnCloseButton()
	{
		ScreenManager.Instance.HideScreen(EScreenMap.GetValue(EScreen.DebugNexConsole).m_Screen);
	}

	public void OnIncrementFontSizeButtonClick()
	{
		m_FontSize++;
		m_ConsoleLabel.fontSize = m_FontSize;
	}

	public void OnDecrementFontSizeButtonClick()
	{
		m_FontSize--;
		// Clamps at 1, so decrementing from 1 gives 0 and then resets to 1.
		if (m_FontSize < 1)
		{
			m_FontSize = 1;
		}
		m_ConsoleLabel.fontSize = m_FontSize;
	}

	private void RefreshSectionNameDisplay()
	{
		m_SectionLabel.text = DebugDisplayManager.Instance.GetCurrentSectionName();
	}

	private void RefreshSections()
	{
		DebugUtil.RefreshDebugDisplaySections();
		// A nonzero requested section is jumped to once and then cleared, so a later refresh does
		// not jump back to it.
		if (m_SectionToDisplay != 0)
		{
			DebugDisplayManager.Instance.GoToSection(m_SectionToDisplay);
			m_SectionToDisplay = EDebugDisplaySection.None;
		}
	}
}
