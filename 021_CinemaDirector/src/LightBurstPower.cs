/*
 * On unleash, plays the activation sound and FX, builds one HitData, and places m_NbOfPulses
 * explosion FX evenly on a circle around the caster with a random rotation. Two coroutines then
 * run side by side. ApplyDamage plays the explosion sound after 1 s, and at m_ExplosionCooldown it
 * hits and blinds targetable enemies near each pulse. Dissolve stops the pulses' particle emitters
 * at that same mark. ManagePowerDone does nothing, so both coroutines play out after the power
 * ends.
 */
using UnityEngine;
using BelmeZa;
using System.Collections;
using System.Collections.Generic;

public class LightBurstPower : Power 
{
	private const float SOUND_TIMING = 1.0f;
	private Vector3 m_NewPulsePosition;
	private Vector3 m_CurrentScale;
	private LightBurstData m_TypedPowerData;
	/// <summary>
	/// One HitData is built per unleash and shared by every pulse's hits.
	/// </summary>
	private HitData m_HitData;
	/// <summary>
	/// Sized to m_NbOfPulses on each cast, so the loops below, which read every slot, find a pulse
	/// in each.
	/// </summary>
	private PlayingFX[] m_ExplosionsGOArray = new PlayingFX[5];

	public override void Cast() 
	{
		m_TypedPowerData = ( mPowerData.SpecificData as LightBurstData );
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower() 
	{
		base.UnleashPower();
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_ActivationSound);
		PlayPowerFX(m_TypedPowerData.m_ActivationFX, mCaster.transform.position,Vector3.zero, 0f);
		m_HitData = new HitData(m_TypedPowerData.m_FlatDamageExplosion, mCaster, mPowerData.m_PowerElement);
		m_HitData.PowerColor = mPowerData.PowerColor;
		m_HitData.AttackPowerPercent = m_TypedPowerData.m_ExplosionAttackPercent;
		SpawnAllBursts ();
	}

	private void Update()
	{
		float dt = Time.deltaTime;
		if (m_ExplosionsGOArray [0] != null && m_CurrentScale.x < 1.0f) {
			for (int i = 0; i < m_ExplosionsGOArray.Length; ++i) {
				m_CurrentScale = m_ExplosionsGOArray [i].transform.localScale;
				m_CurrentScale.x += dt;
				m_CurrentScale.y += dt;
				m_CurrentScale.z += dt;
			}
		}
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled) 
	{

	}

	private void SpawnAllBursts()
	{
		m_ExplosionsGOArray = new PlayingFX[m_TypedPowerData.m_NbOfPulses];
		// Example: 5 pulses give alpha = 2π/5 ≈ 1.257 rad (72°), so pulse i sits at 72°·i plus the
		// random offset, 8 units from the caster on the XZ plane.
		float alpha = (2.0f * Mathf.PI) / m_TypedPowerData.m_NbOfPulses;
		float randomOffset = Random.Range(0f, (2.0f * Mathf.PI));

		for(int i = 0; i < m_TypedPowerData.m_NbOfPulses; i++)
		{
			m_NewPulsePosition = new Vector3(Mathf.Cos ((alpha * i) + randomOffset), 0.0f, Mathf.Sin ((alpha * i) + randomOffset));
			m_NewPulsePosition *= m_TypedPowerData.m_CircleRadius;
			m_NewPulsePosition += mCaster.transform.position;
			// The ground pulse lives 3 s and is not stored. Only the explosion FX is kept for
			// damage and dissolve.
			PlayPowerFX(m_TypedPowerData.m_GroundPulseFX,m_NewPulsePosition,Vector3.zero, 3f);
			m_ExplosionsGOArray[i] = PlayPowerFX(m_TypedPowerData.m_ExplosionFX,m_NewPulsePosition,Vector3.zero, 0f);
		}
		StartCoroutine(Dissolve());
		StartCoroutine (ApplyDamage());
	}

	IEnumerator ApplyDamage()
	{	
		// The sound plays 1 s in. The second wait is cooldown minus 1, so hits land at the full
		// cooldown, e.g. 1 s + 2 s = 3 s.
		yield return new WaitForSeconds(SOUND_TIMING);
		MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_ExplosionSound, mCaster.transform);

		yield return new WaitForSeconds (m_TypedPowerData.m_ExplosionCooldown - SOUND_TIMING);
		for (int i = 0; i < m_ExplosionsGOArray.Length; ++i) 
		{
			// m_ExplosionDiameter is passed as the range. An enemy within range of two pulses is
			// hit once by each.
			List<CharacterController> enemiesToHit = CombatEnemyUtil.GetEnemiesInRange(m_ExplosionsGOArray[i].transform.position,m_TypedPowerData.m_ExplosionDiameter);
			for (int j = 0; j < enemiesToHit.Count; ++j) 
			{
				CharacterController enemy = enemiesToHit[j];
				// Only non-null, targetable enemies are hit and blinded.
				if( enemy != null && enemy.IsTargetable() )
				{
					enemy.ReceiveHit(m_HitData);
					ApplyBlind (enemy);
				}
			}
		}
	}

	IEnumerator Dissolve()
	{
		// Emitters stop at the same mark at which ApplyDamage deals its hits.
		yield return new WaitForSeconds (m_TypedPowerData.m_ExplosionCooldown);
		for (int i = 0; i < m_ExplosionsGOArray.Length; ++i) 
		{
			MonoSingleton<FXManager>.Instance.StopParticleEmitters(m_ExplosionsGOArray[i].gameObject);
		}
	}

	private void ApplyBlind(CharacterController aEnemy)
	{
		if( aEnemy.IsTargetable() )
		{
			// Blind is applied as a Confused crowd control with BLIND priority, the power color,
			// and a duration from GetEffect(m_BlindDuration).
			aEnemy.GetCrowdControlled(new CrowdControlledInfo("Confused", 
				typeof(ConfusedBehaviour), 
				ECrowdControlPriority.BLIND, 
				mPowerData.PowerColor, 
				GetEffect(m_TypedPowerData.m_BlindDuration),
				EFX.BLIND_ICON));
		}
	}
}
