/*
 * Waypoint node whose portal effects and glow turn on when the Fortrex is within m_DetectionRange
 * and more than two zones are unlocked. Update detects changes of that condition, starting or
 * stopping particle emitters and restarting a coroutine that ramps an emission value on every
 * child material. The base confirm state machine then runs, and CanUpdateConfirmCube blocks it
 * while two or fewer zones are unlocked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using BelmeZa;

public class WayPointWorldMap : ConfirmCube
{
    /// <summary>
    /// True distance in world units; it gates only the effects, while the confirm prompt uses the
    /// base class detection distance.
    /// </summary>
    public float m_DetectionRange = 15;
    public GameObject m_PortalPhaseBolt;
    public GameObject m_PortalPhaseGiantLight;

    private bool m_CurrentActivationState;
    private bool m_ActivateGlow;
    /// <summary>
    /// With two or fewer zones unlocked the waypoint neither glows nor runs its confirm states.
    /// </summary>
    private const int NUMBERS_MINIMUM_ZONES_TO_UNLOCKED_WAYPOINTS = 2;
    private const float MINIMUM_GLOW_FACTOR = 0.115f;
    private const float MAXIMUM_GLOW_FACTOR = 1.000f;

    private ShowConfirmData m_ShowConfirmData;
    private bool m_HasOnlyOneWaypointInMap;
    private Coroutine m_GlowCoroutine;

    public void InitWayPoint()
    {
        //Register this node in the WorldMap
        MonoSingleton<WorldMapManager>.Instance.RegisterNode(transform, true);
    }

    protected override void Update()
    {
        if (MonoSingleton<WorldMapManager>.Instance.m_Fortrex == null)
            return;

        float distanceBetween = Vector3.Distance(MonoSingleton<WorldMapManager>.Instance.m_Fortrex.transform.position, transform.position);

        // Refreshed each frame before base.Update, so CanUpdateConfirmCube sees the current value.
        m_HasOnlyOneWaypointInMap = MonoSingleton<ProgressionManager>.Instance.ZoneProgression.ZoneUnlockedAmount() <= NUMBERS_MINIMUM_ZONES_TO_UNLOCKED_WAYPOINTS;

        bool shouldBeActive = distanceBetween < m_DetectionRange && !m_HasOnlyOneWaypointInMap;

        // Effects change only on an edge, since m_CurrentActivationState is stored after
        // base.Update.
        if (shouldBeActive && !m_CurrentActivationState)
        {
            //Activate
            m_PortalPhaseBolt.SetActive(true);
            m_PortalPhaseGiantLight.SetActive(true);
            m_ActivateGlow = true;
            RestartGlow();
            MonoSingleton<FXManager>.Instance.PlayParticleEmitters(m_PortalPhaseBolt);
            MonoSingleton<FXManager>.Instance.PlayParticleEmitters(m_PortalPhaseGiantLight);
        }
        else if (!shouldBeActive && m_CurrentActivationState)
        {
            //Desactivate
            MonoSingleton<FXManager>.Instance.StopParticleEmitters(m_PortalPhaseBolt, false);
            MonoSingleton<FXManager>.Instance.StopParticleEmitters(m_PortalPhaseGiantLight, false);
            // Deactivation stops the emitters but leaves both objects active.
            m_ActivateGlow = false;
            RestartGlow();
        }

        base.Update();

        m_CurrentActivationState = shouldBeActive;
    }

    /// <summary>
    /// Stops a running ramp first so a fade-in and a fade-out never drive the materials together.
    /// </summary>
    private void RestartGlow()
    {
        if (m_GlowCoroutine != null)
            StopCoroutine(m_GlowCoroutine);
        m_GlowCoroutine = StartCoroutine(SetGlow());
    }

    protected override bool CanUpdateConfirmCube()
    {
        return gameObject.activeSelf && !m_HasOnlyOneWaypointInMap;
    }

    protected override void ShowScreen()
    {
        base.ShowScreen();

        if (m_ShowConfirmData == null)
        {
            m_ShowConfirmData = new ShowConfirmData(gameObject, ECombatCubeState.STATE_ACTIVE);
        }

        MonoSingleton<WorldMapManager>.Instance.ShowConfirm(true, m_ShowConfirmData);
    }

    protected override void HideScreen()
    {
        MonoSingleton<WorldMapManager>.Instance.ShowConfirm(false, m_ShowConfirmData);
    }

    /// <summary>
    /// Ramps _EmissionIntensity by one unit per second between 0.115 and 1.0, so a full ramp lasts
    /// about 0.885 seconds; fade-out always starts from 1.0 even if a fade-in was cut short. The
    /// renderer list is taken once, when the coroutine starts.
    /// </summary>
    IEnumerator SetGlow()
    {
        Renderer[] renderer = GetComponentsInChildren<Renderer>();
        if (m_ActivateGlow)
        {
            float emmisionIntensity = MINIMUM_GLOW_FACTOR;

            while (emmisionIntensity < MAXIMUM_GLOW_FACTOR)
            {
                emmisionIntensity += Time.deltaTime;
                foreach (var parts in renderer)
                {
                    foreach (var material in parts.materials)
                    {
                        material.SetFloat("_EmissionIntensity", emmisionIntensity);
                    }
                }
                yield return null;
            }
        }
        else
        {
            float emmisionIntensity = MAXIMUM_GLOW_FACTOR;

            while (emmisionIntensity > MINIMUM_GLOW_FACTOR)
            {
                emmisionIntensity -= Time.deltaTime;
                foreach (var parts in renderer)
                {
                    foreach (var material in parts.materials)
                    {
                        material.SetFloat("_EmissionIntensity", emmisionIntensity);
                    }
                }
                yield return null;
            }
        }

    }
}
