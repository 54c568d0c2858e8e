/*
 * Launches projectiles that arc to random points around a spawn point and become enemies where
 * they land. Init stores the data and starts PlayEffect, which fires the projectiles one by one,
 * subscribes to each one's landing callback, then waits until every landing has produced an enemy.
 * Each landing starts SpawnEnemy, which creates the enemy and increments m_SpawnDone, the counter
 * PlayEffect waits on. With power data, the enemies are goblins with raised stats and a timed
 * summoned-ally effect. With null data, the enemy type comes from a RandomEnemySpawner and the
 * object destroys itself at the end.
 */
using ObreVik;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class GloblinAttack : MonoBehaviour
{
	private const string PLAY_EFFECT_ID = "PlayEffect";

	private const float LAUNCH_FX_LIFETIME = 3f;
	
	private const float LAUNCH_FX_FADETIME = 1f;
    
	private const float SPAWN_FX_LIFETIME = 3f;
	
	private const float SPAWN_FX_FADETIME = 1f;
	
	private const float SPAWN_DELAY = 3.5f;
	
	private const float APPLY_EFFECT_DELAY = 0.1f;
	
	private const float SPAWNER_DELAY = 1f;
    
	private const float DEFAULT_SPAWN_RANGE = 3.0f;
	
	private const float DEFAULT_MAX_SPAWN_HEIGHT = 4.0f;
	
	public GameObject m_FXCasting;
	
	public GameObject m_FXSpin;
	
	public Transform m_SpawnPoint;
	
	/// <summary>
	/// Counts enemies created by SpawnEnemy. PlayEffect polls it, and SpawnEnemy uses it to shorten
	/// the duration of later allies.
	/// </summary>
	private int m_SpawnDone = 0;
	
	private float m_SpawnRange = 0;
	
	private float m_MaxSpawnHeight = 0;
	
	public int m_SpawnCount = 3;
	
	public RData m_LaunchEffect;
	
	public RData m_SpawnEffect;
	
	public RData m_DieEffect;
	
	private GameObject m_Caster;
	
	private GloblinAttackData m_TypedPowerData = null;
	
	/// <summary>
	/// Every enemy spawned is added here; GloblinAttackPower ends their effects and knocks them out
	/// when the power ends.
	/// </summary>
	public List<CharacterController> m_SpawnedAllies = new List<CharacterController>();
		
	public void Init(GloblinAttackData aTypedPowerData, GameObject aCaster)
	{
		m_TypedPowerData = aTypedPowerData;
 
		// Null data selects the standalone mode: default range and height, and m_SpawnCount and
		// the RData fields as set on the component.
		if(m_TypedPowerData != null)
		{
			m_LaunchEffect = m_TypedPowerData.m_LaunchEffect;
			m_SpawnEffect = m_TypedPowerData.m_SpawnEffect;
			m_DieEffect = m_TypedPowerData.m_DieEffect;
			m_SpawnRange = m_TypedPowerData.m_SpawnRange;
			m_MaxSpawnHeight = m_TypedPowerData.m_MaxSpawnHeight;
		}
		else
		{
			m_SpawnRange = DEFAULT_SPAWN_RANGE;
			m_MaxSpawnHeight = DEFAULT_MAX_SPAWN_HEIGHT;
		}
		
		m_Caster = aCaster;
		
		m_SpawnDone = 0;
		
		StopCoroutine(PLAY_EFFECT_ID);
		StartCoroutine(PLAY_EFFECT_ID);
	}
		
	private IEnumerator PlayEffect()
	{
		
		if(m_FXCasting != null)
		{
			m_FXCasting.SetActive(true);
		}
		
		if(m_FXSpin != null)
		{
			m_FXSpin.SetActive(true);
		}
		
		yield return new WaitForSeconds(1.0f);
		
		if(m_TypedPowerData != null)
		{
			// Random.Range with ints excludes its upper bound, so the count is upperBound - 1 or
			// upperBound. For example, an effect of 3.2 rounds up to 4, giving 3 or 4 launches.
			var upperBound = (int)Mathf.Ceil(PowerUtil.GetEffect(m_TypedPowerData.m_SpawnCount, m_TypedPowerData.GenericData.PowerColor));			
			m_SpawnCount = UnityEngine.Random.Range(upperBound - 1, upperBound + 1);
		}
		
		int spawnCount = 0;
        
		while (spawnCount < m_SpawnCount)
		{
            GameObject trailSkull = MonoSingleton<FXManager>.Instance.PlayFX(m_LaunchEffect, m_SpawnPoint.position, Vector3.zero, LAUNCH_FX_LIFETIME, "Power", LAUNCH_FX_FADETIME, false, false).gameObject;	
			
			// m_IsAlly is set while the pooled object is inactive, and it is true only when power
			// data exists.
			trailSkull.SetActive(false);
			trailSkull.GetComponent<TrajectoryPrediction>().m_IsAlly = (m_TypedPowerData != null);
			trailSkull.SetActive(true);
            trailSkull.transform.position = m_SpawnPoint.position;
            trailSkull.GetComponent<TrajectoryPrediction>().Init(string.Empty, true);
			
			// Example: with range 3, the target is up to 3 units from the spawn point
			// horizontally, at height zero.
			Vector2 randomPos = UnityEngine.Random.insideUnitCircle * m_SpawnRange;
			
			Vector3 goal = m_SpawnPoint.position + new Vector3(randomPos.x, 0.0f, randomPos.y);
			
			goal.y = 0.0f;
			
            // BallisticVel receives the goal, the start point and m_MaxSpawnHeight, and its result
            // becomes the launch velocity.
            trailSkull.GetComponent<Rigidbody>().velocity = trailSkull.GetComponent<TrajectoryPrediction>().BallisticVel(goal, m_SpawnPoint.position, m_MaxSpawnHeight);
			
			// Subscribed once per launch and removed in OnEnemySpawn, so each launcher reports one
			// landing.
			trailSkull.GetComponent<GloblinAttackEnemyLauncher>().OnEnemySpawn += OnEnemySpawn;			
			
			++spawnCount;
			
			if(m_TypedPowerData != null)
			{
				yield return new WaitForSeconds(m_TypedPowerData.m_SpawnRate);
			}
			else
			{
				yield return new WaitForSeconds(1.0f);
			}			
		}

		// After the last launch, waits 3 seconds, then checks every frame until each launch has
		// produced an enemy.
		yield return new WaitForSeconds(3.0f);
				
		while(m_SpawnDone < m_SpawnCount)
		{
			yield return null;	
		}
		
		if(m_TypedPowerData == null)
		{		
			Destroy(gameObject);
		}
	}
	
	private void OnEnemySpawn(GloblinAttackEnemyLauncher aAttackEnemyLauncher, Vector3 aPos)
	{
		if(aAttackEnemyLauncher != null)
		{
			// Unsubscribing before the launcher pools itself keeps a reused launcher from calling
			// this object again.
			aAttackEnemyLauncher.OnEnemySpawn -= OnEnemySpawn;
		}
		
		// Started by name, with the landing position as its argument.
		StartCoroutine("SpawnEnemy", aPos);
	}
	
	private IEnumerator SpawnEnemy(Vector3 aPos)
	{
		GameObject spawnEffect = MonoSingleton<FXManager>.Instance.PlayFX(m_SpawnEffect, aPos, Vector3.zero, SPAWN_FX_LIFETIME, "Power", SPAWN_FX_FADETIME, false, false).gameObject;
		MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound("Goblin_Spawning_SFX", spawnEffect.transform.position);
 
		yield return new WaitForSeconds(1.0f);
		
		EnemyController enemy;
		
		if(m_TypedPowerData == null)
		{
			enemy = MonoSingleton<EnemySpawnManager>.Instance.CreateEnemy(GetComponent<RandomEnemySpawner>().GetEnemyType(), aPos);
		}
		else
		{
			enemy = MonoSingleton<EnemySpawnManager>.Instance.CreateEnemy(EEnemy.GOBLIN, aPos, null, EPowerColor.RED);
			enemy.m_PowerElement = m_TypedPowerData.GenericData.m_PowerElement;
			// Level is the caster knight's level plus m_LevelUpgraded, which is 10 by default, so
			// m_Caster must carry a KnightController.
			enemy.Stats.Level = m_Caster.GetComponent<KnightController>().Stats.Level + m_TypedPowerData.m_LevelUpgraded;
			SetEnemyStats(enemy);
			enemy.SetTarget(CombatEnemyUtil.GetRandomEnemy());
		}
		
		yield return new WaitForSeconds(APPLY_EFFECT_DELAY);
		
		if(m_TypedPowerData != null)
		{
			var goblinEffect = enemy.AddStatusEffect<SummonedAllyEffect>(m_TypedPowerData.GenericData.PowerColor);
			
			if(goblinEffect != null)
			{		
	            SummonedAllyEffectData summonedAllyEffectData = new SummonedAllyEffectData();
                
				summonedAllyEffectData.m_GlowEffect = m_TypedPowerData.m_GlowEffect;
				summonedAllyEffectData.m_DeathFX = m_DieEffect;
				// Later goblins get less time. If GetDuration returns 20, the first gets 20 - 3.5
				// - 0 = 16.5 seconds and the third gets 20 - 3.5 - 2 = 14.5.
				summonedAllyEffectData.m_Duration = PowerUtil.GetDuration(m_TypedPowerData.Duration, m_TypedPowerData.GenericData.PowerColor) - SPAWN_DELAY - (SPAWNER_DELAY * m_SpawnDone);
				summonedAllyEffectData.m_Caster = m_Caster.GetComponent<CharacterController>();
				summonedAllyEffectData.m_StatusClass = typeof(SummonedAllyEffect);
				summonedAllyEffectData.m_PowerColor = m_TypedPowerData.GenericData.PowerColor;
				summonedAllyEffectData.m_PowerElement = m_TypedPowerData.GenericData.m_PowerElement;
	            goblinEffect.Init(summonedAllyEffectData);
			}			
		}				
		
		// Incremented last, so PlayEffect only finishes after this enemy is fully set up. In
		// standalone mode the enemy is also listed.
		m_SpawnedAllies.Add(enemy);		
		m_SpawnDone += 1;
	}
	
	private void SetEnemyStats(EnemyController aEnemy)
	{
		// With the default 2.0, an HP stat of 150 gives MaxHP 300, truncated to int. Defense is
		// half the caster knight's defense with the default 0.5, and HP is refilled to the new
		// maximum.
		aEnemy.Stats.MaxHP = (int)( aEnemy.GetEnemyStat("HP") * m_TypedPowerData.m_PercentStatsUpgraded );
		aEnemy.Stats.AttackPower = (int)( aEnemy.GetEnemyStat("Damage") * m_TypedPowerData.m_PercentStatsUpgraded );
		aEnemy.Stats.Defense = (int)( m_Caster.GetComponent<KnightController>().Stats.Defense * m_TypedPowerData.m_PercentDefenseUpgraded );
		aEnemy.ChangeGlobalSpeed(m_TypedPowerData.m_PercentSpeedUpgraded);		
		aEnemy.HP = aEnemy.Stats.MaxHP;	
	}
}
