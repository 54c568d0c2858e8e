/*
 * Data-only asset adding this power's tuning to PowerData: speeds, range, a charge wait,
 * flat-plus-percent damage, and FX references held as RData.
 */
using BelmeZa;

/// <summary>
/// Tuning of the Beam Jump power.
/// </summary>
public class BeamJumpData : PowerData
{
    public float m_PowerSpeed;
    public float m_TrailSpeed;
    public float m_WaitingTimeBeforePowerIsCharged;
    public RData m_FXTakeOff;
    public float m_PowerRange;
    public RData m_FXTrail;
    public int m_FlatBaseDamage;
    public float m_AttackPowerPercent;
    public RData m_FXExplode;
    public RData m_FXActivate;
}
