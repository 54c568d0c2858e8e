/*
 * Turns each hit the caster takes into healing while the power is active. RagingRallyPower listens
 * to the caster's OnReceiveHit, tints the caster through a timed StatusEffect, and keeps a set of
 * healing particles whose heal amounts grow with every hit. Each particle is a pooled
 * RagingRallyHealingParticules that is thrown upward, steered back to the caster, and reports
 * arrival through OnMoveEnd with its id. The power then heals the caster with that particle's
 * accumulated HealEffectData and drops it from the list. RagingRallyData holds the tunable counts,
 * percentages and FX references.
 */
using BelmeZa;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Data
/// </summary>
public class RagingRallyData : PowerData
{
    // what to play
    public RData FX_RaginRallyHealingParticles;
    public RData FX_RaginRallyAura;
    public RData FX_RagingRallyHeal;
    public RData FX_MajesticBenevolenceHeal;

    //settings
    public int m_NbParticlesReleased = 3;
    /// <summary>
    /// Fraction of each hit's damage returned as healing, before PowerUtil.GetEffect adjusts it for
    /// the power color.
    /// </summary>
    public float m_HealPercentage = 0.3f;
    public float m_RagingColorTime = 1f;
    public float m_ParticuleInitialForce = 0.3f;
    public Color m_RagingColor = Color.red;
}

public class RagingRallyHealingParticules : UnityBehaviour, IPoolableObject
{
    private const float SFX_TIME = 0.5f;
    private const float MIN_DISTANCE = 1f;
    private const float MIN_DISTANCETOFADE = 4.5f;
    private const float FAKE_GRAVITY = 0.105f;

    /// <summary>
    /// Receives the id set in Init. It fires once, when MoveToCharacter ends, before the hit sound
    /// finishes and the particle returns to its pool.
    /// </summary>
    public Action<int> OnMoveEnd;                                 // Launched when particule reached character

    private Vector3 m_Impulsion;

    private AudioObject m_AudioObj;

    protected Transform         m_ToGo;
    protected Vector3           m_Direction;
    protected float             m_MagnetForce;
    protected string            m_SFXToPlay;
    protected int m_Id;
    public int Id { get { return m_Id; } }

    public void Init(Transform aFrom, Transform aTo, Vector3 aImpulsion, string a_HealingSfx, int a_Id)
    {
        m_SFXToPlay = a_HealingSfx;
        m_ToGo     = aTo;
        // The initial heading points from the target back toward the spawn point, so
        // MoveToCharacter starts by curving the particle around instead of flying straight at the
        // caster.
        m_Direction = (aFrom.position - m_ToGo.position).normalized * 0.75f;
        m_Impulsion = aImpulsion;
        m_Id = a_Id;

        // Starts at 100 so the first steering step in MoveToCharacter swamps the initial heading.
        // That loop then clamps it to at most 1 from its first frame onward.
        m_MagnetForce = 100f;

        StopCoroutine(MoveOnImpulsion());
        StartCoroutine(MoveOnImpulsion());
    }

    private System.Collections.IEnumerator MoveOnImpulsion()
    {
        float time = 0;
        while(time < 1f)
        {
            // Movement is applied per frame and is not scaled by deltaTime. For about one second,
            // each frame adds the impulsion and drops 0.105 units, so the arc's length depends on
            // frame rate.
            Vector3 newPosition = transform.position + m_Impulsion;
            newPosition.y -= FAKE_GRAVITY;
            transform.position = newPosition;
            time += Time.deltaTime;
            yield return null;
        }

        StopCoroutine(MoveToCharacter());
        StartCoroutine(MoveToCharacter());
    }

    private System.Collections.IEnumerator MoveToCharacter()
    {
        bool isStopEmitting = false;
		float dist = Vector3.Distance(m_ToGo.position, transform.position);
        bool goDirectlyToCharacter = false;
		while(dist > MIN_DISTANCE)
		{
            Vector3 to = m_ToGo.position;
            // The steering target is the caster's position raised to height 1, not the caster's
            // feet.
            to.y = 1f;
			Vector3 magnet = to - transform.position;
			magnet.Normalize();

            // once the particule heads close enough toward the character, it goes directly on the character
            if (Vector3.Angle(m_Direction, magnet) < 20f) { goDirectlyToCharacter = true; }
            if (goDirectlyToCharacter)
            {
                m_Direction = magnet;
            }
            else
            {
                m_Direction += magnet * m_MagnetForce;
            }

			// Each frame moves at most 0.3 units along the current heading. For example, a heading
			// of length 5 still moves only 0.3.
			transform.position +=  m_Direction.normalized * Mathf.Min(m_Direction.magnitude, 0.3f);


            // to speed up as particule is getting closer to character
            m_MagnetForce += 0.001f * Time.deltaTime;
            // can't go faster than the character
            m_MagnetForce = m_MagnetForce > 1f ? 1f : m_MagnetForce;

            yield return null;

            // Distance is measured to the height-adjusted steering point, and it is this value
            // that the loop tests against MIN_DISTANCE.
            dist = Vector3.Distance(to, transform.position);

            // Emitters stop only once, on the first frame the particle is within 4.5 units, so the
            // trail fades before arrival.
            if(dist < MIN_DISTANCETOFADE && (false == isStopEmitting))
            {
                isStopEmitting = true;
                FXManager.Instance.StopParticleEmitters(gameObject, false);
            }
		}

        // Play Sound on hit
        m_AudioObj = GameAudioManager.Instance.Play3DSoundWithParent(m_SFXToPlay, transform, 1f, 0f);
        if (m_AudioObj != null) { m_AudioObj.SetPlayingCompleteCallback((IAudioObject aAudioObject) => { m_AudioObj = null; }); }

        if (OnMoveEnd != null)
        {
            OnMoveEnd(m_Id);
        }

        StopCoroutine(WaitForSound());
        StartCoroutine(WaitForSound());
    }

    private System.Collections.IEnumerator WaitForSound()
    {
        // Without a sound the particle returns to the pool at once; otherwise it waits for the
        // clip length.
        if (m_AudioObj != null) { yield return new WaitForSeconds(m_AudioObj.clipLength); }
        AddToPool();
    }

    private void AddToPool()
    {
        // Pooling goes through the PlayingFX component on the same object; without one, nothing is
        // pooled.
        PlayingFX particleFX = GetComponent<PlayingFX>();
        if (particleFX != null)
        {
            particleFX.AddToPool();
            particleFX = null;
        }
    }

    public void ForceAddToPool()
    {
        // Stops the flight and sound-wait coroutines first so none of them keeps running after the
        // particle is pooled.
        StopAllCoroutines();
        AddToPool();
    }

    #region IPoolableObject implementation

    public void OnEnterPool()
    {
        StopAllCoroutines();
        // Clearing the target keeps a pooled particle from holding on to the caster's transform.
        m_ToGo = null;
    }

    public void OnExitPool(){}

    #endregion
}

public class RagingRallyPower : Power
{
    /// <summary>
    /// Pairs a flying particle with the heal it will apply. m_Data.m_Amount grows with each hit
    /// taken while the particle is in flight.
    /// </summary>
    private class HealingParticle
    {
        public RagingRallyHealingParticules m_Particule;
        public HealEffectData m_Data;

        public HealingParticle(RagingRallyHealingParticules a_Particule, HealEffectData a_Data)
        {
            m_Particule = a_Particule;
            m_Data = a_Data;
        }
    }

    private const string HEALING_SFX_LINKAGE = "Healing_Sound";

    // update list on healing particle id to store when character will take damage
    private List<HealingParticle>   m_HealingParticules;
    
    private RagingRallyData         m_TypedPowerData;
    private PlayingFX               m_Aura;

    private int                     m_DamageTaken;
    private int m_CurrentParticuleId;

    private StatusEffectData        m_EffectData;

    private AudioObject             m_LoopSFX;

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as RagingRallyData;

        // UnleashPower is passed as the callback, so the typed data above must be read before it
        // runs.
        mCaster.CastPower(mPowerData.PowerID, UnleashPower, null);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        // Ids restart at 0 on each activation. CreateVisual pre-increments, so the first particle
        // gets id 1.
        m_CurrentParticuleId = 0;
        m_HealingParticules = new List<HealingParticle>();

        m_EffectData = new StatusEffectData
        {
            m_Color = m_TypedPowerData.m_RagingColor,
            m_Duration = m_TypedPowerData.m_RagingColorTime,
            m_PowerColor = mPowerData.PowerColor,
            m_PowerElement = mPowerData.m_PowerElement
        };

        m_LoopSFX = GameAudioManager.Instance.Play3DSound("Energy_Burst", mCaster.transform.position);
        // The aura lasts the power's duration plus the particle fade wait, and it is parented to
        // the caster so it follows them.
        m_Aura = PlayPowerFX(m_TypedPowerData.FX_RaginRallyAura, mCaster.transform.position, Vector3.forward, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
        m_Aura.SetParent(mCaster.transform);

        mCaster.OnReceiveHit += OnReceiveHit;
    }

    private void OnReceiveHit(HitData aHitData)
    {
        // Only hits with a hitter produce healing and the tint. Each qualifying hit replaces
        // m_DamageTaken rather than adding to it.
        if (aHitData.Hitter != null)
        {
            m_DamageTaken = aHitData.Damage;

            CreateGroupOfHealingParticules();

            // change stat of caster
            StatusEffect effect = mCaster.AddStatusEffect<StatusEffect>(mPowerData.PowerColor);
            if (effect != null)
            {
                effect.Init(m_EffectData);
            }
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopAllCoroutines();
        if (mCaster != null)
        {
            mCaster.OnReceiveHit -= OnReceiveHit;
        }
        if(m_LoopSFX != null) { m_LoopSFX.Stop(); }

        // Clear Healing Particules
        if (a_IsPowerCanceled && m_HealingParticules != null)
        {
            for(int i = 0; i < m_HealingParticules.Count; i++)
            {
                m_HealingParticules[i].m_Particule.OnMoveEnd -= OnMoveEnd;
                m_HealingParticules[i].m_Particule.ForceAddToPool();
                m_HealingParticules[i].m_Particule = null;
                m_HealingParticules[i].m_Data = null;
                m_HealingParticules[i] = null;
            }
            m_HealingParticules.Clear();
        }
    }

    private void OnMoveEnd(int a_ParticuleId)
    {
        // Finds the arriving particle by id and detaches the handler so it cannot heal twice. It
        // then applies the accumulated heal and removes the entry, so a later hit can create a
        // fresh particle.
        int particleIndex = -1;
        for(int i = 0; i < m_HealingParticules.Count; i++)
        {
            if(m_HealingParticules[i].m_Particule.Id == a_ParticuleId)
            {
                particleIndex = i;
                m_HealingParticules[i].m_Particule.OnMoveEnd -= OnMoveEnd;

                // healing effect data setted in CreateGroupOfHealingParticules method
                mCaster.Heal(m_HealingParticules[i].m_Data);
                break;
            }
        }

        if(particleIndex != -1)
        {
            m_HealingParticules.RemoveAt(particleIndex);
        }
    }

    private void CreateGroupOfHealingParticules()
    {
        float effectedHealPercentage = PowerUtil.GetEffect(m_TypedPowerData.m_HealPercentage, mPowerData.PowerColor);
        // Example: 200 damage with an effected percentage of 0.3 and 3 particles gives (int)60 / 3
        // = 20, added to each particle. Integer division rounds down, and a result of 0 becomes 1,
        // so every hit adds at least 1 per particle.
        int amount = ((int)(m_DamageTaken * effectedHealPercentage)) / m_TypedPowerData.m_NbParticlesReleased;
        if (amount == 0) amount = 1;

        // at first hit recieved, create the particle visuals
        if(m_HealingParticules.Count < 3)
        {
            CreateVisual();
        }

        // add heal to the currently existing particule
        for (int i = m_HealingParticules.Count, p = 0; p < i; ++p)
        {
            m_HealingParticules[p].m_Data.m_Amount += amount;
        }
    }

    private void CreateVisual()
    {
        float particuleInitialForce = m_TypedPowerData.m_ParticuleInitialForce;
        Vector3 impulsion = new Vector3();

        while (m_HealingParticules.Count < m_TypedPowerData.m_NbParticlesReleased)
        {
            // The kick is mostly upward, 1.5 to 2, with up to 0.5 sideways on each horizontal
            // axis, all scaled by m_ParticuleInitialForce. With 0.3, the upward part is 0.45 to
            // 0.6 units per frame during MoveOnImpulsion.
            impulsion = Vector3.up * UnityEngine.Random.Range(1.5f, 2f) + Vector3.right * UnityEngine.Random.Range(-0.5f, 0.5f) + Vector3.forward * UnityEngine.Random.Range(-0.5f, 0.5f);
            impulsion *= particuleInitialForce;
            PlayingFX fx = PlayPowerFX(m_TypedPowerData.FX_RaginRallyHealingParticles, transform.position + impulsion, Vector3.zero, 0f, -1f);
            RagingRallyHealingParticules particule = fx.GetComponent<RagingRallyHealingParticules>();
            particule.OnMoveEnd += OnMoveEnd;
            HealEffectData data = new HealEffectData(0);
            data.m_PowerElement = mPowerData.m_PowerElement;
            data.m_PowerColor = mPowerData.PowerColor;
            m_HealingParticules.Add(new HealingParticle(particule, data));
            particule.Init(fx.transform, mCaster.transform, impulsion, HEALING_SFX_LINKAGE, (++m_CurrentParticuleId));
        }
    }
}
