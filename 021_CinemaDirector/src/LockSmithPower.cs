using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lures every targetable enemy to a dropped chest, shakes it once per second until m_OpenDelay
/// elapses, then opens it and after m_ExplosionDelay damages enemies within m_ExplosionRange of the
/// spawn point.
/// </summary>
public class LockSmithPower : Power {
	// Hidden VARs
	private const string FALLING_SFX	= "LockSmith_Falling";
	private const string OPEN_SFX		= "LockSmith_Open";
	private const string EXPLOSION_SFX	= "LockSmith_Explosion";

	private const string CC_ID			= "LockSMithTaunt";
	private const string OPEN_TRIGGER	= "Open";
	private const string SHAKE_TRIGGER  = "Shake";
	private const string CLOSE_TRIGGER  = "Close";

	private const float EXPLOSION_LIFETIME = 2f; // We dont want destroy it really fast so we add spawn time to it
	private const float PADDING = 3f; // charactercontroller pivot - ground = padding

	// Essentials
	private LockSmithData m_PowerData;
	private Animator m_Animator;
	private PlayingFX m_ChestFX;
	private Vector3 m_SpawnPos;
	/// <summary>
	/// Parking spot for the chest after the explosion, far enough below the arena to be out of
	/// view.
	/// </summary>
	private Vector3 m_HiddingVector = new Vector3(0, -30f, 0);
	private CombatCamera m_Cam;

	public override void Cast()
	{
		// Cast runs before UnleashPower, so m_PowerData is always set by the time the coroutine
		// reads it.
		m_PowerData = mPowerData.SpecificData as LockSmithData;
		mCaster.CastPower(m_PowerData.GenericData.PowerID, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
		m_Cam = CombatManager.Instance.GetCombatCamera;
		m_SpawnPos = GetRandomPositionAroundCenter(m_PowerData.m_SpawnDistance, PADDING);

		// Play Chest Sound
		GameAudioManager.Instance.Play2DSound(FALLING_SFX);
		// Play Chest FX
		m_ChestFX = PlayPowerFX(m_PowerData.m_ChestFX, new Vector3(1000000f, 1000000f, 1000000f), Vector3.zero, GetDuration());
		// Cached because the chest is moved and its triggers are fired after the FX call returns.
		m_Animator = m_ChestFX.GetComponentInChildren<Animator>();
		StartCoroutine("WaitAndExplode");
	}

	/// <summary>
	/// Clears leftover Shake and Open triggers so a reused chest does not start in a stale
	/// animation state.
	/// </summary>
	private void OnChestPooled(PlayingFX aFX)
	{
		if (aFX == m_ChestFX)
		{
			if (m_Animator)
			{
				m_Animator.ResetTrigger(SHAKE_TRIGGER);
				m_Animator.ResetTrigger(OPEN_TRIGGER);
			}
		}
	}

	/// <summary>
	/// Spawn happens off-screen at a huge offset; the chest is only moved to m_SpawnPos one frame
	/// later, once it is active.
	/// </summary>
	private IEnumerator WaitAndExplode()
	{
		// This must be done to allow the pool set the GO active
		yield return null;

		// Set Chest Position
		m_ChestFX.transform.position = m_SpawnPos;
		// Taunt enemies
		TauntEnemies();
		// Activate chest shake
		m_Animator.SetTrigger(SHAKE_TRIGGER);
		// Wait before opening the chest, shaking it every second
		float timer = 0;
		// Counts down to the next shake; resets to 1 each time it reaches zero, so the chest
		// shakes roughly once per second while waiting.
		float second = 1;
		// Uses <= so the loop runs at least one frame even when m_OpenDelay is zero.
		while (timer <= m_PowerData.m_OpenDelay)
		{
			timer += Time.deltaTime;
			second -= Time.deltaTime;

			if (second <= 0f)
			{
				second = 1f;
				m_Animator.SetTrigger(SHAKE_TRIGGER);
			}

			yield return null;
		}

		// Play Chest Open Sound
		GameAudioManager.Instance.Play3DSound(OPEN_SFX, m_ChestFX.transform.position);
		// Play Chest Open Anims
		m_Animator.SetTrigger(OPEN_TRIGGER);
		// Play Dynamite FX and Wait for the delay.
		PlayPowerFX(m_PowerData.m_DynamiteFX, m_ChestFX.transform.position, Vector3.zero, m_PowerData.m_ExplosionDelay);
		// Wait for the explosion to trigger sound, damage and shake
		yield return new WaitForSeconds(m_PowerData.m_ExplosionDelay);
		// Play Chest Explosion Sound
		GameAudioManager.Instance.Play3DSound(EXPLOSION_SFX, m_ChestFX.transform.position);
		// Play Chest Explosion FX
		PlayPowerFX(m_PowerData.m_ExplosionFX, m_ChestFX.transform.position, Vector3.zero, EXPLOSION_LIFETIME).SetFxColor(m_PowerData.m_ExplosionColors);
		// The explosion FX is already placed, so hiding the chest here does not move the blast.
		m_ChestFX.transform.position = m_HiddingVector;
		if(m_Cam != null)
		{
			// Play Chest Explosion CameraShake
			m_Cam.AddCameraShake(m_PowerData.m_CamShake);
		}
		// Apply AoE and Damage to enemies
		HitEnemies();
		// Resets the animator before the chest returns to the pool.
		m_Animator.SetTrigger(CLOSE_TRIGGER);
		yield return new WaitForSeconds(0.5f);
		// The short wait lets the close animation start before the power ends and ManagePowerDone
		// clears the taunts.
		PowerActivationManager.Instance.ForcePowerDone(m_PowerData.GenericData.PowerID);
	}

	private void TauntEnemies()
	{
		TauntParams tauntParams			= new TauntParams();
		tauntParams.m_DistanceBufferRange = m_PowerData.m_TauntOffset;
		tauntParams.m_Duration			= m_PowerData.m_TauntDuration;
		tauntParams.m_TauntTransform	= m_ChestFX.transform;
		tauntParams.m_Icon				= EFX.TAUNT_ICON;
		tauntParams.m_PoolName			= "Power";
		List<CharacterController> targetableEnemies = CombatEnemyUtil.GetTargetableEnemyList();

		if (targetableEnemies != null)
		{
			for (int i = 0; i < targetableEnemies.Count; i++)
			{
				CharacterController enemy = targetableEnemies[i];
				if (enemy != null)
				{
					// Every targetable enemy is taunted, regardless of distance to the chest.
					enemy.GetCrowdControlled(new CrowdControlledInfo(CC_ID, typeof(TauntBehaviour), ECrowdControlPriority.FEARED, mPowerData.PowerColor, tauntParams));
				}
			}
		}
	}

	private void HitEnemies()
	{
		HitData hitData		= new HitData( m_PowerData.m_ExplosionFlatDmg, mCaster, mPowerData.m_PowerElement );
		hitData.PowerColor	= mPowerData.PowerColor;
		hitData.AttackPowerPercent = m_PowerData.m_ExplosionAtackPower;
		// Damage is centred on m_SpawnPos, which is where the chest was placed.
		List<CharacterController> gameEnemies = CombatEnemyUtil.GetEnemiesInRange( m_SpawnPos, m_PowerData.m_ExplosionRange );
		for (int i = 0; i < gameEnemies.Count; i++)
		{
			gameEnemies[i].ReceiveHit( hitData );
		}
	}

	private void ClearCCs()
	{
		List<CharacterController> enemies = CombatEnemyUtil.GetTargetableEnemyList();
		
		for (int i = 0; i < enemies.Count; i++)
		{
			CharacterController enemeyController = enemies[i];
			if( enemeyController != null && enemeyController.IsCrowdControlled( CC_ID ) )
			{
				enemeyController.ReleaseCrowdControl( CC_ID );
			}
		}
	}
	
	/// <summary>
	/// Stops the sequence if the power ends early and releases only the taunts tagged with this
	/// power's CC_ID.
	/// </summary>
	protected override void ManagePowerDone(bool a_IsPowerCanceled) {
		StopCoroutine("WaitAndExplode");
		if (a_IsPowerCanceled && m_Cam != null)
		{
			m_Cam.StopCamShake();
		}
		ClearCCs();
	}
}
