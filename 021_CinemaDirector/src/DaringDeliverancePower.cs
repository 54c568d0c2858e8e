/*
 * Makes the caster immune to status effects and crowd control for the power's duration, strips
 * effects and crowd control already on it, and plays an effect and a looping sound attached to the
 * caster. UnleashPower sets both immunities, clears existing effects, starts the sound and starts
 * FadeSoundAfterTime to ramp the volume down near the end. ManagePowerDone lifts both immunities
 * and stops the sound if it is still playing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public class DaringDeliverancePower : Power
{
	private DaringDeliveranceData mTypedPowerData;
	private PlayingFX m_Fx;
	private AudioObject m_AudioObject;

	private const string AUDIO_NAME = "MagicLoop_03_SFX";
	private const float SOUND_FADE_TIME_OFFSET = 1f;

	public DaringDeliverancePower()
		: base()
	{ }

	public override void Cast()
	{
		mTypedPowerData = mPowerData.SpecificData as DaringDeliveranceData;
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();

		CreateFx();

		mCaster.IsImmuneToStatusEffect = true;
		mCaster.IsImmuneToCrowdControl = true;
		ClearEffects();

		m_AudioObject = BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(AUDIO_NAME, mCaster.transform);
		if(m_AudioObject != null)
		{
			m_AudioObject.SetPlayingCompleteCallback((aAudioObject) => { m_AudioObject = null; });
		}

		StartCoroutine(FadeSoundAfterTime());
	}

	private void ClearEffects()
	{
		// GetComponents reads the game object this power component sits on.
		StatusEffect[] vComponents = GetComponents<StatusEffect>();
		ReadOnlyCollection<KnightController> vKnightList = BelmeZa.MonoSingleton<CombatManager>.Instance.GetKnightList();

		bool vIsFound;
		for (int i = 0; i < vComponents.Length; i++)
		{
			vIsFound = false;

			for (int j = 0; j < vKnightList.Count; j++)
			{
				if (vKnightList[j] == vComponents[i].Caster)
				{
					vIsFound = true;
				}
			}

			// Effects whose Caster is any knight in the combat list are kept; all others are
			// ended.
			if (!vIsFound)
			{
				vComponents[i].EndEffect();
			}
		}

		// The current crowd control is released first, then every entry in CrowdControlledList.
		if (mCaster.CrowdControlledInfo != null)
		{
			mCaster.ReleaseCrowdControl(mCaster.CrowdControlledInfo.ID);
		}

		// Iterates a copy of the dictionary keys while releasing each entry.
		foreach (string vID in new List<string>(mCaster.CrowdControlledList.Keys))
		{
			mCaster.ReleaseCrowdControl(vID);
		}
	}

	private void CreateFx()
	{
		m_Fx = PlayPowerFX(mTypedPowerData.m_Fx, mCaster.transform.position, mCaster.transform.forward, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), false);
		m_Fx.SetParent(mCaster.VisualTransform);
	}

	private IEnumerator FadeSoundAfterTime()
	{
		// Fading starts SOUND_FADE_TIME_OFFSET seconds before the end; for a 5-second power it
		// starts at 4, and at one volume unit per second a volume of 1 reaches 0 at 5.
		yield return new WaitForSeconds(GetDuration() - SOUND_FADE_TIME_OFFSET);
		// Stops early once the sound finishes, because the completion callback nulls the field.
		while (m_AudioObject != null && m_AudioObject.volume > 0f)
		{
			m_AudioObject.volume -= Time.deltaTime;
			yield return null;
		}
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		if (mCaster != null)
		{
			mCaster.IsImmuneToStatusEffect = false;
			mCaster.IsImmuneToCrowdControl = false;
		}

		if(m_AudioObject != null)
			m_AudioObject.Stop();
	}
}
