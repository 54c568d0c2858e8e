/*
 * Turns the outcome's data into an explosion status effect placed on the caster. InitialisePhase
 * caches the typed data. ActivateEffects builds a critical hit description and the effect
 * settings, then attaches the effect. ManagePhaseDone ends the effect whether the phase was
 * canceled or not.
 */
using BelmeZa;
using UnityEngine;

public class ExplosionOutcome : ComboPowerOutcome
{
	private const string EXPLODE_SFX = "ExplosionOutCome_Explode_SFX";
	private const string LOOP_SFX = "ExplosionOutcome_Loop_SFX";
	private const float FX_TIME = 2f;

	private ExplosionOutcomeData m_TypedData;

	private ExplosionEffect m_Effect;

	public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);
		m_TypedData = aPhaseData as ExplosionOutcomeData;
	}

	public override void ActivateEffects()
	{
		// Damage combines the flat value with the attack-power share, tagged with the power's
		// element and colour; IsCrit is forced on.
		HitData hitData = new HitData(m_TypedData.m_FlatDamage, m_Caster, m_PowerData.m_PowerElement);
		hitData.AttackPowerPercent = m_TypedData.m_AttackPowerPercent;
		hitData.PowerColor = m_PowerData.PowerColor;
		hitData.IsCrit = true;
		ExplosionEffectData aData = new ExplosionEffectData
		{
			m_Duration = m_TypedData.m_Duration,
			m_StatusEffectFX = m_TypedData.m_ExplosionFX,
			m_AuraFX = m_TypedData.m_AuraFX,
			m_GlowFX = m_TypedData.m_RadiateFX,
			m_PoolName = "Power",
			m_ExplosionDelay = m_TypedData.m_ExplosionDelay,
			m_ExplosionRange = m_TypedData.m_ExplosionRange,
			m_LoopSFX = LOOP_SFX,
			m_ExplodeSFX = EXPLODE_SFX,
			m_HitData = hitData,
			m_StatusClass = typeof(ExplosionEffect),
			m_PowerColor = m_PowerData.PowerColor,
			m_PowerElement = m_PowerData.m_PowerElement
		};
		// The effect sits on the caster itself; if AddStatusEffect returns null, nothing is
		// initialised and m_Effect stays null, which ManagePhaseDone checks for.
		m_Effect = m_Caster.AddStatusEffect<ExplosionEffect>(EPowerColor.NONE, true);
		if (m_Effect != null)
		{
			m_Effect.Init(aData);
		}
	}

	public override void ManagePhaseDone(bool aIsPhaseCanceled)
	{
		if (m_Effect != null)
		{
			m_Effect.EndEffect();
		}
	}
}
