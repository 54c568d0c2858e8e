/*
 * Spawns an aura and two SwordTornadoSword effects beside the caster and hands each sword the
 * typed data plus a start angle half a turn apart. When the power ends, it fades out the spinning
 * sound and tells both swords to stop their coroutines.
 */
using BelmeZa;
using UnityEngine;

[System.Serializable]
public class SwordTornadoData : PowerData
{
	public RData			ImpactFX;
	public int				m_FlatBaseDamage = 10;
	public float			AttackPowerPercent = 10;
	public float			KnockbackForce = 15;
	public float			MaxRotationAroundPlayerSpeed = 420f;
	public float			MaxRotationAroundSelfSpeed = 775f;
	public float			RotationsAcceleration = 200f;
	public float			HitRate = 0.5f;
}

public class SwordTornadoPower : Power
{
	private PlayingFX			mAura;
	private PlayingFX			mLeftSwordFX;
	private PlayingFX			mRightSwordFX;
	private SwordTornadoSword	mLeftSword;
	private SwordTornadoSword	mRightSword;

	private SwordTornadoData	mTypedPowerData;

	#region Public methods
	public override void Cast()
	{
		mTypedPowerData = mPowerData.SpecificData as SwordTornadoData;
		mCaster.CastPower(mPowerData.PowerID, () => UnleashPower());
	}

	public override void UnleashPower()
	{
		base.UnleashPower();

		MonoSingleton<AudioManager>.Instance.PlaySound("Power_SwordTornado");
		MonoSingleton<AudioManager>.Instance.PlaySound("SwordTornado_SpinningBlades_SFX", transform);

		// The aura is parented to this object so it follows it. It lives for the duration plus the
		// particle fade wait.
		mAura = PlayPowerFX(EFX.SWORD_TORNADO_ACTIVATE, transform.position, Vector3.forward, GetDuration() + mPowerData.SpecificData.m_WaitingTimeFadeParticules, GetDuration());
		mAura.transform.parent = transform;

		// Spawn points lie 5 units to each side. SwordTornadoSword.SpinGlobal moves each sword
		// onto its orbit from the first frame, overwriting these positions.
		Vector3 rightPosition = transform.position + transform.right * 5;
		Vector3 leftPosition = transform.position - transform.right * 5;

		// The sword stored as left is spawned at rightPosition, and the sword stored as right at
		// leftPosition.
		mLeftSwordFX = PlayPowerFX(EFX.SWORD_TORNADO_SWORD, rightPosition, transform.forward, GetDuration() + mPowerData.SpecificData.m_WaitingTimeFadeParticules, GetDuration());
		mLeftSword = mLeftSwordFX.GetComponent<SwordTornadoSword>();
		mLeftSword.Init(mCaster, mTypedPowerData, 0);
		
		mRightSwordFX = PlayPowerFX(EFX.SWORD_TORNADO_SWORD, leftPosition, transform.forward, GetDuration() + mPowerData.SpecificData.m_WaitingTimeFadeParticules, GetDuration());
		mRightSword = mRightSwordFX.GetComponent<SwordTornadoSword>();
		// Pi radians places this sword on the opposite side of the orbit from the one started at
		// 0.
		mRightSword.Init(mCaster, mTypedPowerData, Mathf.PI);
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		// Fades the loop out over 2 seconds, whether or not the power was canceled.
		MonoSingleton<AudioManager>.Instance.StopSound("SwordTornado_SpinningBlades_SFX", 2f);

		// The null checks cover a power that ends before UnleashPower has created the swords.
		if (mLeftSword != null)
		{
			mLeftSword.ManageDone(a_IsPowerCanceled);
		}
		if (mRightSword != null)
		{
			mRightSword.ManageDone(a_IsPowerCanceled);
		}
	}

	#endregion
}
