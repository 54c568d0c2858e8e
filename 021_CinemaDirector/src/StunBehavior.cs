/*
 * Stuns a character for the duration held in a CrowdControlParams and uses its icon. It plays the
 * Hurt trigger on entry and ends once the timer has counted down.
 */
using BelmeZa.Core;
using BelmeZa;
using UnityEngine;

public class StunBehavior : CrowdControledBehaviour
{
    CharacterController mCharacter;

    CrowdControlParams m_Params;
    float m_StunTimer;

    public override void OnEnter(object[] aParams)
    {
        // Anything other than a CrowdControlParams gives null here and fails on the next line.
        m_Params = aParams[0] as CrowdControlParams;
        m_DefaultIcon = m_Params.m_Icon;
        m_StunTimer = m_Params.m_Duration;

        base.OnEnter(aParams);
        mCharacter = GetComponent<CharacterController>();
        mCharacter.GetAnimator().SetTrigger("Hurt");
    }

    public override void OnUpdate()
    {
        if (m_StunTimer > 0f)
        {
            m_StunTimer -= Time.deltaTime;
        }
        else
        {
            OnBehaviorDone();
        }
    }

    protected override void OnBehaviorDone()
    {
        m_StunTimer = 0f;
        base.OnBehaviorDone();
    }
}
