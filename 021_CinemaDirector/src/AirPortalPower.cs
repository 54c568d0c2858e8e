/*
 * Sends each targetable enemy that is not immune to crowd control through a portal. These enemies
 * go idle, lose physics and are paused once they are below MAX_Y_DROP. An exit portal then opens
 * at the combat zone centre, or at the caster, and drops them one at a time with a downward
 * impulse. A second coroutine watches the dropped enemies: on landing, each is unpaused, its stun
 * ends and it deals area damage at the impact point. When the affected count reaches zero the
 * power forces itself done. ManagePowerDone stops the coroutines, restores enemy collisions and
 * resets any enemy still portaled or falling.
 */
using BelmeZa;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AirPortalPower : Power
{
	/// <summary>
	/// Enemies below this height count as inside the portal and are paused.
	/// </summary>
	const float MAX_Y_DROP  = -10f;
	const float MAX_FX_DURATION = 5f;
	const float DROP_DUR_PER_ENEMY = 2f;
	const string APPEAR_SFX = "PortalAppear_SFX";
	const string EXIT_SFX = "PortalExitAppear_SFX";
	const string FALL_SFX = "PortalFall_SFX";
	
	AirPortalData mData;
	List<CharacterController> mPortaledEnemies;
	List<CharacterController> mDroppedEnemies;
	HitData mDropHitData;
	PlayingFX mTopPortal;
	Vector3 mChosenPortalPosition;
	/// <summary>
	/// Enemies still to land. It is decremented on ground contact, and zero ends the power.
	/// </summary>
	int mNumOfAffectedEnemies;
	/// <summary>
	/// Makes sure ForcePowerDone is requested only once.
	/// </summary>
	bool mPowerEnded;
	bool allEnemiesKinematic;
	
	public override void Cast()
	{
		mData = mPowerData.SpecificData as AirPortalData;
		
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}
	
	public override void UnleashPower()
	{
		base.UnleashPower();
	
		mPortaledEnemies = new List<CharacterController>();
		mDroppedEnemies = new List<CharacterController>();
		allEnemiesKinematic = false;
		mPowerEnded = false;
	
		mDropHitData = new HitData(mData.m_FlatDamage, mCaster, mPowerData.m_PowerElement)
		{
			AttackPowerPercent = mData.m_AttackPowerPercent,
			PowerColor = mPowerData.PowerColor
		};
	
		CombatZone combatZone = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone();
		mChosenPortalPosition = combatZone != null ? combatZone.m_Center.position : mCaster.Position;
		
		mNumOfAffectedEnemies = 0;
		List<CharacterController> enemyList = CombatEnemyUtil.GetTargetableEnemyList();
		//Add two off each enemy in list as intro time 
		mData.Duration = 2f + (enemyList.Count * DROP_DUR_PER_ENEMY);
		
		CollectPortalTargets(enemyList);
	}
	
	#region Enemy Logic
	
	void CollectPortalTargets(List<CharacterController> aEnemyList)
	{
		if (aEnemyList != null)
		{
			for (int i = 0; i < aEnemyList.Count; i++)
			{
				if (!aEnemyList[i].IsImmuneToCrowdControl)
				{
					mNumOfAffectedEnemies++;
					CharacterController curEnemy = aEnemyList[i];
				
					curEnemy.GoIdle();
					curEnemy.DisablePhysics(true, false, false);
					PlayPowerFX(mData.m_SpawnFX, curEnemy.Position, Vector3.zero, MAX_FX_DURATION);
					mPortaledEnemies.Add(curEnemy);
					MonoSingleton<GameAudioManager>.Instance.Play3DSound(APPEAR_SFX, curEnemy.transform.position);
				}
			}
			
			aEnemyList.Clear();
			aEnemyList = null;
		}
	
		// Starts even when no enemy qualifies. An empty portal list passes the pause check at
		// once, and the zero count then ends the power.
		StartCoroutine("PortalEnemies");
	}
	
	IEnumerator PortalEnemies()
	{
		//Wait for all enemies to go in the portal.
		while(!allEnemiesKinematic)
		{
			// Polls at the end of each frame until every portaled enemy is paused.
			allEnemiesKinematic = StopEnemiesBeforeKillHack();
			yield return new WaitForEndOfFrame();
		}
		
		yield return new WaitForSeconds(mData.m_ExitPortalAppearDelay);
		
		// The ground check starts before any drop, so it is already watching when the first enemy
		// falls.
		StartCoroutine("CheckForEnemyGroundHit");
		
		float duration = GetDuration();
		// The portal FX lasts for the power's duration plus the fade time.
		mTopPortal = PlayPowerFX(mData.m_PortalFX, mChosenPortalPosition, Vector3.zero, duration + mData.m_WaitingTimeFadeParticules, duration);
		
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(EXIT_SFX, mTopPortal.transform.position);
		
		yield return new WaitForSeconds(mData.m_StartDropEnemiesDelay);
		
		while(mPortaledEnemies.Count > 0)
		{
			DropEnemy();

			if (mData.m_IsRandomDropInterval)
			{
				yield return new WaitForSeconds(Random.Range(mData.m_MinDropInterval, mData.m_MaxDropInterval));
			}
			else
			{
				yield return new WaitForSeconds(mData.m_EnemyDropInterval);
			}
		}

		// Never exits by itself. It keeps checking until StopAllCoroutines in ManagePowerDone.
		while(true)
		{
			if(!mPowerEnded && mNumOfAffectedEnemies <= 0)
			{
				 mPowerEnded = true;
				 MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mData.GenericData.PowerID);
			}
			
			yield return new WaitForEndOfFrame();
		}
	}
	
	void DropEnemy()
	{
		CharacterController enemyToDrop = FunctionUtil.uGetOne(mPortaledEnemies);
		// Removed here so each enemy is dropped only once.
		mPortaledEnemies.Remove(enemyToDrop);
					
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(FALL_SFX, enemyToDrop.transform.position);
					
		Vector3 pos = CombatEnemyUtil.GetRandomPositionAround(mTopPortal.transform, mData.m_MaxDropRadiusAroundPortal, 0, mData.m_HeightToPlacePortal);
		enemyToDrop.transform.position = pos;
		
		enemyToDrop.EnablePhysics();
					
		PlayPowerFX(mData.m_ApparitionFX, pos, Vector3.zero, MAX_FX_DURATION);
					
		// Enemy-to-enemy collisions stay off while enemies fall. ManagePowerDone turns them back
		// on.
		Physics.IgnoreLayerCollision(LayerConstants.ENEMY, LayerConstants.ENEMY, true);
		enemyToDrop.GetComponent<Rigidbody>().AddForce(Vector3.down * mData.m_ExitPortalSpeed, ForceMode.Impulse);
		
		mDroppedEnemies.Add(enemyToDrop);
	}
	
	IEnumerator CheckForEnemyGroundHit()
	{
		CharacterController enemyToRemove = null;
		
		while(true)
		{
			for (int i = 0; i < mDroppedEnemies.Count; i++)
			{
				// Removing at i and then decrementing i keeps the loop on the element that shifted
				// into that slot.
				if(mDroppedEnemies[i].IsGrounded())
				{
					mNumOfAffectedEnemies--;
					
					enemyToRemove = mDroppedEnemies[i];
					
					Vector3 impactPoint = enemyToRemove.Position;
						
					enemyToRemove.SetPaused(false);
					StunnedEffect effect = enemyToRemove.GetComponent<StunnedEffect>();
					if(effect)
					{
						effect.EndEffect();
					}

				
					PlayPowerFX(mData.m_ImpactFX, impactPoint, Vector3.zero, MAX_FX_DURATION);
					// Every landing reuses the same hit data built at unleash.
					HitEnemiesInAOE(impactPoint);
					mDroppedEnemies.RemoveAt(i);
					i--;
				}
			}
			
			// Landed enemies are removed in the loop above; this removes the last one if still listed.
			if(enemyToRemove && mDroppedEnemies.Contains(enemyToRemove))
			{
				mDroppedEnemies.Remove(enemyToRemove);
			}
			
			yield return null;
		}
	}
	
	void HitEnemiesInAOE(Vector3 impactPoint)
	{
		List<CharacterController> enemies = CombatEnemyUtil.GetEnemiesInRange(impactPoint, mData.m_DropAoeRange);
		
		//Camera shake
		MonoSingleton<CombatManager>.Instance.AddCameraShake(mData.m_CamShake);
		
		for (int i = 0; i < enemies.Count; i++)
		{
			enemies[i].ReceiveHit(mDropHitData);
		}
	}

	bool StopEnemiesBeforeKillHack()
	{
		bool allStopped = true;

		// The first pass pauses enemies below the threshold, and the second reports whether all
		// are paused. An empty list returns true.
		for (int i = 0; i < mPortaledEnemies.Count; i++)
		{
			CharacterController currentPortaledEnemy = mPortaledEnemies[i];

			if (currentPortaledEnemy.Position.y < MAX_Y_DROP)
			{
				currentPortaledEnemy.DisablePhysics(true, false, true);
				currentPortaledEnemy.SetPaused(true);
			}
		}

		for (int i = 0; i < mPortaledEnemies.Count; i++)
		{
			if (! mPortaledEnemies[i].IsPaused)
			{
				allStopped = false;
				break;
			}
		}

		return allStopped;
	}
	
	void ResetEnemy(CharacterController enemy, bool isPowerCancelled)
	{
		enemy.transform.position = new Vector3(enemy.Position.x, 2f, enemy.Position.z); //HAAAACK Enemies fly to infinity if they hit the ground too fast.
		
		// The apparition FX plays only on a cancel and only while no knight is KO.
		if(!MonoSingleton<CombatManager>.Instance.HasOneKnigthKO && isPowerCancelled)
			MonoSingleton<FXManager>.Instance.PlayFX(mData.m_ApparitionFX, enemy.transform.position, Vector3.zero, MAX_FX_DURATION, "Power");
		
		enemy.EnablePhysics();
		
		enemy.SetPaused(false);
		StunnedEffect effect = enemy.GetComponent<StunnedEffect>();
		if(effect)
		{
			effect.EndEffect();
		}
	}
	#endregion Enemy Logic
	
	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		// Stops both drop and landing coroutines, so no enemy is dropped or lands after this.
		StopAllCoroutines();
		
		Physics.IgnoreLayerCollision(LayerConstants.ENEMY, LayerConstants.ENEMY, false);
		
		if(mDroppedEnemies != null)
		{
			for (int i = 0; i < mDroppedEnemies.Count; i++)
			{
				ResetEnemy(mDroppedEnemies[i], a_IsPowerCanceled);
			}
			
			mDroppedEnemies.Clear();
			mDroppedEnemies = null;
		}
		
		if(mPortaledEnemies != null)
		{
			for (int i = 0; i < mPortaledEnemies.Count; i++)
			{
				ResetEnemy(mPortaledEnemies[i], a_IsPowerCanceled);
			}
			
			mPortaledEnemies.Clear();
			mPortaledEnemies = null;
		}

		mNumOfAffectedEnemies = 0;
	}
}
