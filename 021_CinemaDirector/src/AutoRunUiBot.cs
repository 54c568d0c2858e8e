using UnityEngine;
using BelmeZa;

/// <summary>
/// Handles the behaviour of the AI that interacts with the UI.
/// </summary>
public class AutoRunUiBot : MonoBehaviour
{
    /// <summary>
    /// How often should the AI dialogs be advanced.
    /// </summary>
    private float m_DialogClickFrequency = 0.25f;

    /// <summary>
    /// Reference to the autorun combat AI.
    /// </summary>
    public AutoRunCombatBot m_AutoRunBot;

    /// <summary>
    /// How often should the AI button be clicked.
    /// </summary>
    private float m_ButtonClickFrequency = 1f;

    /// <summary>
    /// The time since the last dialog click. 
    /// </summary>
    private float m_DialogClickTime;

    /// <summary>
    /// The time since the last button click. 
    /// </summary>
    private float m_ButtonClickTime;

    /// <summary>
    /// The data for the clicked challenge cube.
    /// </summary>
    private MissionData m_CombatCubeData;

    /// <summary>
    /// Determines if the AI can click on the dialog.
    /// </summary>
    /// <returns><c>true</c>, if it can click, <c>false</c> otherwise.</returns>
    private bool OnDialogClick()
    {
        m_DialogClickTime += Time.deltaTime;
        if (m_DialogClickTime > m_DialogClickFrequency)
        {
            m_DialogClickTime = 0f;
            return true;    
        }

        return false;
    }

    /// <summary>
    /// Determines if the AI can click on the button.
    /// </summary>
    /// <returns><c>true</c>, if it can click, <c>false</c> otherwise.</returns>
    private bool OnButtonClick()
    {
        m_ButtonClickTime += Time.deltaTime;
        if (m_ButtonClickTime > m_ButtonClickFrequency)
        {
            m_ButtonClickTime = 0f;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Every update verify if any screen is open and its behaviour.
    /// </summary>
    private void Update()
    {
        // No UI action is taken while the loading screen is open.
        if (ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.Loading).m_Screen) != null)
        {
            return;
        }

        DialogPopup dialogPopup = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.Dialog).m_Screen) as DialogPopup;
        if (dialogPopup != null)
        {
            // Dialogs are skipped every 0.25 s; the later screens share a separate 1 s timer.
            if (dialogPopup.isActiveAndEnabled && OnDialogClick())
            {
                dialogPopup.SkipDialog();
            }
        }

        ResultScreenExperience resultScreenExperience = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.ResultScreenExperience).m_Screen) as ResultScreenExperience;
        if (resultScreenExperience != null)
        {
            if (resultScreenExperience.isActiveAndEnabled && OnButtonClick())
            {
                resultScreenExperience.OnContinueToNextRewardScreen();
                // Returning after a result click keeps other screens from being handled in the
                // same frame.
                m_AutoRunBot.ResetMissionBehaviour();
                return;
            }
        }

        ResultScreenBlueprint resultScreenBlueprint = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.ResultScreenBlueprint).m_Screen) as ResultScreenBlueprint;
        if (resultScreenBlueprint != null)
        {
            if (resultScreenBlueprint.isActiveAndEnabled && OnButtonClick()) 
            {
                resultScreenBlueprint.OnWorldMapButtonClick();
                m_AutoRunBot.ResetMissionBehaviour();
                return;
            }
        }
        
        KnightSelectorScreen knightSelection = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.KnightSelectorScreen).m_Screen) as KnightSelectorScreen;
        if (knightSelection != null)
        {
            if (knightSelection.isActiveAndEnabled && OnButtonClick())
            {
                // Picks the first two knight slots; fewer than two slots throws here.
                knightSelection.KnightSlot[0].OnKnightClicked();
                knightSelection.KnightSlot[1].OnKnightClicked();
                knightSelection.OnFightClicked();
                return;
            }
        }

        ShieldScannerUI shieldScan = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.ShieldScanUI).m_Screen) as ShieldScannerUI;
        if (shieldScan != null)
        {
            // The shield scan screen is closed at once, with no timer and no active check.
            shieldScan.OnBackClicked();
        }

        TutorialArrowScreen tutorialArrow = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.TutorialArrow).m_Screen) as TutorialArrowScreen;
        if (tutorialArrow != null)
        {
            if (tutorialArrow.isActiveAndEnabled)
            {
                if (tutorialArrow.m_ButtonTarget != null)
                {
                    if (ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.Loading).m_Screen) == null)
                    {
                        tutorialArrow.m_ButtonTarget.onClick.Invoke();
                      
                    }
                }
                
                if (tutorialArrow.m_CombatCube != null)
                {
                    CombatCube cube = tutorialArrow.m_CombatCube;
                    // Moves the world-map marker onto the cube the tutorial points at, and
                    // remembers the cube's mission.
                    MonoSingleton<WorldMapManager>.Instance.m_Fortrex.transform.position = cube.transform.position;
                    m_CombatCubeData = cube.FightData;
                }
            }
        }
        
        if (m_CombatCubeData == null)
        {
            return;
        }

        MissionConfirm missionConfirm = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.MissionConfirm).m_Screen) as MissionConfirm;
        if (missionConfirm != null)
        {
            // Clears the stored mission once the confirm screen shows that same mission.
            if (missionConfirm.isActiveAndEnabled && missionConfirm.GetMissionData() == m_CombatCubeData)
            {
                m_CombatCubeData = null;
            }
        }
    }
}
