/*
 * Holds the tuning for the summoned-goblin power: FX references, spawn count and rate, landing
 * range and arc height, and the multipliers and level bonus applied to each goblin.
 */
using BelmeZa;

public class GloblinAttackData : PowerData
{
    public RData m_FXGloblinStem;    
	
	public RData m_GlowEffect;
	
	public RData m_LaunchEffect;
	
	public RData m_SpawnEffect;
	
	public RData m_DieEffect;
	
	public int m_SpawnCount = 3;
	
	public float m_SpawnRate = 1f;
	
	public float m_DurationGoblin = 20f;
	
	public float m_PercentStatsUpgraded = 2.0f;
	
	public float m_PercentDefenseUpgraded = 0.5f;
	
	public float m_PercentSpeedUpgraded = 100.0f;
	
	public float m_SpawnRange = 3f;
	
	public float m_MaxSpawnHeight = 4f;
	
	public int m_LevelUpgraded = 10;
}
