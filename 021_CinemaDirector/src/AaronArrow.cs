/*
 * Arrow variant with a final-hit glow and an optional charged object; SetFinalHit ties the
 * combo-final flag to the glow, while SetCharged shows the glow without changing the flag.
 */
using UnityEngine;

public class AaronArrow : Arrow
{
    private const float GLOW_SIMULATE_TIME = 2f;

    public GameObject m_FinalHit;
    public ParticleSystem m_FinalHitGlow;
    public GameObject m_Charged;

    /// <summary>
    /// Declared with new, so it hides rather than overrides the base Init: a call made through an
    /// Arrow reference runs the base version instead of this reset.
    /// </summary>
    new public void Init()
    {
        mIsComboFinal = false;
        m_FinalHit.SetActive(false);
        if (m_Charged)
        {
            m_Charged.SetActive(false);
        }
    }

    private void EnableGlow()
    {
        m_FinalHit.SetActive(true);
        // Fast-forwarding the particle system by two seconds makes the glow appear already running
        // instead of starting empty.
        m_FinalHitGlow.Simulate(GLOW_SIMULATE_TIME);
    }

    public void SetFinalHit(bool aFinalHit = true)
    {
        if (aFinalHit == true)
        {
            mIsComboFinal = true;
            EnableGlow();
        }
        else
        {
            m_FinalHit.SetActive(false);
            mIsComboFinal = false;
        }
    }

    public void SetCharged()
    {
        if (m_Charged) {
            m_Charged.SetActive(true);
        }
        EnableGlow();
     }

    /// <summary>
    /// Left empty so this arrow ignores bounce requests instead of running the base behavior.
    /// </summary>
    public override void Bounce(Vector3 aDirection)
    {
    }

    public override void OnEnterPool()
    {
        m_FinalHit.SetActive(false);
        if (m_Charged)
        {
            m_Charged.SetActive(false);
        }
        base.OnEnterPool();
    }
}
