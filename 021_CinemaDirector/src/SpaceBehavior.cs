/*
 * Creates a void zone at this behavior's position that puts a damage-over-time effect on
 * targetable characters while they stay inside it, and fires projectiles outward from the zone's
 * rim on a repeating cooldown. ActivateEffects builds both hit data sets and the shot interval,
 * spawns the zone, then calls Shoot. Each Shoot starts a Cooldown coroutine that calls Shoot
 * again, until the projectile count falls below zero. Zone and projectile callbacks keep
 * m_EnemiesInEffectZone, m_AddedDoTEffects and m_ProjectileList current. ManagePhaseDone halts the
 * chain, unsubscribes every handler and ends only the damage-over-time effects this class added.
 */
using BelmeZa;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpaceBehavior : ComboPowerBehavior 
{
	private const float COMPLETE_REVOLUTION = 360;
	private const float MAX_DISTANCE = 50f;
	private SpaceBehaviorData m_TypedData = null;
	private List<SpaceBehaviorProjectile> m_ProjectileList = null;
	/// <summary>
	/// Characters currently inside the zone, so a repeated enter event for the same character adds
	/// nothing twice.
	/// </summary>
	private List<CharacterController> m_EnemiesInEffectZone = null;
	/// <summary>
	/// Only the damage-over-time effects created here, keyed by character, so removal never ends an
	/// effect another source put on that character.
	/// </summary>
	private Dictionary<CharacterController, DamageOverTimeEffect> m_AddedDoTEffects = new Dictionary<CharacterController, DamageOverTimeEffect>();
	private SpaceBehaviorEffectZone m_EffectZone = null;
	private Coroutine m_Cooldown = null;
	private HitData m_HitData = null;
	private HitData m_DoTHitData = null;
	private float m_CooldownDuration = 0;
	private int m_ProjectileCount = 0;

	public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);
		m_TypedData = aPhaseData as SpaceBehaviorData;
	}

	public override void ActivateEffects()
	{
		m_ProjectileList = new List<SpaceBehaviorProjectile>();
		m_EnemiesInEffectZone = new List<CharacterController>();
		m_ProjectileCount = m_TypedData.m_ProjectileCount;
		// Shoot keeps firing while the count is zero or more, so a count of N gives N + 1 shots;
		// dividing by N + 1 spreads them over the phase, e.g. count 10 and duration 10 gives 11
		// shots about 0.91 s apart, the last at about 9.1 s.
		m_CooldownDuration = m_Duration / (m_ProjectileCount + 1);
		m_HitData = CreateComboHitData(m_TypedData.m_ProjectileFlatDamage, m_TypedData.m_ProjectileDamageRatio, Color.yellow, m_PowerData.PowerColor);
		m_DoTHitData = CreateComboHitData(m_TypedData.m_EffectZoneFlatDamage, m_TypedData.m_EffectZoneDamageRatio, Color.yellow, m_PowerData.PowerColor);
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedData.m_AppearSfx, transform.position, 0, 500);
		CreateVoid();
		Shoot();
	}

	private void CreateVoid()
	{
		GameObject lGameObject = PlayComboFX(m_TypedData.m_VoidFx, transform.position, Vector3.zero, -1, -1).gameObject;
		m_EffectZone = lGameObject.GetComponent<SpaceBehaviorEffectZone>();
		// Both handlers are removed in ManagePhaseDone, so the pooled zone stops reporting to this
		// behavior after the phase ends.
		m_EffectZone.m_CollisionSampler.OnCollisionStart += OnSingularityCollisionStart;
		m_EffectZone.m_CollisionSampler.OnCollisionEnd += OnSingularityCollisionEnd;
		// Pool entry and exit both disable the zone's collider, so it has to be switched on here
		// after spawning.
		m_EffectZone.EnableCollider(true);
	}
	
	private void OnSingularityCollisionStart(GameObject a_Enemy)
	{
		CharacterController lCharaController = a_Enemy.GetComponent<CharacterController>();
		
		if(lCharaController != null && lCharaController.IsTargetable() && !m_EnemiesInEffectZone.Contains(lCharaController))
		{
			m_EnemiesInEffectZone.Add(lCharaController);
			AddDoTEffect(lCharaController);
		}
	}

	/// <summary>
	/// A character that already has a damage-over-time effect is left untouched and not recorded,
	/// so leaving the zone later does not end that effect.
	/// </summary>
	private void AddDoTEffect(CharacterController a_Enemy)
	{
		DamageOverTimeEffect lDoTEffect = a_Enemy.GetComponent<DamageOverTimeEffect>();

		if(lDoTEffect != null)
		{
			return;
		}

		lDoTEffect = a_Enemy.AddStatusEffect<DamageOverTimeEffect>(m_PowerData.PowerColor);
		
		if (lDoTEffect != null)
		{
			DamageOverTimeData lDoTData = new DamageOverTimeData();
			lDoTData.HitFrequency = m_TypedData.m_EffectZoneTick;
			lDoTData.m_HitData = m_DoTHitData;
			lDoTData.m_EffectFXPoolName = "Power";
			lDoTData.m_Caster = m_Caster;
			// The effect gets the phase's remaining time when the character enters, so it cannot
			// outlast the phase.
			lDoTData.m_Duration = m_RemainingTime;
			lDoTData.m_CustomParent = a_Enemy.VisualReference.OverheadTransform;
			lDoTData.m_StatusClass = typeof(DamageOverTimeEffect);
			lDoTData.m_PowerColor = m_PowerData.PowerColor;
			lDoTData.m_PowerElement = m_PowerData.m_PowerElement;
			lDoTEffect.Init(lDoTData);
			m_AddedDoTEffects[a_Enemy] = lDoTEffect;
		}
	}
	
	private void OnSingularityCollisionEnd(GameObject a_Enemy)
	{
		CharacterController lCharaController = a_Enemy.GetComponent<CharacterController>();
		
		if(lCharaController != null && m_EnemiesInEffectZone.Contains(lCharaController))
		{
			m_EnemiesInEffectZone.Remove(lCharaController);
			RemoveDoTEffect(lCharaController);
		}
	}
	
	private void RemoveDoTEffect(CharacterController a_Enemy)
	{
		DamageOverTimeEffect lAddedEffect;
		
		if (!m_AddedDoTEffects.TryGetValue(a_Enemy, out lAddedEffect))
		{
			return;
		}
		
		m_AddedDoTEffects.Remove(a_Enemy);
		DamageOverTimeEffect lDoTEffect = a_Enemy.GetComponent<DamageOverTimeEffect>();
		
		// Ends the effect only if the component on the character is still the one recorded here;
		// if it was replaced, the new one keeps running.
		if (lDoTEffect != null && lDoTEffect == lAddedEffect)
		{
			lDoTEffect.EndEffect();
		}
	}

	private void Shoot()
	{
		StopCooldown();
		
		// ManagePhaseDone sets the count to -1, so a Shoot already in progress returns here
		// instead of firing.
		if(m_ProjectileCount <= -1)
		{
			return;
		}
		
		CreateProjectile();
		m_Cooldown = StartCoroutine(Cooldown());
	}

	private void CreateProjectile()
	{
		m_ProjectileCount--;
		// Random value in [0, 1) times 360 degrees, converted to radians for Cos and Sin.
		float lDegree = UnityEngine.Random.value * COMPLETE_REVOLUTION * Mathf.Deg2Rad;
		Vector3 lStartingPoint = transform.position;
		// The start is on the rim of the void at m_VoidFxRadius and the target is on the same ray
		// at MAX_DISTANCE, so the shot flies straight outward; e.g. angle 0 with radius 1.75
		// starts at x + 1.75 and aims at x + 50.
		lStartingPoint.x += Mathf.Cos(lDegree) * m_TypedData.m_VoidFxRadius;
		lStartingPoint.y = 1;
		lStartingPoint.z += Mathf.Sin(lDegree) * m_TypedData.m_VoidFxRadius;
		PlayingFX lPlayingFx = PlayComboFX(m_TypedData.m_ProjectileFx, lStartingPoint, Vector3.zero, m_TypedData.m_ProjectileDuration, -1);
		Vector3 lTargetPoint = transform.position;
		lTargetPoint.x += Mathf.Cos(lDegree) * MAX_DISTANCE;
		lTargetPoint.y = lStartingPoint.y;
		lTargetPoint.z += Mathf.Sin(lDegree) * MAX_DISTANCE;
		lPlayingFx.transform.LookAt(lTargetPoint);
		SpaceBehaviorProjectile lProjectile = lPlayingFx.GetComponent<SpaceBehaviorProjectile>();
		lProjectile.OnCollisionWall += OnCollisionWall;
		lProjectile.OnCollisionEnemy += OnCollisionEnemy;
		// Init records the current FX position as the start, so the FX has to be placed and turned
		// before this call.
		lProjectile.Init(m_TypedData.m_ProjectileSpeedDuration, lTargetPoint, lPlayingFx, m_TypedData.m_ProjectileAnimation);
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedData.m_LaunchSfx, lStartingPoint, 0, 500);
		m_ProjectileList.Add(lProjectile);
	}

	private void OnCollisionWall(SpaceBehaviorProjectile a_Projectile)
	{
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedData.m_HitSfx, a_Projectile.transform.position, 0, 500);
		PlayComboFX(m_TypedData.m_HitFx, transform.position, Vector3.zero, m_TypedData.m_HitFxDuration, -1);
		// Handlers are removed before the FX goes back to the pool, so a reused projectile cannot
		// call this behavior again.
		a_Projectile.OnCollisionWall -= OnCollisionWall;
		a_Projectile.OnCollisionEnemy -= OnCollisionEnemy;
		m_ProjectileList.Remove(a_Projectile);
		a_Projectile.m_PlayingFx.AddToPool();
	}
	
	private void OnCollisionEnemy(CharacterController a_Enemy, SpaceBehaviorProjectile a_Projectile)
	{
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedData.m_HitSfx, a_Projectile.transform.position, 0, 500);
		PlayComboFX(m_TypedData.m_HitFx, transform.position, Vector3.zero, m_TypedData.m_HitFxDuration, -1);
		a_Enemy.ReceiveHit(m_HitData);
		a_Projectile.OnCollisionWall -= OnCollisionWall;
		a_Projectile.OnCollisionEnemy -= OnCollisionEnemy;
		m_ProjectileList.Remove(a_Projectile);
		a_Projectile.m_PlayingFx.AddToPool();
	}
	
	private void StopCooldown()
	{	
		if(m_Cooldown != null)
		{
			StopCoroutine(m_Cooldown);
			m_Cooldown = null;
		}
	}

	private IEnumerator Cooldown()
	{
		float lTime = 0;
		
		while(lTime < m_CooldownDuration)
		{
			lTime += Time.deltaTime;
			yield return null;
		}
		
		Shoot();
	}
	
	public override void ManagePhaseDone (bool aIsPhaseCanceled)
	{
		// Setting the count to -1 makes any later Shoot return at once, even if a cooldown
		// finishes during teardown.
		m_ProjectileCount = -1;
		StopCooldown();
		
		if (m_ProjectileList != null)
		{
			int lCount = m_ProjectileList.Count;
			
			// In-flight projectiles are only unsubscribed here, so any hit they make afterward no
			// longer deals this behavior's damage.
			for (int lProjectileI = 0; lProjectileI < lCount; lProjectileI++)
			{
				m_ProjectileList[lProjectileI].OnCollisionWall -= OnCollisionWall;
				m_ProjectileList[lProjectileI].OnCollisionEnemy -= OnCollisionEnemy;
			}
			
			m_ProjectileList.Clear();
			m_ProjectileList = null;
		}
		
		if(m_EffectZone != null)
		{
			m_EffectZone.m_CollisionSampler.OnCollisionStart -= OnSingularityCollisionStart;
			m_EffectZone.m_CollisionSampler.OnCollisionEnd -= OnSingularityCollisionEnd;
			m_EffectZone = null;
		}
		
		if(m_EnemiesInEffectZone != null)
		{
			int lCount = m_EnemiesInEffectZone.Count;
			
			for (int lEnemyI = 0; lEnemyI < lCount; lEnemyI++)
			{
				// RemoveDoTEffect changes only the dictionary, so looping over the enemy list with
				// a fixed count is safe.
				RemoveDoTEffect(m_EnemiesInEffectZone[lEnemyI]);
			}
			
			m_EnemiesInEffectZone.Clear();
			m_EnemiesInEffectZone = null;
		}
	}
}
