/*
 * Casts Rock Twister. UnleashPower spawns the tornado FX at the caster, colours it, and
 * initializes its RockTwisterTornado toward the knight's facing, then plays the appear and loop
 * sounds on it. ManagePowerDone stops the loop and tells the tornado that the power is over.
 */
using BelmeZa;
using UnityEngine;

public class RockTwisterPower : Power 
{
	RockTwisterData mData;
	PlayingFX mTwister;
	RockTwisterTornado mTornado;

	const string APPEAR_SFX = "RockAppear_SFX";
	const string LOOP_SFX = "RockLoop_SFX";
	AudioObject mLoopSFX;

	public override void Cast()
	{
		mData = mPowerData.SpecificData as RockTwisterData;
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);

    }

    public override void UnleashPower()
	{
		base.UnleashPower();
		CreateTwister();

		MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(APPEAR_SFX, mTwister.transform, 1f);
		mLoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(LOOP_SFX, mTwister.transform, 1f);
		if (mLoopSFX)
		{
			// Clearing the field when the loop finishes keeps ManagePowerDone from stopping an
			// audio object that has already ended.
			mLoopSFX.SetPlayingCompleteCallback((IAudioObject aAudioObject) => 
				{
					mLoopSFX = null;
				});
		}
    }

	private void CreateTwister()
	{
		float duration = GetDuration();
		mTwister = PlayPowerFX(mData.m_TornadoFX, mCaster.Position, Vector3.zero, duration + mData.m_WaitingTimeFadeParticules, duration);
		mTwister.SetFxColor(mData.m_Colours);
		mTornado = mTwister.GetComponent<RockTwisterTornado>();
		mTornado.Init(mCaster.KnightVisualRef.transform.forward, mCaster, mData, mPowerData);
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		if (mLoopSFX)
		{
			// A cancel passes 0 to Stop, and a normal end passes 1.
			mLoopSFX.Stop(a_IsPowerCanceled? 0:1);
		}

		if (mTornado != null)
		{
			mTornado.PowerDone(a_IsPowerCanceled);
			// Nulling the reference means a second ManagePowerDone call does not reach the tornado
			// again.
			mTornado = null;
		}
	}
}
