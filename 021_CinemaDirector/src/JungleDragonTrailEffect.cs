/*
 * Drives the jungle dragon's trail behind the caster. Each dropped segment gets a timed smoke FX
 * and a collider FX that both last until the power's end time, capped by a maximum lifetime. An
 * enemy entering the trail gets poisoned unless this caster already poisons it; on its third
 * poison tick it is paralyzed and a vine FX plays. Spawned FX and paralysis effects are tracked in
 * two sets. Callbacks remove entries as they finish, and DestroyTrail ends whatever is left.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using BelmeZa;

public class JungleDragonTrailEffect : TrailEffect
{
    JungleDragonData m_Data;    
    /// <summary>
    /// Absolute time the power ends; segment durations are measured from now to this.
    /// </summary>
    private float m_TimeEnd;
    HitData m_PoisonDamage;
    float m_MaxSmokeLifetime;
    HashSet<PlayingFX> m_FXs = new HashSet<PlayingFX>();
    HashSet<StatusEffect> m_Paralysis = new HashSet<StatusEffect>();

    float m_TrailSingleFadeTime;

    /// <summary>
    /// Create the trail the caster will use
    /// </summary>
    public override void Init(StatusEffectData aData)
    {
        // Settings are read from the global power data, and only the poison hit and drop rules
        // come from aData.
        m_Data = PowerUtil.GetPowerData(EPower.JUNGLE_DRAGON).SpecificData as JungleDragonData;
        JungleDragonTrailEffectData data = aData as JungleDragonTrailEffectData;
        m_PoisonDamage = data.m_PoisonDamage;
        m_TimeEnd = Time.time + PowerUtil.GetDuration(m_Data.Duration, m_Data.GenericData.PowerColor);

        m_MinDistBetweenDrops = data.m_MinDistBetweenDrops;
        m_DropFrequency = data.m_DropFrequency;
        m_UseDistanceOnlyForColliderDrop = data.m_OnlyUseDistanceForColliderDrop;
        m_MaxSmokeLifetime = m_Data.m_MaxTrailSegmentLifetime;

        m_TrailSingleFadeTime = data.m_TrailFXFadeTime;

        // Runs last, so the drop fields above are set before base setup uses them.
        base.Init(aData);
    }

    protected override PlayingFX CreateColliderFX()
    {
        float duration = GetDurationForColliderAndFX();
        // The smoke lives for its duration plus the fade time. Its particles get a start lifetime
        // equal to the duration, so they vanish with the segment.
        PlayingFX trailFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_TrailFX_Single, transform.position, Vector3.zero, duration + m_TrailSingleFadeTime, "Power", duration, false, false);
        // Tracked until pooled, so DestroyTrail only pools FX that are still alive.
        trailFX.OnAddedToPool += FXAddedToPool;
        m_FXs.Add(trailFX);

        ParticleSystem[] psInChilds = trailFX.GetComponentsInChildren<ParticleSystem>(true);
        for (int i = 0; i < psInChilds.Length; i++)
        {
            ParticleSystem.MainModule main = psInChilds[i].main;
            main.startLifetime = duration;
                
        }
        PlayingFX fx = MonoSingleton<FXManager>.Instance.PlayFX(m_ColliderRData, duration, "Power", duration);        
        return fx;
    }

    /// <summary>
    /// Time left until the power ends, capped by the max lifetime when that is positive. Example: 8
    /// s left with a cap of 5 gives 5, and 3 s left gives 3.
    /// </summary>
    private float GetDurationForColliderAndFX()
    {
        float duration = m_TimeEnd - Time.time;

        if (m_MaxSmokeLifetime > 0 && duration > m_MaxSmokeLifetime)
        {
            duration = m_MaxSmokeLifetime;
        }

        return duration;
    }

    protected override void ColliderDropped(TrailCollider aCollider)
    {
        MonoSingleton<AudioManager>.Instance.PlaySound("JungleDragon_Footstep_SFX", transform, 1f, 0, 0);
         
    }

    protected override void CharacterEnteredTrail(CharacterController aEnemy)
    {
        //Continuing or not the bleeding
        PoisonEffect poison = aEnemy.GetComponent<PoisonEffect>();
        // GetComponent returns one PoisonEffect. If it belongs to this caster, the enemy is left
        // alone so a second poison doesn't stack.
        if (poison && poison.Caster == m_Caster)
        {
            return;
        }

        PoisonEffect poisonEffect = aEnemy.AddStatusEffect<PoisonEffect>(m_Data.GenericData.PowerColor, false);
        if (poisonEffect != null)
        {
            PoisonStatusData poisonData = new PoisonStatusData()
            {
                HitFrequency = m_Data.m_PoisonHitFrequency,
                m_PowerColor = m_Data.GenericData.PowerColor,
                m_HitData = m_PoisonDamage,
                m_Caster = m_Caster,
                m_PowerElement = m_Data.GenericData.m_PowerElement
            };
            // Subscribed before Init so no tick is missed.
            poisonEffect.OnHitCallback += PoisonHitCallback;
            poisonEffect.Init(poisonData);
        }
    }

    void FXAddedToPool(PlayingFX aFX)
    {
        aFX.OnAddedToPool -= FXAddedToPool;
        m_FXs.Remove(aFX);
    }

    protected override void CharacterLeavedTrail(CharacterController aEnemy)
    {
        PoisonEffect effect = aEnemy.gameObject.GetComponent<PoisonEffect>();
        // Ends the poison only when its caster is the controlled knight, not by comparing to
        // m_Caster.
        if (effect != null && effect.Caster == MonoSingleton<CombatManager>.Instance.GetControlledKnight())
        {
            effect.EndEffect();
        }
    }

    void PoisonHitCallback(int aNbHit, CharacterController aCharacterController)
    {
        // Fires only on the third tick exactly, so each poison paralyzes at most once.
        if (aNbHit == 3)
        {
            MonoSingleton<AudioManager>.Instance.PlaySound("JungleDragon_Vine_SFX", transform, 1f, 0, 0);
            //Spreading the thing
            ParalyzedEffect paralysis = aCharacterController.AddStatusEffect<ParalyzedEffect>(m_Data.GenericData.PowerColor, false);
            if (paralysis != null)
            {
                ParalyzedEffectData paralysisData = new ParalyzedEffectData();
                paralysisData.m_Duration = m_Data.m_ImmobilizeDuration;
                paralysisData.m_StatusClass = typeof(ParalyzedEffect);
                paralysisData.m_PowerColor = m_Data.GenericData.PowerColor;
                paralysisData.m_PowerElement = m_Data.GenericData.m_PowerElement;
                paralysis.Init(paralysisData);
                // ParalysisDone drops the effect from m_Paralysis, so DestroyTrail only ends
                // effects still running.
                paralysis.RegisterEffectDone(ParalysisDone);
                m_Paralysis.Add(paralysis);
            }

            //Playing vine fx
            PlayingFX parFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_VineFX, aCharacterController.transform.position, Vector3.zero, 4f, "Power", -1f, false, false);
            parFX.OnAddedToPool += FXAddedToPool;
            m_FXs.Add(parFX);
        }
    }
    void ParalysisDone(CharacterController aCharacter, StatusEffect aEffect)
    {
        aEffect.UnregisterEffectDone(ParalysisDone);
        if (m_Paralysis.Contains(aEffect))
        {
            m_Paralysis.Remove(aEffect);
        }
    }
    protected override void DestroyTrail()
    {
        // Iterates copies, so handlers such as FXAddedToPool and ParalysisDone can remove entries
        // from the sets without disturbing the loops.
        List<PlayingFX> fxs = m_FXs.ToList();
        for (int i = fxs.Count - 1; i >= 0; i--)
        {
            fxs[i].AddToPool();
        }
        fxs.Clear();
        m_FXs.Clear();

        List<StatusEffect> paralysis = m_Paralysis.ToList();
        for (int i = paralysis.Count - 1; i >= 0; i--)
        {
            paralysis[i].EndEffect();
        }
        paralysis.Clear();
        m_Paralysis.Clear();

        base.DestroyTrail();
    }

    protected override void EffectDone()
    {
        // Stops new segments first; existing ones run out on their own durations.
        StopDroppingColliders();
        base.EffectDone();
    }
}
/// <summary>
/// Settings passed from JungleDragonPower into JungleDragonTrailEffect.Init.
/// </summary>
public class JungleDragonTrailEffectData : TrailEffectData
{
    public HitData m_PoisonDamage;
    public float m_MinDistBetweenDrops = .1f;
    public float m_TrailFXFadeTime;

    public float m_MaxSmokeLifetime = 5f;
    public float m_DropFrequency;
    public bool m_OnlyUseDistanceForColliderDrop;

    public RData m_TrailSingleFX;
}
