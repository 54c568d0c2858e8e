/*
 * Casts the vine power. UnleashPower plays the power's sound and its activation FX at the caster,
 * and if that FX carries a VinePuddle, it starts the roots there with this power's data.
 */
using BelmeZa;
using ObreVik;
using UnityEngine;

public class ForceOfNaturePower : Power
{
	#region Override
	
	#region Members

	private ForceOfNatureData m_TypedPowerData;
	private PlayingFX m_ActivateFX = null;

	private VinePuddle m_ForceVinePuddle;

	#endregion

	public override void Cast()
	{
		m_TypedPowerData = mPowerData.SpecificData as ForceOfNatureData;

		mCaster.CastPower(mPowerData.PowerID, UnleashPower, null);

		// The caster is stored in the shared data so VinePuddle can pass it on to the status
		// effects it creates.
		m_TypedPowerData.m_Caster = mCaster;
	}
	
	public override void UnleashPower()
	{
		base.UnleashPower();

		MonoSingleton<AudioManager>.Instance.PlaySound("Power_ForceOfNature", 1, 0, 0);

		m_ActivateFX = PlayPowerFX(m_TypedPowerData.m_FX_Activate, mCaster.gameObject.transform.position, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
		m_ForceVinePuddle = m_ActivateFX.GetComponent<VinePuddle>();

		if(m_ForceVinePuddle != null)
		{
			m_ForceVinePuddle.Spawn(m_ActivateFX.transform.position, m_TypedPowerData);
		}
	}
	
	protected override void ManagePowerDone(bool aIsPowerCanceled)
	{
		// Only a cancel clears the puddle early; otherwise the puddle runs its own timeline.
		if(aIsPowerCanceled && m_ForceVinePuddle != null)
		{
			m_ForceVinePuddle.ResetVineData();
		}
	}

	#endregion
}
