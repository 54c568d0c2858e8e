/*
 * Spawns a button effect near the caster once the cast resolves and starts a looping sound. When
 * the power ends it notifies the button, returns it to the pool only if the power was cancelled,
 * and stops the loop. Cast must run first, because it sets the typed data that SpawnButton reads.
 */
using UnityEngine;
using BelmeZa;

public class RemoteControlPower : Power {
	private const float BUTTON_SPAWN_RADIUS = 2.0f;

	private PlayingFX m_ButtonFX;
	private AudioObject m_LoopSFX;

	protected RemoteControlData mTypedPowerData;

    #region Mono
    #endregion

    #region Public
	public override void Cast() {
		mTypedPowerData = mPowerData.SpecificData as RemoteControlData;
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower() {
		base.UnleashPower();
		SpawnButton();
    }
    #endregion

    #region Protected
    protected override void ManagePowerDone(bool a_IsPowerCanceled) {
		base.StopAllCoroutines();
		if(m_ButtonFX != null) {
			m_ButtonFX.GetComponent<RemoteControlButton>().ManagePowerDone(a_IsPowerCanceled);
		}

		if(a_IsPowerCanceled && m_ButtonFX != null) {
			m_ButtonFX.AddToPool();
		}

		if(m_LoopSFX != null) {
			m_LoopSFX.Stop();
		}
	}
    #endregion

    #region Private
	private void SpawnButton() {
		// The button lives for the power duration plus the particle fade wait, so it can fade out
		// after the power ends.
		float duration = GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules;
		Vector3 position = CombatEnemyUtil.GetRandomPositionAround(mCaster.transform, BUTTON_SPAWN_RADIUS, 0, 0.7f);
		position.y += mTypedPowerData.m_ButtonHeight;
		m_ButtonFX = PlayPowerFX(mTypedPowerData.m_ButtonFX, position, Vector3.zero, duration, GetDuration(), false);
		ResetDissolve();
		m_ButtonFX.GetComponent<RemoteControlButton>().Init(mPowerData.PowerColor, mPowerData.m_PowerElement, mTypedPowerData);
		m_LoopSFX = GameAudioManager.Instance.Play2DSound("LoopSFX", 1.0f, 0.0f);
	}

	/// <summary>
	/// Renderer.materials hands this renderer its own material instances, so zeroing _Dissolve on
	/// each one affects only this button.
	/// </summary>
	private void ResetDissolve() {
		SkinnedMeshRenderer skinnedMesh = m_ButtonFX.GetComponentInChildren<SkinnedMeshRenderer>();
		float v = 0;
		Material[] materials = skinnedMesh.materials;

		for( int i = 0; i < materials.Length; i++ ) {
			materials[i].SetFloat("_Dissolve", v);
		}
    }
    #endregion
}
