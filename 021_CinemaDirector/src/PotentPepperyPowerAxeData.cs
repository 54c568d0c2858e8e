/*
 * Tunable settings of the pepper power: FX references, plus defaults of six peppers thrown ten
 * units in 0.75 seconds, with flat damage, attack percent and burn duration.
 */
using BelmeZa;

public class PotentPepperyPowerAxeData : PowerData
{
    public RData m_CastFx;
    public RData m_PepperFx;
    public RData m_SmokeBigFx;
    public RData m_SmokeSmallFx;

	public int m_NumberOfPeppers     = 6;
    public float m_DistanceOfThrow   = 10.0f;
    public int m_FlatBaseDamage      = 50;
    public float m_PowerAttackPercent= 0.75f;
    public float m_TimeToTarget      = 0.75f;
    public float m_BurnDuration      = 20.0f;

	public PotentPepperyPowerAxeData ()
	{
	}
}
