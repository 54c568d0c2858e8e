/*
 * Webcrawler tuning: acid cooldown bounds, web effects, web cooldown, speed and immobilize time.
 */
using UnityEngine;
using BelmeZa;

public class SpiderWebcrawlerData : AcidSpiderGoblinData
{
    public float MinAttackCooldown;
    public float MaxAttackCooldown;

    // Status effect data
    public RData m_WebBall;
    public RData m_WebShoot;
    public RData m_WebImpact;
    
    /// <summary>
    /// Drained by the webcrawler's Update and reloaded each time a web spit starts.
    /// </summary>
    public float m_WebSpidCooldown = 10.0f;
    public float m_WebBallSpeed = 10.0f;
    public float m_ImmobilizeDuration = 2.0f;
}
