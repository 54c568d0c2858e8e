/*
 * Freezes a character's animation for a duration by setting its Animator speed to 0, and sets it
 * back to 1 when the behavior ends. Reset restarts the countdown from the full duration.
 */
using BelmeZa.Core;
using BelmeZa;
using UnityEngine;

public class StopAnimationBehaviour : CrowdControledBehaviour
{
    float m_PetrifiedTimer;
    float m_Duration;

    public override void OnEnter(object[] aParams)
    {
        m_Duration = (float)aParams[0];
        if (aParams[1] != null)
        {
            m_DefaultIcon = (EFX)aParams[1];
        }
        
        base.OnEnter(aParams);
        m_PetrifiedTimer = m_Duration;
        Animator animator = m_Character.GetAnimator();

        animator.speed = 0f;
    }

    public override void OnUpdate()
    {
        // A timer of exactly -1, such as a duration of -1 passed in, never counts down and keeps
        // the character frozen until something else ends the behavior.
        if (m_PetrifiedTimer == -1f)
        {
            return;
        }
        if (m_PetrifiedTimer > 0f)
        {
            m_PetrifiedTimer -= Time.deltaTime;
            return;
        }
        OnBehaviorDone();
    }

    protected override void OnBehaviorDone()
    {
        Animator animator = m_Character.GetAnimator();
        animator.speed = 1f;

        base.OnBehaviorDone();
    }
    
    public void Reset()
    {
        m_PetrifiedTimer = m_Duration;
    }
}
