/*
 * Aims a pooled eye effect at a point on the ground: a ground projection child slides to each new
 * target over a set tween time, and each move turns the main child toward it within X and Y angle
 * limits. Init must run before any other call because it caches children 0, 1 and 2 and the
 * animator. Deactivate fires an animator trigger, and the pool hooks stop the tween and clear that
 * trigger.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class DemonEyeElement : UnityBehaviour
{
    private const string VERTICAL_FADE_ID = "_VerticalFade";
    private const string DESACTIVATION_ID = "Desactivate";

    public FXReference m_FxReference;

    private Transform m_MainTransform;
    private Transform m_GroundProjection;
    private MeshRenderer m_MeshRenderer;
    private Animator m_Animator;

    private Vector3 m_TargetPosition;
    private float m_EulerAngleXClamp;
    private float m_EulerAngleYClamp;
    private float m_TweenDuration;

    public void Init(float a_TweenDuration, float a_EulerAngleXClamp, float a_EulerAngleYClamp)
    {
        m_TweenDuration = a_TweenDuration;
        m_EulerAngleXClamp = a_EulerAngleXClamp;
        m_EulerAngleYClamp = a_EulerAngleYClamp;

        m_GroundProjection = m_FxReference.GetSpecificChild(0).transform;
        m_MainTransform = m_FxReference.GetSpecificChild(1).transform;
        m_MeshRenderer = (m_FxReference.GetSpecificChild(2).gameObject).GetComponent<MeshRenderer>();
        m_MeshRenderer.materials[1].SetFloat(VERTICAL_FADE_ID, 0f);
        m_Animator = m_FxReference.ChildFx.GetComponent<Animator>();
    }

    public void UpdateFade (float a_Fade)
    {
        m_MeshRenderer.materials[0].SetFloat(VERTICAL_FADE_ID, a_Fade);
    }

    public void SetTargetPosition(Vector3 a_NewTargetPos)
    {
        m_TargetPosition = a_NewTargetPos;
        // The target keeps the projection's height so the slide stays flat.
        m_TargetPosition.y = m_GroundProjection.position.y;

        // Restarting replaces any tween in flight, and the new one starts from the current
        // position.
        StopCoroutine("TweenTargetPosition");
        StartCoroutine("TweenTargetPosition");
    }

    private IEnumerator TweenTargetPosition()
    {
        WaitForEndOfFrame waitFps = new WaitForEndOfFrame();
        Vector3 startingPos = m_GroundProjection.position;
        float time = 0;

        // With a 0.75 s tween the last step has time/duration at or above 1, and Lerp clamps it,
        // so the projection lands exactly on the target; a zero duration skips the loop and
        // nothing moves.
        while (time < m_TweenDuration)
        {
            time += Time.deltaTime;
            TargetPosition = Vector3.Lerp(startingPos, m_TargetPosition, time / m_TweenDuration);

            yield return waitFps;
        }
    }

    public Vector3 TargetPosition
    {
        get
        {
            return m_GroundProjection.position;
        }

        set
        {
            value.y = m_GroundProjection.position.y;
            m_GroundProjection.position = value;
            SetForward(m_GroundProjection.position);
        }
    }

    /// <summary>
    /// A target at yaw 300 becomes -60 after DeltaAngle and, with a 55 limit, is clamped to -55.
    /// </summary>
    private void SetForward (Vector3 a_NewTargetPosition)
    {
        m_MainTransform.forward = (a_NewTargetPosition - m_MainTransform.position).normalized;

        Vector3 eulerAngle = m_MainTransform.eulerAngles;
        // eulerAngles come back in 0..360, so they are mapped to -180..180 before clamping.
        eulerAngle.x = Mathf.Clamp(Mathf.DeltaAngle(0f, m_MainTransform.eulerAngles.x), m_EulerAngleXClamp * -1, m_EulerAngleXClamp);
        eulerAngle.y = Mathf.Clamp(Mathf.DeltaAngle(0f, m_MainTransform.eulerAngles.y), m_EulerAngleYClamp * -1, m_EulerAngleYClamp);

        m_MainTransform.eulerAngles = eulerAngle;
    }

    public void Deactivate ()
    {
        m_Animator.SetTrigger(DESACTIVATION_ID);
    }

    public void OnEnterPool()
    {
        // Clearing the pending trigger keeps a reused instance from playing its deactivation right
        // after leaving the pool.
        StopCoroutine("TweenTargetPosition");
        m_Animator.ResetTrigger(DESACTIVATION_ID);
    }

    public void OnExitPool()
    {

    }

}
