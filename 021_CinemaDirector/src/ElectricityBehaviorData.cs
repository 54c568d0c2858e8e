/*
 * Tuning for the chain lightning: three FX references, the jump count, the delay between jumps,
 * and the fallback strike radius.
 */
using BelmeZa;

public class ElectricityBehaviorData : BehaviorPhaseData
{
    public RData m_CoreFX;
    public RData m_ImpactFX;
    public RData m_LightningFX;

    public int m_NbOfJumps = 10;

    public float m_JumpDelay = 1f;
    public float m_RandomRange = 10f;

    public ElectricityBehaviorData()
        : base()
    {
    }
}
