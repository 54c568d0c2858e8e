/*
 * Casts the summoned-goblin power. UnleashPower spawns the launcher FX at the caster for the
 * power's duration, plays the spin sound and passes the data to that FX's GloblinAttack. When the
 * power ends, the spin sound stops, and each non-null summoned ally has its status effects ended
 * and is knocked out.
 */
using BelmeZa;
using UnityEngine;

public class GloblinAttackPower : Power 
{
	GloblinAttackData m_TypedPowerData;
	
	GloblinAttack m_GloblinAttack;
	
	PlayingFX m_GoblinLauncher;
	
	public GloblinAttackPower()
	{}
	
	public override void Cast()
	{		
		m_TypedPowerData = mPowerData.SpecificData as GloblinAttackData;
		
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}
	
	public override void UnleashPower()
	{
		base.UnleashPower();
		
		m_GoblinLauncher = PlayPowerFX(m_TypedPowerData.m_FXGloblinStem, mCaster.transform.position, Vector3.zero, GetDuration(), -1);
		MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound("Launcher_Spin", mCaster.transform.position);
		m_GloblinAttack = m_GoblinLauncher.GetComponent<GloblinAttack>();
		
		// This component's gameObject is passed as the caster, so it must carry the
		// KnightController that GloblinAttack reads.
		m_GloblinAttack.Init(m_TypedPowerData, gameObject);
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		MonoSingleton<BelmeZa.AudioManager>.Instance.StopSound("Launcher_Spin");
		if(m_GloblinAttack != null)
		{			
			var spawnedAllies = m_GloblinAttack.m_SpawnedAllies;
				
			if(spawnedAllies != null && spawnedAllies.Count >= 1)
			{					
				for(int i = 0; i < spawnedAllies.Count; ++i)
				{
					var ally = spawnedAllies[i];
					
					if(ally != null)
					{
						ally.EndAllStatusEffect();
						ally.GoKO();
					}
				}
			}				
		}			
			
	}
}
