/*
 * Casts Rocketship at the nearest enemy, or at the caster when no enemy is found. UnleashPower
 * builds one HitData, spawns the rocket FX and starts two timed coroutines. After 0.5 seconds the
 * sphere collider is enabled and a speed change status is added to the FX's EffectZone. After 3.5
 * seconds the collider is disabled, and for about one second every frame damages enemies near the
 * rocket. m_EnemiesHit is shared across those frames, so each enemy takes at most one hit per
 * launch.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class RocketshipPower : Power
{
	private const string ACTIVATION_SOUND                      			= "Power_Rocketship";
	private const string CHARGE_SOUND									= "Rocketship_Charge";
	private const string TAKEOFF_SOUND									= "Rocketship_TakeOff";
	private const float  SLOW_WAIT_TIME                        			= 0.5f;
	private const float  TAKEOFF_DAMAGE_TIME 							= 3.5f;
	private const float  FX_DURATION 									= 5f;	
	private const float  FIRE_DURATION									= 1f;
	
	// Rocket Data
	private PlayingFX                           m_RocketFX 				= null;
	private RocketshipData						m_TypedPowerData		= null;
	private SphereCollider                      m_SlowCollider 			= null;
	private HitData                             m_HitData 				= null;
	
	//Enemies Hit
	private List<CharacterController>          	m_EnemiesHit 			= new List<CharacterController>();

	public RocketshipPower()
	{

	}

	public override void Cast()
	{
		m_TypedPowerData = mPowerData.SpecificData as RocketshipData;
		SetPowerData(mPowerData);
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

    public override void UnleashPower()
	{
		base.UnleashPower();

		// Emptying the list first lets enemies hit by a previous launch be hit again.
		m_EnemiesHit.Clear();
		m_HitData = new HitData(m_TypedPowerData.m_FlatDamage, mCaster, mPowerData.m_PowerElement)
		{
			PowerColor = mPowerData.PowerColor,
			AttackPowerPercent = m_TypedPowerData.m_AttackPowerPercent
		};
		m_RocketFX = PlayPowerFX(m_TypedPowerData.m_RocketFX, GetSpawnPosition(), Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
		MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(ACTIVATION_SOUND, m_RocketFX.transform, 1f);
		// The collider starts disabled. WaitAndSlow turns it on at 0.5 seconds and WaitAndDamage
		// turns it off again at 3.5 seconds.
		m_SlowCollider = m_RocketFX.GetComponent<SphereCollider>();
		m_SlowCollider.radius = m_TypedPowerData.m_SlowZoneDiameter;
		m_SlowCollider.enabled = false;

		// Both coroutines start in the same frame, so their waits run in parallel from the moment
		// of unleashing.
		StartCoroutine("WaitAndSlow");
		StartCoroutine("WaitAndDamage");
	}
		
	private Vector3 GetSpawnPosition()
	{
		CharacterController enemy = CombatEnemyUtil.GetClosestEnemy(mCaster.transform.position, null, true);
		Vector3 wantedPosition = Vector3.zero;

		if (enemy == null)
		{
			wantedPosition = mCaster.transform.position;
		}
		else 
		{
			wantedPosition = enemy.transform.position;
		}

		return wantedPosition;
	}
		
	private void ApplySlow()
	{
		MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(CHARGE_SOUND, m_RocketFX.transform, 1f);

		EffectZone effectZone = m_RocketFX.gameObject.GetComponent<EffectZone>();
		ChangeGlobalSpeedEffectData data = new ChangeGlobalSpeedEffectData();
		data.m_Duration = GetDuration();
		// The multiplier is GetEffect applied to m_SlowEffectPercent (0.15 by default), not the
		// raw percent.
		data.m_SpeedMultiplier = GetEffect(m_TypedPowerData.m_SlowEffectPercent);
		data.m_SlowFX = m_TypedPowerData.m_SlowFX;
		data.m_PowerColor = mPowerData.PowerColor;
		data.m_PoolName = "Power";
		data.m_StatusClass = typeof(ChangeGlobalSpeedEffect);
		effectZone.AddStatus(data);
	}

	private void ApplyDamageToEnemies()
	{
		// The centre is where the rocket was placed.
		List<CharacterController> enemiesHit = CombatEnemyUtil.GetEnemiesInRangeExcept(
			m_RocketFX.transform.position, m_TypedPowerData.m_DamageZoneDiameter, m_EnemiesHit);

		// The range query already excluded enemies in m_EnemiesHit, so each enemy is hit once even
		// though this runs every frame.
		foreach (var i in enemiesHit)
		{
			HitableObject hitableObject = i.GetComponent<HitableObject>();
			if (hitableObject)
			{
				hitableObject.ReceiveHit(m_HitData);
			}
			// Unity's object check skips recording an enemy object that no longer exists.
			if (i) 
			{
				m_EnemiesHit.Add(i);
			}
		}
	}

	private IEnumerator WaitAndSlow()
	{
		yield return new WaitForSeconds(SLOW_WAIT_TIME);
		m_SlowCollider.enabled = true;
		ApplySlow();
	}

	private IEnumerator WaitAndDamage()
	{
		yield return new WaitForSeconds(TAKEOFF_DAMAGE_TIME);
		m_SlowCollider.enabled = false;
		MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(TAKEOFF_SOUND, m_RocketFX.transform, 1f);
		
		float timer = 0f;
		// The loop runs one pass per frame until the summed frame times reach FIRE_DURATION. At 60
		// frames per second, that is about 60 damage passes.
		while(timer < FIRE_DURATION)
		{
			timer += Time.deltaTime;
			
			ApplyDamageToEnemies();
			
			yield return null;
		}
	}
	
	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		// Stopping the coroutines first prevents a pending slow or damage step from running after
		// the power has ended.
		StopAllCoroutines();

		if (m_SlowCollider != null)
		{
			m_SlowCollider.enabled = false;
		}

		if (m_EnemiesHit != null)
		{
			m_EnemiesHit.Clear();
			m_EnemiesHit = null;
		}
	}
}
