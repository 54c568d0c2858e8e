/*
 * Casts the pepper power. Cast fetches the typed settings and asks the caster to run the cast,
 * with UnleashPower as the callback. UnleashPower throws the peppers in a ring, plays the cast FX
 * parented to the caster, and starts a sound. That sound is faded out near the end of the power
 * and stopped when the power finishes.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class PotentPepperyPowerAxePower : Power
{
    public PotentPepperyPowerAxeData    mTypedPowerData;
    private PlayingFX                   m_ActivationFX;
    private AudioObject                 m_AudioObj;
    private const string AUDIO_NAME = "AppearSFX";
    private const float SOUND_FADE_TIME_OFFSET = 1.0f;
    
    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as PotentPepperyPowerAxeData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        LaunchPeppers();

        m_ActivationFX = PlayPowerFX(mTypedPowerData.m_CastFx, mCaster.transform.position, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
        m_ActivationFX.SetParent(mCaster.transform);
		m_AudioObj = GameAudioManager.Instance.Play3DSoundWithParent(AUDIO_NAME, this.mCaster.transform, 1.0f, 0.0f);

        if (m_AudioObj != null)
		{
            // Clearing the field when playback ends lets the fade coroutine and ManagePowerDone
            // skip a sound that has already finished.
            m_AudioObj.SetPlayingCompleteCallback(delegate(IAudioObject aAudioObject) {
				m_AudioObj = null;
			});
		}
		
		// fade the sound after some time
		StartCoroutine(FadeSoundAfterTime());
    }

    private void LaunchPeppers()
    {
        // The count is scaled by the power color, and the step is in degrees. For example, six
        // peppers are 60 degrees apart, with the first thrown straight along the caster's forward.
        int n       = (int)PowerUtil.GetEffect(mTypedPowerData.m_NumberOfPeppers, mPowerData.PowerColor);
        float angle = (360.0f / n) * Mathf.Deg2Rad * Mathf.Rad2Deg;
        Vector3 endPoint = Vector3.zero;
        for (int i = 0; i < n; ++i)
        {
            Vector3 dir  = Quaternion.Euler(new Vector3(0f, angle * i, 0f)) * mCaster.transform.forward;
            // Each landing point lies m_DistanceOfThrow from the caster, which is 10 units with
            // the default.
            endPoint     = dir * mTypedPowerData.m_DistanceOfThrow + mCaster.transform.position;

            var fx = PlayPowerFX(mTypedPowerData.m_PepperFx, mCaster.transform.position, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
            // The pepper FX must carry a PotentPepperyPepper component, and the loop index is
            // passed in as its id.
            fx.GetComponent<PotentPepperyPepper>().Init(endPoint, mCaster, this, i);
        } 
    }
	
	// fade the sound after some time
	private IEnumerator FadeSoundAfterTime()
	{
        // wait until the ending offset
        yield return new WaitForSeconds(GetDuration() - SOUND_FADE_TIME_OFFSET);
		
		// if sound still exists
		if (this.m_AudioObj != null)
		{
			// Volume drops by the frame time each frame, so a sound at full volume fades out over
			// about one second, matching SOUND_FADE_TIME_OFFSET.
			while(this.m_AudioObj.volume > 0.0f)
			{
				this.m_AudioObj.volume -= Time.deltaTime;
				yield return null;
			}
		}
	}
	
	// On power ended
	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		// stop audio on complete
		if(this.m_AudioObj != null)
			this.m_AudioObj.Stop();
	}
}
