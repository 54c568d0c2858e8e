/*
 * Turns the caster's weapon into a guitar for the power's duration. Unleash plays the appear sound
 * and an FX parented to the caster. PlayGuitarIntro then waits out the intro delay: it lengthens
 * Lance's hit colliders, starts the solo, subscribes to hit events, mounts the guitar and applies
 * a damage buff. ManagePowerDone undoes these steps: it restores Lance's colliders and trail,
 * stops the solo, unsubscribes and shows the real weapon again.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;


public class RockNRollPower : Power {
	private const float AXL_POS_OFFSET = -0.3f;
	private const float AARON_POS_OFFSET = 0.04f;

	private RockNRollData mTypedPowerData;
	
	private PlayingFX m_ActivateFX;
	private PlayingFX m_Guitar;
	private AudioObject m_LoopSFX;
	private KnightVisualReference m_LanceRef;

	private Vector3 m_BaseHitColldierScale;
	private SphereCollider m_CanAttackCollider;
	private MeleeWeaponTrail m_LanceTrail;
	private float m_BaseCanAttackRadius;

	#region Public
	public override void Cast() {
		mTypedPowerData = mPowerData.SpecificData as RockNRollData;
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower() {
		base.UnleashPower();

		MonoSingleton<GameAudioManager>.Instance.Play3DSound(mTypedPowerData.m_GuitarAppearSFX, mCaster.transform.position);
		m_ActivateFX = PlayPowerFX(mTypedPowerData.m_ActivateFX, mCaster.transform.position, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration());

		m_ActivateFX.SetParent(mCaster.transform);

		StartCoroutine(PlayGuitarIntro());
	}
	#endregion

	#region Private
	private IEnumerator PlayGuitarIntro() {
		yield return new WaitForSeconds(mTypedPowerData.m_GuitarIntroDuration);

		if(mCaster.GetKnightType() == EKnightType.Lance) {
			// The original scale and radius are saved before any change so ManagePowerDone can
			// restore them.
			m_LanceRef = mCaster.VisualReference as KnightVisualReference;
			m_CanAttackCollider = m_LanceRef.m_CanAttackCollision.GetComponent<SphereCollider>();
			m_LanceTrail = m_LanceRef.m_WeaponTrail.GetComponent<MeleeWeaponTrail>();
			m_BaseHitColldierScale = m_LanceRef.m_HitEnemiesCollision.transform.localScale;
			m_BaseCanAttackRadius = m_CanAttackCollider.radius;

			// Only Y is replaced, so the hit volume grows in length; the normal and the charge hit
			// colliders both get it.
			Vector3 newScale = new Vector3(m_BaseHitColldierScale.x, mTypedPowerData.m_HitCollisionLength, m_BaseHitColldierScale.z);
			m_LanceRef.m_HitEnemiesCollision.transform.localScale = newScale;
			m_LanceRef.m_ChargeHitEnemiesCollision.transform.localScale = newScale;
			m_CanAttackCollider.radius = mTypedPowerData.m_CanAttackSphereRadius; 
			m_LanceTrail.enabled = false;
		}

		m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(mTypedPowerData.m_GuitarSoloSFX, 1.0f, 0.0f);
		if(m_LoopSFX != null) {
			// Clearing the field when the sound completes keeps ManagePowerDone from stopping an
			// audio object that has already finished.
			m_LoopSFX.SetPlayingCompleteCallback(delegate(IAudioObject aAudioObject) {
				m_LoopSFX = null;
			});
		}

		// The handler is subscribed only after the intro, so hits during the intro get no guitar
		// effects.
		mCaster.OnHitEnemy += OnHitEnemy;
		SwitchWeapon(true);
		ApplyEffect();
	}

	private void SwitchWeapon(bool aToGuitar) {

		if(aToGuitar && mCaster != null) {
			m_Guitar = PlayPowerFX(mTypedPowerData.m_GutarFX, mCaster.GetWeaponBone().position, mCaster.GetWeaponBone().up, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
			m_Guitar.SetParent(mCaster.GetWeaponBone());

			// Per-knight local offsets and rotations fit the guitar to each weapon bone; any other
			// knight uses the bone's own origin and rotation.
			if(mCaster.GetKnightType() == EKnightType.Axl) {
				m_Guitar.gameObject.transform.localPosition = new Vector3(0, 0, AXL_POS_OFFSET);
				m_Guitar.gameObject.transform.localRotation = Quaternion.Euler(90, 180, 0);
			} else if(mCaster.GetKnightType() == EKnightType.Aaron) {
				m_Guitar.gameObject.transform.localPosition = new Vector3(0, AARON_POS_OFFSET, 0);
				m_Guitar.gameObject.transform.localRotation = Quaternion.Euler(0, 180, 0);
			} else {
				m_Guitar.gameObject.transform.localPosition = Vector3.zero;
				m_Guitar.gameObject.transform.localRotation = Quaternion.identity;
			}
		}
		//Hide weapon while the guitar is out
		if(mCaster != null) {
			// When this is called with false on power end, the weapon renderer is re-enabled and
			// the guitar is left untouched.
			mCaster.KnightVisualRef.WeaponPart.enabled = !aToGuitar;
		}


	}

	private void OnHitEnemy(GameObject aEnemy, HitData aDamage) {
		// Big combo attacks add a smash effect on top of the laser FX and the sound that every hit
		// gets.
		if(mCaster.GetComboAttackType() == KNIGHT_ATTACK_TYPE.BIG) {
			PlayPowerFX(mTypedPowerData.m_GuitarSmash, aEnemy.transform.position, Vector3.zero, 1, -1);
		}
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(mTypedPowerData.m_GuitarAttackSFX, aEnemy.transform.position);
		PlayPowerFX(mTypedPowerData.m_HitGuitarLaser, aEnemy.transform.position, Vector3.zero, 1, -1);
    }

	private void ApplyEffect() {
		DamageDealtModifierEffectData data = new DamageDealtModifierEffectData();
        data.m_FlatDamage = mTypedPowerData.m_FlatBaseDamage;
		// The buff adds the flat damage plus a multiplier from GetEffect on the attack percent,
		// and lasts for the power duration.
		data.DamageMultiplier = GetEffect(mTypedPowerData.m_AttackPercent);
		data.m_StatusClass = typeof(DamageDealtModifier);
		data.m_Duration = GetDuration();
		data.m_PowerColor = mPowerData.PowerColor;
		data.m_PowerElement = mPowerData.m_PowerElement;
		DamageDealtModifier damageModifier = mCaster.AddStatusEffect<DamageDealtModifier>(mPowerData.PowerColor);
		damageModifier.Init(data);
	}
    #endregion

    #region Protected
    protected override void ManagePowerDone(bool a_IsPowerCanceled) {
		// m_LanceRef is set only after the intro runs for Lance, so ending the power during the
		// intro skips the restore.
		if(mCaster.GetKnightType() == EKnightType.Lance && m_LanceRef != null ) {
			m_LanceRef.m_HitEnemiesCollision.transform.localScale = m_BaseHitColldierScale;
			m_LanceRef.m_ChargeHitEnemiesCollision.transform.localScale = m_BaseHitColldierScale;
			if(m_CanAttackCollider != null) {
				m_CanAttackCollider.radius = m_BaseCanAttackRadius;
			}
			if(m_LanceTrail != null) {
				m_LanceTrail.enabled = true;
			}
		}

		if(m_LoopSFX != null) {
			m_LoopSFX.Stop();
		}

		if(mCaster != null) {
			mCaster.OnHitEnemy -= OnHitEnemy;
		}
		SwitchWeapon(false);
	}
	#endregion
}
