/*
 * Pairs a localized loading tip with the onboarding step that unlocks it.
 */
using UnityEngine;

[System.Serializable]
public class LoadingTipsInfo
{
    public EOnboardingStep
        m_TutorialStepRequired;

    public LocalizationID
        m_Text;
}
