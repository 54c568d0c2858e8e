using System;
using BelmeZa;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The screen after a scan or before a fight that weighs the combo against the enemy: its buttons
/// go back, fight, rescan, save or try the combo, or open the gem and knight screens it is given.
/// </summary>
public class WeaknessEvaluationScreen : UIScreen
{
    public GraphicRaycaster m_Raycaster;
    public GameObject m_Buttons;
    /// <summary>
    /// Rescan, save and try: only after a scan of a combo.
    /// </summary>
    public GameObject[] m_ScanButtons = new GameObject[0];
    /// <summary>
    /// Opens the forbidden power's elements: only before a forbidden mission's fight.
    /// </summary>
    public GameObject m_ForbiddenPowerButton;

    public event Action OnBackRequested;
    public event Action OnFightRequested;
    public event Action OnRescanRequested;
    public event Action OnSaveCurrentCombo;
    public event Action OnTryCurrentCombo;
    public event Action OnForbiddenPowerRequested;

    private EquipGemScreen m_GemScreen;
    private KnightSelectorScreen m_KnightScreen;
    private bool m_IsInitialized;

    public bool IsInitialized
    {
        get { return m_IsInitialized; }
    }

    /// <summary>
    /// The screen keeps no scanner (null before a fight): its controller handles the scan through
    /// the events.
    /// </summary>
    public void Init(Scanner aScanner)
    {
        m_IsInitialized = true;
    }

    public void SetGemScreenCallback(EquipGemScreen aGemScreen)
    {
        m_GemScreen = aGemScreen;
    }

    public void SetKnightScreenCallback(KnightSelectorScreen aKnightScreen)
    {
        m_KnightScreen = aKnightScreen;
    }

    /// <summary>
    /// Before a fight: the buttons wait for ShowButtons.
    /// </summary>
    public void ShowScreen()
    {
        ShowScreen(null, false, true);
    }

    public void ShowScreen(Scanner aScanner, bool aCanRescan, bool aWaitForButtons)
    {
        for (int i = 0; i < m_ScanButtons.Length; i++)
        {
            m_ScanButtons[i].SetActive(aCanRescan);
        }
        m_ForbiddenPowerButton.SetActive(CombatTransitionManager.Instance.IsNextCombatForbidden);
        m_Buttons.SetActive(!aWaitForButtons);
    }

    public void ShowButtons()
    {
        m_Buttons.SetActive(true);
    }

    public void HideScreen()
    {
        m_Buttons.SetActive(false);
    }

    public void Reset()
    {
    }

    public void OnBackClicked()
    {
        Raise(OnBackRequested);
    }

    public void OnFightClicked()
    {
        Raise(OnFightRequested);
    }

    public void OnRescanClicked()
    {
        Raise(OnRescanRequested);
    }

    public void OnSaveComboClicked()
    {
        Raise(OnSaveCurrentCombo);
    }

    public void OnTryComboClicked()
    {
        Raise(OnTryCurrentCombo);
    }

    public void OnForbiddenPowerClicked()
    {
        Raise(OnForbiddenPowerRequested);
    }

    public void OnGemClicked()
    {
        m_GemScreen.gameObject.SetActive(true);
    }

    public void OnKnightClicked()
    {
        m_KnightScreen.gameObject.SetActive(true);
    }

    private static void Raise(Action aEvent)
    {
        if (aEvent != null)
        {
            aEvent();
        }
    }
}
