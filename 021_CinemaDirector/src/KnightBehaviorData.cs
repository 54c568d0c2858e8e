/*
 * Holds the tuning for the knight attack: FX for impact, disappearance, trail and the left and
 * right knight variants, trail child indices, sound names, disappear height offset, fallback
 * radius, knight speed, hit radius and attack interval.
 */
using BelmeZa;

public class KnightBehaviorData : BehaviorPhaseData
{
    public RData m_ImpactFx;
    public RData m_DisappearFx;
    public RData m_KnightTrail;
    public RData[] m_LeftKnightFx;
    public RData[] m_RightKnightFx;
    /// <summary>
    /// Child indices in the trail FX, aligned with the knight FX arrays; only the entry at the
    /// chosen variant index is enabled.
    /// </summary>
    public int[] m_TrailIndexArray;
    public string m_KnightAppearSfx = "KnightAppear_SFX";
    public string m_KnightHitSfx = "KnightHit_SFX";
    public float m_DisappearFxYOffset = 2.0f;
    public float m_KnightNoEnemyRadius = 20.0f;
    public float m_KnighFxSpeed = 20.0f;
    public float m_KnighFxRadius = 1.3f;
    public float m_AttackCoolDown = 1.0f;
}
