/*
 * Forces a character to stand idle for a set time: OnEnter clears its move destination and sends
 * it idle, and OnUpdate counts the timer down before ending the behavior.
 */
using UnityEngine;
using BelmeZa;

public class IdleForcedBehavior : CrowdControledBehaviour
{
    private CharacterController mCharacter;
    private float m_IdleTimer;

    public override void OnEnter(object[] aParams)
    {
        m_DefaultIcon = EFX.NONE;
        base.OnEnter(aParams);
        // aParams[0] must be a boxed float, because unboxing an int here would throw.
        m_IdleTimer = (float)aParams[0];

        mCharacter = GetComponent<CharacterController>();
        mCharacter.HasMoveDest = false;
        m_Character.GoIdle();
    }

    public override void OnUpdate()
    {
        if (m_IdleTimer > 0f)
        {
            m_IdleTimer -= Time.deltaTime;
        }
        else
        {
            OnBehaviorDone();
        }
    }
    
    protected override void OnBehaviorDone()
    {
        m_IdleTimer = 0f;
        base.OnBehaviorDone();
    }
}
