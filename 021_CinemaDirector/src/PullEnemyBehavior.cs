/*
 * Drags an enemy toward a given transform for a set time. OnEnter stops its run animation and
 * reads the target transform and the duration from the parameters. Each OnUpdate counts down and
 * moves the enemy toward the target's current position until the time runs out.
 */
using UnityEngine;

public class PullEnemyBehavior : CrowdControledBehaviour
{
    private const int FORCE_INDEX = 0;
    private const int PULL_DIRECTION_INDEX = 1;
    private const int PULL_DURATION_INDEX = 2;
    private const string IS_RUNNING_ID = "IsRunning";
 
    private EnemyController m_CharacterEnemy;
    private float m_PullDuration;
    private Transform m_PullDirection;
    private bool m_CanUpdate;

    public override void OnEnter(object[] aParams)
    {
        base.OnEnter(aParams);
        
        m_CharacterEnemy = GetComponent<EnemyController>();
        m_CharacterEnemy.GetAnimator().SetBool(IS_RUNNING_ID, false);
        
        m_PullDirection = (Transform)aParams[PULL_DIRECTION_INDEX];
        m_PullDuration = (float) aParams[PULL_DURATION_INDEX];
        // This flag is cleared in OnBehaviorDone, so updates after the end do nothing.
        m_CanUpdate = true;
    }

    public override void OnUpdate()
    {
        if (!m_CanUpdate)
        {
            return;    
        }
        m_PullDuration -= Time.deltaTime;
        if (m_PullDuration <= 0)
        {
            OnBehaviorDone();
            return;
        }

        m_CharacterEnemy.MoveTowards(m_PullDirection.position, true);
    }

    protected override void OnBehaviorDone()
    {
        m_CanUpdate = false;
        base.OnBehaviorDone();
    }
}
