/*
 * Moves a pooled O piece from a start point to a target along separate horizontal and vertical
 * animation curves, and reports arrival through OnMoveEnded. Init must run before MoveTo, because
 * Move reads the curves and duration. StartDesintegrate halts movement and shows the break-up
 * effect.
 */
using System;
using System.Collections;
using BelmeZa;
using UnityEngine;

public class TicTacToeOPiece : UnityBehaviour, IPoolableObject
{
    const float MAX_DISTANCE = 50.0f;

    public Action<TicTacToeOPiece> OnMoveEnded;
    public GameObject m_DesintegrateFX;

    AnimationCurve   m_VerticalAnimationCurve;
    AnimationCurve   m_HorizontalAnimationCurve;
    Coroutine m_Move;
    Vector3   m_ToGo;
    float     m_MoveDuration;

    public void Init(float a_MoveDuration, Vector3 aStartingPos, AnimationCurve a_VerticalAnimationCurve, AnimationCurve a_HorizontalAnimationCurve)
    {
        m_MoveDuration     = a_MoveDuration;
        transform.position = aStartingPos;
        m_VerticalAnimationCurve = a_VerticalAnimationCurve;
        m_HorizontalAnimationCurve = a_HorizontalAnimationCurve;
        m_DesintegrateFX.SetActive(false);
    }

    public void MoveTo(Vector3 a_ToGo)
    {
        m_ToGo = a_ToGo;
        // Stops any running move first, so only one Move coroutine drives the piece.
        StopMoving();
        m_Move = StartCoroutine("Move");
    }

    public void StopMoving()
    {
        if (m_Move != null)
        {
            StopCoroutine(m_Move);
            m_Move = null;
        }
    }

    /// <summary>
    /// Each frame the time ratio is clamped to 1. The horizontal curve drives the lerp from the
    /// start, then the vertical curve overrides Y, which lets the arc differ from the ground path.
    /// For example, with a duration of 0.5 s at 0.25 s, both curves are evaluated at 0.5.
    /// </summary>
    IEnumerator Move()
    {
        Vector3 startingPos = transform.position;

        float time = 0;
        float timeRatio = 0;
        while (time < m_MoveDuration)
        {
            time += Time.deltaTime;
            timeRatio = time / m_MoveDuration;
            timeRatio = timeRatio <= 1.0f ? timeRatio : 1;
            Vector3 newPos = Vector3.Lerp(startingPos, m_ToGo, m_HorizontalAnimationCurve.Evaluate(timeRatio));
            newPos.y = Mathf.Lerp(startingPos.y, m_ToGo.y, m_VerticalAnimationCurve.Evaluate(timeRatio));
            transform.position = newPos;
            yield return null;
        }

        // Fires only when the move completes; a stopped move never reports.
        if (OnMoveEnded != null)
        {
            OnMoveEnded(this);
        }
    }

    public void StartDesintegrate()
    {
        StopMoving(); 
        m_DesintegrateFX.SetActive(true);
    }

    /// <summary>
    /// Both pool callbacks stop movement, so a reused piece does not carry on with an old move.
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
