/*
 * Moves a pooled piece from where it is to a target over a fixed time, with separate animation
 * curves easing the horizontal and vertical motion. Init sets the duration, start position and
 * curves and must run before MoveTo, because the Move coroutine reads them every frame. MoveTo
 * stops any move in progress and starts a new one from the current position, and OnMoveEnded is
 * raised when the time runs out. Entering or leaving the pool stops any move that is still
 * running.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class TicTacToeXPiece : UnityBehaviour, IPoolableObject
{
    public const float MAX_DISTANCE = 50.0f;

    public System.Action<TicTacToeXPiece> OnMoveEnded;

    private AnimationCurve m_VerticalAnimationCurve = null;
    private AnimationCurve m_HorizontalAnimationCurve = null;

    private Coroutine m_Move = null;
    private Vector3 m_ToGo = Vector3.zero;
    private float m_MoveDuration = 0.0f;

    public void Init(
        float a_MoveDuration,
        Vector3 aStartingPos,
        AnimationCurve a_VerticalAnimationCurve,
        AnimationCurve a_HorizontalAnimationCurve)
    {
        m_MoveDuration = a_MoveDuration;
        transform.position = aStartingPos;

        m_VerticalAnimationCurve = a_VerticalAnimationCurve;
        m_HorizontalAnimationCurve = a_HorizontalAnimationCurve;
    }

    public void MoveTo(Vector3 a_ToGo)
    {
        m_ToGo = a_ToGo;

        StopMoving();
        // Started by name and stored, so StopMoving can cancel it; the new move starts from
        // wherever an interrupted move left the piece.
        m_Move = StartCoroutine("Move");
    }
    public void StopMoving()
    {
        if(m_Move != null)
        {
            StopCoroutine(m_Move);
            m_Move = null;
        }
    }
    private IEnumerator Move()
    {
        Vector3 startingPos = transform.position;
        float time = 0.0f;
        float timeRatio = 0.0f;

        // If m_MoveDuration is zero or less, the loop is skipped and OnMoveEnded fires at once
        // without moving the piece.
        while(time < m_MoveDuration)
        {
            time += Time.deltaTime;
            timeRatio = time / m_MoveDuration;
            timeRatio = (timeRatio <= 1.0f) ? timeRatio : 1.0f;

            // x and z follow the horizontal curve, then y is overwritten from the vertical curve;
            // e.g. at ratio 0.5 with curve values 0.5 and 1 the piece is halfway across but
            // already at target height.
            Vector3 newPos = Vector3.Lerp(startingPos, m_ToGo, m_HorizontalAnimationCurve.Evaluate(timeRatio));
            newPos.y = Mathf.Lerp(startingPos.y, m_ToGo.y, m_VerticalAnimationCurve.Evaluate(timeRatio));

            transform.position = newPos;
            yield return null;
        }

        if(OnMoveEnded != null)
        {
            OnMoveEnded(this);
        }
    }

    public void OnEnterPool()
    {
        StopMoving();
    }

    public void OnExitPool()
    {
        StopMoving();
    }
}
