/*
 * Runs a two-stage ranged attack centered on this object, with FearStormData carrying the
 * serialized tuning and effect references. Init stores the target, that data and both damage
 * values and starts the gathering effect, so it must run before ShootArrow or ShootOrbs, which
 * both read them. Each shot spawns pooled effects through FXManager and calls the matching Init
 * with its sub-data and damage. Orbs stay in m_OrbFX until they return to the pool, and Kill stops
 * coroutines and releases the latest arrow, the gathering effect, the remaining orbs and this
 * object's own PlayingFX.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

[Serializable]
public class FearStormData
{
    public RData m_GatheringFX;
    public RData m_BlastWaveFX;
    public RData m_Arrow;
    public RData m_Orb;

    /// <summary>
    /// With the default of zero, ShootOrbs plays only the blast wave and spawns no orbs, and
    /// PlaceInCircle is never reached, so it never divides by zero.
    /// </summary>
    public int m_OrbCount = 0;

    public FearStormArrowData m_FearStormArrowData;
    public FearStormOrbData m_FearStormOrbData;

    public float m_FearStormCooldownTime = 30f;
    public int m_FearStormWaveCount = 4;

    public float m_AnticipationDelay = 2f;
    public float m_DelayBetweenAttacks = 1f;

    public float m_FatiguedCooldownTime = 5f;

    /// <summary>
    /// Distance of each orb from the ring's center, which sits two units below this object.
    /// </summary>
    public float m_OrbRadius = 5f;

    public float m_BlastWaveFXDuration = 5f;
}

public class FearStorm : MonoBehaviour
{
    private HitableObject m_Target;
    private FearStormData m_FearStormData;
    private HitData m_ArrowDamage;
    private HitData m_OrbDamage;
    private PlayingFX m_GatheringFX;
    private PlayingFX m_ArrowFX;
    /// <summary>
    /// Orbs spawned and not yet pooled; entries leave through OnOrbAddedToPool or Kill.
    /// </summary>
    private List<PlayingFX> m_OrbFX = new List<PlayingFX>();

    public void Init(HitableObject aTarget, FearStormData aFearStormData, HitData aArrowDamage, HitData aOrbDamage)
    {
        m_Target = aTarget;
        m_FearStormData = aFearStormData;
        m_ArrowDamage = aArrowDamage;
        m_OrbDamage = aOrbDamage;

        m_GatheringFX = MonoSingleton<FXManager>.Instance.PlayFX(m_FearStormData.m_GatheringFX, gameObject.transform.position, Quaternion.identity.eulerAngles, 0, "CombatSpecific");
    }

    public void ShootArrow()
    {
        // Each call overwrites the previous reference, so Kill reaches only the most recent arrow.
        m_ArrowFX = MonoSingleton<FXManager>.Instance.PlayFX(m_FearStormData.m_Arrow, gameObject.transform.position, Quaternion.identity.eulerAngles, 0, "CombatSpecific");
        // Aims one unit above the target's position, the same point FearStormArrow.Init uses for
        // its direction.
        m_ArrowFX.transform.LookAt(m_Target.transform.position + Vector3.up);
        m_ArrowFX.GetComponent<FearStormArrow>().Init(m_Target, m_FearStormData.m_FearStormArrowData, m_ArrowDamage);
    }

    public void ShootOrbs(bool aIsSpiral = false, bool aIsInverted = false)
    {
        MonoSingleton<FXManager>.Instance.PlayFX(m_FearStormData.m_BlastWaveFX, gameObject.transform.position, Quaternion.identity.eulerAngles, m_FearStormData.m_BlastWaveFXDuration, "CombatSpecific");

        for (int lIndex = 0; lIndex < m_FearStormData.m_OrbCount; lIndex++)
        {
            PlayingFX lFearStormOrb = MonoSingleton<FXManager>.Instance.PlayFX(m_FearStormData.m_Orb, gameObject.transform.position + Vector3.down * 2, Quaternion.identity.eulerAngles, 0, "CombatSpecific");
            lFearStormOrb.OnAddedToPool += OnOrbAddedToPool;
            // Example with 4 orbs and radius 5: index 1 is a quarter turn, giving an offset of (5,
            // 0, 0) from the ring's center.
            lFearStormOrb.transform.position = PlaceInCircle(lIndex, m_FearStormData.m_OrbCount, m_FearStormData.m_OrbRadius, gameObject.transform.position + Vector3.down * 2);
            lFearStormOrb.transform.LookAt(gameObject.transform.position + Vector3.down * 2);
            // Looking at the center and then turning 180 degrees leaves forward pointing outward,
            // and the orb's Init shoots along forward, so orbs fly out radially.
            lFearStormOrb.transform.Rotate(Vector3.up, 180);
            lFearStormOrb.GetComponent<FearStormOrb>().Init(m_Target, m_FearStormData.m_FearStormOrbData, m_OrbDamage, aIsSpiral, aIsInverted);
            m_OrbFX.Add(lFearStormOrb);

        }
    }

    private void OnOrbAddedToPool(PlayingFX aOrbFX)
    {
        // Unsubscribes so that a later reuse of the pooled effect does not call back into this
        // instance.
        aOrbFX.OnAddedToPool -= OnOrbAddedToPool;
        m_OrbFX.Remove(aOrbFX);
    }

    private Vector3 PlaceInCircle(int aPointNumber, int aTotalPoints, float aRadius, Vector3 aCircleCenter)
    {
        // Multiplying by 1.0f forces float division; integer division would put every point at
        // angle zero.
        float lPercent = aPointNumber * 1.0f / aTotalPoints;
        float lAngle = lPercent * Mathf.PI * 2;

        float lRectX = Mathf.Sin(lAngle) * aRadius;
        float lRectY = Mathf.Cos(lAngle) * aRadius;

        return (new Vector3(lRectX, 0f, lRectY) + aCircleCenter);
    }

    public void Kill()
    {
        StopAllCoroutines();

        if(m_ArrowFX != null)
        {
            FearStormArrow lArrowToKill = m_ArrowFX.GetComponent<FearStormArrow>();
            if (lArrowToKill != null)
            {
                lArrowToKill.Kill();
            }

            m_ArrowFX = null;
        }

        if(m_GatheringFX != null)
        {
            m_GatheringFX.AddToPool();
            m_GatheringFX = null;
        }

        // Runs from the end so that, if killing an orb removes it from m_OrbFX through
        // OnOrbAddedToPool, the indices still to visit stay valid.
        for(int lIndex = m_OrbFX.Count - 1; lIndex >= 0; lIndex--)
        {
            FearStormOrb lOrbToKill = m_OrbFX[lIndex].GetComponent<FearStormOrb>();
            if(lOrbToKill != null)
            {
                lOrbToKill.Kill();
            }
        }
        m_OrbFX.Clear();

        PlayingFX lBlastWaveFXComponent = GetComponent<PlayingFX>();
        if (lBlastWaveFXComponent != null)
        {
            lBlastWaveFXComponent.AddToPool();
            lBlastWaveFXComponent = null;
        }
    } 
}
