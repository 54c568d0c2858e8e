/*
 * Gives a character stone armor. Init adds a hit FX override, a lower received-damage multiplier,
 * a move speed loss and a hit sound hook. EffectDone applies the same amounts with the opposite
 * sign, so the two cancel out.
 */
using UnityEngine;
using BelmeZa;

public class ComboEarthStoneArmorEffect : StatusEffect
{
	public EarthOutcomeData m_PData;

	public override void Init (StatusEffectData aStatusData)
    {
        base.Init (aStatusData);

		m_Controller.SetReceiveHitFXOverride(m_PData.m_HitFX, "Power", m_PData.m_HitFXColor);
		m_Controller.AddReceivedDamageMultiplier(-m_PData.m_ReceivedDamageMultiplier);
		m_Controller.ChangeMoveSpeed(-m_PData.m_SpeedLoss, true);
		m_Controller.PlayHitAudioObject += GetHitSFX;

		MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound(m_PData.m_StoneArmorAppear_SFX, transform);
	}


    protected override void EffectDone()
    {
        m_Controller.ResetReceiveHitFXOverride();
		m_Controller.AddReceivedDamageMultiplier(m_PData.m_ReceivedDamageMultiplier);
		m_Controller.ChangeMoveSpeed(m_PData.m_SpeedLoss, true);
		m_Controller.PlayHitAudioObject -= GetHitSFX;
        base.EffectDone();		
	}

	/// <summary>
	/// Hooked to PlayHitAudioObject only between Init and EffectDone; plays the stone hit sound at
	/// the character's current position.
	/// </summary>
	public AudioObject GetHitSFX()
	{
		return MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_PData.m_StoneArmorHit_SFX, transform.position, 0f, 500f);
	}
}
