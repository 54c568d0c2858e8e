/*
 * Sets up a poison zone at this object's position. InitialisePhase builds a direct hit and a
 * poison-over-time payload, plays the appear sound and the aura, explosion and area effects, and
 * creates a TargetHelper. Each CoroutineUpdate refreshes that helper, whose rule returns enemies
 * within m_AOEFxRadius: enemies that enter take the hit and get poisoned, and enemies that leave
 * lose their poison. A ring of projectiles is also spawned once per second. m_DOTEffectList tracks
 * the poison this phase applied, so ManagePhaseDone can end it after detaching the helper.
 */
using System;
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

public class SnakeBehavior : ComboPowerBehavior
{
	SnakeBehaviorData m_TypedData;
	PoisonStatusData m_DamageOverTimeData;
	TargetHelper m_TargetHelper;
	HitData m_HitData;
	List<PoisonEffect> m_DOTEffectList;
	float m_ProjectileCooldown;
	const float COMPLETE_REVOLUTION = 360f;
	
	public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);
		m_TypedData = aPhaseData as SnakeBehaviorData;
		m_DOTEffectList = new List<PoisonEffect>();
		m_HitData = CreateComboHitData(m_TypedData.m_FlatDamage, m_TypedData.m_AttackPowerPercent, m_TypedData.m_AttackColor, m_PowerData.PowerColor);
		m_HitData.HitFX = m_TypedData.m_HitFx;
		m_HitData.HitFXColors = m_TypedData.m_HitFxColorList;
		m_HitData.FxPoolName = "Power";
		GameAudioManager.Instance.Play2DSound(m_TypedData.m_AppearSfx, 1.0f, 0.0f);
		CreateDOTEffectData();
		AddCastingFx(m_Caster.VisualTransform);
		AddExplosion();
		AddAOEFx();
		
	}

	void AddExplosion()
	{
		PlayingFX auraFx = PlayComboFX(m_TypedData.m_ExplosionFx, transform.position, Vector3.zero, m_TypedData.m_ExplosionFxDuration, -1);
		auraFx.SetFxColor(m_TypedData.m_ExplosionFxColorList);
	}

	void AddCastingFx(Transform a_Transform)
	{
		PlayingFX auraFx = PlayComboFX(m_TypedData.m_AuraFx, a_Transform.position, Vector3.zero, m_RemainingTime + 3, m_RemainingTime);
		auraFx.SetFxColor(m_TypedData.m_AuraFxColorList);
		// The aura follows the caster's visual transform through SimpleFollow instead of being
		// parented to it.
		auraFx.gameObject.GetComponent<SimpleFollow>().m_Target = a_Transform;
	}

	void AddAOEFx()
	{
		PlayingFX m_AOEFxParticleSystem = PlayComboFX(m_TypedData.m_AOEFx, transform.position, Vector3.zero, m_RemainingTime + 3, m_RemainingTime);
		// The first ring fires one second after the area appears. CoroutineUpdate only counts down
		// once the TargetHelper created below exists.
		m_ProjectileCooldown = 1f;
		CreateTargetHelper();
	}

	protected override void CoroutineUpdate()
	{
		base.CoroutineUpdate();
		if (m_TargetHelper != null)
		{
			m_TargetHelper.UpdateTargets();
			// The countdown uses frame time. When it reaches zero it resets to a full second and
			// does not carry the overshoot over.
			m_ProjectileCooldown -= Time.deltaTime;
			if (m_ProjectileCooldown <= 0f)
			{
				AddProjectiles();
				m_ProjectileCooldown = 1f;
			}
		}
	}

	public override void ActivateEffects()
	{
	}

	void AddProjectile(float a_Angle)
	{
		PlayingFX snakeFx = PlayComboFX(m_TypedData.m_ProjectileFx, transform.position, Vector3.zero, m_RemainingTime, -1);
		// Gives a point one unit away on the horizontal plane at the given angle (0 degrees lies
		// along +x, 90 along +z). LookAt then turns the projectile so it travels that way.
		Vector3 startPosition = new Vector3 { x = transform.position.x + Mathf.Cos(a_Angle * Mathf.Deg2Rad), y = transform.position.y, z = transform.position.z + Mathf.Sin(a_Angle * Mathf.Deg2Rad) };
		SnakeBehaviorElement element = snakeFx.gameObject.GetComponent<SnakeBehaviorElement>();
		element.transform.LookAt(startPosition);
		element.Init(m_TypedData.m_ProjectileSpeed, m_TypedData.m_ProjectileMaxDistance, m_TypedData.m_ProjectileMaxAngleOscillation, m_TypedData.m_ProjectileAngleOscillationIncrementation, snakeFx);
		element.Move();
	}

	void AddProjectiles()
	{
		float firstProjectileAngle = UnityEngine.Random.value * COMPLETE_REVOLUTION;
		// With the default five projectiles the spacing is 72 degrees, so a random start of 30
		// gives 30, 102, 174, 246 and 318. A count of zero leaves the loop empty.
		float anglePerProjectile = COMPLETE_REVOLUTION / m_TypedData.m_ProjectileCount;

		for (int i = 0; i < m_TypedData.m_ProjectileCount; ++i)
		{
			AddProjectile(firstProjectileAngle + anglePerProjectile * i);
		}
	}

	void CreateDOTEffectData()
	{
		HitData data = CreateComboHitData(m_TypedData.m_DOTFlatDamage, m_TypedData.m_DOTDamagePercent, m_TypedData.m_DOTColor, m_PowerData.PowerColor);
		m_DamageOverTimeData = new PoisonStatusData()
		{
			m_Caster = m_Caster,
			m_HitData = data,
			HitFrequency = m_TypedData.m_DOTThick,
			m_Duration = m_Duration,
			m_PowerColor = m_PowerData.PowerColor,
			m_PowerElement = m_PowerData.m_PowerElement,
			m_StatusClass = typeof(PoisonEffect)
		};
	}

	void CreateTargetHelper()
	{
		m_TargetHelper = new TargetHelper()
		{
			OnCharacterAdded = OnCharacterAdded,
			OnCharacterRemoved = OnCharacterRemoved,
			RefreshTargetRule = RefreshTargetRule,
		};
	}

	public void DeleteTargetHelper()
	{
		if (m_TargetHelper != null)
		{
			m_TargetHelper.OnCharacterAdded = null;
			m_TargetHelper.OnCharacterRemoved = null;
			m_TargetHelper.RefreshTargetRule = null;
			// The callbacks are nulled before ClearTargets, so clearing cannot reach
			// OnCharacterRemoved through them.
			m_TargetHelper.ClearTargets();
			m_TargetHelper = null;
		}
	}

	void AddDOTEffect(CharacterController a_Enemy)
	{
		PoisonEffect DOTEffect = a_Enemy.GetComponent<PoisonEffect>();
		// A poison this caster applied earlier is ended and dropped from the list, so the fresh
		// one replaces it instead of stacking. A poison from another caster is not ended here.
		if (DOTEffect != null && DOTEffect.Caster == m_Caster)
		{
			DOTEffect.EndEffect();
			m_DOTEffectList.Remove(DOTEffect);
		}
		DOTEffect = a_Enemy.AddStatusEffect<PoisonEffect>(m_PowerData.PowerColor);
		if (DOTEffect != null)
		{
			DOTEffect.Init(m_DamageOverTimeData);
			m_DOTEffectList.Add(DOTEffect);
		}
	}

	void OnCharacterAdded(CharacterController a_Character)
	{
		a_Character.ReceiveHit(m_HitData);
		AddDOTEffect(a_Character);
	}

	void OnCharacterRemoved(CharacterController a_Character)
	{
		// Ends whichever PoisonEffect GetComponent returns for the leaving character and stops
		// tracking it.
		PoisonEffect DOTEffect = a_Character.GetComponent<PoisonEffect>();
		if (DOTEffect != null)
		{
			DOTEffect.EndEffect();
			m_DOTEffectList.Remove(DOTEffect);
		}
	}

	List<CharacterController> RefreshTargetRule()
	{
		return CombatEnemyUtil.FindEnemiesInRange(transform.position, m_TypedData.m_AOEFxRadius);
	}

	public override void ManagePhaseDone(bool aIsPhaseCanceled)
	{
		DeleteTargetHelper();
		if (m_DOTEffectList != null)
		{
			// Ends every poison still tracked, so targets still inside the zone when the phase
			// finishes lose it too.
			FunctionUtil.uForEach(m_DOTEffectList, a_DOTEffect => a_DOTEffect.EndEffect());
			m_DOTEffectList.Clear();
			m_DOTEffectList = null;
		}
	}
}
