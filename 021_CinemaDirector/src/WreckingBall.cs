/*
 * Runs one swing of a pooled wrecking-ball effect. SetData stores the wait and rotate times. Each
 * Rotate call restarts a coroutine that fires the animator trigger and stretches and aims a
 * container from the base to the ball every frame. The coroutine enables the collider and
 * collision sampler only inside a timed window, then disables them and raises OnRotateCompleted.
 * Entering or leaving the pool stops any running swing and turns collision off.
 */
using BelmeZa;
using UnityEngine;
using System.Collections;

public class WreckingBall : UnityBehaviour, IPoolableObject
{
    private const string ROTATE_TRIGGER = "Rotate";

    public System.Action OnRotateCompleted;


    public Animator m_Animator;
    public Transform m_RotationContainer;
    public Transform m_ScaleContainer;
    public Transform m_BaseTransform;
    public Transform m_BallTransform;
    public CollisionSampler m_CollisionSampler;
    public Collider m_Collider;

    /// <summary>
    /// Sum of the two stored times; with 0.15 and 1.85 this is 2.0 seconds.
    /// </summary>
    public float CompleteRotateDuration { get { return m_WaitDuration + m_RotateDuration; } }

    private Coroutine m_RotateLoop;
    private float m_WaitDuration;
    private float m_RotateDuration;

    public void SetData(float a_WaitDuration, float a_RotateDuration)
    {
        m_WaitDuration = a_WaitDuration;
        m_RotateDuration = a_RotateDuration;
    }

    public void Rotate()
    {
        // Stopping the previous loop first keeps two swings from updating the containers and
        // toggling collision at the same time.
        if (m_RotateLoop != null)
        {
            StopCoroutine(m_RotateLoop);
            m_RotateLoop = null;
        }

        CollisionEnabled(false);

        m_RotateLoop = StartCoroutine("RotateLoop");
    }

    private void CollisionEnabled(bool a_IsEnabled)
    {
        m_CollisionSampler.enabled = a_IsEnabled;
        m_Collider.enabled = a_IsEnabled;
    }

    private IEnumerator RotateLoop()
    {
        m_Animator.SetTrigger(ROTATE_TRIGGER);

        float time = 0;

        // The clock is not reset between phases, so the second loop ends when total elapsed time
        // reaches m_RotateDuration; with 0.15 and 1.85, collision is live from about 0.15 to 1.85
        // seconds.
        while (time < m_WaitDuration)
        {
            UpdateContainer();

            time += Time.deltaTime;
            yield return null;
        }

        CollisionEnabled(true);

        while (time < m_RotateDuration)
        {
            UpdateContainer();

            time += Time.deltaTime;
            yield return null;
        }

        CollisionEnabled(false);
        if (OnRotateCompleted != null)
        {
            OnRotateCompleted();
        }

        StopCoroutine(m_RotateLoop);
    }

    private void UpdateContainer()
    {
        // Both points are flattened to y = 0, so the X scale is the horizontal distance only: a
        // ball at (3, 5, 4) and a base at the origin give 5.
        Vector3 ballPos = new Vector3(m_BallTransform.position.x, 0, m_BallTransform.position.z);
        Vector3 basePos = new Vector3(m_BaseTransform.position.x, 0, m_BaseTransform.position.z);
        float newScaleX = Vector3.Distance(ballPos, basePos);

        m_ScaleContainer.localScale = new Vector3(newScaleX, m_ScaleContainer.localScale.y, m_ScaleContainer.localScale.z);

        m_RotationContainer.LookAt(ballPos);
    }

    #region Poolable Object

    public void OnEnterPool()
    {
        if (m_RotateLoop != null)
        {
            StopCoroutine(m_RotateLoop);
            m_RotateLoop = null;
        }

        CollisionEnabled(false);
    }

    public void OnExitPool()
    {
        if (m_RotateLoop != null)
        {
            StopCoroutine(m_RotateLoop);
            m_RotateLoop = null;
        }

        CollisionEnabled(false);
    }

    #endregion Poolable Object
}
