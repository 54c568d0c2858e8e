/// <summary>
/// A camera shake: lasts m_Duration, starts at m_Intensity and is multiplied by m_Damping each step.
/// </summary>
[System.Serializable]
public class CamShake
{
    public float m_Duration;
    public float m_Intensity;
    public float m_Damping;

    [System.NonSerialized] public float m_CurTimeLeft;
    [System.NonSerialized] public float m_CurIntensity;

    public CamShake(float duration, float intensity, float decreaseFactor)
    {
        m_Duration = duration;
        m_Intensity = intensity;
        m_Damping = decreaseFactor;
    }

    public void Reset()
    {
        m_CurTimeLeft = m_Duration;
        m_CurIntensity = m_Intensity;
    }
}
