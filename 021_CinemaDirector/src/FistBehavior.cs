/*
 * Delivers a series of area hits at the behavior's position, one for each entry in the delay
 * array. Each attack waits its delay and hits enemies within that index's radius, using that
 * index's damage, percent and color. It then advances the index and starts the next attack. The
 * data arrays are parallel and share the single counter, reset in InitialisePhase.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class FistBehavior : ComboPowerBehavior
{
    private FistBehaviorData m_TypedData = null;
    private int m_CurrentIndex = 0;

    public FistBehavior()
    {
        
    }

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        m_TypedData = aPhaseData as FistBehaviorData;
		m_CurrentIndex = 0;
        
		BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_AppearSfx);
		// The FX lives 3 seconds beyond the remaining phase time; the last argument is the
		// remaining time alone.
		PlayComboFX(m_TypedData.m_ActivateFx, transform.position, Vector3.zero, m_RemainingTime + 3f, m_RemainingTime);
    }

    private IEnumerator Attack()
    {
        // Each delay counts from the previous hit, not from activation. The defaults {0.1, 0.8}
        // hit at about 0.1 and 0.9 seconds.
        var time = m_TypedData.m_AttackDelayArray[m_CurrentIndex];

        while (time > 0.0f)
        {
            time -= Time.deltaTime;
            yield return null;
        }

        HitEnemies();
        m_CurrentIndex++;
        CheckForNextAttack();
    }

    private void HitEnemies()
    {
        CharacterController[] enemyControllers = CombatEnemyUtil.GetEnemiesInRange(transform.position, m_TypedData.m_AttackRadiusArray[m_CurrentIndex]).ToArray();
        // When no enemy is in range, no hit data is built; the index still advances in Attack.
        if (enemyControllers.Length <= 0)
        return;

        HitData hitData = CreateComboHitData(m_TypedData.m_FlatDamageArray[m_CurrentIndex], m_TypedData.m_AttackPercentArray[m_CurrentIndex], m_TypedData.m_AttackColorArray[m_CurrentIndex], m_PowerData.PowerColor);

        for (int i = 0; i < enemyControllers.Length; i++) {
            enemyControllers[i].ReceiveHit(hitData);
        }
    }

    private void CheckForNextAttack()
    {
    // The chain stops once the index reaches the delay array length. Every other array must be at
    // least that long, because HitEnemies reads the same index.
    if (m_TypedData.m_AttackDelayArray.Length > m_CurrentIndex)
    {
        // Stopping by name before starting keeps at most one string-started Attack running at a
        // time.
        StopCoroutine("Attack");
        StartCoroutine("Attack");
    }
    }

    public override void ActivateEffects()
    {
        CheckForNextAttack();
    }
    
    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        // Stopping the coroutine by name halts any pending attack. Hits already delivered stay
        // applied.
        StopCoroutine("Attack");
    }
}
