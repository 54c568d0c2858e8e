/*
 * Creates a ground zone at the caster that repeatedly damages opponents in range, and either a
 * knight or an enemy can cast it. Cast picks the caster and the damage ratio. UnleashPower builds
 * the shared m_HitData and starts DamageOverTime and Fadeout together. DamageOverTime ticks until
 * Fadeout, after m_TruePowerDuration, stops all coroutines and winds the FX down. ManagePowerDone
 * stops the camera shake and the laugh loop.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class CorruptingCrushPower : Power
{
	private float m_DmgRatio;

	private CorruptingCrushData m_TypedPowerData;

	private PlayingFX m_FX;

	private FXReference m_FXRef;

	private HitData m_HitData;

	private CharacterController m_PowerCaster;

	private Vector3 m_SpawnPosition;

	private CombatCamera m_Cam;

	private AudioObject m_LoopSFX;

	public override void Cast()
	{
		m_TypedPowerData = base.mPowerData.SpecificData as CorruptingCrushData;
		if (base.mCaster != null)
		{
			m_PowerCaster = base.mCaster;
			m_DmgRatio = 1f;
			base.mCaster.CastPower(m_TypedPowerData.GenericData.PowerID, UnleashPower);
		}
		else
		{
			// Without a knight caster, the enemy caster is used and the power is activated
			// directly for its duration instead of through CastPower. Attack power is scaled by
			// m_BossDmgRatio, so m_AttackPower 3 with the default ratio gives 3 × 0.5 = 1.5.
			m_PowerCaster = base.mEnemyCaster;
			MonoSingleton<PowerActivationManager>.Instance.ActivatePower(EPower.CORRUPTING_CRUSH, m_TypedPowerData.Duration);
			m_DmgRatio = m_TypedPowerData.m_BossDmgRatio;
		}
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
		m_SpawnPosition = m_PowerCaster.Position.uSetY(0f);
		m_FX = PlayPowerFX(m_TypedPowerData.m_CorruptingCrushFX, m_SpawnPosition, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_Appear_SFX);
		m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_LaughLoop_SFX);
		m_Cam = MonoSingleton<CombatManager>.Instance.GetCombatCamera;
		PlayAuraFX(m_TypedPowerData.m_ForbiddenAuraFX, m_TypedPowerData.m_ForbiddenAuraFXColors);
		HitData hitData = new HitData(m_TypedPowerData.m_FlatDamage, m_PowerCaster, base.mPowerData.m_PowerElement);
		hitData.PowerColor = base.mPowerData.PowerColor;
		hitData.AttackPowerPercent = m_TypedPowerData.m_AttackPower * m_DmgRatio;
		hitData.HitFX = m_TypedPowerData.m_ImpactFX;
		hitData.HitFXColors = m_TypedPowerData.m_ForbiddenAuraFXColors;
		hitData.FxPoolName = "Power";
		m_HitData = hitData;
		StartCoroutine("Fadeout");
		StartCoroutine("DamageOverTime");
	}

	private IEnumerator DamageOverTime()
	{
		yield return new WaitForSeconds(m_TypedPowerData.m_DelayBeforeDamage);
		if (m_Cam != null)
		{
			m_Cam.AddCameraShake(m_TypedPowerData.m_AppearShake);
		}
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_Blast_SFX);
		// nextTick starts at zero, so the first hit lands on the first frame after the blast. The
		// time is then checked every frame, and a delay of 0.5 gives hits near 0, 0.5 and 1.0
		// seconds.
		float nextTick = 0f;
		// The loop has no exit and ends only when Fadeout or ManagePowerDone stops the coroutines.
		while (true)
		{
			if (Time.time > nextTick)
			{
				nextTick = Time.time + m_TypedPowerData.m_DelayBetweenDamage;
				GetValidTargets(m_SpawnPosition, m_TypedPowerData.m_DamageZoneRadius).uForEach(delegate(CharacterController aCharacter)
				{
					aCharacter.ReceiveHit(m_HitData);
				});
			}
			yield return null;
		}
	}

	private List<CharacterController> GetValidTargets(Vector3 aOrigin, float aRadius)
	{
		// Targets are searched in a diamond whose four corners sit aRadius away along world
		// forward, right, back and left, at height 0.2. With radius 3 around the origin the
		// corners are (0,0.2,3), (3,0.2,0), (0,0.2,-3) and (-3,0.2,0).
		aOrigin.y = 0.2f;
		return m_PowerCaster.IsKnight() ? CombatEnemyUtil.FindEnemiesInArea(aOrigin + Vector3.forward * aRadius, aOrigin + Vector3.right * aRadius, aOrigin + Vector3.back * aRadius, aOrigin + Vector3.left * aRadius) : CombatEnemyUtil.FindKnightAndAlliesInArea(aOrigin + Vector3.forward * aRadius, aOrigin + Vector3.right * aRadius, aOrigin + Vector3.back * aRadius, aOrigin + Vector3.left * aRadius);
	}

	private IEnumerator Fadeout()
	{
		yield return new WaitForSeconds(m_TypedPowerData.m_TruePowerDuration);
		// This also halts DamageOverTime. The FX lines below still run because no yield follows.
		StopAllCoroutines();
		m_FXRef = m_FX.GetComponent<FXReference>();
		m_FXRef.GetSpecificChild(2).GetComponent<Animator>().SetTrigger("End");
		m_FXRef.GetSpecificChild(3).GetComponent<Animator>().SetTrigger("CrackEnd");
		StopEmission(m_FXRef.GetSpecificChild(4).GetComponent<ParticleSystem>());
		StopEmission(m_FXRef.GetSpecificChild(5).GetComponent<ParticleSystem>());
		StopEmission(m_FXRef.GetSpecificChild(6).GetComponent<ParticleSystem>());
	}

	private void StopEmission(ParticleSystem aParticleSystem)
	{
		// EmissionModule is a handle, so disabling it on this copy stops new particles on the
		// system while existing ones play out.
		ParticleSystem.EmissionModule emission = aParticleSystem.emission;
		emission.enabled = false;
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		StopAllCoroutines();
		if (m_Cam != null)
		{
			m_Cam.StopCamShake();
		}
		if (m_LoopSFX != null)
		{
			m_LoopSFX.Stop(m_TypedPowerData.m_WaitingTimeFadeParticules);
		}
	}
}
