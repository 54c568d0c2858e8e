/*
 * Combat pause menu. PauseGame saves the current time scale, sets it to 0, registers the back
 * button to UnpauseGame and shows the screen. UnpauseGame restores the saved scale, notifies
 * combat, hides the screen and unregisters the back button. Init syncs the music and SFX sliders
 * and meters with the stored options, gates the back-to-map button on onboarding progress and sets
 * up the challenge section. QuitCombat cancels powers, records a quit result, ends combat toward
 * the world map, then unpauses and hides the screen.
 */
using UnityEngine;
using BelmeZa;

public class PauseScreen : UIScreen
{
    public SliderIgloo MusicSlider;
    public SliderIgloo SFXSlider;
    public ImageIgloo MusicMeter;
    public ImageIgloo SFXMeter;
    public ButtonIgloo BackToMapButton;
    public GameObject m_ChallenteSection;
    public ChallengeReminder m_ChallengeReminderCommonUI;

    /// <summary>
    /// Scale applied on resume; it is captured each time the game is paused.
    /// </summary>
    public float m_LastTimeScale;

    /// <summary>
    /// Scale read during Init; after each unpause the restore value is reset to it.
    /// </summary>
    public float m_OrignalTimeScale;

    void Start()
    {
        Init();
    }

    void OnEnable()
    {
        // On later enables, the settings are refreshed only while a combat level is loaded.
        if (CombatTransitionManager.Instance.IsInCombatLevel)
        {
            Init();
        }
    }

    private void Init()
    {
        m_OrignalTimeScale = m_LastTimeScale = Time.timeScale;
        MusicSlider.value = OptionsManager.Instance.Options.MusicVolume;
        MusicMeter.fillAmount = MusicSlider.value;
        SFXSlider.value = OptionsManager.Instance.Options.SFXVolume;
        SFXMeter.fillAmount = SFXSlider.value;
        QualityDropDown lDropDown = gameObject.GetComponent<QualityDropDown>();
        if (lDropDown != null)
        {
            lDropDown.InitializeDropDown();
        }
        // Leaving battle is locked until onboarding is past the first mission's win.
        BackToMapButton.interactable = OnboardingManager.Instance.CurrentOnboardingStep > EOnboardingStep.WinMission_1_1;
        SetChallengeSection();
    }

    public void SetChallengeSection()
    {
        // Shown only for a specific challenge; NONE and RANDOM_MISSION both hide the section.
        bool lActivateChallengeSection = ChallengeManager.Instance.CurrentChallengeId != EChallenge.NONE
                                            && ChallengeManager.Instance.CurrentChallengeId != EChallenge.RANDOM_MISSION;

        m_ChallenteSection.SetActive(lActivateChallengeSection);

        if(lActivateChallengeSection)
        {
            m_ChallengeReminderCommonUI.Init();
        }
    }

    protected void OnDestroy()
    {
        InputManager.Instance.UnregisterBackButton(UnpauseGame);
        base.OnDestroy();
    }

    public void QuitCombat()
    {
        if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ExplainChargeAttack
            || OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowGoRight)
        {
            OnboardingManager.Instance.HideTutorialArrow();
        }

        PowerActivationManager.Instance.CancelAllPower();

        CombatManager.Instance.m_IsExiting = true;

        ProgressionManager.Instance.ArenaProgression.m_BattleState = ArenaManager.EBattleState.None;
        AnalyticsManager.BattleAnalytics.EndBattle(EBattleResult.Quit, CombatManager.Instance.GetControlledKnight().HP, CombatManager.Instance.MissionData);

        CombatManager.Instance.StopAllCoroutines();

        CombatTransitionManager.Instance.EndCombat(EScene.WorldMap, true, null);

        // Restores the time scale saved at pause; UnpauseGame does nothing unless combat reports
        // the game as paused.
        UnpauseGame();
        ScreenManager.Instance.HideScreen(this);
    }

    public void PauseGame()
    {
        // Skipped while already paused, so a repeated call cannot record the frozen 0 as the scale
        // to restore.
        if (!CombatManager.Instance.IsGamePaused())
        {
            InputManager.Instance.RegisterBackButton(UnpauseGame);
            gameObject.SetActive(true);
            RestoreScreenCamerasInputs();
            m_LastTimeScale = Time.timeScale;
            Time.timeScale = 0.0f;
        }
    }

    public void UnpauseGame()
    {
        if (CombatManager.Instance.IsGamePaused())
        {
            Resume();
            // Resets the restore value to the Init-time scale for the next resume.
            m_LastTimeScale = m_OrignalTimeScale;
            gameObject.SetActive(false);
            InputManager.Instance.UnregisterBackButton(UnpauseGame);
        }
    }

    void Resume()
    {
        Time.timeScale = m_LastTimeScale;
        if (CombatManager.IsInstantiated)
        {
            CombatManager.Instance.OnGameResumed();
        }
    }

    public void OnSoundValueChanged()
    {
        // Writes the slider value to the music options and mirrors it in the meter fill.
        OptionsManager.Instance.UpdateMusicVolume(MusicSlider.value, true);
        MusicMeter.fillAmount = MusicSlider.value;
    }

    public void OnSFXValueChanged()
    {
        OptionsManager.Instance.UpdateSFXVolume(SFXSlider.value, true);
        SFXMeter.fillAmount = SFXSlider.value;
    }
}
