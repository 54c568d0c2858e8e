/*
 * Holds the tuning values for the Flama enemy on top of EnemyData: speeds, radii, spans, delays
 * and counts for each attack, and an RData handle for each of its visual effects. m_Phases adds
 * one FlamaPhase per stage of the fight, each with its own HP, fatigue timing and attack lists.
 * Every field is public, so any holder of the object can read or change it.
 */
using BelmeZa;

public class FlamaData : EnemyData
{
	/// <summary>
	/// Fields without an initializer start at zero or null, so a fireball speed or radius left
	/// unset stays 0.
	/// </summary>
	public float m_FireballSpeed;
	
	public float m_FireballAOERadius;
	
	public float m_ReinforcementSpawnMinZ;
	
	public float m_ReinforcementSpawnMaxZ;
	
	public float m_FireStormBallAOERadius;
	
	public RData m_FireballRData;
	
	public RData m_FireballImpactRData;
	
	public RData m_FireTrapPortalRData;
	
	public RData m_FireTrapFireballRData;
	
	public RData m_FireTrapTrapRData;
	
	public RData m_FireColumnRData;
	
	public RData m_ShieldRData;
	
	public RData m_InfernoRData;
	
	public RData m_LaserbeamRData;
	
	public RData m_LaserbeamChargeRData;
	
	public RData m_FlyingFireHeadRData;
	
	public RData m_FlyingFireTrailRData;
	
	public RData m_DeathExplosionRData;
	
	public RData m_DeathRocketRData;
	
	public RData m_DeathSmokeRData;
	
	public RData m_DeathSparksRData;
	
	public RData m_FireShield;
	
	/// <summary>
	/// The fields from here on carry defaults that apply whenever no other value is assigned.
	/// </summary>
	public float m_ZOffset = 2f;
	
	public float m_FireballAngle = 20f;
	
	public float m_FireballAOEDmgBoost = 5f;
	
	public int m_ReinforcementMaxAmount = 4;
	
	public float m_FireTrapsPortalDuration = 3f;
	
	public float m_FireTrapsLandingXSpan = 4f;
	
	public float m_FireTrapsLandingZSpan = 3f;
	
	public float m_FireTrapsAutoExplodeDelay = 7f;
	
	public float m_FireStormBallInitialY = 10f;
	
	public float m_FireStormBallXSpan = 12f;
	
	public float m_FireStormBallZSpan = 5f;
	
	public float m_InfernoWarningDelay = 2f;
	
	public float m_InfernoLaunchXOffsetFromCenter = 20f;
	
	public float m_InfernoLaunchZOffsetFromCenter = 4f;
	
	public float m_InfernoMaxDist = 30f;
	
	public float m_InfernoSpeed = 4f;
	
	public float m_LaserBeamLaserDelay = 3f;
	
	public float m_LaserBeamChargedAttackThrowDelay = 5f;
	
	public float m_LaserBeamChargedAttackSpeed = 5f;
	
	public float m_LaserBeamChargedAttackAOERadius = 3f;
	
	public int m_LaserBeamNBLaser = 10;
	
	public float m_LaserBeamXSpan = 12f;
	
	public float m_LaserBeamZSpan = 5f;
	
	public float m_LaserBeamSpeed = 4f;
	
	public float m_LaserBeamFireHitDelay = 4f;
	
	public float m_LaserBeamFireDuration = 5f;
	
	public float m_FlyingSinSpeed = 1f;
	
	public float m_FlyingSinAmplitude = 2f;
	
	/// <summary>
	/// Stays null until assigned. Each entry is a FlamaPhase with one stage's HP, fatigue timing,
	/// fire storm settings and action lists.
	/// </summary>
	public FlamaPhase[] m_Phases;
}
