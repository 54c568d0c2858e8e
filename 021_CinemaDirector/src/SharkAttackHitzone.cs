/*
 * A pooled shark visual with three states. Search raises the idle object from y = -1.5 to 0 over
 * 0.8 seconds. Attack swaps the idle object for the attack object. Disappear sinks the idle object
 * back to -1.5 and hides it. SetTargetPosition moves m_Target. Both pool hooks hide the idle and
 * attack objects, and each animation is started by name so that calling it again restarts it.
 */
using System.Collections;
using UnityEngine;
using BelmeZa;

public class SharkAttackHitzone : UnityBehaviour, IPoolableObject
{
    private const string ATTACK_IDLE_APPEAR = "AttackIdleAppear";

    private const string ATTACK_IDLE_DISAPPEAR = "AttackIdleDisappear";

    /// <summary>
    /// This duration applies to both rising and sinking.
    /// </summary>
    private const float IDLE_SPAWN_DURATION = 0.8f;

    private const float DEFAUL_OVER_Y = 0f;

    private const float DEFAUL_UNDER_Y = -1.5f;

    public GameObject m_Attack;
    public GameObject m_AttackIdle;

    public Transform m_Target;

    public Collider m_Collider;

    public void SetTargetPosition(Vector3 a_Position)
    {
        m_Target.position = a_Position;
    }

    public void Search()
    {
        StopCoroutine(ATTACK_IDLE_APPEAR);

        StartCoroutine(ATTACK_IDLE_APPEAR);
    }

    private IEnumerator AttackIdleAppear()
    {
        // Before showing the idle object, the coroutine snaps it below ground, so the rise always
        // starts from -1.5.
        Vector3 newLocalPosition = new Vector3(m_AttackIdle.transform.localPosition.x, DEFAUL_UNDER_Y, m_AttackIdle.transform.localPosition.z);
        m_AttackIdle.transform.localPosition = newLocalPosition;
        m_AttackIdle.gameObject.SetActive(true);

        float time = 0f;
        float ratio = 0f;
        // x and z are read again every frame, so only the height is animated and any other
        // movement of the object is kept.
        while (time < IDLE_SPAWN_DURATION)
        {
            time += Time.deltaTime;

            ratio = time / IDLE_SPAWN_DURATION;
            // The ratio is clamped on the last frame. For example, 0.82 / 0.8 = 1.025 is clamped
            // to 1, which puts y at exactly 0.
            ratio = ratio <= 1f ? ratio : 1f;
            newLocalPosition.x = m_AttackIdle.transform.localPosition.x;
            newLocalPosition.y = Mathf.Lerp(DEFAUL_UNDER_Y, DEFAUL_OVER_Y, ratio);
            newLocalPosition.z = m_AttackIdle.transform.localPosition.z;
            m_AttackIdle.transform.localPosition = newLocalPosition;

            yield return 0;
        }
    }

    public void Attack()
    {
        // The idle object is hidden immediately, with no sinking animation.
        m_AttackIdle.gameObject.SetActive(false);
        m_Attack.SetActive(true);
    }

    public void Disappear()
    {
        StopCoroutine(ATTACK_IDLE_DISAPPEAR);

        StartCoroutine(ATTACK_IDLE_DISAPPEAR);
    }

    private IEnumerator AttackIdleDisappear()
    {
        // The sink always starts from ground level, even if the rise was interrupted.
        Vector3 newLocalPosition = new Vector3(m_AttackIdle.transform.localPosition.x, DEFAUL_OVER_Y, m_AttackIdle.transform.localPosition.z);
        m_AttackIdle.transform.localPosition = newLocalPosition;

        float time = 0f;
        float ratio = 0f;
        while (time < IDLE_SPAWN_DURATION)
        {
            time += Time.deltaTime;

            ratio = time / IDLE_SPAWN_DURATION;
            ratio = ratio <= 1f ? ratio : 1f;
            newLocalPosition.x = m_AttackIdle.transform.localPosition.x;
            newLocalPosition.y = Mathf.Lerp(DEFAUL_OVER_Y, DEFAUL_UNDER_Y, ratio);
            newLocalPosition.z = m_AttackIdle.transform.localPosition.z;
            m_AttackIdle.transform.localPosition = newLocalPosition;

            yield return 0;
        }

        // The idle object is hidden once it has fully sunk.
        m_AttackIdle.gameObject.SetActive(false);
    }

    public void OnEnterPool()
    {
        m_AttackIdle.gameObject.SetActive(false);
        m_Attack.SetActive(false);
    }

    public void OnExitPool()
    {
        m_AttackIdle.gameObject.SetActive(false);
        m_Attack.SetActive(false);
    }
}
