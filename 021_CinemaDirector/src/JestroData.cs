/*
 * Jestro's enemy data: projectile range, flee cooldown, one tuning block per phase, fire-nova
 * settings and the references to his effects.
 */
using BelmeZa;
using UnityEngine;

public class JestroData : EnemyData
{
    //CHARACTER
    /*----------------------------------------------------------------------*/
    public float m_ProjectileRange;
    public float m_FleeCooldown;
    /*----------------------------------------------------------------------*/

    //SPECIFIC 
    /*----------------------------------------------------------------------*/
    public JestroPhase1Data Phase1Data;
    /// <summary>
    /// Each phase's Init reads its own block: JestroPhase1 reads Phase1Data, JestroPhase2 reads
    /// Phase2Data, and JestroPhase3 reads Phase3Data.
    /// </summary>
    public JestroPhase2Data Phase2Data;
    public JestroPhase3Data Phase3Data;
    public float FireNovaChargeTime = 7f;
    public float FireNovaFailedStunTime = 5f;
    public int FireNovaHitToStop = 15;
    /*----------------------------------------------------------------------*/

    //FX
    /*----------------------------------------------------------------------*/
    public RData m_DarkSmokePuffFX;
    public RData m_NovaFX;
    public RData m_CloneFX;
    public RData m_FlameProjectileFX;
    public RData m_BookGlowFX;
    public RData m_SlowVortex;
    public RData m_SpawnEnemyProjectile;
    public RData m_SpawnEnemyImpact;
    public RData m_HitGroundImpact;
    public RData m_ChargingNovaFX;
    /*----------------------------------------------------------------------*/
}
