/*
 * Leaves a trail of pooled damage zones behind a moving caster. Every zone shares one
 * damage-over-time data object and lives for the trail's particle lifetime plus an offset. Init
 * stores the settings and activates the object. Start also runs on later Init calls, builds the
 * data and drops a first zone whose collider radius sets the spacing between zones. Update drops a
 * new zone each time the caster has moved far enough on the ground plane and refreshes each zone's
 * target layer. A pool callback takes recycled zones out of the list, and Kill pools the zones
 * that are left.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class DamageTrail : MonoBehaviour, IPoolableObject
{
    [SerializeField] private ParticleSystem m_TrailParticleSystem;
    [SerializeField] private RData m_DamageZone;

    private string m_OnHitSoundName;
    private GameObject m_Caster;
    private float m_HitFrequency;
    private float m_OffsetDuration;
    private int m_Damage;
    private float m_AttackPercent;
    private string m_PoolName;
    private Vector3 m_OffsetCollision;
    private EffectZone m_EffectZone;
    private EPowerColor m_PowerColor;
    private List<EElement> m_PowerElement;
    /// <summary>
    /// Holds the live zones this trail spawned; an entry is removed when its zone goes back to the
    /// pool.
    /// </summary>
    private List<PlayingFX> m_DamageZones = new List<PlayingFX>();
    private DamageOverTimeData m_DamageOverTimeData;
    private HitData m_HitData;
    private CharacterController m_Controller;

    
    /// <summary>
    /// Ground-plane position of the last drop; height is ignored when measuring how far the caster
    /// has moved.
    /// </summary>
    private float m_LastDropX;
    private float m_LastDropZ;
    /// <summary>
    /// Squared distance the caster must cover before the next zone drops.
    /// </summary>
    private float m_SpawnDistanceCollider;
    /// <summary>
    /// Unity calls Start only once per component, so a later Init uses this flag to call Start
    /// itself.
    /// </summary>
    private bool m_Started;
    
    /// <summary>
    /// Runs after Init, since it reads the values Init stores; the shared status data is built once
    /// per Init and reused by every zone.
    /// </summary>
    private void Start()
    {
        m_Started = true;
        m_DamageOverTimeData = new DamageOverTimeData();
        m_DamageOverTimeData.HitFrequency = m_HitFrequency;
        m_DamageOverTimeData.m_StatusClass = typeof(DamageOverTimeEffect);
        m_DamageOverTimeData.m_PowerColor = m_PowerColor;
        m_DamageOverTimeData.m_Caster = m_Controller;
        m_HitData = new HitData(m_Damage, m_Caster.GetComponent<CharacterController>(), m_PowerElement);
        m_HitData.AttackPowerPercent = m_AttackPercent;
        m_HitData.PowerColor = m_PowerColor;
        m_HitData.HitSoundName = m_OnHitSoundName;
        m_DamageOverTimeData.m_HitData = m_HitData;

        m_LastDropX = m_Caster.transform.position.x;
        m_LastDropZ = m_Caster.transform.position.z;
        CreateFirstDamageZone(m_Caster.transform.position + m_OffsetCollision);
    }

    public void Init(float aHitFrequency, float aOffsetDuration, int aDamage, float aPercent, string aOnHitSoundName, GameObject aCaster, EPowerColor aPowerColor = EPowerColor.NONE, List<EElement> aPowerElement = null, string aPoolName = "", Vector3 aOffsetCollision = new Vector3())
    {
        gameObject.SetActive(true);
      
        m_OnHitSoundName = aOnHitSoundName;
        m_Caster = aCaster;
        m_Controller = m_Caster.GetComponent<CharacterController>();
        m_HitFrequency = aHitFrequency;
        m_OffsetDuration = aOffsetDuration;
        m_Damage = aDamage;
        m_AttackPercent = aPercent;
        m_PoolName = aPoolName == string.Empty ? "CombatSpecific" : aPoolName;
        m_PowerColor = aPowerColor;
        m_PowerElement = aPowerElement;
        m_OffsetCollision = aOffsetCollision;

        // On a reused object Start has already run, so it is called directly to rebuild the data
        // and drop a new first zone.
        if (m_Started)
        {
            Start();
        }
    }

    void Update()
    {
        float dx = m_Caster.transform.position.x - m_LastDropX;
        float dz = m_Caster.transform.position.z - m_LastDropZ;

        // The layer masks are refreshed every frame, so zones already on the ground are retargeted
        // if the caster's ally state changes.
        if (m_Controller != null && m_DamageZones.Count >= 1)
        {
            UpdateColliders();
        }
            
        if (dx * dx + dz * dz > m_SpawnDistanceCollider)
        {
            m_LastDropX = m_Caster.transform.position.x;
            m_LastDropZ = m_Caster.transform.position.z;
            CreateDamageZone(m_Caster.transform.position + m_OffsetCollision);
        }
    }

    private void UpdateColliders()
    {
        for (int i = 0; i < m_DamageZones.Count; i++)
        {
            m_EffectZone = m_DamageZones[i].GetComponent<EffectZone>();
            m_EffectZone.m_CollisionSampler.m_LayerMask = (m_Controller != null && m_Controller.IsAlly()) ? (1 << LayerConstants.ENEMY) : (1 << LayerConstants.KNIGHT);
        }
    }

    private void CreateDamageZone(Vector3 aPos)
    {
        ParticleSystem.MainModule main = m_TrailParticleSystem.main;
        // Each zone lives for the trail particles' constant start lifetime plus the offset
        // duration.
        PlayingFX playingFXparticle = MonoSingleton<FXManager>.Instance.PlayFX(m_DamageZone, aPos, Quaternion.identity.eulerAngles, main.startLifetime.constant + m_OffsetDuration, m_PoolName, -1);
        playingFXparticle.OnAddedToPool += onDamageZoneAddedToPool;
        m_DamageZones.Add(playingFXparticle);
        m_EffectZone = playingFXparticle.GetComponent<EffectZone>();
        m_EffectZone.AddStatus(m_DamageOverTimeData);
        m_EffectZone.m_CollisionSampler.m_LayerMask = (m_Controller != null && m_Controller.IsAlly()) ? (1 << LayerConstants.ENEMY) : (1 << LayerConstants.KNIGHT);
    }

    void CreateFirstDamageZone(Vector3 aPos)
    {
        ParticleSystem.MainModule main = m_TrailParticleSystem.main;
        PlayingFX playingFXparticle = MonoSingleton<FXManager>.Instance.PlayFX(m_DamageZone, aPos, Quaternion.identity.eulerAngles, main.startLifetime.constant + m_OffsetDuration, m_PoolName, -1);
        
        playingFXparticle.OnAddedToPool += onDamageZoneAddedToPool;
        m_DamageZones.Add(playingFXparticle);

        float radius = playingFXparticle.GetComponent<SphereCollider>().radius;
        // Example: a radius of 1 gives 1.5, so the next zone drops once the caster has moved more
        // than about 1.22 units horizontally.
        m_SpawnDistanceCollider = radius * radius + .5f;

        // No layer mask is set here. When the caster has a controller, the next Update sets it
        // through UpdateColliders.
        m_EffectZone = playingFXparticle.GetComponent<EffectZone>();
        m_EffectZone.AddStatus(m_DamageOverTimeData);
    }
    
    void onDamageZoneAddedToPool(PlayingFX aFX)
    {
        // Unsubscribing before the removal keeps a recycled zone from calling back into this trail
        // later.
        aFX.OnAddedToPool -= onDamageZoneAddedToPool;
        m_DamageZones.Remove(aFX);
    }

    public void Kill()
    {
        // Statuses are cleared explicitly only on the zone last stored in m_EffectZone. After
        // that, every active zone is pooled.
        if (m_EffectZone != null)
        {
            m_EffectZone.ClearAllStatuses();
        }

        foreach (PlayingFX fx in m_DamageZones)
        {
            if (fx != null && fx.gameObject.activeSelf)
            {
                // The callback is detached before pooling because it removes entries from
                // m_DamageZones, which this loop is iterating. The list is cleared afterwards
                // instead.
                fx.OnAddedToPool -= onDamageZoneAddedToPool;
                fx.AddToPool();
            }
        }
        m_DamageZones.Clear();
    }

    public ParticleSystem TrailParticleSystem {
        get { return m_TrailParticleSystem; }
    }
    
    public void OnExitPool()
    {
        gameObject.SetActive(false);
    }

    public void OnEnterPool()
    {
        Kill();
    }

    void OnDisable()
    {
        Kill();
    }
}
