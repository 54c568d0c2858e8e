using System.Collections.Generic;
using BelmeZa;
using UnityEngine.UI;

using System;
using System.Collections;

public class DebugConsole : UIScreen
{
	const int CAMERA_FORCED_DEPTH = 200; // Unity is a bit unstable with camera depths. 200 works fine.

    public Text m_SectionLabel;
    public Text m_ConsoleLabel;

	private bool m_HasPausedTheGame = false;

	void Awake()
	{
		// Clear out debug text asap so we don't see it flash in game
		m_ConsoleLabel.text = String.Empty;
		m_SectionLabel.text = String.Empty;

		// Pause the game
		if (!MonoSingleton<CombatManager>.Instance.IsGamePaused() && MonoSingleton<CombatTransitionManager>.Instance.IsInCombatLevel)
		{
			MonoSingleton<CombatManager>.Instance.OnGamePaused();
			// Pauses without the flag set, unlike the default pause behaviour of the caller;
			// resume in OnDestroy mirrors this.
			MonoSingleton<CombatManager>.Instance.PauseBattle(false);
			m_HasPausedTheGame = true;
		}
	}

    // Use this for initialization
    void Start()
    {
		RefreshSections();
        RefreshSectionNameDisplay();
        StartCoroutine(WaitAndActivateConsoleText());

		// Change the depth directly instead of the one in the screen.
		m_ScreenCameras[0].depth = CAMERA_FORCED_DEPTH;
	}

	protected override void OnDestroy()
	{
		// Resumes only if this console did the pausing and combat is still running.
		if (m_HasPausedTheGame && MonoSingleton<CombatTransitionManager>.Instance.IsInCombatLevel)
		{
			MonoSingleton<CombatManager>.Instance.OnGamePaused();
			MonoSingleton<CombatManager>.Instance.ResumeBattle();
			m_HasPausedTheGame = false;
		}
	}

	/// <summary>
	/// Used to wait the screen to be resized by UIFitter, then activate the text 
	/// </summary>
	/// <returns></returns>
	IEnumerator WaitAndActivateConsoleText()
	{
		yield return new UnityEngine.WaitForSeconds(0.2f);

		m_ConsoleLabel.gameObject.SetActive(true);
	}

    void Update()
    {    
		// Here, the debug manager is called so that we have the newest text ready for display.
        RefreshSectionNameDisplay();
        // Pulled every frame so live values such as memory stats stay current.
        m_ConsoleLabel.text = DebugDisplayManager.GetCurrentSectionContent();
    }

	// Button Callbacks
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

	// Methods
	private void RefreshSectionNameDisplay()
	{
		m_SectionLabel.text = DebugDisplayManager.Instance.GetCurrentSectionName();	
	}

	private void RefreshSections()
	{

		DebugUtil.RefreshDebugDisplaySections();
        DebugUtil.FeedTutorialDebugDisplay();
        DebugUtil.FeedMemoryProfilerDisplaySection();
	}


}
