/*
 * Serialized settings for the stampede power: damage, squish duration, wave timing, the hitbox
 * sweep and sound names.
 */
using UnityEngine;
using BelmeZa;

public class StampedeData: PowerData
{
    public BelmeZa.RData m_ActivateFx;
    public BelmeZa.RData m_WaveFx;
    
    public int               m_FlatDamage               = 100;
    public float             m_RatioDamage              = 5;
    
    /// <summary>
    /// Fed through PowerUtil.GetEffect to set how long the wave's squish status lasts.
    /// </summary>
    public float             m_StunDuration             = 4;
    
    public float             m_ColliderMoverDuration    = 2;
    /// <summary>
    /// Local end point of the hitbox sweep, which starts at (18, 0, 0), so by default the hitbox
    /// travels 45 units along x.
    /// </summary>
    public Vector3           m_ColliderMoverDestination = new Vector3(-27, 0, 0);
    
    public float             m_WaveFxSpawnDelay         = 2;
    
    public float             m_ActivateFxSpawnOut       = 2;
    public float             m_ActivateFxDuration       = 4;
    
    public string            m_AppearSfxLinkage         = "Stampede_Appear";
    public string            m_WaveSfxLinkage           = "Stampede_Wave";
}
