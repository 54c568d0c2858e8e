/*
 * Moves one thumb FX toward its target, then bobs it up and down above the target, hitting at the
 * end of each down stroke while the target is targetable. It faces the camera on every frame. Each
 * coroutine starts the next, so the cycle runs until OnAddToPool stops it.
 */
using System.Collections;
using BelmeZa;
using UnityEngine;

public class ThumbDown : MonoBehaviour
{
    BadReputationData m_PowerData;
    EnemyController m_Target;
    HitData m_ThumbHitData;

    public void Init(BadReputationData aData, EnemyController aTarget, HitData aHitData)
    {
        m_PowerData = aData;
        m_Target = aTarget;
        m_ThumbHitData = aHitData;

        StartCoroutine(MoveToTarget());
    }

    IEnumerator MoveToTarget()
    {
        // The target counts as reached within 1 unit; each frame moves at most speed times
        // deltaTime.
        while (!ReachedToTarget(m_Target.transform.position))
        {
            transform.position = Vector3.MoveTowards(transform.position, m_Target.transform.position, m_PowerData.m_MoveSpeed * Time.deltaTime);
            transform.LookAt(MonoSingleton<CombatManager>.Instance.GetCamera.transform);
            yield return null;
        }
        transform.position = m_Target.transform.position;
        StartCoroutine(MoveUp());
    }

    IEnumerator MoveUp()
    {
        // The height is fixed at start, while x and z follow the target on each frame.
        Vector3 targetPos = m_Target.transform.position + m_Target.transform.up * m_PowerData.m_ThumbDownOffset;
        float elapsedTime = 0.0f;
        // Each half takes half of m_DamageFrequence, so there is one hit per period; for example,
        // 2 s gives 1 s up and 1 s down.
        float duration = m_PowerData.m_DamageFrequence / 2f;

        while(elapsedTime < duration)
        {
            // Lerps from the current position with a growing t, so the motion eases in toward the
            // target.
            transform.position = Vector3.Lerp(transform.position, targetPos, elapsedTime / duration);
            targetPos.x = m_Target.transform.position.x;
            targetPos.z = m_Target.transform.position.z;
            elapsedTime += Time.deltaTime;
            transform.LookAt(MonoSingleton<CombatManager>.Instance.GetCamera.transform);
            yield return null;
        }
        StartCoroutine(MoveDown());
    }
    IEnumerator MoveDown()
    {
        float elapsedTime = 0.0f;
        float duration = m_PowerData.m_DamageFrequence / 2f;

        while (elapsedTime < duration)
        {
            transform.position = Vector3.Lerp(transform.position, m_Target.transform.position, elapsedTime / duration);
            elapsedTime += Time.deltaTime;
            transform.LookAt(MonoSingleton<CombatManager>.Instance.GetCamera.transform);
            yield return null;
        }
        AttackEnemy();
        // The cycle repeats until OnAddToPool.
        StartCoroutine(MoveUp());
    }

    void AttackEnemy()
    {
        // A strike on an untargetable target is skipped, but the cycle goes on.
        if(m_Target.IsTargetable())
        {
            MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_PowerData.m_AttackSFX, m_Target.transform.position);
            MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_SparkeDamageFX, m_Target.transform.position, Vector3.zero, 1f, "Power");
            m_Target.ReceiveHit(m_ThumbHitData);
        }
    }

    bool ReachedToTarget(Vector3 aTarget)
    {
        return Vector3.Distance(transform.position, aTarget) < 1f;
    }

    public void OnAddToPool()
    {
        StopAllCoroutines();
    }
}
