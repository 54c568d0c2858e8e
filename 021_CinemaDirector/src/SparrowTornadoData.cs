/*
 * Serialized tuning for the sparrow tornado power. The damage fields drive the per-hit attack
 * percent ramp. The spin fields are passed straight to each SparrowToSpin, where speed and ratio
 * are applied per frame.
 */
using System.Collections.Generic;

public class SparrowTornadoData : AbstractTornadoData
{
	public BelmeZa.RData m_SparrowFX;
	public BelmeZa.RData m_HitFX;
	public int m_FlatBaseDamage = 100;
    public float m_1stDamageAttackPercent;
    public float m_2stDamageAttackPercent = 1.5f;
    public float m_AP_Delta = 0.5f;

    public float m_DelayToSpawnSparrows = 2;
    
    public float m_SpawnSparrowFrequence = 0.5f;
    public float m_SparrowSpinSpeed = 2;
    /// <summary>
    /// Multiplied into the spin speed every frame; the result is capped at 10.
    /// </summary>
    public float m_AccelateRatio = 1.04f;
    public float m_AttackSpeed = 5;

    public float m_Radius = 2.5f;
    public float m_SpawnHeight = 2f;
    public float m_FlyToHeight = 10f;
    public float m_ImpactDuration = 0.5f;

    public float m_MaxRadiansDelta = 4;
    public float m_MaxMagnitudeDelta = 4;
    
    public float m_SpinVelocityInY = 0.6f;

    public string m_LoopingSFX = "SparrowTornado_Loop";
    public string m_HitSFX = "SparrowTornado_Hit";

    public List<FXColor> m_HitFXColor = new List<FXColor>();
}
