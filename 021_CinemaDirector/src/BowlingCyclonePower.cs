/*
 * Spawns the bowling cyclone when the power is unleashed and cleans it up when the power ends. The
 * caster's cast completion calls UnleashPower. It places a pooled tornado effect at the caster
 * with an appear sound and a looping 3D sound attached to the effect. The tornado component gets
 * the caster's facing, the data and a lifetime shortened by the particle fade wait. When the power
 * is done, the loop sound stops and the tornado is told the power is done. The tornado effect goes
 * back to the pool only on cancel.
 */
using UnityEngine;
using BelmeZa;

public class BowlingCyclonePower : Power
{
	const string m_TornadoAppearSFX = "BowlingAppear_SFX";
	const string m_TornadoLoopSFX = "BowlingLoop_SFX";

	BowlingCycloneData mData;
	PlayingFX mTornadoFX;
	BowlingCycloneTornado mTornado;
	AudioObject mTornadoLoopSFX;

	public override void Cast()
	{
		// UnleashPower runs later through the caster's callback and relies on mData being set
		// here.
		mData = mPowerData.SpecificData as BowlingCycloneData;
		
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
		SpawnTornado();
		PlayPowerFX(mData.m_CastingFX, mCaster.Position, Vector3.zero, GetDuration());
		
	}
	
	private void SpawnTornado()
	{
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TornadoAppearSFX, 1, 0);
		
		float tornadoDuration = GetDuration();
		// The effect lives for the whole duration, and the last argument is that duration minus
		// the fade wait. For example, 10 and 2 give 8.
		mTornadoFX = MonoSingleton<FXManager>.Instance.PlayFX(mData.m_TornadoFX, mCaster.Position, Vector3.zero, tornadoDuration, "Power", tornadoDuration - mData.m_WaitingTimeFadeParticules);
		
		mTornado = mTornadoFX.GetComponent<BowlingCycloneTornado>();
		// The tornado gets the shortened time, not the full effect duration.
		mTornado.Init(mCaster.transform.forward, mCaster, mData, tornadoDuration - mData.m_WaitingTimeFadeParticules, mPowerData);
		mTornadoLoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TornadoLoopSFX, mTornadoFX.transform, 1, 0);

		if(mTornadoLoopSFX)
		{
			// Clearing the reference when the loop finishes keeps ManagePowerDone from stopping an
			// audio object that has already completed.
			mTornadoLoopSFX.SetPlayingCompleteCallback( (aAudioObject) => { mTornadoLoopSFX = null; } );
		}
		
	}
	
	public void StopFX(bool aIsPowerCanceled)
	{
		if(mTornadoFX != null)
		{
			mTornadoFX.AddToPool();
		}
	}
	
	
	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		if(mTornadoLoopSFX != null)
		{
			// The argument is 0 when canceled and 1 on a normal end.
			mTornadoLoopSFX.Stop(a_IsPowerCanceled ? 0 : 1);
		}

		if(mTornado != null)
		{
			mTornado.PowerDone(a_IsPowerCanceled);
			// Nulling the field means a second call does not repeat PowerDone on the tornado.
			mTornado = null;
		}

		// On a normal end the tornado effect is left to expire on its own duration.
		if(a_IsPowerCanceled)
		{
			StopFX(a_IsPowerCanceled);
		}		
		
	}
}
