/*
 * Casts the snake den. It plays the activation and ground-strike FX at the caster, casts a ray
 * down onto the ground layer to set the spawn height, and hands both positions to the
 * OuroborosPuddle on the activation FX, which owns the damage zone. A positional loop sound runs
 * for the power's duration and is faded out when the power ends.
 */
using BelmeZa;
using UnityEngine;

public class SnakeDenPower : Power
{
    SnakeDenData m_TypedPowerData;

    PlayingFX m_ActivateFX;
	PlayingFX m_GroundStrikeFX;

	AudioObject m_LoopSFX;

    //-----------------------------------------------------------------------------
    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as SnakeDenData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }
    //-----------------------------------------------------------------------------
    public override void UnleashPower()
    {
        base.UnleashPower();

        BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound("Power_SnakeDen", 1f, 0.0f, 0.0f);

        // Both FX get GetDuration() plus the particle fade wait as one timing value and
        // GetDuration() as another, so they follow the power's timing.
        m_ActivateFX = PlayPowerFX(m_TypedPowerData.m_FX_Activate, mCaster.gameObject.transform.position, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
		m_GroundStrikeFX = PlayPowerFX(m_TypedPowerData.m_Generic_GroundStrike_FX, mCaster.gameObject.transform.position, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration());

		FXStartColor fxStartColor = m_GroundStrikeFX.GetComponent<FXStartColor>();
	    if(fxStartColor != null) {
		    fxStartColor.SetColor(m_TypedPowerData.m_Generic_GroundStrike_Color);
	    }

		Vector3 spawnFrom = mCaster.transform.position;
        Vector3 spawnPosition = m_ActivateFX.transform.position;

        // The ray starts 1 unit above the FX position and points down, so ground slightly above
        // the FX is still found within m_RaycastDistance (default 2).
        Ray tmpRay = new Ray(spawnPosition + Vector3.up, -Vector3.up);
        RaycastHit hitInfo;
        Physics.Raycast(tmpRay, out hitInfo, m_TypedPowerData.m_RaycastDistance, (int)LayerMaskConstants.GROUND);
        // Both points sit 0.1 above the hit point; a hit at y 3.0 puts spawn and source at y 3.1.
        spawnPosition.y = hitInfo.point.y + 0.1f;
        spawnFrom.y = hitInfo.point.y + 0.1f;

        // The activation FX prefab carries the OuroborosPuddle. spawnFrom is the caster position
        // and spawnPosition the FX position, both at ground height.
        m_ActivateFX.GetComponent<OuroborosPuddle>().Spawn(spawnPosition, spawnFrom, mCaster);

		m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSound("Power_SnakeDen_TrapThink", spawnPosition, GetDuration(), 500f);
		if(m_LoopSFX != null) {
			// This clears the reference when the sound finishes on its own, so ManagePowerDone
			// skips a finished sound.
			m_LoopSFX.SetPlayingCompleteCallback((fx) => { m_LoopSFX = null; });
		}
    }

	protected override void ManagePowerDone(bool aIsPowerCanceled) {
		if(m_LoopSFX != null && m_LoopSFX.IsPlaying()) {
			MonoSingleton<GameAudioManager>.Instance.FadeSound(m_LoopSFX, 0.0f);
		}
		// The reference is cleared whether or not the sound was playing, so a later end does not
		// touch the same AudioObject.
		m_LoopSFX = null;
	}
}
