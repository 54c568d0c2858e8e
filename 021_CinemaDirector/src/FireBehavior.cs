/*
 * Repeats expanding fire waves from its own position. Each wave plays a sound, an effect and a
 * camera shake, resets the radius to zero, and restarts a coroutine that grows the radius to the
 * maximum over the cooldown before calling the next wave. A TargetHelper gathers enemies inside
 * the current radius, and each newly added enemy is hit and knocked away from the centre once per
 * wave.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FireBehavior : ComboPowerBehavior
{
	private FireBehaviorData m_TypedData;

	private TargetHelper m_TargetHelper;

	private HitData m_HitData;

	private Coroutine m_Cooldown;

	private float m_CurrentRadius;

	public override void InitialisePhase(ComboPowerPhaseData aData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aData, aPowerData);
		m_TypedData = (aData as FireBehaviorData);
		m_HitData = CreateComboHitData(m_TypedData.m_FlatDamage, m_TypedData.m_AttackPowerPercent, Color.yellow, m_PowerData.PowerColor);
		PlayComboFX(m_TypedData.m_FireActivationRData, base.transform.position, Vector3.zero, 0f, -1f);
		CreateTargetHelper();
	}

	public override void ActivateEffects()
	{
		AddWave();
	}

	private void AddWave()
	{
		GameAudioManager.Instance.Play2DSound(m_TypedData.m_WaveAppearSfx);
		PlayComboFX(m_TypedData.m_FireExplosionRData, base.transform.position, Vector3.zero, m_TypedData.m_FireExplosionDuration, -1f);
		CombatManager.Instance.AddCameraShake(new CamShake(m_TypedData.m_CamShakeDuration, m_TypedData.m_CamShakeIntensity, m_TypedData.m_CamShakeDamping));
		m_CurrentRadius = 0f;
		// Clearing the targets lets enemies hit by the previous wave be added, and hit, again.
		m_TargetHelper.ClearTargets();
		if (m_Cooldown != null)
		{
			StopCoroutine(m_Cooldown);
			m_Cooldown = null;
		}
		m_Cooldown = StartCoroutine("Cooldown");
	}

	private IEnumerator Cooldown()
	{
		float time = 0f;
		float ratio = 0f;
		while (time < m_TypedData.m_CooldownDuration)
		{
			time += Time.deltaTime;
			ratio = time / m_TypedData.m_CooldownDuration;
			// Clamps the ratio to 1 on the last frame: with a 1 s cooldown and a radius of 20, 0.5
			// s gives radius 10, and an overshoot to 1.02 s still gives 20.
			ratio = ((!(ratio <= 1f)) ? 1f : ratio);
			m_CurrentRadius = ratio * m_TypedData.m_ExplosionMaxRadius;
			m_TargetHelper.UpdateTargets();
			yield return null;
		}
		AddWave();
	}

	public void CreateTargetHelper()
	{
		m_TargetHelper = new TargetHelper
		{
			OnCharacterAdded = OnCharacterAdded,
			RefreshTargetRule = RefreshTargetRule
		};
	}

	private void DeleteTargetHelper()
	{
		if (m_TargetHelper != null)
		{
			m_TargetHelper.OnCharacterAdded = null;
			m_TargetHelper.RefreshTargetRule = null;
			m_TargetHelper.ClearTargets();
			m_TargetHelper = null;
		}
	}

	private void OnCharacterAdded(CharacterController aCharacter)
	{
		if (aCharacter.IsTargetable())
		{
			aCharacter.ReceiveHit(m_HitData);
			// The direction runs from the wave centre to the character, so enemies are pushed
			// outward.
			aCharacter.KnockBack(aCharacter.Position - base.transform.position, m_TypedData.m_ExplosionKnockback);
		}
	}

	private List<CharacterController> RefreshTargetRule()
	{
		return CombatEnemyUtil.FindEnemiesInRange(base.transform.position, m_CurrentRadius);
	}

	public override void ManagePhaseDone(bool aIsPhaseCanceled)
	{
	}
}
