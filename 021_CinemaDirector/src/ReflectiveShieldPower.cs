/*
 * Casts the reflective shield through the player caster. When unleashed, it plays the shield
 * sound, adds a received-damage modifier effect to the controlled knight and spawns the shield
 * effect that follows that knight. Ending the power only stops the sound.
 */
using UnityEngine;
using BelmeZa;

public class ReflectiveShieldPower : Power 
{
	private ReflectiveShieldData mTypedPowerData;

	private PlayingFX m_Shield;

	private AudioObject m_ShieldSFX = null;

	public override void Cast()
	{
		mTypedPowerData = mPowerData.SpecificData as ReflectiveShieldData;
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();	
		m_ShieldSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound("Power_ReflectiveShield");
		KnightController l_Knight = MonoSingleton<CombatManager>.Instance.GetControlledKnight();
		// Status data is filled in only if the effect was added. The shield effect below is
		// spawned either way.
		ReceivedDamageModifierEffect l_StatusEffect = l_Knight.AddStatusEffect<ReceivedDamageModifierEffect>(mPowerData.PowerColor,false);
		
		if (l_StatusEffect != null)
		{
			ReceivedDamageModifierEffectData l_EffectData = new ReceivedDamageModifierEffectData();
			l_EffectData.DamageReduction = mTypedPowerData.DamageMultiplier;
			l_EffectData.m_Duration = GetDuration();
			l_EffectData.m_StatusClass = typeof(ReceivedDamageModifierEffect);
			l_EffectData.m_PowerColor =  mPowerData.PowerColor;
			l_EffectData.m_PowerElement = mPowerData.m_PowerElement;
			
			l_StatusEffect.Init(l_EffectData);
		}

		// The shield lives for the duration plus the particle fade time, with GetDuration passed
		// as the last argument.
		m_Shield = PlayPowerFX(EFX.REFLECTIVE_SHIELD,Vector3.zero,Vector3.forward,GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules,GetDuration());
		m_Shield.GetComponentInChildren<ReflectiveShield>().Init(l_Knight);
	} 

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		if(m_ShieldSFX != null)
		{
			m_ShieldSFX.Stop();
		}
	}	
}
