/*
 * Fills the battle banner's localized labels and shows the screen in four variants: a numbered
 * battle start, an arena round start, an arena round result and a final arena result. Each Play
 * method activates the game object and then sets the labels. AnimationEnd hides it again, first
 * advancing two onboarding steps by requesting the matching tutorial popup. OnVictorAnimation
 * forwards to the RoundResultAnimation delegate when one is assigned, and does nothing when it is
 * null.
 */
using System;
using BestHTTP;
using BelmeZa;
using TMPro;
using UnityEngine;

public class BattleIntro : UIScreen
{
    public TextMeshProUGUI m_BattleText;
    public TextMeshProUGUI m_FightText;
    public Animator m_Animator;

    public System.Action RoundResultAnimation;

    public TextMeshProUGUI m_TimesUpText;

    private const string MERLOK_WINS = "MerlokVsMonstrox/InGame/Text04";
    private const string MONSTROX_WINS = "MerlokVsMonstrox/InGame/Text05";

    public void Play()
    {
        gameObject.SetActive(true);
        // Combat zones with infinite enemy spawns get no battle number, so the battle label is
        // blanked.
        if (MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_InfiniteSpawnEnemy)
        {
            m_BattleText.text = string.Empty;
        }
        else
        {
            // The fight count starts at zero, so the shown number is one higher: after 2 finished
            // fights the term's {0} placeholder becomes 3.
            m_BattleText.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("BattleStart/BATTLE"),
                                              MonoSingleton<EnemySpawnManager>.Instance.FightDoneCount + 1);
        }
        m_FightText.text = I2.Loc.LocalizationManager.GetTermTranslation("BattleStart/FIGHT");
    }

    public void PlayFightInArena(int aCurrentRound)
    {
        gameObject.SetActive(true);
        m_TimesUpText.text = string.Empty;
        // The round number is appended to the term prefix, so round 2 reads the term ending in
        // Text02.
        m_BattleText.text = I2.Loc.LocalizationManager.GetTermTranslation("MerlokVsMonstrox/InGame/Text0" + aCurrentRound);
        m_FightText.text = I2.Loc.LocalizationManager.GetTermTranslation("BattleStart/FIGHT");
    }


    public void PlayArenaRoundEndingText(bool aMerlokWon, int aCurrentRound, bool aTimesUp)
    {
        gameObject.SetActive(true);
        // When the round did not end on time, the times-up label is cleared so text set by an
        // earlier round does not remain.
        m_TimesUpText.text = aTimesUp ? I2.Loc.LocalizationManager.GetTermTranslation("MerlokVsMonstrox/InGame/Text06") : string.Empty;
        m_BattleText.text = I2.Loc.LocalizationManager.GetTermTranslation("MerlokVsMonstrox/InGame/Text0" + aCurrentRound);
        if (aMerlokWon)
        {
            m_FightText.text = I2.Loc.LocalizationManager.GetTermTranslation(MERLOK_WINS);
        }
        else
        {
            m_FightText.text = I2.Loc.LocalizationManager.GetTermTranslation(MONSTROX_WINS);
        }

    }

    public void PlayArenaBattleEndingText(bool aMerlokWon)
    {
        gameObject.SetActive(true);
        // The final result shows no round label, only the winner text.
        m_BattleText.text = string.Empty;

        if (aMerlokWon)
        {
            m_FightText.text = I2.Loc.LocalizationManager.GetTermTranslation(MERLOK_WINS);
        }
        else
        {
            m_FightText.text = I2.Loc.LocalizationManager.GetTermTranslation(MONSTROX_WINS);
        }
    }

    public void AnimationEnd()
    {
        // The two onboarding branches differ in order: the charge attack step shows its popup
        // before completing the step, while the dash step completes the step before showing its
        // popup.
        if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.ExplainChargeAttack)
        {
            MonoSingleton<PopupManagerGame>.Instance.ShowChargeAttackTutorialPopup(null,
                                                                                   TutorialPowerChargePopup.
                                                                                       ETutorialAttackType.KnightCharge);
            MonoSingleton<OnboardingManager>.Instance.CompleteCurrentStep();
        }
        else if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.ExplainDash)
        {
            MonoSingleton<OnboardingManager>.Instance.CompleteCurrentStep();
            MonoSingleton<PopupManagerGame>.Instance.ShowChargeAttackTutorialPopup(null,
                                                                                   TutorialPowerChargePopup.
                                                                                       ETutorialAttackType.Dash);
        }
        // The screen is hidden in every case, after any tutorial popup has been requested.
        gameObject.SetActive(false);
    }


    public void OnVictorAnimation()
    {
        if (RoundResultAnimation != null)
        {
            RoundResultAnimation();
        }
    }
}
