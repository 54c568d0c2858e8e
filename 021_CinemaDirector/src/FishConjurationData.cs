/*
 * Holds the tuning data for FishConjuration: sound key, fin-circle lifetime and fadeout, and the
 * fear duration and radius. Defaults of zero make the fear zone empty until they are set.
 */
using BelmeZa;
public class FishConjurationData : ConjurationPhaseData
{
    public string m_ConjurationAppear_SFX = "FishConjurationAppear_SFX";

    public float m_SharkFinsCircleDuration = 0.0f;
    public float m_SharkFinsCircleFadeoutDuration = 0.0f;

    public float m_FearDuration = 0.0f;
    public float m_FearRadius = 0.0f;

    public RData m_SharkFinsCircleFX;
    public RData m_FearIconFX;
}
