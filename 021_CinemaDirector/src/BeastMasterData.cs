using BelmeZa;

/// <summary>
/// The beast master boss: its FX and one set of attack settings per phase.
/// </summary>
public class BeastMasterData : EnemyData
{
    [System.Serializable]
    public class BeastMasterPhase
    {
        /// <summary>Fraction of max HP under which this phase starts.</summary>
        public float m_MaxHP;
        public bool m_EnableShoot;
        public float m_ShootDelay;
        public int m_BulletsCount;
        public bool m_EnablePillar;
        public float m_PillarDelay;
        public RandomEnemySpawner.BeastMasterPillarSpawnSetup[] m_PillarSpawnSetup;
        public bool m_EnableVortex;
        public float m_VortexDelay;
        public float m_VortexDuration;
        public float m_VortexSpeed;
        public bool m_EnableDynamite;
        public float m_DynamiteDelay;
        public int m_BigDynamiteCount;
        public int m_SmallDynamiteCount;
    }

    public BeastMasterPhase[] m_Phases;
    public float m_ProjectileRange;
    public RData m_ArrowShoot;
    public RData m_Arrow;
    public RData m_ArrowImpact;
    public RData m_GloblinCasting;
    public RData m_GloblinAttack;
    public RData m_SpiritVortex;
    public RData m_DeathFX;
}
