/*
 * Spawns the tornado FX ahead of the caster, attaches a 3D sound to it and passes the caster's
 * facing and data to the FireTornado inside it. At power end the tornado learns whether it was
 * canceled. The sound is stopped only on cancel, since it otherwise runs for GetDuration.
 */
using UnityEngine;
using BelmeZa;

public class FireTornadoPower : Power
{
	private FireTornadoData m_TypedPowerData;
	private PlayingFX m_TornadoFX;
	private FireTornado m_FireTornado;
	private AudioObject m_TornadoSound;

	public override void Cast()
	{
		m_TypedPowerData = mPowerData.SpecificData as FireTornadoData;

		mCaster.CastPower(mPowerData.PowerID, UnleashPower, null);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
	
		// The spawn point is m_SpawnDistance units along this power's forward axis.
		m_TornadoFX = PlayPowerFX(m_TypedPowerData.m_TornadoFX,
		                          transform.position + transform.forward * m_TypedPowerData.m_SpawnDistance, Vector3.forward, GetDuration() + mPowerData.SpecificData.m_WaitingTimeFadeParticules, GetDuration());

		
		m_TornadoSound = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("Power_FireTornado", m_TornadoFX.transform, 1f, GetDuration());
		if (m_TornadoSound != null)
		{
			// Clearing the reference on completion keeps ManagePowerDone from stopping a finished
			// sound.
			m_TornadoSound.SetPlayingCompleteCallback(OnSoundDone);
		}

		m_FireTornado = m_TornadoFX.GetComponentInChildren<FireTornado>();
		m_FireTornado.Init(mCaster.transform.forward, mCaster, m_TypedPowerData);
	}

	private void OnSoundDone(IAudioObject aAudioObject)
	{
		m_TornadoSound = null;
	}

	protected override void ManagePowerDone(bool aIsPowerCanceled)
	{
		// Unity's object test, so a destroyed tornado is skipped as well.
		if(m_FireTornado)
		{
			m_FireTornado.PowerDone(aIsPowerCanceled);
		}

		if(aIsPowerCanceled && m_TornadoFX != null && m_TornadoSound != null)
		{
			m_TornadoSound.Stop();
		}
	}
}
