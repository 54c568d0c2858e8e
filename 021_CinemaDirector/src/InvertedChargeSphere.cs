/*
 * Drives a pooled sphere effect whose uniform scale tweens toward a target set by a 0..1 ratio,
 * while its particle emission rate follows the same ratio. OnExitPool caches the emission module
 * of the first referenced child and resets the scale to MIN_SCALE. Init then sets the maximum
 * scale and the emission range. The owner calls ChangeScale to set the target, then StartScale to
 * restart the Scale coroutine. That coroutine lerps from the current transform scale to the target
 * over m_Duration. OnEnterPool stops the tween and resets the scale.
 */
using BelmeZa;
using System.Collections;
using UnityEngine;

public class InvertedChargeSphere : UnityBehaviour, IPoolableObject
{
    /// <summary>
    /// The coroutine is started and stopped by this name, so it must match the Scale method.
    /// </summary>
    private const string SCALE_ID = "Scale";
    private const float MIN_SCALE = 1f;

    public FXReference m_FxReference;

    private ParticleSystem.EmissionModule m_Emission;
    private ParticleSystem.MinMaxCurve m_Rate;

    private Vector3 m_LocalScale;
    private float m_Duration;
    private float m_CurrentScale;
    private float m_MinScale;
    private float m_MaxScale;
    private float m_IntervalScale;

    private float m_MinEmit;
    private float m_IntervalEmit;

    public void Init(float a_Duration, float a_MaxScale, float a_MinEmit, float a_IntervalEmit)
    {
        m_Duration = a_Duration;
        m_MaxScale = a_MaxScale;
        // Relies on OnExitPool having set m_CurrentScale to MIN_SCALE, so the interval is max
        // minus 1. Example: max 3 gives an interval of 2.
        m_IntervalScale = m_MaxScale - m_CurrentScale;

        m_MinEmit = a_MinEmit;
        m_IntervalEmit = a_IntervalEmit;

        SetEmissionRate(m_MinEmit);
    }

    private void SetEmissionRate(float a_Emit)
    {
        // Setting min and max to the same value makes the rate constant. The curve is a struct
        // copy, so it must be assigned back to rateOverTime to take effect.
        m_Rate.constantMin = a_Emit;
        m_Rate.constantMax = a_Emit;

        m_Emission.rateOverTime = m_Rate;
    }

    public void StartScale()
    {
        // Stopping first keeps a single tween running. The new tween starts from the present
        // scale, not from the old target.
        StopCoroutine(SCALE_ID);
        StartCoroutine(SCALE_ID);
    }

    public void ChangeScale(float a_ScaleRatio)
    {
        // Example: ratio 0.5, min 1 and interval 2 give a target scale of 2 and an emission of min
        // + half the range.
        m_CurrentScale = m_MinScale + (m_IntervalScale * a_ScaleRatio);
        SetEmissionRate(m_MinEmit + (m_IntervalEmit * a_ScaleRatio));
    }

    private IEnumerator Scale()
    {
        WaitForEndOfFrame waitFps = new WaitForEndOfFrame();
        float initialScale = transform.localScale.x;
        float newScale = float.NaN;

        float time = 0;

        // With an m_Duration of 0 or less the loop never runs and the scale does not change.
        while (time < m_Duration)
        {
            time += Time.deltaTime;

            // time / m_Duration can exceed 1 on the last frame; Lerp clamps it, so the tween ends
            // exactly on the target.
            newScale = Mathf.Lerp(initialScale, m_CurrentScale, time / m_Duration);

            SetLocalScale(newScale);

            transform.localScale = m_LocalScale;

            yield return waitFps;
        }
    }

    private void SetLocalScale(float a_NewScale)
    {
        m_LocalScale.x = a_NewScale;
        m_LocalScale.y = a_NewScale;
        m_LocalScale.z = a_NewScale;
    }

    //=============================================================
    // POOLINTERFACE
    //=============================================================
    public void OnExitPool()
    {
        // Child 0 of the FX reference must carry a ParticleSystem. Its emission module and rate
        // are cached for SetEmissionRate.
        ParticleSystem enterSphere = m_FxReference.GetSpecificChild(0).GetComponent<ParticleSystem>();
        m_Emission = enterSphere.emission;
        m_Rate = m_Emission.rateOverTime;

        m_LocalScale = Vector3.zero;
        m_MinScale = MIN_SCALE;
        m_CurrentScale = MIN_SCALE;

        SetLocalScale(m_CurrentScale);
        transform.localScale = m_LocalScale;
    }

    public void OnEnterPool()
    {
        StopCoroutine(SCALE_ID);

        m_MinScale = MIN_SCALE;
        m_CurrentScale = MIN_SCALE;

        SetLocalScale(m_CurrentScale);
        transform.localScale = m_LocalScale;
    }
}
