/*
 * Groups several RockNRumbleRock children under one pooled FX and turns the first rock that raises
 * OnDamageEnemy into a single area hit. Init wires every rock to ApplyDamage. ApplyDamage unhooks
 * all of them before hitting, and OnPowerDone unhooks them again and returns the FX to the pool.
 */
using BelmeZa;
using UnityEngine;
using System.Collections.Generic;

public class RockNRumbleRocks : MonoBehaviour
{
	public List<RockNRumbleRock>		m_Rocks;
	RockNRumbleAttackData				m_PowerData;
	HitData								m_HitData;

	public RockNRumbleRocks()
	{
		
	}

	public void Init( RockNRumbleData aData, HitData aHitData )
	{
		// Repackages the radius, FX and sound from RockNRumbleData so that both overloads share
		// one setup path.
		RockNRumbleAttackData powerData = new RockNRumbleAttackData(aData.m_AOE_Radius, aData.m_ImpactFX, aData.m_StoneExplosionFX, aData.m_HitSFX);

		Init(powerData, aHitData);
	}

	public void Init( RockNRumbleAttackData aData,  HitData aHitData)	
	{
		m_PowerData	= aData;
		m_HitData	= aHitData;

		for (int i = 0; i < m_Rocks.Count; i++)
		{
			m_Rocks[i].Init(aData, aHitData);
			m_Rocks[i].OnDamageEnemy += ApplyDamage;
		}
	}

	private void ApplyDamage( Vector3 aPos )
	{
		for (int i = 0; i < m_Rocks.Count; i++)
		{
			// Unsubscribing every rock at the first impact keeps later rock impacts from dealing
			// the area damage again.
			m_Rocks[i].OnDamageEnemy -= ApplyDamage;

		}

		List<CharacterController> enemiesHit = CombatEnemyUtil.GetEnemiesInRange(aPos, m_PowerData.m_AOE_Radius, null);

		if (enemiesHit != null) {
			for (int i = 0; i < enemiesHit.Count; i++)
			{
				// Untargetable enemies inside the radius get neither the impact FX nor the damage.
				if (enemiesHit[i].IsTargetable())
				{
					FXManager fxManager = MonoSingleton<FXManager>.Instance;
					fxManager.PlayFX(m_PowerData.m_ImpactFX, enemiesHit[i].Position, Vector3.zero, 0.5f);
					enemiesHit[i].ReceiveHit(m_HitData);
				}
			}

		}
	}

	public void OnPowerDone()
	{
		PlayingFX playingFX = GetComponent<PlayingFX>();

		for (int i = 0; i < m_Rocks.Count; i++)
		{
			m_Rocks[i].OnDamageEnemy -= ApplyDamage;
		}

		if (playingFX != null)
		{
			playingFX.AddToPool();
		}
	}
}
