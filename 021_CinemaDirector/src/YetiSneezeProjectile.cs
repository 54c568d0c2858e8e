/*
 * A sneeze projectile that flies in a given direction. On hitting something, it damages and slows
 * every enemy within the data's AOE range, then sends its effect back through AddToPool.
 */
using UnityEngine;

using System.Collections.Generic;
using BelmeZa;

public class YetiSneezeProjectile : DirectProjectile
{
	const string LAND_SFX = "YetiSneeze_Land" ;
	const float TARGET_LIFETIME = 3.0f ;
	/// <summary>
	/// Equals 1 &lt;&lt; 16, so only objects on layer 16 are gathered as enemies.
	/// </summary>
	const int ENEMY_LAYER_MASK = 65536 ;

	HitData m_HitData ;

	YetiSneezeData m_Data ;
	ChangeMoveSpeedEffectData m_SlowData ;



	public void Init(Vector3 aDirection, YetiSneezeData aData, HitData aHitData, ChangeMoveSpeedEffectData aSlowData)
	{
		m_Data = aData ;
		m_HitData = aHitData ;
		m_SlowData = aSlowData ;

		m_Direction = aDirection ;

		Shoot(m_Direction, m_Data.m_BulletSpeed) ;
	}
		

	protected override void OnHit(Collider aOther)
	{
		PlayingFX target = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_TargetFX, transform.position, Vector3.zero, TARGET_LIFETIME + m_Data.m_WaitingTimeFadeParticules, "Power", TARGET_LIFETIME) ;

		PlayingFX splashFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_SplashFX, transform.position, Vector3.zero, 2, "Power") ;
		splashFX.SetFxColor(m_Data.m_FXColors)  ;

		List<CharacterController> lEnemies = CombatEnemyUtil.GetEnemiesInRange(transform.position, m_Data.AOERange, null, ENEMY_LAYER_MASK) ;
		for(int i = 0 ; i < lEnemies.Count ; i++)
		{
			CharacterController lCurEnemy = lEnemies[i] ;

			if(lCurEnemy != null)
			{
				lCurEnemy.ReceiveHit(m_HitData) ;

				ChangeMoveSpeedEffect lSlowEffect =  lCurEnemy.GetComponent<ChangeMoveSpeedEffect>() ;
				// An existing slow is reset instead of a second one being added. The shared slow
				// data is applied only when a new effect is created.
				if(lSlowEffect != null)
				{
					lSlowEffect.Reset() ;
				}
				else
				{
                    lSlowEffect = lCurEnemy.AddStatusEffect<ChangeMoveSpeedEffect>(m_Data.GenericData.PowerColor) as ChangeMoveSpeedEffect ;
					if(lSlowEffect != null)
					{
						lSlowEffect.Init(m_SlowData) ;
					}
				}
			}

		}

		Kill() ;
	}

	public override void Kill()
	{
		// Overrides Kill without calling the base version. The projectile leaves through its
		// PlayingFX component's AddToPool.
		PlayingFX myFx = GetComponent<PlayingFX>() ;
		if(myFx != null)
		{
			myFx.AddToPool();
			myFx = null ;
		}
	}
}
