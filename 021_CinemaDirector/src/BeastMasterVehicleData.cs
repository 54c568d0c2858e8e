using BelmeZa;

/// <summary>
/// The beast master's vehicle: its attacks' FX and timings, and one set of attack settings per
/// phase.
/// </summary>
public class BeastMasterVehicleData : EnemyData
{
    [System.Serializable]
    public class BeastMasterVehiclePhase
    {
        /// <summary>Fraction of max HP under which this phase starts.</summary>
        public float m_MaxHP;
        public bool m_EnableClapperAttack;
        public float m_ClapperDelay;
        public bool m_EnableFireBeam;
        public float m_FireBeamDelay;
        public float m_FireBeamDuration;
        public bool m_EnableCatapultAttack;
        public int m_MaxNbEnemiesOnField;
        public RandomEnemySpawner.BeastMasterPillarSpawnSetup[] m_CatapultSpawnSetup;
        public bool m_EnableFireBreath;
        public float m_FireBreathDelay;
        public float m_FireBreathDuration;
        public bool m_EnableXBombs;
        public float m_XBombsDelay;
        public float m_XBombsRange;
        public float m_OverdriveDuration;
        public float m_OverdriveDmgMultiplier;
    }

    public BeastMasterVehiclePhase[] m_Phases;
    public float m_ClapperAttackSpeedMult = 1f;
    public RData m_ClawImpact;
    public RData m_KnockbackFX;
    public RData m_FireBeamCharge;
    public RData m_FireBeamBeam;
    public float m_FireBeamHitFrequency;
    public RData m_FireBreathCharge;
    public RData m_FireBreathFire;
    public float m_FireBreathHitFrequency;
    public RData m_CatapultProjectile;
    public float m_CatapultDeltaX;
}
