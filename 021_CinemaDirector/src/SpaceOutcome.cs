/*
 * Drops projectiles one after another at random points around the caster. Each one explodes after
 * its fall and damages enemies within a radius around it. Shoot and the Cooldown coroutine call
 * each other with no count limit, so only ManagePhaseDone ends the stream of drops. The projectile
 * list holds the projectiles still falling, so their callbacks can be removed when the phase ends.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpaceOutcome : ComboPowerOutcome
{
	private SpaceOutcomeData m_TypedData = null;
	private List<SpaceOutcomeProjectile> m_ProjectileList = null;
	private Coroutine m_Cooldown = null;
	private HitData m_HitData = null;
	
	public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);
		m_TypedData = aPhaseData as SpaceOutcomeData;
	}

	public override void ActivateEffects()
	{
		m_HitData = CreateComboHitData(m_TypedData.m_FlatDamage, m_TypedData.m_AttackPowerPercent, m_TypedData.m_DamageColor, m_PowerData.PowerColor);
		m_ProjectileList = new List<SpaceOutcomeProjectile>();
		
		Shoot();
	}

	private void Shoot()
	{
		CreateProjectile();
		StopCooldown();
		m_Cooldown = StartCoroutine(Cooldown());
	}
	
	private void CreateProjectile()
	{
		Vector3 lStartingPoint = CombatEnemyUtil.GetRandomPositionAroundPosition(m_Caster.Position, m_TypedData.m_ProjectileSpawnZoneRadius, 0f, 0.7f);
		// Height is fixed just above ground, whatever height the random point had.
		lStartingPoint.y = 0.1f;
		PlayingFX lPlayingFx = PlayComboFX(m_TypedData.m_ProjectileFx, lStartingPoint, Vector3.zero, m_RemainingTime, -1);
		SpaceOutcomeProjectile lProjectile = lPlayingFx.GetComponent<SpaceOutcomeProjectile>();

		// Points outside the arena are moved to the nearest position the projectile's collider
		// fits inside.
		if(!MonoSingleton<CombatManager>.Instance.IsPositionInsideArena(lStartingPoint))
		{
			lProjectile.transform.position = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(lProjectile.m_PositionCollider, lStartingPoint, 0.0f);
		}
		
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedData.m_AppearSfx, lProjectile.transform.position, 0, 500);
		m_ProjectileList.Add(lProjectile);
		// The callback is attached before Init starts the fall timer, so a landing is never
		// missed.
		lProjectile.OnCollisionCallback += OnProjectileCollision;
		lProjectile.Init(m_TypedData.m_ProjectileFallDuration, lPlayingFx);
	}

	private void OnProjectileCollision(SpaceOutcomeProjectile a_Projectile)
	{
		a_Projectile.OnCollisionCallback -= OnProjectileCollision;
		CreateImpact(a_Projectile.transform.position);
		// The FX is kept for a fade of 3 seconds before it returns to the pool, while its damage
		// has already been applied.
		a_Projectile.m_Fx.FadeAndAddToPool(3f);
		m_ProjectileList.Remove(a_Projectile);
	}
	
	private void CreateImpact(Vector3 a_Position)
	{
		GameObject lFx = PlayComboFX(m_TypedData.m_ExplosionFx, a_Position, Vector3.zero, m_TypedData.m_ExplosionFxDuration, -1).gameObject;
		FXStartColor lStartColor = lFx.GetComponent<FXReference>().ChildFx.GetComponent<FXStartColor>();
		lStartColor.SetColor(m_TypedData.m_ExplosionFxColorArray);
		// Only colliders on the enemy layer are considered; null entries are skipped below.
		CharacterController[] lAliveList = CombatEnemyUtil.GetEnemiesInRange(a_Position, m_TypedData.m_ProjectileHitZoneRadius, null, 1 << LayerConstants.ENEMY).ToArray();
		
		for (int lEnemyI = 0; lEnemyI < lAliveList.Length; lEnemyI++)
		{
			if (lAliveList[lEnemyI] != null)
			{
				lAliveList[lEnemyI].ReceiveHit(m_HitData);
			}
		}
		
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedData.m_ExplodeSfx, a_Position, 0, 500);
		MonoSingleton<CombatManager>.Instance.SmallCameraShake();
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
		
		while(lTime < m_TypedData.m_ProjectileCooldown)
		{
			lTime += Time.deltaTime;
			yield return null;
		}
		
		Shoot();
	}

	public override void ManagePhaseDone(bool aIsPhaseCanceled)
	{
		// Stopping the cooldown ends the chain; projectiles still falling are unsubscribed, so
		// they land without exploding or dealing damage.
		StopCooldown();
		
		if (m_ProjectileList != null)
		{
			int lCount = m_ProjectileList.Count;
			
			for (int lProjectileI = 0; lProjectileI < lCount; lProjectileI++)
			{
				m_ProjectileList[lProjectileI].OnCollisionCallback -= OnProjectileCollision;
			}

			m_ProjectileList.Clear();
			m_ProjectileList = null;
		}
	}
}
