using System;
using System.Collections.Generic;

[Serializable]
public class TutorialData
{
    public int m_CurrentOnboardingStep;
    public List<ESingleOnboardingStep> m_CompletedSingleOnboardingStep = new List<ESingleOnboardingStep>();
}
