/*
 * Popup where the player can save the last scanned combo or try a saved one. Row 0 of the saved
 * powers drives panel 0, which holds the last scan, and rows 1–4 are the save slots. InitInfos
 * must run first: it reads the try flag, loads the powers from InventoryManager and sets every
 * panel's animator state. A save runs OnClickSave, then DelayReplace one frame later, then
 * ReplaceInSlot and UdpateSlotWithLastScanned. After that, DelayNextStep waits three seconds and
 * re-offers try mode, raises OnGoToCollectionRequested or closes. Close hides the screen, notifies
 * ResultScreenManager and restarts the Vuforia camera.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using TMPro;
using UnityEngine.UI;
using I2.Loc;

using UnityEngine;

public class MechMissionComboSaved : UIScreen
{
    /// <summary>
    /// Carries the chosen slot's three powers and a bool. TryComboPower always passes false.
    /// </summary>
    public event Action<EPower, EPower, EPower, bool> OnSelectComboRequested;

    /// <summary>
    /// Callback user clicked on go to the collection button
    /// </summary>
    public event Action OnGoToCollectionRequested;
    /// <summary>
    /// Callback user is out of the combo save menu
    /// </summary>
    public event Action OnComboSavedClosed;

    private event Action ScanClicked;
    /// <summary>
    /// Any add shows the scan button and any remove hides it, whatever other handlers remain.
    /// InitInfos also hides the button, so a subscription made before InitInfos is hidden again.
    /// </summary>
    public event Action OnScanClicked
    {
        add
        {
            ScanClicked += value;
            m_ScanButton.SetActive(true);
        }

        remove
        {
            ScanClicked -= value;
            m_ScanButton.SetActive(false);
        }
    }


    public TextMeshProUGUI m_RewardText;
    /// <summary>
    /// List of each combo save slot. They all contain 3 power icons
    /// </summary>
    public MechMissionComboUI.ComboPanel[] m_ComboPowerPanels;
    /// <summary>
    /// Powers contained in the combo of each slot.
    /// </summary>
    EPower[,] m_SavedPowers;
    /// <summary>
    /// Last scanned combo powers
    /// </summary>
    EPower[] m_LastScanned;

    /// <summary>
    /// Taken from infos[0]. When true, slots play TryIt instead of the save or replace states, and
    /// the screen stays open after a save instead of closing.
    /// </summary>
    bool m_TryRequested = false;
    /// <summary>
    /// Text telling the power is already saved
    /// </summary>
    public TextMeshProUGUI m_AlreadySavedText;

    public GameObject m_ScanButton;
    public ScrollbarIgloo m_Scroll;
    #region [ Monobehaviour ] 

    /// <summary>
    /// The back button is registered here, once per component. HideScreen removes it.
    /// </summary>
    private void Start()
	{
        MonoSingleton<InputManager>.Instance.RegisterBackButton(Close);
	}
    #endregion

    /// <summary>
    /// Load the current save powers and update the powers to save
    /// </summary>
    public override void InitInfos(object a_Infos)
    {
        // a_Infos must be an object[] with a bool at index 0. Any other value fails on the next
        // line.
        object[] infos = a_Infos as object[];
        m_TryRequested = (bool)infos[0];
        m_SavedPowers = MonoSingleton<InventoryManager>.Instance.GetSavedComboPowers();
        // The last scan is copied out before SetupPowersUI runs. That call resets any row
        // containing NONE to all NONE in place, while m_LastScanned keeps the raw values.
        m_LastScanned = new EPower[]{m_SavedPowers[0, 0], m_SavedPowers[0, 1], m_SavedPowers[0, 2] };
        MechMissionComboUI.SetupPowersUI(m_ComboPowerPanels, m_SavedPowers);

        InitLastScannedSlot();
        InitSaveSlots();
        m_ScanButton.SetActive(false);

        // While the ClickMerlokCombo step is active, the reward label shows the translated
        // "Reward/Reward" term in yellow. m_RewardText may be unset.
        if (MonoSingleton<NotifIconManager>.Instance.CheckStepActive(ENotifIconStep.ClickMerlokCombo, false))
        {
            if (m_RewardText != null)
            {
                m_RewardText.text = LocalizationManager.GetTermTranslation("Reward/Reward", false, 0);
                m_RewardText.color = Color.yellow;
            }
        }
    }

    /// <summary>
    /// Update save slot 
    /// </summary>
    private void InitSaveSlots()
    {
        if(m_TryRequested)
        {
            // Index 0 is the last-scan panel, so slots run from 1 to 4. Checking the first power
            // is enough because SetupPowersUI clears incomplete rows entirely.
            for (int i = 1; i < 5; i++)
            {
                if (m_SavedPowers[i, 0] != EPower.NONE)
                    m_ComboPowerPanels[i].m_Animator.SetTrigger("TryIt");
            }
        }
    }

    private void InitLastScannedSlot()
    {
        // Nothing scanned gives SaveDisable. If InventoryManager reports no save is needed, the
        // panel plays AlreadySave and, outside try mode, the screen closes after three seconds.
        // Otherwise it plays TryIt or Save depending on the flag.
        if (m_LastScanned[0] == EPower.NONE)
        {
            m_ComboPowerPanels[0].m_Animator.SetTrigger("SaveDisable");
        }
        else if (!MonoSingleton<InventoryManager>.Instance.IsComboPowerNeedToBeSaved() && m_LastScanned[0] != EPower.NONE)
        {
            m_ComboPowerPanels[0].m_Animator.SetTrigger("AlreadySave");
            if(!m_TryRequested)
                StartCoroutine(DelayClose());
        }
        else
        {
            if (m_TryRequested)
            {
                m_ComboPowerPanels[0].m_Animator.SetTrigger("TryIt");
            }
            else
            {
                m_ComboPowerPanels[0].m_Animator.SetTrigger("Save");
            }
        }
    }

    /// <summary>
    /// aSlot must be 1–4. The scan is written into that slot, panel 0 shows AlreadySave and the
    /// target slot shows Save. Every other slot plays TryIt or ReplaceDisable, and then
    /// DelayNextStep decides what follows.
    /// </summary>
    public void ReplaceInSlot(int aSlot)
    {
        UdpateSlotWithLastScanned(aSlot);

        m_ComboPowerPanels[0].m_Animator.SetTrigger("AlreadySave");
        m_ComboPowerPanels[aSlot].m_Animator.SetTrigger("Save");

        for (int i = 1; i < 5; i++)
        {
            if (i != aSlot)
            {
                if(m_TryRequested)
                    m_ComboPowerPanels[i].m_Animator.SetTrigger("TryIt");
                else
                    m_ComboPowerPanels[i].m_Animator.SetTrigger("ReplaceDisable");
            }
        }

        StartCoroutine(DelayNextStep(aSlot));
    }

    /// <summary>
    /// Returns the first empty save slot, or -1 when all four are full. For example, with slots 1
    /// and 2 filled and 3 empty it returns 3.
    /// </summary>
    int GetEmptySlot()
    {
        for (int i = 1; i < 5; i++)
        {
            if (m_SavedPowers[i, 0] == EPower.NONE)
                return i;
        }
        return -1;
    }

    #region [ BUTTON] 

    /// <summary>
    /// Close the combo saved menu
    /// </summary>
    public void OnCloseClicked()
    {
        Close();
    }

    /// <summary>
    /// Cancel the current save of a new latest scanned combo. Restore to the try mode.
    /// </summary>
    public void OnCancelSaveClick()
    {
        // Returns panel 0 to TryIt and re-applies the TryIt triggers on filled slots. In non-try
        // mode InitSaveSlots leaves the slots untouched.
        m_ComboPowerPanels[0].m_Animator.SetTrigger("TryIt");
        InitSaveSlots();
    }

    /// <summary>
    /// Select a current saved combo to try it
    /// </summary>
    public void TryComboPower(int aComboIndex)
    {
        // Only trying slot 1 can remove the NewMerlokCombo notification flow, and only while the
        // ClickMerlokCombo step is active.
        if(aComboIndex == 1)
            if (MonoSingleton<NotifIconManager>.Instance.CheckStepActive(ENotifIconStep.ClickMerlokCombo, true))
                MonoSingleton<NotifIconManager>.Instance.RemoveFlow(ENotifIconFlow.NewMerlokCombo);

        // Power pools are cleared and the screen is closed before listeners receive the slot's
        // three powers.
        MonoSingleton<FXManager>.Instance.RemoveAllPowerPools();
        Close();
        if (OnSelectComboRequested != null)
        {
            OnSelectComboRequested(m_SavedPowers[aComboIndex, 0],
                                   m_SavedPowers[aComboIndex, 1],
                                   m_SavedPowers[aComboIndex, 2],
                                   false);
        }
    }

    /// <summary>
    /// Save a scaned combo in the saved slots, if one is empty save it. Else open the choice replace slot panel
    /// </summary>
    public void OnClickSave()
    {
        m_ComboPowerPanels[0].m_Animator.SetTrigger("SaveDisable");
        int emptySlot = GetEmptySlot();
        if(emptySlot != -1)
        {

            // The scroll position is set from the slot index: slot 1 gives 0.333 and slot 3 gives
            // 1.0.
            m_Scroll.value = emptySlot / 3f;
            m_ComboPowerPanels[emptySlot].m_Animator.SetTrigger("SaveFromEmpty");
            // The write waits one frame, so the SaveFromEmpty trigger is set before ReplaceInSlot
            // sets Save on the same animator.
            StartCoroutine(DelayReplace(emptySlot));
        }
        else
        {
            // With no empty slot, every slot plays Replace and nothing is written until
            // ReplaceInSlot is called for a chosen slot.
            for (int i  = 1; i  < 5; i ++)
            {
                m_ComboPowerPanels[i].m_Animator.SetTrigger("Replace");
            }
        }
    }

    IEnumerator DelayReplace(int aSlot)
    {
        yield return null;
        ReplaceInSlot(aSlot);
        // As in TryComboPower, a save into slot 1 removes the NewMerlokCombo flow while
        // ClickMerlokCombo is active.
        if (aSlot == 1)
            if (MonoSingleton<NotifIconManager>.Instance.CheckStepActive(ENotifIconStep.ClickMerlokCombo, true))
                MonoSingleton<NotifIconManager>.Instance.RemoveFlow(ENotifIconFlow.NewMerlokCombo);
    }

    private void UdpateSlotWithLastScanned(int aSlotId)
    {
        // The first-save analytics event fires whenever slot 3 is still empty before this write.
        // The general save event is logged every time.
        if (m_SavedPowers[3, 0] == EPower.NONE)
            AnalyticsManager.ProgressionAnalytics.LogFirstSaveComboEvent();
        AnalyticsManager.ProgressionAnalytics.LogSaveComboEvent(m_LastScanned);

        // The local copy is updated and then persisted through SetComboPowerSaved. Only this
        // slot's panel is redrawn, by passing one-element arrays whose index 0 stands for the
        // slot.
        m_SavedPowers[aSlotId, 0] = m_LastScanned[0];
        m_SavedPowers[aSlotId, 1] = m_LastScanned[1];
        m_SavedPowers[aSlotId, 2] = m_LastScanned[2];
        MonoSingleton<InventoryManager>.Instance.SetComboPowerSaved(aSlotId, m_LastScanned);

        MechMissionComboUI.SetupPowersUI(new MechMissionComboUI.ComboPanel[] { m_ComboPowerPanels[aSlotId] },
            new EPower[,] { {m_LastScanned[0],m_LastScanned[1],m_LastScanned[2]}});
    }

    private IEnumerator DelayNextStep(int aId)
    {
        // After three seconds there are three outcomes: try mode re-offers the new slot, a
        // ScanOnlyCombo scan raises OnGoToCollectionRequested, and any other scan closes the
        // screen.
        yield return new WaitForSeconds(3.0f);
        if (m_TryRequested)
        {
            m_ComboPowerPanels[aId].m_Animator.SetTrigger("TryIt");
        }
        else if (MonoSingleton<ProgressionManager>.Instance.LastScanType == EScanType.ScanOnlyCombo)
        {
            if (OnGoToCollectionRequested != null)
                OnGoToCollectionRequested();
        }
        else
        {
            Close();
        }
    }

    private IEnumerator DelayClose()
    {
        yield return new WaitForSeconds(3.0f);
        Close();
    }

    /// <summary>
    /// ResultScreenManager is notified only if it already exists. The camera is restarted on every
    /// close.
    /// </summary>
    private void Close()
    {
        HideScreen();
        if (ResultScreenManager.IsInstantiated)
            ResultScreenManager.Instance.OnSaveComboPowerDone();
        Vuforia.CameraDevice.Instance.Start();
    }

    private void HideScreen()
    {
        // Shared by Close and by the scan-return path. That path hides the screen and fires
        // OnComboSavedClosed but skips the result notification and the camera restart.
        ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.MechMissionComboSaved].m_Screen);
        MonoSingleton<InputManager>.Instance.UnregisterBackButton(Close);
        if (OnComboSavedClosed != null)
            OnComboSavedClosed();
    }

    public void OnReturnToScanScreenClicked()
    {
        // Without camera permission an info popup is shown, but the screen still hides and
        // ScanClicked still fires.
        if(!MonoSingleton<ApplicationManager>.Instance.IsCameraAllowed)
            MonoSingleton<PopupManagerGame>.Instance.ShowInfoPopup("Error/ReactivateCamera/Title", "Error/ReactivateCamera/Desc", null);
        HideScreen();
        if (ScanClicked != null)
            ScanClicked();
    }

    #endregion

}
