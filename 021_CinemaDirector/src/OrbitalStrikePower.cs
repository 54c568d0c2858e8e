/*
 * Repeatedly marks and bombards enemies near the caster. Cast stores the typed data and asks the
 * caster to cast, which calls UnleashPower. UnleashPower builds one HitData that every shot
 * shares, plays a casting effect on the caster and starts an endless targeting loop. The loop ends
 * only when ManagePowerDone stops all coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;


public class OrbitalStrikePower : Power {

	static readonly string m_sTargetSFX = "OrbitalStrike_Target";
	static readonly string m_sBeamSFX = "OrbitalStrike_Beam";

	private const float FX_LIFETIME = 2f;
	private const float CASTING_LIFETIME = 3f;

	private OrbitalStrikeData m_PowerData;
	private HitData m_HitData;

	public override void Cast()
	{
		m_PowerData = mPowerData.SpecificData as OrbitalStrikeData;
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}
	
	public override void UnleashPower()
	{
		base.UnleashPower();
		m_HitData = new HitData(m_PowerData.m_FlatBaseDmg, mCaster, mPowerData.m_PowerElement);
		m_HitData.PowerColor = mPowerData.PowerColor;
		m_HitData.AttackPowerPercent = m_PowerData.m_AttackPower;

		PlayingFX casting = PlayPowerFX (m_PowerData.m_CastingFX, mCaster.Position, Vector3.zero, CASTING_LIFETIME + m_PowerData.m_WaitingTimeFadeParticules, CASTING_LIFETIME);
		casting.transform.SetParent (mCaster.transform);
		casting.SetFxColor (m_PowerData.m_CastingColors);

		
		StartCoroutine ("TargetAndShootEnemies");
	}


	private IEnumerator TargetAndShootEnemies()
	{
		CharacterController target = null;
		Vector3 spawnPos = Vector3.zero;
		
		while (true) {
			target = GetTarget ();
			// When no enemy is found, the shot lands instead at a random point within
			// m_SpawnRangeAroundKnight of the caster.
			spawnPos = target == null ? GetRandomPositionAroundCaster (m_PowerData.m_SpawnRangeAroundKnight, 0f, null, 0.2f) : target.Position;
			MonoSingleton<GameAudioManager>.Instance.Play3DSound (m_sTargetSFX,  spawnPos, 0f, 500f);
			PlayingFX crossHair = PlayPowerFX (m_PowerData.m_CrosshairFX, spawnPos, Vector3.zero, FX_LIFETIME + m_PowerData.m_WaitingTimeFadeParticules, FX_LIFETIME);
			if(target != null) {
				// Parenting to the target makes the crosshair, and later the beam, follow the
				// enemy while the waits run.
				crossHair.transform.SetParent(target.transform);
			}
			
			yield return new WaitForSeconds (m_PowerData.m_CDBeforeBeam);
		
			MonoSingleton<GameAudioManager>.Instance.Play3DSound (m_sBeamSFX,  spawnPos, 0f, 500f);
			// The beam uses the target's position after the wait, which may differ from spawnPos,
			// where the beam sound plays.
			PlayingFX beam = PlayPowerFX (m_PowerData.m_BeamFX, null == target ?spawnPos :target.Position, Vector3.zero, FX_LIFETIME + m_PowerData.m_WaitingTimeFadeParticules, FX_LIFETIME);
			if(target != null) {
				beam.transform.SetParent(target.transform);
			}
			
			yield return new WaitForSeconds(m_PowerData.m_DelayBeforeDmg);
			// Damage is applied where the beam is now, so a beam parented to its target tracks a
			// moving enemy. With the default values, one cycle takes 2 + 0.5 + 3 = 5.5 seconds.
			HitEnemies(beam.transform.position);
			
			yield return new WaitForSeconds (m_PowerData.m_CDBetweenShot);
		}
	
	}

	private void HitEnemies(Vector3 aHitPosition)
	{
		
		List<CharacterController> toHitEnemies = CombatEnemyUtil.GetEnemiesInRange (aHitPosition, m_PowerData.m_ExplosionRange, null);
		
		if (toHitEnemies != null) {
			for (int i = 0; i < toHitEnemies.Count; i++) {
				CharacterController enemy = toHitEnemies [i];
				if (enemy != null) {
					enemy.ReceiveHit (m_HitData);
				}
			}
			
			// Null entries are skipped, and the list is cleared once every enemy in it has been
			// hit.
			toHitEnemies.Clear ();
			toHitEnemies = null;
		}
		
	}
	
	private CharacterController GetTarget()
	{
		CharacterController target = null;
	
		
		target = CombatEnemyUtil.GetClosestEnemy (mCaster.Position, null, true); 
		
		
		
		return target;
	}






	protected override void ManagePowerDone (bool a_IsPowerCanceled)
	{
		StopAllCoroutines();
	}
}
