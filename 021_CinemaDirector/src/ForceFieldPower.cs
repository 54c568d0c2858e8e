/*
 * Gives the caster a shield that blocks a number of hits for the power's duration. Cast stores the
 * typed data and passes UnleashPower to the caster as the callback for when the cast goes off.
 * UnleashPower starts a sound and a shield FX that follow the caster, adds a ShieldEffect sized in
 * blocked hits, and listens for the caster's ShieldDestroyed event. When the shield breaks, the
 * power is forced to end. ManagePowerDone then removes the listener and the ShieldEffect, and
 * either cuts the sound on cancel or fades it out.
 */
using System.Collections;
using BelmeZa;
using UnityEngine;

public class ForceFieldPower : Power
{

	#region Override
	
	#region Members

	// Could be move in XPowerData
	private const string POWER_SOUND_NAME = "Power_ForceField";
	private const float FADE_DURATION = 4f;

	private ForceFieldData mTypedPowerData;

	private PlayingFX mShieldGO = null;

    private AudioObject mAudioObj = null;

    private float mAmountOfAttackToBlock = 0f;

	#endregion

	public override void Cast()
	{
		mTypedPowerData = mPowerData.SpecificData as ForceFieldData;

		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}
	
	public override void UnleashPower()
	{
        base.UnleashPower();

        mAmountOfAttackToBlock = PowerUtil.GetEffect(mTypedPowerData.m_AmountOfAttackToBlock, this.mPowerData.PowerColor);
        mAudioObj = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(POWER_SOUND_NAME, this.mCaster.transform); 
        if (mAudioObj != null)
        {
            // Clearing the reference when the sound finishes stops the cancel path and the fade
            // coroutine from using a finished audio object.
            mAudioObj.SetPlayingCompleteCallback((IAudioObject aAudioObject) =>
            {
                mAudioObj = null;
            });
        }

        // The FX lives for the duration plus the particle fade wait, so particles can fade after
        // the shield ends.
        mShieldGO = PlayPowerFX(mTypedPowerData.m_FX_ForceField, mCaster.Position, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
        mShieldGO.SetFollowParent(mCaster.transform, Vector3.zero);

		ShieldEffect shield =  mCaster.AddStatusEffect<ShieldEffect>(mPowerData.PowerColor, true);

		if(shield != null)
		{
			ShieldStatusEffectData data = new ShieldStatusEffectData();
			data.m_Duration = GetDuration();
			data.m_StatusClass = typeof(ShieldEffect);
			// The scaled block amount is floored to whole hits, e.g. 2.7 becomes 2.
			data.m_AmountOfHitToShield = Mathf.Floor(mAmountOfAttackToBlock);
            data.m_PowerColor = this.mPowerData.PowerColor;
            data.m_PowerElement = this.mPowerData.m_PowerElement;
			
			shield.Init(data);
		}

		mCaster.ShieldDestroyed += OnShieldDestroyed;
	}
	
	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
        if (mCaster)
        {
            mCaster.ShieldDestroyed -= OnShieldDestroyed;
            ShieldEffect shield = mCaster.GetComponent<ShieldEffect>();
            if (shield != null) GameObject.Destroy(shield);
        }
        StopAllCoroutines();

        if (a_IsPowerCanceled)
        {
            if(mAudioObj != null)
            {
                mAudioObj.Stop();
                mAudioObj = null;
            }
        } else
        {
            // Runs on the CoroutineManager singleton rather than on this component, whose
            // coroutines were just stopped.
            MonoSingleton<CoroutineManager>.Instance.StartCoroutine(DelayFXDeath());
        }
	}

	#endregion


	#region Specifics

	private void OnShieldDestroyed()
	{
        mShieldGO.gameObject.SetActive(false);
		MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
	}

    IEnumerator DelayFXDeath()
    {
        float lTimer = FADE_DURATION;
        // Volume drops by 0.5 per second until the sound ends or FADE_DURATION (4 s) passes; a
        // volume of 1 loses 1 after 2 s.
        while(mAudioObj != null && lTimer > 0f)
        {
            lTimer -= Time.deltaTime;
            mAudioObj.volume -= Time.deltaTime * 0.5f;
            yield return null;
        }

        if(mAudioObj != null)
        {
            mAudioObj.Stop();
        }
    }

    #endregion
}
