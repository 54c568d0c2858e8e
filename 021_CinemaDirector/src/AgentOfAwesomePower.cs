/*
 * Defines the settings and logic of a dash power. While it is active, each OnMovingModifier call
 * from a caster that listens to input starts an impulse rush toward the given point. UnleashPower
 * builds the hit data and spawns a DashOutTrigger child that knocks back and damages the enemies
 * it touches. StartRush ignores knight collisions with the enemy, projectile and default layers,
 * grants invincibility and pushes the body. It stops at an arena limit, at the maximum distance or
 * when the body halts, then restores everything. ManagePowerDone repeats that restore in case the
 * power ends mid-rush.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class AgentOfAwesomeData : PowerData
{
    #region Fields

    // References to FX RData
    public RData m_TrailFX;
    public RData m_DashOutTriggerFX;
    public RData m_ImpactFX;
    public RData m_AuraFX;

    // Sounds
    public string m_Appear_SFX;
    public string m_Dash_SFX;

    /// <summary>
    /// Impulse magnitude of the dash, applied as a unit direction times this value.
    /// </summary>
    public float m_RushSpeed = 5f;
    public int m_FlatBaseDamage = 50;
    public float m_AP = 2.5f;
    /// <summary>
    /// Read by DashOutTrigger as the knock back force on each enemy it hits.
    /// </summary>
    public float m_KnockBackForce = 25f;
    /// <summary>
    /// A rush ends once the caster is this far from its start point, as checked by
    /// ReachedMaxDistance.
    /// </summary>
    public float m_MaxRushDistance = 15f;
    public float m_OffsetWithArenaLimite = 1f;

    #endregion
}

/// <summary>
// Jump in a dash and on an enemy prevents him from
// Moving, his physic component and deal damage to the
// other enemies on his direction.
/// </summary>
public class AgentOfAwesomePower : Power 
{
    #region Fields
    // Variables
    private AgentOfAwesomeData m_TypedPowerData = null;
    private StatusEffect m_Effect = null;
    private Vector3 m_DashToPosition;
    private Rigidbody m_RigidBody;

    private PlayingFX m_TriggerRef;
    private PlayingFX m_TrailFX;
    private DashOutTrigger m_DashOutTrigger;
    private HitData m_HitData = null;
    private Vector3 m_StartPos;

    private WaitForSeconds m_AnimDelay;
    private bool m_ReachedArenaLimite;
    #endregion

    #region Methods
    public override void Cast()
    {
        m_TypedPowerData = this.mPowerData.SpecificData as AgentOfAwesomeData;
        mCaster.CastPower(m_TypedPowerData.GenericData.PowerID, UnleashPower, null);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_RigidBody = mCaster.GetComponent<Rigidbody>();
        // From here on, each movement the caster requests calls DashOutTo, and ManagePowerDone
        // removes the hook.
        mCaster.OnMovingModifier += DashOutTo;

        // Built before InitDashOutTrigger, which hands this same instance to the trigger.
        m_HitData = new HitData(m_TypedPowerData.m_FlatBaseDamage, mCaster, this.mPowerData.m_PowerElement);
        m_HitData.PowerColor = m_TypedPowerData.GenericData.PowerColor;
        m_HitData.AttackPowerPercent = m_TypedPowerData.m_AP;

        InitDashOutTrigger();
        m_ReachedArenaLimite = false;
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_Appear_SFX);

        // Attach the particles.
        PlayingFX aura = PlayPowerFX(m_TypedPowerData.m_AuraFX, mCaster.Position, Vector3.zero, GetDuration(), GetDuration()-m_TypedPowerData.m_WaitingTimeFadeParticules);
        aura.transform.SetParent(mCaster.transform);

        m_AnimDelay = new WaitForSeconds(0.25f);
    }

    private void InitDashOutTrigger()
    {
        m_TriggerRef = PlayPowerFX(m_TypedPowerData.m_DashOutTriggerFX, Vector3.zero, Vector3.zero, 0, -1);
        m_DashOutTrigger = m_TriggerRef.GetComponent<DashOutTrigger>();       
        // The trigger is kept inactive while it is parented to the caster and turned to the
        // visual's facing, then switched back on.
        m_DashOutTrigger.gameObject.SetActive(false);
        m_DashOutTrigger.transform.parent = mCaster.transform;
        m_DashOutTrigger.transform.localPosition = Vector3.zero;
        m_DashOutTrigger.transform.forward = mCaster.VisualReference.m_VisualParent.transform.forward;
        m_DashOutTrigger.gameObject.SetActive(true);

        m_TrailFX = PlayPowerFX(m_TypedPowerData.m_TrailFX, mCaster.transform.position, Vector3.zero, GetDuration(), -1);
        m_TrailFX.transform.parent = mCaster.VisualReference.m_VisualParent;
        m_TrailFX.transform.localPosition = Vector3.zero;
        // Init also disables the damage collider, which StartRush enables only when a rush begins.
        m_DashOutTrigger.Init(m_HitData, m_TypedPowerData.m_ImpactFX, m_TypedPowerData, m_RigidBody);
        m_DashOutTrigger.OnArenaLimit += SetArenaLimite;
    }

    private void DashOutTo(Vector3 aTarget)
    {
        // Input is off during a rush, so requests that arrive mid-rush are dropped rather than
        // starting a second coroutine.
        if (mCaster.IsListeningInput == false)
            return;

        StartCoroutine(StartRush(aTarget));
    }

    IEnumerator StartRush(Vector3 aTarget)
    {
        m_StartPos = mCaster.transform.position;
        m_RigidBody.constraints = RigidbodyConstraints.FreezePositionY;
        mCaster.IsListeningInput = false;
        // Dropping y to 0 makes the impulse point toward ground level at the target's x and z.
        m_DashToPosition = new Vector3(aTarget.x, 0, aTarget.z);
        RushingActivated();
        // Enable damage collider.
        m_DashOutTrigger.m_Collider.enabled = true;
        mCaster.GetAnimator().Play("ShieldShoot");

        // The stop checks begin only after this 0.25 s delay, while ShieldShoot plays.
        yield return m_AnimDelay;

        // Wait for the rush to collide something or reach the max distance.
        while (m_ReachedArenaLimite == false && ReachedMaxDistance() == false)
        {
            // Test: knock back of an enemy or try to rush against an other hero.
            if (m_ReachedArenaLimite == false && m_RigidBody.velocity == Vector3.zero && mCaster.Position != m_StartPos)
            {
                // This is reached only once the body has left m_StartPos and stopped. The
                // start-position check keeps a body that has not moved yet from ending the rush.
                break;
            }
            yield return null;
        }

        // Passing true ends the invincibility granted in RushingActivated. The collision ignores
        // below are global to the physics scene, so they must be turned back on here.
        SetInvulnarableEffect(true);
        if (Physics.GetIgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.ENEMY))
        {
            Physics.IgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.ENEMY, false);
        }
        if (Physics.GetIgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.PROJECTILE))
        {
            Physics.IgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.PROJECTILE, false);
        }
        if (Physics.GetIgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.DEFAULT))
        {
            Physics.IgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.DEFAULT, false);
        }

        mCaster.GoIdle();
        ResetRigidBody();
        mCaster.IsListeningInput = true;
    }

    void SetArenaLimite(bool aIsArenaLimit)
    {
        // True also stops the body at once, while an exit report of false only clears the flag.
        m_ReachedArenaLimite = aIsArenaLimit;

        if (aIsArenaLimit == true)
        {
            ResetRigidBody();
        }
    }

    private bool ReachedMaxDistance()
    {
        // Example: a start of (0,0,0) and a current position of (9,0,12) give a distance of 15,
        // which meets the default of 15 and ends the rush.
        return Vector3.Distance(m_StartPos, mCaster.transform.position) >= m_TypedPowerData.m_MaxRushDistance;
    }

    /// <summary>
    /// Passing true ends the stored invincibility effect. Passing false adds a new one with
    /// duration -1, which is kept until EndEffect.
    /// </summary>
    private void SetInvulnarableEffect(bool aIsVulnerable)
    {
        if (aIsVulnerable == true)
        {
            if (m_Effect != null)
            {
                m_Effect.EndEffect();
            }
        }
        else
        {

            m_Effect = mCaster.AddStatusEffect<InvincibilityEffect>(m_TypedPowerData.GenericData.PowerColor);
            if (m_Effect != null)
            {
                StatusEffectData effectData = new StatusEffectData();
                effectData.m_Duration = -1;
                effectData.m_StatusClass = typeof(InvincibilityEffect);
                effectData.m_PowerColor = mPowerData.PowerColor;
                effectData.m_PowerElement = mPowerData.m_PowerElement;
                m_Effect.Init(effectData);
            }
        }
    }

    public void RushingActivated()
    {
        if (!Physics.GetIgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.ENEMY))
        {
            Physics.IgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.ENEMY, true);
        }
        if (!Physics.GetIgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.PROJECTILE))
        {
            Physics.IgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.PROJECTILE, true);
        }
        if (!Physics.GetIgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.DEFAULT))
        {
            Physics.IgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.DEFAULT, true);
        }

        SetInvulnarableEffect(false);
        mCaster.transform.LookAt(m_DashToPosition);

        Rush();
    }

    private void Rush()
    {
        // Example: from (0,0,0) toward (3,0,4), the unit direction is (0.6,0,0.8), giving an
        // impulse of (3,0,4) at speed 5. Velocity is zeroed first so earlier motion does not add
        // to it.
        Vector3 force = (m_DashToPosition - mCaster.Position).normalized * m_TypedPowerData.m_RushSpeed;
        ResetRigidBody();
        m_RigidBody.AddForce(force, ForceMode.Impulse);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_Dash_SFX, mCaster.Position);
    }

    private void ResetRigidBody()
    {
        if (m_RigidBody)
        {
            m_RigidBody.velocity = Vector3.zero;
            m_RigidBody.angularVelocity = Vector3.zero;
            m_RigidBody.constraints = RigidbodyConstraints.None;
            // Only rotation is left frozen, which replaces the FreezePositionY set in StartRush.
            m_RigidBody.constraints = RigidbodyConstraints.FreezeRotation;
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Layer ignores are global, so they are restored here in case the power ends in the middle
        // of a rush.
        if (Physics.GetIgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.ENEMY))
        {
            Physics.IgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.ENEMY, false);
        }
        if (Physics.GetIgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.PROJECTILE))
        {
            Physics.IgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.PROJECTILE, false);
        }
        if (Physics.GetIgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.DEFAULT))
        {
            Physics.IgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.DEFAULT, false);
        }

        // Stops a running StartRush before input and the body are reset, so it cannot resume
        // afterwards.
        StopAllCoroutines();
        if (mCaster != null)
        {
            mCaster.IsListeningInput = true;
            mCaster.OnMovingModifier -= DashOutTo;
        }
        
        ResetRigidBody();

        SetInvulnarableEffect(true);

        // The trigger and trail go back to the pool. The aura is parented to the caster and
        // expires after its own duration.
        if (m_TriggerRef != null)
        {
            if (m_DashOutTrigger != null)
            {
                m_DashOutTrigger.OnArenaLimit -= SetArenaLimite;
            }

            m_TriggerRef.AddToPool();
        }

        if (m_TrailFX != null)
        {
            m_TrailFX.AddToPool();
        }
    }
    #endregion
}
