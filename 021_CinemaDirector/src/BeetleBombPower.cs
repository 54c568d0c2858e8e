/*
 * Casts the beetle bomb power: the caster's cast calls UnleashPower, which plays the bomb FX at
 * the caster and starts the BeetleBomb found on it. When the power ends, ManagePowerDone kills the
 * bomb before returning its FX object to the pool.
 */
using UnityEngine;

public class BeetleBombPower : Power
{
	BeetleBombData mTypedPowerData;
	PlayingFX mBeetleBombFX;
	BeetleBomb mBeetleBomb;
	public override void Cast()
	{
		mTypedPowerData = mPowerData.SpecificData as BeetleBombData;

		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();

		mBeetleBombFX = PlayPowerFX(mTypedPowerData.BeetleBombFX, mCaster.transform.position, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration());

		mBeetleBomb = mBeetleBombFX.GetComponent<BeetleBomb>();
		mBeetleBomb.Init(mCaster, mTypedPowerData);
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		if (mBeetleBomb != null)
		{
			mBeetleBomb.OnPowerDeactivated();
			mBeetleBomb = null;
		}

		if (mBeetleBombFX != null)
		{
			mBeetleBombFX.AddToPool();
			mBeetleBombFX = null;
		}
	}
}
