/*
 * Drives a pooled sword through a timed sequence: it spins in place, flies in a straight line with
 * its collider on, drops to the ground, then signals an explosion and then completion. OnExitPool
 * must run before StartSeek, because it caches the collision sampler, collider and animator that
 * the sequence uses. Init supplies the speed and limits, and StartSeek restarts the Seek coroutine
 * from its first phase. The three actions let the owner react to the spin starting, the explosion
 * and completion, and IsMoving is true only during flight.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class TitaniumSword : UnityBehaviour, IPoolableObject
{
    private const int CHECK_POSITION_COUNT = 3;

    private const string OUT_TO_SPIN = "Out_To_Spin";
    private const string SPIN_TO_GROUND = "Spin_To_Ground";
    public const float WAIT_SPINNING = 0.7f;
    public const float WAIT_FOR_EXPLOSION = 0.8f;
    public const float WAIT_GROUNDED = 1.0f;

    public System.Action OnSpinningStarted;
    public System.Action OnExplosionActivated;
    public System.Action OnSeekCompleted;

    private CollisionSampler m_CollisionSampler = null;
    private Collider m_Collider = null;
    private Vector3 m_Dir = Vector3.zero;
    private Animator m_SwordAnimator = null;

    private Coroutine m_Seek = null;

    private float m_Speed = 0.0f;
    private float m_MaxDuration = 0.0f;
    private float m_MaxDistance = 0.0f;

    private bool m_IsMoving = false;
    public bool IsMoving{get{return m_IsMoving;}}

    public CollisionSampler CollisionSampler { get { return m_CollisionSampler; } }

    public void Init(float a_Speed, float a_MaxDuration, float a_MaxDistance)
    {
        m_IsMoving = false;
        m_Speed = a_Speed;
        m_MaxDuration = a_MaxDuration;
        m_MaxDistance = a_MaxDistance;
    }

    public void StartSeek(Vector3 a_Dir)
    {
        // The collider stays off through the spin wind-up and is turned on only when flight
        // begins.
        SetColliderEnable(false);
        m_IsMoving = false;

        m_Dir = a_Dir;

        if(m_Seek != null)
        {
            StopCoroutine(m_Seek);
            m_Seek = null;
        }

        m_Seek = StartCoroutine("Seek");
    }

    private IEnumerator Seek()
    {
        m_SwordAnimator.SetBool(OUT_TO_SPIN, true);
        m_SwordAnimator.SetBool(SPIN_TO_GROUND, false);

        float time = 0.0f;

        while(time < WAIT_SPINNING)
        {
            time += Time.deltaTime;
            yield return null;
        }

        if(OnSpinningStarted != null)
        {
            OnSpinningStarted();
        }

        SetColliderEnable(true);
        m_IsMoving = true;

        Vector3 initialPos = transform.position;
        float currentDeltaTime = 0.0f;
        time = 0.0f;
        // Flight ends after m_MaxDuration seconds, or earlier if the distance or arena limit is
        // hit.
        while(time < m_MaxDuration)
        {
            currentDeltaTime = Time.deltaTime;
            time += currentDeltaTime;

            // We do the movement in i intervals to prevent jumping.
            for (int i = 0; i < CHECK_POSITION_COUNT; i++) {
                // Each frame moves speed * deltaTime in three equal steps with a check after each;
                // e.g. speed 25 and delta 0.02 give 0.5 units per frame, about 0.167 per step.
                transform.position += m_Dir * (m_Speed/CHECK_POSITION_COUNT) * currentDeltaTime;

                // With the data defaults, 25 units/s for 1.25 s would cover 31.25 units, so the
                // 15-unit distance cap ends the flight first, after about 0.6 s.
                if(Vector3.Distance(transform.position, initialPos) > m_MaxDistance
                    || !MonoSingleton<CombatManager>.Instance.IsPositionInsideArena(transform.position))
                {
                    // The sword is snapped to the nearest position inside the arena, and adding
                    // m_MaxDuration to time makes the outer loop exit after this frame.
                    transform.position = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(null, transform.position,0.0f);
                    time+=m_MaxDuration;
                    break;
                }
            }

            yield return null;
        }

        m_SwordAnimator.SetBool(OUT_TO_SPIN, false);
        m_SwordAnimator.SetBool(SPIN_TO_GROUND, true);

        m_IsMoving = false;
        SetColliderEnable(false);

        time = 0.0f;
        while(time < WAIT_FOR_EXPLOSION)
        {
            time += Time.deltaTime;
            yield return null;
        }

        // The explosion is signalled 0.8 s after the landing starts, and completion 1.0 s after
        // that.
        if (OnExplosionActivated != null)
        {
            OnExplosionActivated();
        }

        time = 0.0f;
        while(time < WAIT_GROUNDED)
        {
            time += Time.deltaTime;
            yield return null;
        }

        m_SwordAnimator.SetBool(SPIN_TO_GROUND, false);

        if (OnSeekCompleted != null)
        {
            OnSeekCompleted();
        }
    }

    /// <summary>
    /// Stops the sequence and clears the animator flags, so a reused sword starts idle.
    /// </summary>
    public void OnEnterPool()
    {
        if(m_Seek != null)
        {
            StopCoroutine(m_Seek);
            m_Seek = null;
        }
        SetColliderEnable(false);

        m_SwordAnimator.SetBool(OUT_TO_SPIN, false);
        m_SwordAnimator.SetBool(SPIN_TO_GROUND, false);
    }

    public void OnExitPool()
    {
        if(m_Seek != null)
        {
            StopCoroutine(m_Seek);
            m_Seek = null;
        }

        // Component references are looked up here, each time the sword leaves the pool, not in
        // Init.
        m_CollisionSampler = gameObject.GetComponentInChildren<CollisionSampler>();
        m_Collider = gameObject.GetComponentInChildren<Collider>();
        SetColliderEnable(false);

        m_SwordAnimator = gameObject.GetComponentInChildren<Animator>();
        m_SwordAnimator.SetBool(OUT_TO_SPIN, false);
        m_SwordAnimator.SetBool(SPIN_TO_GROUND, false);
    }

    /// <summary>
    /// Needs OnExitPool to have cached both references first.
    /// </summary>
    private void SetColliderEnable(bool a_IsEnabled)
    {
        m_CollisionSampler.enabled = a_IsEnabled;
        m_Collider.enabled = a_IsEnabled;
    }
}
