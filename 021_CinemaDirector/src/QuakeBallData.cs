/*
 * Settings for the quake ball power. QuakeBallPower uses the spawn height and FX, and the ball
 * reads the damage, forces, aiming and hit budget.
 */
using UnityEngine;
using BelmeZa;

public class QuakeBallData : PowerData
{

    public CamShake         m_CamShake                      = default(CamShake);
    public bool             m_UsePlayerInteraction           = false;
    
    public RData       m_HitFx                         = default(RData);
    public RData       m_CrackFX                       = default(RData);
    public RData       m_ImpactFX                      = default(RData);
    public RData       m_SmokeFX                       = default(RData);
    public RData       m_QuakeBallFX                   = default(RData);

    public float            m_RatioDamage                   = 3.0f;
    public int              m_FlatDamage                    = 100;
    /// <summary>
    /// Impulse applied after every launch or bounce except knight bounces with player interaction
    /// on.
    /// </summary>
    public float            m_BallStartingForce             = 15.0f;
    public float            m_BallLookAtDistance            = 5.0f;
    /// <summary>
    /// Bounds for the random bounce offset, in degrees. The ball converts them to radians.
    /// </summary>
    public float            m_BallMinRandom                 = -10.0f;
    public float            m_BallMaxRandom                 = 10.0f;
    /// <summary>
    /// Enemy hits before the ball reports its life complete.
    /// </summary>
    public int              m_BallHitCount                  = 5;
    /// <summary>
    /// World y given to the spawn point before it is clamped into the arena.
    /// </summary>
    public float            m_StartingHeight                = 20.0f;
    public float            m_BallStartingForcePlayer       = 20.0f;
    
    public string           m_PaddleAppearSfxLinkage        = "Paddle_Appear";
    public string           m_BallLoopSfxLinkage            = "Ball_Loop";
    public string           m_BallHitSfxLinkage             = "Ball_Hit";
    public string           m_CrackAppearSfxLinkage         = "Crack_Appear";
    public string           m_CrackSfxLinkage               = "Crack_SFX";
    public string           m_FallSfxLinkage                = "Fall_SFX";

}
