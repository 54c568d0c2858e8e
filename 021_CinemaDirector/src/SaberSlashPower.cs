/*
 * Runs the saber weapon power. Cast stores the typed data before the base cast and starts a
 * looping sound. Each hit builds damage from the weapon data and shows a tinted hit effect. New
 * targets are picked at random within attack range, and ending the power stops the loop.
 */
using UnityEngine;
using BelmeZa;

public class SaberSlashPower : AbstractWeaponPower {
	private SaberSlashData mTypedPowerData;
	private AudioObject m_LoopingSfx;

	/*************************
	 *	PUBLIC FUNCTIONS
	 *************************/ 	
	public SaberSlashPower() : base() {}
	
	// Overriden from Power
	public override void Cast() {
		// This must come before base.Cast, since later callbacks read mTypedPowerData.
		mTypedPowerData = mPowerData.SpecificData as SaberSlashData;
		
		base.Cast();
		// The loop sound plays at the power object's position.
		m_LoopingSfx = MonoSingleton<GameAudioManager>.Instance.Play3DSound(mTypedPowerData.m_LoopingSFXLinkage, gameObject.transform.position);
	}
	
	/*************************
	/	WEAPON HIT
	*************************/ 
	// Overriden from AbstractWeaponPower
	protected override void OnWeaponHit(CharacterController aHitTarget)
	{

		HitData hitData = new HitData(m_WeaponData.m_WeaponBaseDamage, mCaster, mPowerData.m_PowerElement);
		hitData.PowerColor = mPowerData.PowerColor;
		hitData.AttackPowerPercent = m_WeaponData.m_WeaponDamageRatio;
		hitData.HitSoundName = mTypedPowerData.m_HitSFXLinkage;

		// The tint only applies when the spawned effect has an FXStartColor component.
		FXStartColor fxColor = PlayPowerFX(mTypedPowerData.m_HitFX, aHitTarget.transform.position, Vector3.forward, mTypedPowerData.m_AttackDuration, -1.0f, false).GetComponent<FXStartColor>();

		if(fxColor != null) {
			fxColor.SetColor(mTypedPowerData.m_HitFXColor);
		}

		
		// The hit is applied after the effect has started.
		aHitTarget.ReceiveHit(hitData);
	}
	
	// Overriden from AbstractWeaponPower
	protected override CharacterController GetNewTarget() {
		return CombatEnemyUtil.GetRandomEnemyInRange(mCaster.transform.position, m_WeaponData.m_AttackRange);
	}

	protected override void ManagePowerDone(bool aIsPowerCanceled) {
		if(m_LoopingSfx != null) {
			m_LoopingSfx.Stop();
		}
	}
}
