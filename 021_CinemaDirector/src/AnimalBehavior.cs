/*
 * Behavior phase of the animal combo power. On initialisation it builds two crit hit payloads and
 * a squish status template from the phase data, then parents a glow FX to the caster's mech spine
 * bone. ActivateEffects spawns the gorilla FX at this object's position and hands those payloads
 * to the AnimalBehaviorGorilla found under it, which does the actual hitting. ManagePhaseDone
 * stops that gorilla if one is still held.
 */
using BelmeZa;
using UnityEngine;

public class AnimalBehavior : ComboPowerBehavior
{
	private AnimalBehaviorData mData;
	private StatusEffectData mSquishEffect;
	private HitData mSmashData;
	private HitData mInitialFallHitData;
	private AnimalBehaviorGorilla mGorilla;

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);

		mData = aPhaseData as AnimalBehaviorData;


		// Repeated smashes use m_FlatDamage and m_AttackPowerPercent. The first landing below uses
		// the m_FlatSmashDMG and m_SmashDMGPercent pair instead.
		mSmashData = new HitData(mData.m_FlatDamage, m_Caster, aPowerData.m_PowerElement)
		{
			AttackPowerPercent = mData.m_AttackPowerPercent,
			IsCrit = true,
			PowerColor = aPowerData.PowerColor
		};

		mInitialFallHitData = new HitData(mData.m_FlatSmashDMG, m_Caster, aPowerData.m_PowerElement)
		{
			AttackPowerPercent = mData.m_SmashDMGPercent,
			IsCrit = true,
			PowerColor = aPowerData.PowerColor
		};
			
		mSquishEffect = new StatusEffectData()
		{
			m_Caster = m_Caster,
			m_Duration = mData.m_SquishDuration,
			m_StatusClass = typeof(SquishedEffect),
			m_PowerColor = aPowerData.PowerColor,
			m_PowerElement = aPowerData.m_PowerElement,
			m_PoolName = "Power"
		};

		AddMechGlowFX();
    }

	private void AddMechGlowFX()
	{
		PlayingFX glowFX = PlayComboFX( mData.m_MechGlowFX, m_Caster.MechVisualReference.SpineBone.position, Vector3.zero, m_Duration);
		glowFX.transform.SetParent(m_Caster.MechVisualReference.SpineBone);
		glowFX.SetFxColor(mData.m_ColorFXList);
	}

    public override void ActivateEffects()
    {
		PlayingFX gorillaFX = PlayComboFX( mData.m_GorrilaFX, transform.position, Vector3.zero, m_Duration, m_Duration - mData.m_GorillaFadeOut);

		mGorilla = gorillaFX.GetComponentInChildren<AnimalBehaviorGorilla>();
		mGorilla.Init(mData, mSmashData, mInitialFallHitData, mSquishEffect);
	}

	public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
		if (mGorilla)
		{
			mGorilla.KillFX();
			mGorilla = null;
		}
    }
}
