/*
 * A trail status effect that drops smoke colliders behind the caster and poisons enemies inside
 * them. Init copies the drop settings into the base TrailEffect fields and records the start time
 * before calling base.Init. Each new collider gets a smoke FX whose duration is the effect's
 * remaining time, capped by m_MaxSmokeLifetime. The FX is tracked in m_FXs until it is pooled.
 * Entering a collider refreshes a damage-over-time effect on the enemy, leaving ends it, and
 * DestroyTrail pools every tracked FX.
 */
using BelmeZa;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SourStrikeTrailEffect : TrailEffect
{
    private SourStrikeTrailEffectData m_Data;

    /// <summary>
    /// The start time lets later drops compute how much effect time remains.
    /// </summary>
    private float m_TimeStart;

    private float m_MaxSmokeLifetime;

    /// <summary>
    /// Holds the smoke FX still alive, so DestroyTrail can pool any that have not finished.
    /// </summary>
    private HashSet<PlayingFX> m_FXs = new HashSet<PlayingFX>();

    public SourStrikeTrailEffectData Data
    {
        get
        {
            return m_Data;
        }
    }

    public override void Init(StatusEffectData aData)
    {
        m_Data = aData as SourStrikeTrailEffectData;
        m_TimeStart = Time.time;

        m_MinDistBetweenDrops = m_Data.m_MinDistBetweenDrops;
        m_DropFrequency = m_Data.m_DropFrequency;
        m_UseDistanceOnlyForColliderDrop = m_Data.m_OnlyUseDistanceForColliderDrop;

        m_MaxSmokeLifetime = m_Data.m_MaxSmokeLifetime;

        base.Init(aData);
    }

    protected override void ColliderDropped(TrailCollider aCollider)
    {
    }

    protected override PlayingFX CreateColliderFX()
    {
        float lDuration = GetDurationForColliderAndFX();

        //fx
        PlayingFX lSingleFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_TrailSingleFX, transform.position, Vector3.zero, lDuration + m_Data.m_SmokeFadeTime, "Power", lDuration);
        {
            // The handler removes the FX from m_FXs once it is pooled, keeping the set limited to
            // live FX.
            lSingleFX.OnAddedToPool += FXAddedToPool;
            m_FXs.Add(lSingleFX);
            ParticleSystem[] lParticleSystems = lSingleFX.GetComponentsInChildren<ParticleSystem>(true);
            for (int i = 0; i < lParticleSystems.Length; i++)
            {
                var lMain = lParticleSystems[i].main;
                // Particle lifetimes are matched to the remaining duration so late drops fade with
                // the effect rather than outliving it.
                lMain.startLifetime = lDuration;
            }
        }
        PlayingFX lColliderFX = MonoSingleton<FXManager>.Instance.PlayFX(m_ColliderRData, lDuration, "Power", lDuration);

        return lColliderFX;

    }

    /// <summary>
    /// The result is the remaining effect time, capped only when the cap is positive. For example,
    /// an 8 s effect started at t=10 and queried at t=12 gives 6, which the default 5 s cap reduces
    /// to 5.
    /// </summary>
    private float GetDurationForColliderAndFX()
    {
        float lDuration = m_TimeStart + m_Data.m_Duration - Time.time;

        //max duration
        if (m_MaxSmokeLifetime > 0f && lDuration > m_MaxSmokeLifetime)
        {
            lDuration = m_MaxSmokeLifetime;
        }

        return lDuration;
    }

    private void FXAddedToPool(PlayingFX aFX)
    {
        aFX.OnAddedToPool -= FXAddedToPool;
        m_FXs.Remove(aFX);
    }

    protected override void DestroyTrail()
    {
        base.DestroyTrail();

        // The loop runs over a copy so m_FXs can change through FXAddedToPool while each FX is
        // pooled.
        List<PlayingFX> lFxs = m_FXs.ToList();
        for (int i = lFxs.Count - 1; i >= 0; i--)
        {
            lFxs[i].AddToPool();
        }
        lFxs.Clear();

        m_FXs.Clear();
    }

    protected override void CharacterEnteredTrail(CharacterController aEnemy)
    {
        // Only a damage-over-time effect from this trail's caster is matched. It is ended so a
        // fresh one can replace it.
        DamageOverTimeEffect lDamageOverTimeEffect = aEnemy.GetComponents<DamageOverTimeEffect>().FirstOrDefault(aEffect => aEffect.Caster == m_Caster);
        if (lDamageOverTimeEffect != null)
        {
            if (lDamageOverTimeEffect != null)
            {
                lDamageOverTimeEffect.EndEffect();
            }

            if (lDamageOverTimeEffect.Caster == gameObject && aEnemy.IsDead()) return;
        }

            // The new effect takes its hit rate, element and caster from the trail data.
            DamageOverTimeEffect lEffect = aEnemy.AddStatusEffect<DamageOverTimeEffect>(m_Data.m_PowerColor, false);
        if (lEffect != null)
        {
            SourStrikeData lOriginalPowerData = PowerUtil.GetPowerData(EPower.SOUR_STRIKE).SpecificData as SourStrikeData;

            DamageOverTimeData lData = new DamageOverTimeData();
            lData.HitFrequency = m_Data.m_HitFrequency;
            lData.m_PowerColor = lOriginalPowerData.GenericData.PowerColor;
            // The same HitData instance from the trail data is shared by every enemy's effect. Its
            // colour is set on the shared object.
            lData.m_HitData = m_Data.m_HitDamage;
            lData.m_HitData.PowerColor = m_Data.m_PowerColor;
            lData.m_PowerColor = m_Data.m_PowerColor;
            lData.m_PowerElement = m_StatusElement;
            lData.m_Caster = m_Caster;

            lEffect.Init(lData);
        }
    }

    protected override void CharacterLeavedTrail(CharacterController aEnemy)
    {
        DamageOverTimeEffect lEffect = aEnemy.GetComponent<DamageOverTimeEffect>();
        // The effect is ended only when its Caster equals this GameObject.
        if (lEffect != null && lEffect.Caster == gameObject)
        {
            lEffect.EndEffect();
        }
    }

    protected override void EffectDone()
    {
        // The collider list is cleared before the base completion runs.
        ClearColliderList();
        base.EffectDone();
    }
}
