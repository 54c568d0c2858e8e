/*
 * Runs a timed damage field around the caster. ActivateEffects starts a looping sound, three
 * effects and two coroutines. DamageBurst hits every enemy within the damage radius, over and
 * over, and Fadeout ends that loop once the bullet-hell duration has passed, then fades the sound.
 * Every burst reuses the HitData built in InitialisePhase, so each hit is always flagged as a
 * critical hit. ManagePhaseDone cuts everything short by stopping all coroutines and the loop
 * sound at once.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;
using System.Collections.Generic;

public class RangedWeaponOutcome : ComboPowerOutcome
{
	RangedWeaponOutcomeData m_TypedData;
	HitData m_HitData;

	PlayingFX m_MechAuraFX;
	PlayingFX m_MechGlowFX;
	PlayingFX m_BulletHellFX;

	Coroutine m_DamageBurstCoroutine;
	AudioObject m_BulletHellLoop_SFX;
	
	public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);
		m_TypedData = aPhaseData as RangedWeaponOutcomeData;
		m_HitData = new HitData(m_TypedData.m_FlatDamage, m_Caster, aPowerData.m_PowerElement)
					{
						AttackPowerPercent = m_TypedData.m_AttackPowerPercent,
						PowerColor = aPowerData.PowerColor,
						HitFX = m_TypedData.m_ImpactFX,
						FxPoolName = "Power",
						IsCrit = true
					};
	}

	public override void ActivateEffects()
	{
		m_BulletHellLoop_SFX = GameAudioManager.Instance.Play2DSound(m_TypedData.m_OutcomeLoop_SFX, 1.0f, 0);
		m_MechAuraFX = PlayComboFX(m_TypedData.m_MechAuraFX, m_Caster.Position, Vector3.zero, m_TypedData.m_MechAuraDuration + m_TypedData.m_MechAuraFadeoutDuration, m_TypedData.m_MechAuraDuration);
		m_MechAuraFX.SetFxColor(m_TypedData.m_MechAuraFXColors);
		// Parenting with the world position kept lets the aura follow the caster from the point
		// where it was spawned.
		m_MechAuraFX.transform.SetParent(m_Caster.transform, true);
		m_MechGlowFX = PlayComboFX(m_TypedData.m_MechGlowFX, m_Caster.Position, Vector3.zero, m_TypedData.m_MechAuraDuration + m_TypedData.m_MechAuraFadeoutDuration, m_TypedData.m_MechAuraDuration);
		m_MechGlowFX.transform.SetParent(m_Caster.transform, true);
		m_BulletHellFX = PlayComboFX(m_TypedData.m_BulletHellFX, m_Caster.Position, Vector3.zero, m_TypedData.m_BulletHellDuration + m_TypedData.m_BulletHellFadeoutDuration, m_TypedData.m_BulletHellDuration);
		m_BulletHellFX.GetComponent<SkunkStenchAura>().Init(m_Caster);
		// The handle is kept so Fadeout can stop this exact coroutine. StopAllCoroutines in
		// ManagePhaseDone ends both coroutines if the phase finishes first.
		m_DamageBurstCoroutine = StartCoroutine("DamageBurst");
		StartCoroutine("Fadeout");
	}
	
	IEnumerator DamageBurst()
	{
		while(true)
		{
			FunctionUtil.uForEach(CombatEnemyUtil.FindEnemiesInRange(m_Caster.Position, m_TypedData.m_DamageZoneRadius), aCharacter => aCharacter.ReceiveHit(m_HitData));
			// With the default 0.2 s delay and 20 s duration, this loop hits roughly 100 times
			// before Fadeout stops it.
			yield return new WaitForSeconds(m_TypedData.m_DelayBetweenDamage);
		}
	}

	public IEnumerator Fadeout()
	{
		yield return new WaitForSeconds(m_TypedData.m_BulletHellDuration);
		StopCoroutine(m_DamageBurstCoroutine);
		if (m_BulletHellLoop_SFX != null)
		{
			m_BulletHellLoop_SFX.FadeOut(m_TypedData.m_BulletHellFadeoutDuration);
		}
	}

	public override void ManagePhaseDone(bool aIsPhaseCanceled)
	{
		StopAllCoroutines();
		if (m_BulletHellLoop_SFX != null)
		{
			m_BulletHellLoop_SFX.Stop();
			m_BulletHellLoop_SFX = null;
		}
	}
}
