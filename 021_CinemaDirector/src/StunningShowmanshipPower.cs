/*
 * Casts Stunning Showmanship: when the caster's cast completes, it spawns the clone as a power FX
 * at a random point around the center, plays an appear sound and a looping sound attached to the
 * clone, and starts the clone with Init. When the power ends, ManagePowerDone despawns the clone
 * if it is still active and stops the loop, at once on cancel and over 1 s otherwise.
 */
using UnityEngine;

using BelmeZa;

public class StunningShowmanshipPower : Power {
	#region Constants
	private const string APPEAR_SFX = "StunningShowmanship_Appear";
	private const string LOOP_SFX = "StunningShowmanship_Loop";
	#endregion

	#region Variables
	private StunningShowmanshipData m_PowerData;

	private StunningShowmanshipClone m_Clone;

	private AudioObject m_LoopSFX;
	#endregion

	#region Methods
	public override void Cast() {
		m_PowerData = mPowerData.SpecificData as StunningShowmanshipData;

		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower() {
		base.UnleashPower();

		// Set before Init because the clone reads its caster from this shared data.
		m_PowerData.m_Caster = mCaster;

		PlayingFX fx = PlayPowerFX(m_PowerData.m_Clone, GetRandomPositionAroundCenter(), Vector3.zero, GetDuration() + m_PowerData.m_WaitingTimeFadeParticules, GetDuration(), false);
		m_Clone = fx.GetComponent<StunningShowmanshipClone>();

		MonoSingleton<GameAudioManager>.Instance.Play2DSound(APPEAR_SFX, 1f, 0f);
		m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(LOOP_SFX, m_Clone.transform, 1f, 0f);
		if(m_LoopSFX) {
			// Clearing the reference when playback ends keeps ManagePowerDone from stopping a
			// finished sound.
			m_LoopSFX.SetPlayingCompleteCallback((aAudioObject) => {
				m_LoopSFX = null;
			});
		}

		m_Clone.Init();
	}
	#endregion

	#region Protected
	protected override void ManagePowerDone(bool a_IsPowerCanceled) {
		if(m_Clone != null && m_Clone.isActiveAndEnabled) {
			m_Clone.DespawnClone();
		}

		if(m_LoopSFX != null) {
			m_LoopSFX.Stop(a_IsPowerCanceled ? 0 : 1);
		}
	}
	#endregion
}
