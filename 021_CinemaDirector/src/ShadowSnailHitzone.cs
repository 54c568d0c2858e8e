/*
 * A pooled beam hitzone. Init turns collision on, resets the scale and starts Wait. After
 * m_HitzoneDelay, StartScaleUp picks the projectile's destination. ScaleUp then grows the hitzone
 * and moves the projectile over m_HitzoneScaleDuration, sampling enemy collisions every frame.
 * After an idle period it resets the scale, turns collision off and raises OnDetectionEnd.
 */
using BelmeZa;
using System;
using System.Collections;
using UnityEngine;

public class ShadowSnailHitzone : UnityBehaviour, IPoolableObject
{
    private const float RAYCAST_DISTANCE = 20f;

    private const string WAIT_ID = "Wait";

    private const string SCALE_UP_ID = "ScaleUp";

    /// <summary>
    /// Raised once at the end of ScaleUp. ShadowSnailPower unsubscribes its handlers in response.
    /// </summary>
    public Action OnDetectionEnd;

    public CollisionSampler m_CollisionSampler;

    public Collider m_Collider;
    public Transform m_Hitzone;
    public Transform m_Projectile;

    private Vector3 m_ProjectileDestination;

    private ShadowSnailData m_Data;

    public void Init(ShadowSnailData a_Data)
    {
        IsCollisionCollider(true);

        m_Data = a_Data;

        // The hitzone must start from the default length before each use.
        m_Hitzone.localScale = m_Data.m_DefaultScaleHitzone;

        StartWait();
    }

    private void StartWait()
    {
        // The coroutine is stopped by name before it starts again, so a repeated Init restarts the
        // wait instead of running two waits side by side.
        StopCoroutine(WAIT_ID);

        StartCoroutine(WAIT_ID);
    }

    private IEnumerator Wait()
    {
        float time = 0f;

        // Because the test uses <=, the loop yields at least one frame, even when the delay is
        // zero.
        while (time <= m_Data.m_HitzoneDelay)
        {
            time += Time.deltaTime;

            yield return 0;
        }

        StartScaleUp();
    }

    private void StartScaleUp()
    {
        RaycastHit hit;
        // The raycast hits terrain only, within 20 units. On a hit, the projectile stops at the
        // wall. With no hit, it travels the full 20 units forward.
        if (Physics.Raycast(transform.position, transform.forward, out hit, RAYCAST_DISTANCE, Layers.TERRAIN))
        {
            m_ProjectileDestination = hit.point;
        }
        else
        {
            m_ProjectileDestination = transform.position + (transform.forward * RAYCAST_DISTANCE);
        }
        // The projectile's current height is kept, so it moves horizontally.
        m_ProjectileDestination.y = m_Projectile.position.y;

        StopCoroutine(SCALE_UP_ID);

        StartCoroutine(SCALE_UP_ID);
    }

    private IEnumerator ScaleUp()
    {
        GameAudioManager.Instance.Play2DSound(m_Data.m_BeamSfxLinkage);

        m_Projectile.gameObject.SetActive(true);

        Vector3 projectileStartingPosition = m_Projectile.position;

        float time = 0f;
        float ratio = 0f;
        while (time <= m_Data.m_HitzoneScaleDuration)
        {
            time += Time.deltaTime;

            // The ratio is clamped so the last frame's overshoot lands exactly on the end values.
            // For example, with a duration of 0.33 and time at 0.35, the ratio is 1.06, which is
            // clamped to 1.
            ratio = time / m_Data.m_HitzoneScaleDuration;
            ratio = ratio <= 1f ? ratio : 1f;
            m_Hitzone.localScale = Vector3.Lerp(m_Data.m_DefaultScaleHitzone, m_Data.m_MaxScaleHitzone, ratio);
            m_Projectile.position = Vector3.Lerp(projectileStartingPosition, m_ProjectileDestination, ratio);

            // Collisions are sampled only while the beam grows, not during the idle phase.
            // ShadowSnailPower listens on the sampler's OnCollisionStart event.
            m_CollisionSampler.GetCollisions(Layers.ENEMY);

            yield return 0;
        }

        time = 0f;
        while (time <= m_Data.m_HitzoneIdleDuration)
        {
            time += Time.deltaTime;

            yield return 0;
        }

        // The scale is reset, but the projectile stays at its destination until OnEnterPool moves
        // it back.
        m_Hitzone.localScale = m_Data.m_DefaultScaleHitzone;

        IsCollisionCollider(false);

        if (OnDetectionEnd != null)
        {
            OnDetectionEnd.Invoke();
        }
    }

    public void OnEnterPool()
    {
        m_Projectile.localPosition = Vector3.zero;
        m_Projectile.gameObject.SetActive(false);
        m_Hitzone.localScale = m_Data.m_DefaultScaleHitzone;
        IsCollisionCollider(false);
    }

    public void OnExitPool()
    {
        m_Projectile.gameObject.SetActive(false);

        // Any coroutine left over from the previous use is stopped, so it cannot keep scaling or
        // invoke OnDetectionEnd on the reused object.
        StopAllCoroutines();

        IsCollisionCollider(false);
    }

    public void IsCollisionCollider(bool a_IsCollisionCollider)
    {
        m_CollisionSampler.enabled = a_IsCollisionCollider;
        m_Collider.enabled = a_IsCollisionCollider;
    }
}
