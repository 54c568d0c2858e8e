/*
 * Pairs a wall FX with a countdown that ProtectionBehavior lowers each frame. IsDelayEnd turns
 * true once the delay reaches zero or below, which includes a delay that starts at zero.
 */
using UnityEngine;
public class ProtectionBehaviorWall
{
    private PlayingFX m_BaseFx;
    private float m_Delay;

    public ProtectionBehaviorWall(PlayingFX a_BaseFx, float a_Delay)
    {
        m_BaseFx = a_BaseFx;
        m_Delay = a_Delay;
    }

    public PlayingFX BaseFx { get { return m_BaseFx; } }

    public void Countdown(float a_DeltaTime)
    {
        m_Delay -= a_DeltaTime;
    }

    public bool IsDelayEnd
    {
        get { return m_Delay <= 0; }
    }
}
