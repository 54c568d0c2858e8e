/*
 * Makes an enemy chase a taunting transform for a set time. It runs toward the target while
 * farther away than a buffer range and idles once inside it. The behavior ends early if the target
 * is destroyed or deactivated, and on timeout it also removes its own component.
 */
using BelmeZa;
using UnityEngine;

/// <summary>
/// Bundles the buffer range and the target with the duration carried by CrowdControlParams.
/// </summary>
class TauntParams : CrowdControlParams
{
    public float m_DistanceBufferRange;
    public Transform m_TauntTransform;
}

public class TauntBehaviour : CrowdControledBehaviour
{
    // Parameters
    private const int DISTANCE_BUFFER_INDEX = 0;
    private const int DURATION_INDEX = 1;
    private const int POSITION_INDEX = 2;
    private const string IS_RUNNING_ID = "IsRunning";

    // Params
    private EnemyController m_Enemy;
    private float m_DistanceBufferRange;
    private float m_TauntDuration;
    private Transform m_TauntTransform;
    private bool m_CanUpdate;

    public override void OnEnter(object[] aParams)
    {
        base.OnEnter(aParams);
        
        m_Enemy = GetComponent<EnemyController>();
        m_Enemy.GetAnimator().SetBool(IS_RUNNING_ID, true);

        // Accepts either a TauntParams in slot 0 or three loose values: a float buffer range, a
        // float duration and a Transform target.
        if (aParams[0] is TauntParams)
        {
            TauntParams tauntParams = aParams[0] as TauntParams;
            m_DistanceBufferRange = tauntParams.m_DistanceBufferRange;
            m_TauntDuration = tauntParams.m_Duration;
            m_TauntTransform = tauntParams.m_TauntTransform;
        }
        else
        {
            m_DistanceBufferRange = (float) aParams[DISTANCE_BUFFER_INDEX];
            m_TauntDuration = (float) aParams[DURATION_INDEX];
            m_TauntTransform = (Transform) aParams[POSITION_INDEX];
        }

        m_CanUpdate = true;
    }

    public override void OnUpdate()
    {
        if (!m_CanUpdate)
        {
            return;
        }
        // Unity's null check also catches a destroyed target, while activeSelf only looks at the
        // target's own active flag.
        if (m_TauntTransform == null || !m_TauntTransform.gameObject.activeSelf)
        {
            OnBehaviorDone();
            return;
        }
        m_TauntDuration -= Time.deltaTime;
        if (m_TauntDuration <= 0)
        {
            m_Enemy.GetAnimator().SetBool(IS_RUNNING_ID, false);
            OnBehaviorDone();
            
            Destroy(this);
            return;
        }
        // For example, with a buffer of 2, a target 3 away makes the enemy move, and one 1.5 away
        // makes it stop.
        if (Vector3.Distance(transform.position, m_TauntTransform.position) > m_DistanceBufferRange)
        {
            m_Enemy.MoveTowards(m_TauntTransform.position, true);
        }
        else
        {
            m_Enemy.GetAnimator().SetBool(IS_RUNNING_ID, false);
            m_Enemy.GoIdle();
        }
    }

    protected override void OnBehaviorDone()
    {
        m_CanUpdate = false;
        m_Enemy.GetAnimator().SetBool(IS_RUNNING_ID, false);
        base.OnBehaviorDone();
    }

    public Transform GetTarget()
    {
        return m_TauntTransform;
    }
}
