/*
 * On unleash, aims level at the closest target, starts a delayed shield effect and launches a
 * moving thorn collider. The activation FX is parented to the collider so it travels along with
 * it. The typed data, including the caster set in Cast, is handed to the collider, which reads it
 * for damage and range.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class RippingThornsPower : Power {
	private const string ACTIVATION_SOUND_ID = "Activation_SFX";
	private const float ACTIVATE_FX_LIFETIME = 5.0f;
	private const float DELAY_FOR_SHIELD_FX = 0.2f;
	private const float SHIELD_FX_LIFETIME = 2.0f;

	private RippingThornsData m_PowerData;
	private PlayingFX m_ActivateFX;

	private PlayingFX m_Collider;

	#region Public
	public override void Cast() {
		m_PowerData = mPowerData.SpecificData as RippingThornsData;
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);

		m_PowerData.m_Caster = mCaster;
	}

	public override void UnleashPower() {
		base.UnleashPower();
		Vector3 forward = CombatEnemyUtil.GetClosestTargetDirection(mCaster);
		// Zeroing y keeps the thorns travelling level even when the target stands higher or lower.
		forward.y = 0;

		StartCoroutine(PlayShieldFX());
		m_ActivateFX = PlayPowerFX(m_PowerData.m_PowerFX, mCaster.transform.position, forward, ACTIVATE_FX_LIFETIME + m_PowerData.m_WaitingTimeFadeParticules, ACTIVATE_FX_LIFETIME);

		m_Collider = PlayPowerFX(m_PowerData.m_Collider, mCaster.transform.position, forward, ACTIVATE_FX_LIFETIME);
		m_ActivateFX.SetParent(m_Collider.transform);

		m_Collider.GetComponent<RippingThornCollider>().Init(m_PowerData, forward);
    }
	#endregion

	#region Private
	private IEnumerator PlayShieldFX() {
		yield return new WaitForSeconds(DELAY_FOR_SHIELD_FX);

		MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(ACTIVATION_SOUND_ID, mCaster.transform, 1.0f, 0.0f);
		PlayPowerFX(m_PowerData.m_ShieldFX, mCaster.GetShieldBone().position, Vector3.zero, SHIELD_FX_LIFETIME + m_PowerData.m_WaitingTimeFadeParticules, SHIELD_FX_LIFETIME);
	}
    #endregion

    #region Protected
    protected override void ManagePowerDone(bool a_IsPowerCanceled) {
		// This also cancels PlayShieldFX if it is still in its delay, and detaching the activation
		// FX stops it from following the collider.
		base.StopAllCoroutines();
		if(m_ActivateFX != null ) {
			m_ActivateFX.transform.SetParent(null);
		}
	}
	#endregion
}
