/*
 * Shows the defeat screen after a lost combat: it plays a defeat sound, shows one tip picked at
 * random, and offers a return to the world map or a restart. Both buttons save the game first.
 * Only the save callback decides whether the tutorial handles the outcome or combat is ended or
 * prepared again. The back-button handler added in InitInfos is removed in OnDestroy.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

using BelmeZa;


public class CombatResultScreenLose : UIScreen 
{
    public TextMeshProUGUI m_TipText;
    /// <summary>
    /// Must hold at least one entry, because InitInfos indexes it with a random value from 0 to
    /// Count.
    /// </summary>
    public List<LocalizationID> m_DefeatTipsLocID = new List<LocalizationID>();

    /// <summary>
    /// Set in InitInfos and used again on restart to prepare the same mission.
    /// </summary>
    private MissionData mMissionData;
    
    void Start ()
    {
        MonoSingleton<UnityScreenManagerGame>.Instance.HideTransition();
        MonoSingleton<GameAudioManager>.Instance.Play2DSound("Defeat", 1.0f);
    }

    public void OnBackClicked()
    {
        MonoSingleton<PopupManagerGame>.Instance.ShowForbiddenBackButton();
    }

    public override void InitInfos(object a_Infos)
    {
        // a_Infos is expected to be an object array with the mission at index 0; the as cast
        // yields null if that element is not a MissionData.
        object[] datas = (object[])a_Infos;
        mMissionData = datas[0] as MissionData;
        // While this screen is up, the device back button only shows the forbidden-back popup.
        MonoSingleton<InputManager>.Instance.OnBackButtonPressed += this.OnBackClicked;
        
        // The int overload of Random.Range excludes its maximum, so with 3 tips the index is 0, 1
        // or 2.
        m_TipText.text = m_DefeatTipsLocID[Random.Range(0, m_DefeatTipsLocID.Count)].Text;
    }

    public void OnOnWorldMapButtonClick()
    {
        MonoSingleton<SaveManager>.Instance.SaveGameData(OnSaveGameCompletedForContinue);
    }

    public void OnSaveGameCompletedForContinue()
    {
        TutorialManager tutoManager = MonoSingleton<TutorialManager>.Instance;

        // The tutorial takes over only when a tutorial is active and its mission is the one
        // CombatManager is running.
        if (tutoManager.IsTutorialActive && tutoManager.GetCurrentTutorialMission() == MonoSingleton<CombatManager>.Instance.MissionData )
        {
            tutoManager.CancelBattleTutorialStep();
        }
        else
        {
            MonoSingleton<CombatTransitionManager>.Instance.EndCombat(EScene.WorldMap, true);
            MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
        }
    }

    public void OnRestartClick()
    {
        MonoSingleton<SaveManager>.Instance.SaveGameData(OnSaveGameCompletedForRestart);
    }

    private void OnSaveGameCompletedForRestart()
    {
        TutorialManager tutoManager = MonoSingleton<TutorialManager>.Instance;

        if (tutoManager.IsTutorialActive && tutoManager.GetCurrentTutorialMission() == MonoSingleton<CombatManager>.Instance.MissionData )
        {
            tutoManager.RestartBattleTutorialStep(mMissionData);
        }
        else
        {
            // The current combat is closed without a transition, then the stored mission is
            // prepared again.
            MonoSingleton<CombatTransitionManager>.Instance.EndCombatWithoutTransition();
            MonoSingleton<CombatTransitionManager>.Instance.PrepareCombat(mMissionData);
        }
    }
    
    protected override void OnDestroy()
    {
        MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= this.OnBackClicked;
    }
}
