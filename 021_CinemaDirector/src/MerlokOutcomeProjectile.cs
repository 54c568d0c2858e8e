/*
 * Moves a pooled projectile along a timed arc to a target Transform and raises OnMoveEnded when it
 * arrives. Init stores the duration, the curves and the FX handle. MoveTo then starts the Move
 * coroutine, which blends the ground and height positions through separate curves. Pool enter and
 * exit both stop any running flight.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class MerlokOutcomeProjectile : UnityBehaviour, IPoolableObject
{
    public const float MAX_DISTANCE = 50f;

    public Action<MerlokOutcomeProjectile> OnMoveEnded;

    [HideInInspector]
    public PlayingFX m_PlayingFX;

    private float m_MoveDuration;
    private AnimationCurve m_VerticalAnimationCurve;
    private AnimationCurve m_HorizontalAnimationCurve;

    private Coroutine m_Move = null;
    private Transform m_ToGo;
    
    public void Init(float a_MoveDuration, AnimationCurve a_VerticalAnimationCurve, AnimationCurve a_HorizontalAnimationCurve, PlayingFX a_PlayingFX)
    {
        m_MoveDuration = a_MoveDuration;
        m_VerticalAnimationCurve = a_VerticalAnimationCurve;
        m_HorizontalAnimationCurve = a_HorizontalAnimationCurve;
        m_PlayingFX = a_PlayingFX;
    }

    public void MoveTo(Transform a_ToGo)
    {
        // The Transform is stored rather than its position, so Move follows a target that moves;
        // any earlier flight is stopped first.
        m_ToGo = a_ToGo;
        StopMoving();
        m_Move = StartCoroutine(Move());
    }

    public void StopMoving()
    {
        if (m_Move != null)
        {
            StopCoroutine(m_Move);
            m_Move = null;
        }
    }

    private IEnumerator Move()
    {
        Vector3 startingPos = transform.position;
        float time = 0f;
        float timeRatio = 0f;

        // The horizontal curve drives the full lerp, then y is replaced from the vertical curve.
        // With 0.5 s duration, 0.25 s elapsed gives ratio 0.5 for both curves. A zero duration
        // skips the loop and fires OnMoveEnded at once.
        while (time < m_MoveDuration)
        {
            time += Time.deltaTime;

            timeRatio = time/m_MoveDuration;
            // The ratio is clamped because the last frame's deltaTime can overshoot
            // m_MoveDuration.
            timeRatio = timeRatio <= 1f ? timeRatio : 1f;

            Vector3 newPos = Vector3.Lerp(startingPos, m_ToGo.position, m_HorizontalAnimationCurve.Evaluate(timeRatio));
            newPos.y = Mathf.Lerp(startingPos.y, m_ToGo.position.y, m_VerticalAnimationCurve.Evaluate(timeRatio));

            transform.position = newPos;

            yield return null; 
        }

        if (OnMoveEnded != null)
        {
            OnMoveEnded(this);
        }
    }

    /// <summary>
    /// OnMoveEnded subscribers are left in place here.
    /// </summary>
    public void OnEnterPool()
    {
        StopMoving();
    }

    public void OnExitPool()
    {
        StopMoving();
    }
}
