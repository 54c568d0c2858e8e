/*
 * Casts the lava dragon through the caster with two callbacks. One fires at jump start and plays
 * the dragon FX; the other unleashes the power. On unleash the power plays the end-cast FX and
 * three sounds, then adds a LavaDragonTrailEffect to the caster. That effect is initialised with
 * lava burn damage and nova damage built from the power's data. On cancel the trail effect is
 * ended early, and the fire loop sound fades over 2 s however the power ends.
 */
using UnityEngine;
using BelmeZa;

public class LavaDragonPower : Power {
	private LavaDragonData mTypedPowerData;
	private LavaDragonTrailEffect m_TrailEffect;

	public override void Cast()
	{
		this.mTypedPowerData = (this.mPowerData.SpecificData as LavaDragonData);

		mCaster.CastPower(mPowerData.PowerID, UnleashPower, OnJumpStartCallback);
	}

	private void OnJumpStartCallback() {
		PlayPowerFX(mTypedPowerData.m_DragonFX, mCaster.transform.position, Vector3.zero, 3f);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
		PlayPowerFX(mTypedPowerData.m_CastEndFX, mCaster.transform.position, Vector3.zero, 3f);
		MonoSingleton<AudioManager>.Instance.PlaySound("LavaDragon_Roar_SFX");
		MonoSingleton<AudioManager>.Instance.PlaySound("Power_FlameDragon");
		MonoSingleton<AudioManager>.Instance.PlaySound("LavaDragon_FireLoop_SFX", mCaster.transform);

		this.m_TrailEffect = mCaster.AddStatusEffect<LavaDragonTrailEffect>(mPowerData.PowerColor);
		if (this.m_TrailEffect != null) {
			// Trail values come from the LAVA_DRAGON entry looked up through PowerUtil, not from
			// mTypedPowerData.
			LavaDragonData typedData = PowerUtil.GetPowerData (EPower.LAVA_DRAGON).SpecificData as LavaDragonData;

			LavaDragonTrailEffectData data = new LavaDragonTrailEffectData ();
			data.m_Duration = GetDuration();
			data.m_StatusClass = typeof(LavaDragonTrailEffect);
			data.m_Caster = mCaster;

			data.m_ColliderRData = typedData.m_ColliderFX;
			data.m_TrailRData = typedData.m_TrailFX;
			data.m_HitLayer = LayerMaskConstants.ENEMY;

			// Damage is the flat base plus a share of attack power. This one HitData object is
			// handed to every burn the trail applies.
			data.m_LavaDamage = new HitData(typedData.m_LavaDotBaseDamage, mCaster, mPowerData.m_PowerElement);
			data.m_LavaDamage.AttackPowerPercent = typedData.m_LavaDamagePowerPercent;
			data.m_LavaDamage.PowerColor = mPowerData.PowerColor;
			data.m_LavaHitFrequency = typedData.m_LavaDamageHitFrequency;

			data.m_NovaRadius = typedData.m_NovaRadius;
			data.m_NovaDamage = new HitData(typedData.m_NovaFlatBaseDamage, mCaster, mPowerData.m_PowerElement);
			data.m_NovaDamage.AttackPowerPercent = typedData.m_NovaDamagePowerPercent;
			data.m_NovaDamage.PowerColor = mPowerData.PowerColor;
			// Data is sent in property panel
			data.m_PowerColor = mPowerData.PowerColor;
			data.m_PowerElement = mPowerData.m_PowerElement;

			this.m_TrailEffect.Init (data);
		}
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		// On a natural end, the trail effect is left in place with m_Duration set to
		// GetDuration().
		if (a_IsPowerCanceled && this.m_TrailEffect != null) {
			this.m_TrailEffect.EndEffect ();
			this.m_TrailEffect = null;
		}
		MonoSingleton<AudioManager>.Instance.StopSound("LavaDragon_FireLoop_SFX", 2f);
	}
}
