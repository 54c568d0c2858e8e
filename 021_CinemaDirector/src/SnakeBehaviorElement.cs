/*
 * Moves one pooled snake projectile. Init stores its speed, distance limit and a yaw range
 * symmetric around zero, and Move records the start pose and picks a random turning direction.
 * Update then weaves the object left and right while driving it forward. Once it is farther than
 * m_MaxDistance from its start, it fires the animator trigger, fades its effect back into the pool
 * and stops. The animator is fetched in OnExitPool, so an instance must leave the pool before
 * Update runs with m_IsUpdating set.
 */
using UnityEngine;
using BelmeZa;

public class SnakeBehaviorElement : UnityBehaviour, IPoolableObject
{
    public FXReference m_FXReference;
    public int m_ChildIndex;
    public string m_AnimatorTrigger = "Burry";
    Animator m_Animator;
    PlayingFX m_Fx;
    Vector3 m_InitialPosition;
    Vector3 m_InitialEulerAngles;
    /// <summary>
    /// Yaw is accumulated in this field instead of read back from the transform, whose Euler angles
    /// wrap to 0–360 and would upset the range checks.
    /// </summary>
    Vector3 m_CurrentEulerAngles;
    int m_AngleOrient;
    float m_Speed;
    float m_MaxDistance;
    float m_MinAngleOscillation;
    float m_MaxAngleOscillation;
    float m_AngleOscillationIncrementation;
    bool m_IsUpdating;
    const float ROTATION_RESET_OFFSET = 0.1f;

    public void Init(float a_Speed, float a_MaxDistance, float a_MaxAngleOscillation, float a_AngleOscillationIncrementation, PlayingFX a_Fx)
    {
        m_IsUpdating = false;
        m_Speed = a_Speed;
        m_MaxDistance = a_MaxDistance;
        m_MinAngleOscillation = a_MaxAngleOscillation * -1f;
        m_MaxAngleOscillation = a_MaxAngleOscillation;
        m_AngleOscillationIncrementation = a_AngleOscillationIncrementation;
        m_Fx = a_Fx;
    }

    public void Move()
    {
        // Random.value rounds to 0 or 1, giving roughly even odds of turning either way first.
        m_AngleOrient = Mathf.RoundToInt(UnityEngine.Random.value) == 0 ? 1 : -1;
        m_InitialPosition = transform.position;
        m_InitialEulerAngles = transform.eulerAngles;
        m_CurrentEulerAngles = transform.eulerAngles;
        m_IsUpdating = true;
    }

    void Update()
    {
        if (m_IsUpdating == false)
        {
            return;
        }
        if (Vector3.Distance(m_InitialPosition, transform.position) > m_MaxDistance)
        {
            m_Animator.SetTrigger(m_AnimatorTrigger);
            m_Fx.FadeAndAddToPool(1f);
            m_IsUpdating = false;
            return;
        }
        m_CurrentEulerAngles.y += m_AngleOrient * m_AngleOscillationIncrementation * Time.deltaTime;
        // When a bound is crossed, yaw is reset 0.1 degrees inside the range and the direction
        // flips. With ±20 degrees at 45 degrees per second, a swing from one edge to the other
        // takes about 0.9 s.
        if (m_CurrentEulerAngles.y - m_InitialEulerAngles.y <= m_MinAngleOscillation)
        {
            m_CurrentEulerAngles.y = m_InitialEulerAngles.y + m_MinAngleOscillation + ROTATION_RESET_OFFSET;
            m_AngleOrient = 1;
        }
        if (m_CurrentEulerAngles.y - m_InitialEulerAngles.y >= m_MaxAngleOscillation)
        {
            m_CurrentEulerAngles.y = m_InitialEulerAngles.y + m_MaxAngleOscillation - ROTATION_RESET_OFFSET;
            m_AngleOrient = -1;
        }
        transform.eulerAngles = m_CurrentEulerAngles;
        transform.position += transform.forward * m_Speed * Time.deltaTime;
    }

    public void OnExitPool()
    {
        m_Animator =  m_FXReference.GetSpecificChild(m_ChildIndex).GetComponent<Animator>();
        m_Animator.ResetTrigger(m_AnimatorTrigger);
        m_IsUpdating = false;
    }

    public void OnEnterPool()
    {
        m_Animator.ResetTrigger(m_AnimatorTrigger);
        m_IsUpdating = false;
    }
}
