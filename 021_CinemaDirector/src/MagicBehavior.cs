/*
 * Sets up a damage zone around the caster and plays a loop sound for this behaviour phase.
 * InitialisePhase spawns the zone effect for m_Duration, finds its MagicBehaviorMagicPulseCircle,
 * and hands it the data, caster and power, which is where the damage logic lives. ManagePhaseDone
 * fades the loop sound out instantly on cancel, or over one second otherwise.
 */
using BelmeZa;
using UnityEngine;

public class MagicBehavior : ComboPowerBehavior
{

	private const float DEFAULT_ANIM_FADE = 1f;
	
	MagicBehaviorData mData;
	PlayingFX mAoeZone;
	AudioObject mLoopSFX;
	MagicBehaviorMagicPulseCircle mCircle;
	
	private const string LOOP_SFX = "MagicLoop_SFX";

	public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);
		
		mData = aPhaseData as MagicBehaviorData;
		
		mAoeZone = PlayComboFX(mData.m_AoeFX, m_Caster.Position, Vector3.zero , m_Duration, m_Duration - 1f);
		// The zone prefab must contain a MagicBehaviorMagicPulseCircle in its children; Init is
		// called on the result without a null check.
		mCircle = mAoeZone.GetComponentInChildren<MagicBehaviorMagicPulseCircle>();
		mCircle.Init(mData, m_Caster, aPowerData);
	}

	public override void ActivateEffects ()
	{
		mLoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(LOOP_SFX, 1f, 0);
		if(mLoopSFX != null)
		{
			mLoopSFX.SetPlayingCompleteCallback(
				delegate(IAudioObject aAudioObject)
				{
					// Set to null once the sound finishes, so ManagePhaseDone skips fading a sound
					// that is no longer playing.
					mLoopSFX = null;
				});
		}
	}

	public override void ManagePhaseDone(bool aIsPhaseCanceled)
	{
		if(mLoopSFX != null)
		{
			mLoopSFX.FadeOut(aIsPhaseCanceled ? 0 : 1);
		}
	}

}
