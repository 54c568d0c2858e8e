/*
 * Drops an emitter effect from above the combat zone center to the ground, then fires rotating
 * volleys of projectiles from it while the power stays active. UnleashPower builds the shared hit
 * data and starts SpawnActivateFX, which falls, plays the landing and ring effects, and then
 * starts FireNotes. Each projectile reports contact through OnAttackEnemy to AttackEnemy, which
 * damages the enemy and pools the projectile. ManagePowerDone stops every coroutine on this
 * component, including both of these.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class ToneOfPowerPower : Power
{
	const float END_FX_DURATION = 2f;
	const float ONE_SECOND = 1f;
	const float TWO_SECONDS = 2f;
	const float THREE_SECONDS = 3f;
	const float ONE_ROUND = 360f;

	ToneOfPowerData m_TypedPowerData;
	PlayingFX m_ActivateFX;
	HitData m_HitData;

	public override void Cast()
	{
		m_TypedPowerData = mPowerData.SpecificData as ToneOfPowerData;

		mCaster.CastPower(m_TypedPowerData.GenericData.PowerID, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();

		m_HitData = new HitData(m_TypedPowerData.m_FlatBaseDamage, mCaster, mPowerData.m_PowerElement);
		m_HitData.PowerColor = m_TypedPowerData.GenericData.PowerColor;
		m_HitData.AttackPowerPercent = m_TypedPowerData.m_AP;

		StartCoroutine(SpawnActivateFX());
	}

	IEnumerator SpawnActivateFX()
	{
		// The emitter lives for the power duration plus m_WaitingTimeFadeParticules and starts
		// fading at the duration.
		m_ActivateFX = PlayPowerFX(m_TypedPowerData.m_ActivateFX, GetSpawnPosition(), Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration());

		MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_AppearSFX, m_ActivateFX.transform.position);

		// The emitter falls at m_FallingSpeed until y is 0 or lower. A spawn point already at or
		// below 0 skips the fall entirely.
		while(m_ActivateFX.transform.position.y > 0f)
		{
			m_ActivateFX.transform.Translate(Vector3.down * m_TypedPowerData.m_FallingSpeed * Time.deltaTime);
			yield return null;
		}

		// The emitter snaps to exactly y = 0 to remove the overshoot from the last frame's step.
		m_ActivateFX.transform.position = new Vector3(m_ActivateFX.transform.position.x, 0f, m_ActivateFX.transform.position.z);
		PlayPowerFX(m_TypedPowerData.m_SmokeRingFX, m_ActivateFX.transform.position, Vector3.zero, THREE_SECONDS);

		yield return new WaitForSeconds(ONE_SECOND);
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_ActivateSFX, m_ActivateFX.transform.position);

		PlayPowerFX(m_TypedPowerData.m_GlowFX, m_ActivateFX.transform.position, Vector3.zero, THREE_SECONDS);
		PlayPowerFX(m_TypedPowerData.m_RingFX, m_ActivateFX.transform.position, Vector3.zero, MonoSingleton<PowerActivationManager>.Instance.RemainingTime + m_TypedPowerData.m_WaitingTimeFadeParticules, MonoSingleton<PowerActivationManager>.Instance.RemainingTime);

		StartCoroutine(FireNotes());
	}

	IEnumerator FireNotes()
	{
		int counter = 0;
		float startAngle = 0f;
		// angleGap spreads the cannons evenly, so 2 cannons are 180 degrees apart. rotationAngle
		// is 360 divided by the number of shots per turn: 360/(5/0.25) = 360/20 = 18 degrees by
		// default.
		float angleGap = ONE_ROUND / m_TypedPowerData.m_NbOfCanons;
		float rotationAngle = ONE_ROUND / (m_TypedPowerData.m_DurationPerTour / m_TypedPowerData.m_FireFequence);

		CharacterController enemy = CombatEnemyUtil.GetClosestEnemy(m_ActivateFX.transform.position);
		if(enemy != null)
		{
			// Vector3.Angle is unsigned, from 0 to 180. This offset is subtracted from every
			// projectile's rotation.
			startAngle = Vector3.Angle(m_ActivateFX.transform.right, enemy.Position - m_ActivateFX.transform.position);
		}

		while(MonoSingleton<PowerActivationManager>.Instance.PowerIsCurrentlyActive)
		{
			for(int i = 0; i < m_TypedPowerData.m_NbOfCanons; i++)
			{
				ToneOfPowerProjectile projectile = PlayPowerFX(m_TypedPowerData.m_ProjectileFX, m_ActivateFX.transform.position, m_ActivateFX.transform.forward, TWO_SECONDS).GetComponent<ToneOfPowerProjectile>();
				// The counter advances once per projectile, not once per volley. With 2 cannons,
				// volley k uses counter values 2k and 2k+1.
				projectile.transform.RotateAround(m_ActivateFX.transform.position, projectile.transform.up, -startAngle + rotationAngle*(counter++) + angleGap*i);
				projectile.transform.Translate(m_ActivateFX.transform.right  * m_TypedPowerData.m_Radius);
				// The launch direction is the projectile's offset from the emitter center,
				// normalized, so shots fly outward.
				projectile.Init(m_TypedPowerData, (projectile.transform.position - m_ActivateFX.transform.position).normalized);
				projectile.OnAttackEnemy += AttackEnemy;

				MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_FireSFX, projectile.transform.position);
			}

			// The active flag is checked once per volley, after this wait.
			yield return new WaitForSeconds(m_TypedPowerData.m_FireFequence);
		}

		PlayPowerFX(m_TypedPowerData.m_GlowFX, m_ActivateFX.transform.position, Vector3.zero, TWO_SECONDS);
		PlayPowerFX(m_TypedPowerData.m_DeintegartionFX, m_ActivateFX.transform.position, Vector3.zero, TWO_SECONDS);
	}

	void AttackEnemy(ToneOfPowerProjectile aProjectile, EnemyController aEnemy)
	{
		// The handler is removed first, so a second trigger on the same projectile cannot hit
		// again before it returns to the pool.
		aProjectile.OnAttackEnemy -= AttackEnemy;

		PlayPowerFX(m_TypedPowerData.m_ExplosiveImpactFX, aEnemy.transform.position, Vector3.zero, ONE_SECOND);
		PlayPowerFX(m_TypedPowerData.m_FlashFX, aProjectile.transform.position, Vector3.zero, ONE_SECOND);
		aEnemy.ReceiveHit(m_HitData);

		PlayingFX projectile = aProjectile.GetComponent<PlayingFX>();

		if(projectile != null)
			projectile.AddToPool();
	}

	Vector3 GetSpawnPosition()
	{
		Vector3 elementPosition;
		CombatZone combatZone = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone();

		if(combatZone == null)
		{
			// Without a combat zone, the emitter spawns one unit in front of the caster at the
			// caster's own height, not at m_StartHeight.
			elementPosition = mCaster.transform.position + mCaster.transform.forward;
		}
		else
		{
			elementPosition = combatZone.m_Center.transform.position + Vector3.up * m_TypedPowerData.m_StartHeight;
		}

		return elementPosition;
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		StopAllCoroutines();
	}
}
