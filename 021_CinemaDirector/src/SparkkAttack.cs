/*
 * Drives a pooled projectile that flies straight at the speed in its data, turns to face its
 * velocity, and ends itself when its lifetime runs out or when it enters something on the knight
 * layer, hitting any KnightController there. Update and OnHit do nothing until Init sets
 * m_Initialized, and Kill clears it again. On Kill the projectile and its attached visual return
 * to the pool, and the pool callback clears the remaining state.
 */
using BelmeZa;
using UnityEngine;

public class SparkkAttack : Projectile
{

    public Rigidbody m_Rigidbody;

    private SparkkAttackData m_SparkkAttackData = null;
    private HitData m_HitData;

    private PlayingFX m_PlayingFX;
    private PlayingFX m_VisualPlayingFX;
    private PlayingFX m_ImpactVFX;

    private bool m_Initialized = false;
    private float m_Timer = 0;

    public void Init(SparkkAttackData aSparkkAttackData, HitData aHitData, Quaternion aRotation)
    {
        m_PlayingFX = GetComponent<PlayingFX>();
        // Subscribed on each Init and removed in OnEnterPool, so recycling does not stack
        // handlers.
        m_PlayingFX.OnAddedToPool += OnEnterPool;
        OnExitPool();

        transform.rotation = aRotation;
        m_SparkkAttackData = aSparkkAttackData;
        m_HitData = aHitData;
        m_Timer = 0;

        AddVisual();
        Shoot();

        m_Initialized = true;
    }

    private void AddVisual()
    {
        m_VisualPlayingFX = MonoSingleton<FXManager>.Instance.PlayFX(m_SparkkAttackData.m_SparkkAttackFXRData, this.transform.position, this.transform.forward);
        // Parenting keeps the visual on the flight path.
        m_VisualPlayingFX.transform.SetParent(transform);
    }

    public void Shoot()
    {
        // Zeroing first makes the VelocityChange impulse set the velocity to exactly forward times
        // speed, whatever the mass.
        m_Rigidbody.velocity = Vector3.zero;

        Vector3 forwardThrust = transform.forward * m_SparkkAttackData.m_Speed;
        m_Rigidbody.AddForce(forwardThrust, ForceMode.VelocityChange);
    }

    void Update()
    {
        if (!m_Initialized)
            return;

        SetProjectileOrientation();
        LifeTime();
    }

    void SetProjectileOrientation()
    {
        transform.rotation = Quaternion.LookRotation(m_Rigidbody.velocity);
    }

    void LifeTime()
    {
        // Kill runs on the first frame the accumulated frame time exceeds the duration.
        if (m_Timer > m_SparkkAttackData.m_Duration)
        {
            Kill();
        }
        else
        {
            m_Timer += Time.deltaTime;
        }
    }

    //
    // Pool Actions
    //

    public void OnEnterPool(PlayingFX aPlayingFX)
    {
        m_PlayingFX.OnAddedToPool -= OnEnterPool;

        m_Rigidbody.velocity = Vector3.zero;
        m_SparkkAttackData = null;
        m_HitData = null;
        m_Timer = 0;

        m_Initialized = false;

        OnEnterPool();
    }

    protected override void OnHit(Collider aOther)
    {
        // Ignores contacts after Kill until the next Init.
        if (!m_Initialized)
            return;

        if (!HitSomethingRelevant(aOther.gameObject.layer))
            return;

        KnightController knightController = aOther.GetComponent<KnightController>();
        if (knightController != null && m_HitData != null)
        {
            knightController.ReceiveHit(m_HitData);
        }
        // Shown before Kill, which clears the data it reads. It plays one unit above the
        // projectile.
        ShowImpactVFX();
        Kill();
    }

    private void ShowImpactVFX()
    {
        if (m_ImpactVFX != null)
        {
            m_ImpactVFX.AddToPool();
        }
        m_ImpactVFX = MonoSingleton<FXManager>.Instance.PlayFX( m_SparkkAttackData.m_SparkkAttackImpactVFXRData, this.transform.position + Vector3.up, Vector3.zero, 5);
    }

    private bool HitSomethingRelevant(int aLayer)
    {
        return aLayer == LayerConstants.KNIGHT;
    }

    public override void Kill()
    {
        m_SparkkAttackData = null;
        m_HitData = null;
        m_Timer = 0;

        m_Initialized = false;

        // The visual child and the projectile both go back to the pool. m_PlayingFX is cleared,
        // and Init fetches it again.
        m_VisualPlayingFX.AddToPool();

        m_PlayingFX.AddToPool();
        m_PlayingFX = null;

        m_Rigidbody.velocity = Vector3.zero;
    }
}

[System.Serializable]
public class SparkkAttackData
{
    public RData m_SparkkAttackFXRData;
    public RData m_SparkkAttackImpactVFXRData;
    public float m_Duration;
    public float m_Speed;
    public bool m_Big;
}
