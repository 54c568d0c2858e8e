/*
 * Casts the globe of light. UnleashPower starts the looping sound and spawns the activation FX,
 * then initializes that FX's GlobeObject with the data and the caster. ManagePowerDone stops the
 * loop and clears the globe's beams and effects.
 */
using UnityEngine;
using BelmeZa;

public class GlobeOfLightPower : Power
{
	GlobeOfLightData mTypedPowerData;
	PlayingFX m_Activate;
	AudioObject m_LoopSFX;

	public GlobeOfLightPower()
	{}
	
	public override void Cast()
	{		
		mTypedPowerData = mPowerData.SpecificData as GlobeOfLightData;
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}
		
	public override void UnleashPower()
	{
		base.UnleashPower();
		
		m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(mTypedPowerData.m_LoopSFX);
		// The FX lasts the power duration plus the fade wait. The next line requires the FX to
		// carry a GlobeObject.
		m_Activate = PlayPowerFX(mTypedPowerData.m_ActivateFX, mCaster.transform.position, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
		m_Activate.GetComponent<GlobeObject>().Init(mTypedPowerData, mCaster);
	}

	protected override void ManagePowerDone(bool aIsPowerCanceled)
	{
		if(m_LoopSFX != null) {
			m_LoopSFX.Stop();
		}
		if(m_Activate != null) {
			m_Activate.GetComponent<GlobeObject>().ClearAll();
		}
	}
}
