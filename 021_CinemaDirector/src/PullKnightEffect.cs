/*
 * Pulls the knight toward a Transform's current position in each physics step, with the pull
 * strength scaled once by the knight's move speed at Init.
 */
using UnityEngine;

public class PullKnightEffect : CrowdControlEffect
{
    Transform m_PullPosition;
    float	  m_PullStrength;
    Rigidbody m_Rigidbody;
    KnightController m_Knight;

    public PullKnightEffect()
    { }

    public override void Init(StatusEffectData aData)
    {
        base.Init(aData);

        PullKnightEffectData typedData = aData as PullKnightEffectData;
        m_PullPosition = typedData.m_PullPosition;
        m_PullStrength = typedData.m_PullStrength;
        m_Rigidbody = GetComponent<Rigidbody>();

        m_Knight = GetComponent<KnightController>();

        // A strength of 0.5 and a move speed of 4 give 2.
        m_PullStrength *= m_Knight.GetMoveSpeed();
    }
    void FixedUpdate()
    {
        if (m_Knight.CompareState(CHARACTER_STATE.MOVE))
        {
            // While moving, only horizontal velocity is added each step, so the pull stacks on the
            // knight's own movement; otherwise the velocity is replaced outright, vertical part
            // included.
            Vector3 dirOnNav = new Vector3(m_PullPosition.position.x - transform.position.x, 0, m_PullPosition.position.z - transform.position.z);

            m_Rigidbody.AddForce(dirOnNav.normalized * m_PullStrength, ForceMode.VelocityChange);

        }
        else
        {
            Vector3 localDir = m_PullPosition.position - transform.position;
            Vector3 velo = localDir.normalized * m_PullStrength;
            m_Rigidbody.velocity = velo;
        }

        
    }

    protected override void EffectDone()
    {
        base.EffectDone();
    }

}
