/*
 * Drives one thrown juice projectile. Init turns gravity on. When the juice touches ground, it
 * plays an idle puddle effect at floor level, then lifts and freezes itself at JUICE_OFFSET. An
 * enemy entering its trigger sets off an explosion. Each targetable enemy in m_ExplosionRadius
 * that is not yet in the shared gazed dictionary gets a confuse effect, the death callback, a
 * trail effect and a gas damage-over-time effect, and is then recorded. JuiceExplosion listeners
 * are then notified, and the idle effect returns to its pool.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

public class PruneJuice : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Raised after the explosion damage has been applied, passing this juice.
    /// </summary>
    public System.Action<PruneJuice> JuiceExplosion;

    public Rigidbody m_Rigidbody;
    private PruneJuiceData m_PowerData;
    /// <summary>
    /// Keys are enemies that have already been gassed. Every juice given the same dictionary
    /// affects a given enemy only once.
    /// </summary>
    private Dictionary<CharacterController, PlayingFX> m_GazedEnemies;
    private HitData m_GazHitData;
    private HitData m_PoisonHitData;
    private PlayingFX m_PruneJuiceIdleFX;

    private CharacterController m_GazedEnemy;
    /// <summary>
    /// Callback subscribed to the DeathReached event of each affected enemy.
    /// </summary>
    System.Action<CharacterController> OnEnemyDeathReached;

    #endregion Variables

    #region Constants

    /// <summary>
    /// Height at which the juice is held after landing.
    /// </summary>
    private const float JUICE_OFFSET = 1f;
    private const float EXPLOSION_DELAY = 1.5f;
    private const float FALLING_DELAY = 2f;

    #endregion Constants

    public PlayingFX PruneJuiceIdleFX
    {
        get { return m_PruneJuiceIdleFX; }
        set { m_PruneJuiceIdleFX = value; }
    }

    #region Methods

    /// <summary>
    /// Resets the per-use state and turns on gravity so the juice falls.
    /// </summary>
    public void Init(PruneJuiceData aData, HitData aGazHitData, HitData aPoisonHitData, Dictionary<CharacterController, PlayingFX> aGazedEnemies, List<CharacterController> aTauntedEnemies, System.Action<CharacterController> aOnDeathReached)
    {
        m_PowerData = aData;
        m_GazedEnemies = aGazedEnemies;
        m_GazHitData = aGazHitData;
        m_PoisonHitData = aPoisonHitData;
        m_GazedEnemy = null;
        SetRigidBody(false);
        OnEnemyDeathReached = aOnDeathReached;
    }

    /// <summary>
    /// Passing true freezes the juice (kinematic, no gravity); passing false lets gravity move it.
    /// </summary>
    private void SetRigidBody(bool aIsKinematic)
    {
        m_Rigidbody.isKinematic = aIsKinematic;
        m_Rigidbody.useGravity = !aIsKinematic;
    }

    private void OnTriggerEnter(Collider aCol)
    {
        // Shifting 1 by the collider's layer gives that layer's mask bit, which is tested against
        // GROUND; for example, layer 8 gives 256. Ground is tested first, so a collider matching
        // both masks counts as ground.
        if (((1 << aCol.gameObject.layer) & (int)LayerMaskConstants.GROUND) != 0) // Juice hits the floor
        {
            var position = gameObject.transform.position;
            m_PruneJuiceIdleFX = MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_PruneJuiceIdleFX,
                new Vector3(position.x, 0f, position.z), Vector3.zero, 0f, "Power");

            position.y = JUICE_OFFSET;
            gameObject.transform.position = position;
            SetRigidBody(true);
        }
        else if (((1 << aCol.gameObject.layer) & (int)LayerMaskConstants.ENEMY) != 0) // Juice hits an enemy
        {
            m_GazedEnemy = aCol.gameObject.GetComponent<CharacterController>();
            // Colliders on the enemy layer that have no CharacterController are ignored.
            if (m_GazedEnemy != null)
            {
                var position = gameObject.transform.position;
                position.y = 0f;
                var explosion = MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_PruneJuiceExplosionFX, position,
                    Vector3.zero, EXPLOSION_DELAY, "Power");

                MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_PowerData.m_ExplosionSFX, explosion.transform);

                // Damage is applied before the JuiceExplosion event fires.
                ApplyExplosionDamage();

                if (JuiceExplosion != null)
                {
                    JuiceExplosion(this);
                }

                if (m_PruneJuiceIdleFX != null)
                {
                    m_PruneJuiceIdleFX.AddToPool();
                }
            }
        }
    }

    private void ApplyExplosionDamage()
    {
        var enemies = CombatEnemyUtil.GetEnemiesInRange(gameObject.transform.position, m_PowerData.m_ExplosionRadius);
        for (var i = 0; i < enemies.Count; i++)
        {
            // Skips untargetable enemies and enemies already in the dictionary, so effects never
            // stack on the same enemy and the Add in ApplyEffects never sees a duplicate key.
            if ((enemies[i].IsTargetable()) && (!m_GazedEnemies.ContainsKey(enemies[i])))
            {
                MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_PruneJuiceConfuseFX, enemies[i].transform.position, Vector3.zero, EXPLOSION_DELAY, "Power");
                enemies[i].DeathReached += OnEnemyDeathReached;
                ApplyEffects(enemies[i]);
            }
        }
    }

    private void ApplyEffects(CharacterController aEnemy)
    {
        if (aEnemy.IsTargetable())
        {
            ApplyTrailEffect(aEnemy);
            ApplyGazOverTimeEffect(aEnemy);

            // Stored with a null value; only membership in the dictionary matters here.
            m_GazedEnemies.Add(aEnemy, null);
        }
    }

    private void ApplyTrailEffect(CharacterController aEnemy)
    {
        var trail = aEnemy.AddStatusEffect<PruneJuiceTrailEffect>(m_PowerData.GenericData.PowerColor, false);

        if (trail != null)
        {
            var trailData = new PruneJuiceTrailEffectData
            {
                m_Duration = PowerActivationManager.Instance.RemainingTime,
                m_StatusClass = typeof(LavaDragonTrailEffect),
                m_Caster = aEnemy,
                m_ColliderRData = m_PowerData.m_ToxicPerfumeDamageZoneFX,
                m_TrailRData = null,
                m_TrailSingleFX = m_PowerData.m_PruneJuiceTrailFX,
                m_HitLayer = LayerMaskConstants.ENEMY,
                m_HitFrequency = m_PowerData.m_PoisonHitFrequency,
                m_MinDistBetweenDrops = m_PowerData.m_MinDistBetweenTrailCollider,
                m_DropFrequency = m_PowerData.m_ColliderDropFrequency,
                m_OnlyUseDistanceForColliderDrop = m_PowerData.m_UseOnlyDistanceForColliderDrop,
                m_SmokeFadeTime = m_PowerData.m_WaitingTimeFadeParticules,
                m_PowerColor = m_PowerData.GenericData.PowerColor,
                m_PowerElement = m_PowerData.GenericData.m_PowerElement,
                m_HitDamage = m_PoisonHitData
            };

            trail.Init(trailData);
        }
    }

    private void ApplyGazOverTimeEffect(CharacterController aEnemy)
    {
        var gazOverTime = aEnemy.AddStatusEffect<DamageOverTimeEffect>(m_PowerData.GenericData.PowerColor, false);

        if (gazOverTime != null)
        {
            var damageOverTimeData = new DamageOverTimeData();

            // The gas hits every m_GazHitFrequency with m_GazHitData until the power's remaining
            // time runs out.
            damageOverTimeData.HitFrequency = m_PowerData.m_GazHitFrequency;
            damageOverTimeData.m_HitData = m_GazHitData;
            damageOverTimeData.m_Duration = PowerActivationManager.Instance.RemainingTime;
            damageOverTimeData.m_PowerColor = m_PowerData.GenericData.PowerColor;
            damageOverTimeData.m_Caster = aEnemy;
            damageOverTimeData.m_PowerColor = m_PowerData.GenericData.PowerColor;
            damageOverTimeData.m_PowerElement = m_PowerData.GenericData.m_PowerElement;

            gazOverTime.Init(damageOverTimeData);
        }
    }

    #endregion Methods
}
