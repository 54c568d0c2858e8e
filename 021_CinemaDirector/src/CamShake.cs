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

    public CamShake(float aDuration, float aIntensity, float aDamping)
    {
        m_Duration = aDuration;
        m_Intensity = aIntensity;
        m_Damping = aDamping;
    }

    public void Reset()
    {
        m_CurTimeLeft = m_Duration;
        m_CurIntensity = m_Intensity;
    }
}
