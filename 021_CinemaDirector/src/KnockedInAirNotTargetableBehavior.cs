/*
 * Handles the knock-up the same way, but the enemy is made untargetable on entry and targetable
 * again just before the behavior ends.
 */
using UnityEngine;

public class KnockedInAirNotTargetableBehavior : KnockedInAirBehavior
{
    EnemyController m_EnemyController;

    public override void OnEnter(object[] aParams)
    {
        base.OnEnter(aParams);
        m_EnemyController = m_Character.GetEnemyController();
        m_EnemyController.SetTargetable(false);
    }

    protected override void OnBehaviorDone()
    {
        m_EnemyController.SetTargetable(true);
        base.OnBehaviorDone();
    }
}
