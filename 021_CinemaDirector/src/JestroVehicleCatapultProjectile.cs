/*
 * Catapult shot that arcs from a launch point to where the controlled knight stood at Init. Init
 * stores the data, attaches a trail effect, launches through the rigidbody and starts a lifetime
 * timer that calls Kill. The first contact with the ground, arena-limit or knight layers deals
 * damage if it is the knight, swaps the trail for an impact effect and sound, and then calls Kill.
 * Kill stops the timers and returns the effects and the projectile to their pools.
 */
using System.Collections;
using BelmeZa;
using UnityEngine;

public class JestroVehicleCatapultProjectile : Projectile
{
    public Rigidbody m_Rigidbody;
    public TrajectoryPrediction m_TrajectoryPrediction;

    private JestroVehicleCatapultProjectileData m_Data;
    private HitData m_HitData;
    private Vector3 m_TargetPosition;
    private Transform m_PointOfOrigin;
    private PlayingFX m_CatapultProjectileVFX;
    private PlayingFX m_ProjectileImpactVFX;
    private Coroutine m_DelayKillCoroutine;
    private bool m_MadeContact;
    private const string PROJECTILE_HIT_SFX = "JestroVehicle_CatapultHit_SFX";
    
    public void Init(JestroVehicleCatapultProjectileData aData, HitData aHitData, Transform aPointOfOrigin)
    {
        m_Data = aData;
        m_HitData = aHitData;
        m_PointOfOrigin = aPointOfOrigin;
        // The target is sampled once, so the shot does not follow the knight after launch.
        m_TargetPosition = MonoSingleton<CombatManager>.Instance.GetControlledKnight().transform.position;
        m_MadeContact = false;
        SetupProjectileVFX();
        Shoot();
        
        // A pooled projectile may be reused while its previous timer is still running; stopping
        // that timer first keeps only one DelayKill per launch.
        if (m_DelayKillCoroutine != null) 
        {
            StopCoroutine(m_DelayKillCoroutine); 
            m_DelayKillCoroutine = null;
        }
        
        m_DelayKillCoroutine = StartCoroutine(DelayKill(m_Data.m_MaximumProjectileLifetime));
    }

    public void SetupProjectileVFX()
    {
        m_CatapultProjectileVFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_CatapultProjectileVFXRData, transform.position, Vector3.zero, 0.0f, "CombatSpecific");
        m_CatapultProjectileVFX.transform.SetParent(transform);
    }
    
    public void Shoot()
    {
        // ForceMode.VelocityChange adds to the current velocity, so the velocity is cleared first
        // to stop leftover speed from a previous use from bending the arc.
        m_Rigidbody.velocity = Vector3.zero;
        m_Rigidbody.useGravity = true;
        m_TrajectoryPrediction.Init(string.Empty, true);
        m_Rigidbody.AddForce(m_TrajectoryPrediction.CalculateBestThrowSpeed(m_PointOfOrigin.position, m_TargetPosition, m_Data.m_MaximumTravelTime), ForceMode.VelocityChange);
    }

    public override void Kill()
    {
        // This also stops DelayKill, so a hit followed by the timer cannot kill the projectile
        // twice.
        StopAllCoroutines();
        m_MadeContact = false;
        
        if (m_CatapultProjectileVFX != null)
        {
            m_CatapultProjectileVFX.AddToPool();
        }

        if (gameObject.activeInHierarchy)
        {
            PlayingFX playingFX = GetComponent<PlayingFX>();
            if (playingFX != null)
            {
                playingFX.AddToPool();
                playingFX = null;
            }
        }
    }

    protected override void OnHit(Collider aOther)
    {
        //Just Hit One Thing
        if (m_MadeContact) return;
        
        // Contacts on other layers are ignored and do not use up the single hit.
        if(!HitSomethingRelevant(aOther.gameObject.layer)) return;
        m_MadeContact = true;
        
        if (aOther.gameObject.layer == LayerConstants.KNIGHT)
        {
            // Damage goes to the controlled knight from CombatManager rather than to a component
            // on aOther.
            MonoSingleton<CombatManager>.Instance.GetControlledKnight().ReceiveHit(m_HitData);
        }
        
        //VFX
        if (m_ProjectileImpactVFX != null)
        {
            m_ProjectileImpactVFX.AddToPool();
        }
        
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(PROJECTILE_HIT_SFX);

        
        m_ProjectileImpactVFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_CatapultProjectileImpactVFXRData, transform.position, Vector3.zero, 5.0f, "CombatSpecific");

        if (m_CatapultProjectileVFX != null)
        {
            m_CatapultProjectileVFX.AddToPool();
            m_CatapultProjectileVFX = null;
        }
        
        if (m_DelayKillCoroutine != null) 
        {
            StopCoroutine(m_DelayKillCoroutine); 
            m_DelayKillCoroutine = null;
        }

        Kill();
    }
    
    private bool HitSomethingRelevant(int aLayer)
    {
        return aLayer == LayerConstants.GROUND 
               || aLayer == LayerConstants.ARENA_LIMIT
               || aLayer == LayerConstants.KNIGHT;
    }

    IEnumerator DelayKill(float KillDelayTime) 
    {
        yield return new WaitForSeconds(KillDelayTime);
        Kill(); 
    }
}

[System.Serializable]
public class JestroVehicleCatapultProjectileData
{
    public RData m_CatapultProjectileVFXRData;
    public RData m_CatapultProjectileImpactVFXRData;
    
    /// <summary>
    /// m_MaximumTravelTime is passed to CalculateBestThrowSpeed, and m_MaximumProjectileLifetime is
    /// the DelayKill wait before a shot that hit nothing is killed.
    /// </summary>
    public float m_MaximumTravelTime = 2.0f;
    public float m_MaximumProjectileLifetime = 35.0f;
}
