/*
 * Pooled component of the flash cannon effect that times the charge, the beam and its collider.
 * OnExitPool resets the collider, caches the intro particle systems and turns their emission on.
 * Init then starts two coroutines by name. PlayFx stops intro emission and shows the outro after
 * the fire timeout. ScaleUp plays the charge sound, waits, enables the collider with the beam
 * sound and stretches the collider toward its maximum scale. OnEnterPool stops everything and
 * resets it.
 */
using BelmeZa;
using System.Collections;
using UnityEngine;

/// <summary>
/// FlashCannon sequence
/// 
/// -----How to use-----
/// Its part of a prefab line FlashCannonPower
/// </summary>
public class FlashCannonSequence : UnityBehaviour, IPoolableObject
{
    private const string PLAY_FX_ID = "PlayFx";
    private const string SCALE_UP_ID = "ScaleUp";

    public GameObject m_FxIn;
    public GameObject m_FxOut;
    public CollisionSampler m_CollisionSampler;
    public Collider m_Collider;
    public Transform m_ColliderScaler;

    private ParticleSystem[] m_ParticleSystems;
    /// <summary>
    /// Seconds the intro plays before the outro, set to the power duration by Init.
    /// </summary>
    private float m_FiretimeOut;
    private FlashCannonData m_TypedPowerData;

    protected void OnDestroy()
    {
        StopAllCoroutines();
        m_ParticleSystems = null;
        base.OnDestroy();
    }

    public void Init(FlashCannonData a_TypedPowerData, float a_FiretimeOut)
    {
        m_TypedPowerData = a_TypedPowerData;
        m_FiretimeOut = a_FiretimeOut;

        // String-based Start and StopCoroutine need the constants to match the method names
        // exactly, and stopping first restarts the coroutine on a repeated Init.
        StopCoroutine(PLAY_FX_ID);
        StartCoroutine(PLAY_FX_ID);

        StopCoroutine(SCALE_UP_ID);
        StartCoroutine(SCALE_UP_ID);
    }

    private IEnumerator PlayFx()
    {
        float time = 0.0f;
        while (time < m_FiretimeOut)
        {
            time += Time.deltaTime;
            yield return 0;
        }

        // m_ParticleSystems is filled in OnExitPool, so the object must leave the pool before
        // Init.
        for (int i = 0; i < m_ParticleSystems.Length; ++i)
        {
            ParticleSystem.EmissionModule tempEmission = m_ParticleSystems[i].emission;
            tempEmission.enabled = false;
        }
        m_FxOut.SetActive(true);
    }

    private IEnumerator ScaleUp()
    {
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_ChargeSfxLinkage, 1.0f);
        float time = 0.0f;
        while (time < m_TypedPowerData.m_ScaleUpDelay)
        {
            time += Time.deltaTime;
            yield return 0;
        }

        // The collider stays off during the charge delay so nothing is hit before the beam
        // appears.
        IsColliderEnabled(true);
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_BeamSfxLinkage, 1.0f);

        time = 0.0f;
        float ratio = 0.0f;
        while (time < m_TypedPowerData.m_ScaleUpDuration)
        {
            time += Time.deltaTime;
            // Example: with duration 0.5 and time 0.25, ratio is 0.5, so the default scale becomes
            // (1, 1, 7).
            ratio = time / m_TypedPowerData.m_ScaleUpDuration;
            // The last frame can push time past the duration, and the clamp holds the scale at its
            // maximum.
            ratio = ratio <= 1.0f ? ratio : 1.0f;
            m_ColliderScaler.localScale = Vector3.Lerp(Vector3.one, m_TypedPowerData.m_MaxColliderScale, ratio);

            yield return 0;
        }
  
    }

    public void OnEnterPool()
    {
        StopAllCoroutines();
        // Resetting the scale lets a reused beam start short.
        m_ColliderScaler.localScale = Vector3.one;
        IsColliderEnabled(false);
        m_ParticleSystems = null;
    }

    public void OnExitPool()
    {
        m_ColliderScaler.localScale = Vector3.one;
        IsColliderEnabled(false);

        m_ParticleSystems = m_FxIn.GetComponentsInChildren<ParticleSystem>(true);
        for (int i = 0; i < m_ParticleSystems.Length; ++i)
        {
            ParticleSystem.EmissionModule tempEmission = m_ParticleSystems[i].emission;
            tempEmission.enabled = true;
        }      

        m_FxOut.SetActive(false);
    }

    /// <summary>
    /// The sampler and collider are switched together so collision events match the collider's
    /// state.
    /// </summary>
    private void IsColliderEnabled(bool a_IsColliderEnabled)
    {
        m_CollisionSampler.enabled = a_IsColliderEnabled;
        m_Collider.enabled = a_IsColliderEnabled;
    }
}
