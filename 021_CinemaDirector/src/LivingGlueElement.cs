/*
 * Moves the bouncing glue blob toward a target over a given duration and reports where it landed.
 * Init plays the entry animation and stores the path curve and the impact ratio. Each Move
 * restarts the MoveLoop coroutine, which re-reads the target every frame and fires OnJumpEnd once.
 * GoOut stops movement and triggers the exit animation, and OnEnterPool rewinds the animator so
 * the blob can be reused.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class LivingGlueElement : UnityBehaviour, IPoolableObject {
    private const string STATE_IN_ID = "LivingGlue_Bounce_In";
    private const string MOVE_LOOP = "MoveLoop";
    private const string OUT_ID = "Glue_Out";

    public System.Action<Vector3> OnJumpEnd = null;
    public FXReference m_FxReference = null;

    private AnimationCurve m_XZAnimationCurve = null;
    private Animator m_Animator = null;
    private Vector3 m_BackupPosition = Vector3.zero;
    private float m_MovingDuration = 0;
    private float m_ImpactRatioDelay = 0;
    private CharacterController m_CurrentTarget = null;

    public void Init(AnimationCurve a_XZAnimationCurve, float a_ImpactRatioDelay) {
        m_Animator = m_FxReference.GetSpecificChild(0).GetComponent<Animator>();
        m_Animator.Play(STATE_IN_ID);
        m_XZAnimationCurve = a_XZAnimationCurve;
        m_ImpactRatioDelay = a_ImpactRatioDelay;
    }

    public void GoOut() {
        StopCoroutine(MOVE_LOOP);
        m_Animator.SetTrigger(OUT_ID);
    }

    public void Move(float a_Duration) {
        m_MovingDuration = a_Duration;
        StopCoroutine(MOVE_LOOP);
        StartCoroutine(MOVE_LOOP);
    }

    private IEnumerator MoveLoop() {
        WaitForEndOfFrame fps = new WaitForEndOfFrame();
        Vector3 startingPos = transform.position;
        Vector3 endingPos = transform.position;
        bool isMoveEnd = false;
        float time = 0;
        float ratio = 0;

        while (time < m_MovingDuration) {
            time += Time.deltaTime;
            ratio = time / m_MovingDuration;
            ratio = ratio < 1 ? ratio : 1;

            // Fires OnJumpEnd once per move, on the first frame whose capped progress reaches
            // m_ImpactRatioDelay. For example, with 0.95 and a 0.967 s move, it fires at about
            // 0.919 s.
            if (ratio >= m_ImpactRatioDelay && !isMoveEnd) {
                isMoveEnd = true;
                if (OnJumpEnd != null) {
                    OnJumpEnd(transform.position);
                }
            }

            // Re-read every frame so the blob follows a moving target. With no target, it heads
            // for the backup position.
            endingPos = m_CurrentTarget != null ? m_CurrentTarget.Position : m_BackupPosition;
            transform.position = Vector3.Lerp(startingPos, endingPos, m_XZAnimationCurve.Evaluate(time / m_MovingDuration));
            yield return fps;
        }

        // Covers moves that end before the impact ratio is reached, such as a ratio above 1 or a
        // duration of zero, so every move that runs to the end still reports a landing.
        if (isMoveEnd == false && OnJumpEnd != null) {
            OnJumpEnd(transform.position);
        }
    }

    public void SetTarget(CharacterController a_Target) {
        m_CurrentTarget = a_Target;
    }

    public void SetBackupPosition(Vector3 a_BackupPosition) {
        m_BackupPosition = a_BackupPosition;
    }

    public void OnExitPool() { }
    public void OnEnterPool() {
        StopCoroutine(MOVE_LOOP);
        m_Animator.ResetTrigger(OUT_ID);
        m_Animator.Play(STATE_IN_ID);
    }
}
