/*
 * Drives an enemy whose fire aura switches on and off on a repeating timer. SetupEnemy spawns one
 * aura FX object, parents it under the visual and configures its parts. Its EffectZone applies
 * damage over time, using the AuraDamage stat and the hit frequency. Its SphereCollider is sized
 * to the aura radius, and its CollisionSampler detects contact. Each frame Update, unless paused
 * or spawning, counts the timer down and flips the aura at zero. Turning it on starts particles
 * and sound at once and enables the damage parts after a delay; turning it off disables
 * everything. Death and cutscene cancellation force the aura off.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GloblinCombustor : FireSpitterGloblin
{
    /// <summary>
    /// Particles and sound lead the damage by this many seconds. Because it is also added to the
    /// active time, damage lasts exactly m_AuraActiveDuration. For example, an active duration of 2
    /// gives a timer of 3.3, with damage live from 1.3 to 3.3 seconds.
    /// </summary>
    private const float AURA_ANTICIPATION_DURATION = 1.3f;

    private GameObject m_AuraFX = null;
    /// <summary>
    /// Seconds left in the current on or off phase.
    /// </summary>
    private float m_AuraTimer = 0;
    private bool m_AuraActive = false;
    private EffectZone m_AuraEffectZone = null;
    private CollisionSampler m_AuraCollisionSampler = null;
    private SphereCollider m_AuraSphereCollider = null;

    private AudioObject m_FireAuraSFX = null;
    private Coroutine m_AuraCoroutine = null;

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
        GloblinCombustorData combustorData = GetEnemyData() as GloblinCombustorData;
        GloblinCombustorVisualReference visualReference = VisualReference as GloblinCombustorVisualReference;

        // Created once here and kept for the enemy's lifetime. Each phase only toggles its
        // emitters and components.
        m_AuraFX = MonoSingleton<FXManager>.Instance.PlayFX(combustorData.m_AuraFX, Vector3.zero, Vector3.zero, 0, "CombatSpecific").gameObject;
        m_AuraFX.transform.SetParent(visualReference.m_VisualParent);
        m_AuraFX.transform.localPosition = new Vector3(0, 0.05f, 0);
        m_AuraFX.transform.localRotation = Quaternion.identity;

        DamageOverTimeData auraData = new DamageOverTimeData();
        auraData.HitFrequency = combustorData.m_AuraHitFrequency;
        auraData.m_StatusClass = typeof(DamageOverTimeEffect);
        auraData.m_HitData = new HitData(GetEnemyStat("AuraDamage"), this);
        auraData.m_KnightEffectFX = visualReference.m_FireAuraHitFX;
        auraData.m_EffectFXPoolName = FXManager.COMBAT_SPECIFIC_POOL_GROUP_NAME;
        auraData.m_Caster = this;

        m_AuraEffectZone = m_AuraFX.GetComponent<EffectZone>();
        m_AuraEffectZone.AddStatus(auraData);
        m_AuraEffectZone.m_ClearEffectOnDisable = false;
        m_AuraEffectZone.m_CanStack = false;

        m_AuraCollisionSampler = m_AuraFX.GetComponent<CollisionSampler>();
        
        m_AuraSphereCollider = m_AuraFX.GetComponent<SphereCollider>();
        m_AuraSphereCollider.radius = combustorData.m_AuraRadius;

        // Starting in the off state sets the timer to the inactive duration, so the first aura
        // comes after that wait. It also leaves the collider, zone and sampler disabled.
        ActivateAura(false);
    }

    protected override void Update()
    {
        base.Update();

        // While paused or spawning, the timer is frozen.
        if (m_IsPaused || mStateMachine.CompareState(ENEMY_STATE.SPAWNING) || mStateMachine.CompareState(ENEMY_STATE.VORTEXSPAWNING))
        {
            return;
        }

        UpdateAura();
    }

    private void UpdateAura()
    {
        m_AuraTimer -= Time.deltaTime;
        if (m_AuraTimer > 0)
        {
            return;
        }

        // The timer is reset to a full phase length, so any overshoot below zero is dropped.
        ActivateAura(!m_AuraActive);
    }

    private void ActivateAura(bool aActivate)
    {
        if (aActivate)
        {
            MonoSingleton<FXManager>.Instance.PlayParticleEmitters(m_AuraFX);
            m_AuraTimer = ((GloblinCombustorData)GetEnemyData()).m_AuraActiveDuration + AURA_ANTICIPATION_DURATION;
            m_FireAuraSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(GetEnemyData().Name + "_SpecialAttack_SFX");

            // Only one delayed enable runs at a time.
            if (m_AuraCoroutine != null)
            {
                StopCoroutine(m_AuraCoroutine);
            }
            m_AuraCoroutine = StartCoroutine(StartAuraDamage(AURA_ANTICIPATION_DURATION));
        }
        else
        {
            // Stopping the pending enable here matters. If the aura is turned off within the
            // anticipation window, for example on death, the coroutine would otherwise switch the
            // damage parts back on.
            if (m_AuraCoroutine != null)
            {
                StopCoroutine(m_AuraCoroutine);
                m_AuraCoroutine = null;
            }

            MonoSingleton<FXManager>.Instance.StopParticleEmitters(m_AuraFX);
            m_AuraTimer = ((GloblinCombustorData)GetEnemyData()).m_AuraInactiveDuration;

            m_AuraEffectZone.enabled = false;
            m_AuraCollisionSampler.enabled = false;
            m_AuraSphereCollider.enabled = false;

            // The sound handle can be null, so it is checked before stopping.
            if (m_FireAuraSFX != null)
            {
                m_FireAuraSFX.Stop();
                m_FireAuraSFX = null;
            }
        }

        // UpdateAura reads this to flip to the opposite state.
        m_AuraActive = aActivate;
    }

    private IEnumerator StartAuraDamage(float aDelay)
    {
        // Waits in scaled game time. The damage parts stay off until the wait ends.
        yield return new WaitForSeconds(aDelay);

        m_AuraSphereCollider.enabled = true;
        m_AuraEffectZone.enabled = true;
        m_AuraCollisionSampler.enabled = true;
    }

    private void KillAllFX()
    {
        ActivateAura(false);
        KillFireFX();
    }

    protected override void CancelAttackForCutscene()
    {
        KillAllFX();
    }

    protected override void OnEnemyDeath()
    {
        base.OnEnemyDeath();

        // Runs after base death handling so the aura and fire FX are torn down last.
        KillAllFX();
    }
}

/// <summary>
/// Tuning values for the combustor. The durations are seconds, since the timer subtracts frame time
/// from them.
/// </summary>
public class GloblinCombustorData : FireSpitterGloblinData
{
    public float m_AuraHitFrequency;
    public float m_AuraRadius;
    public float m_AuraActiveDuration;
    public float m_AuraInactiveDuration;
    public RData m_AuraFX = null;
}

public class GloblinCombustorVisualReference : FireSpitterGloblinVisualReference
{
    public RData	m_FireAuraHitFX = null;
}
