/*
 * Tuning asset for the chicken outcome; ChickenOutcome reads the chick effect, shoot sound and
 * fire rate itself, and passes the whole asset to each chick's Init.
 */
using BelmeZa;

public class ChickenOutcomeData : OutcomePhaseData
{
	public RData m_ChickenFX;
	public RData m_EggBurstFX;
	public RData m_GenHealFX;
	public RData m_ChickenLegFX;
	public string m_ShootSFX = "ChickenOutcomeFire_SFX";
	public string m_HealSFX = "ChickenOutcomeHeal_SFX";
	public string m_ExplodeSFX = "ChickenOutcomeExplode_SFX";
	public float m_HealPercentage = 10;
	public float m_HealAnimDuration = 2;
	public float m_DelayToCollect = 5f;
	public float m_FireRate = 1;
}
