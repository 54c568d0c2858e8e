/*
 * Runs the outcome phase of the vehicle combo power. ActivateEffects attaches an aura to the
 * caster and launches one vehicle from the caster's position. Each launch restarts the named
 * Cooldown coroutine, which launches the next vehicle, so launches chain for as long as enough
 * phase time remains. A vehicle that reports a collision explodes: every enemy in
 * m_ExplosionRadius takes the shared hit, and the vehicle returns to its pool. ManagePhaseDone
 * stops the chain, stops the loop sound and pools any vehicles still flying.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class VehicleOutcome : ComboPowerOutcome
{
    #region Attributes

    /// <summary>
    /// Extra second of phase time required, beyond one cooldown, before another launch is
    /// scheduled.
    /// </summary>
    private const float DURATION_OFFSET = 1f;
    private VehicleOutcomeData m_TypedData;
    /// <summary>
    /// Vehicles in flight; entries are removed when they explode and flushed in ManagePhaseDone.
    /// </summary>
    private List<VehicleOutcomeVehicle> m_ProjectileList;
    private HitData m_HitData;

    #endregion Attributes

    private AudioObject m_LoopSfx;

    #region MonoBehaviour implementation
    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        m_TypedData = aPhaseData as VehicleOutcomeData;
        m_ProjectileList = new List<VehicleOutcomeVehicle>();

        m_LoopSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_LoopSfx, 1f, 0);
        // Clearing the reference on completion keeps ManagePhaseDone from stopping a sound that
        // has already ended.
        if (m_LoopSfx != null) m_LoopSfx.SetPlayingCompleteCallback((aAudioObject) => { m_LoopSfx = null; });
        m_HitData = CreateComboHitData(m_TypedData.m_FlatDamage, m_TypedData.m_AttackPowerPercent, m_TypedData.m_AttackColor, m_PowerData.PowerColor);
    }

    private void AddProjectile()
    {
        // Sfx
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_AppearSfx, 1f, 0);

        // Spawn Projectile
        PlayingFX projectileFx = PlayComboFX(m_TypedData.m_ProjectileFx, m_Caster.Position, Vector3.zero, m_RemainingTime);
        VehicleOutcomeVehicle projectile = projectileFx.gameObject.GetComponent<VehicleOutcomeVehicle>();
        m_ProjectileList.Add(projectile);

        // Init Projectile
        projectile.Init(
            m_TypedData.m_ProjectileSpeed
            , m_TypedData.m_ProjectileRadius
            , m_TypedData.m_ProjectileWaitDetection
            , m_TypedData.m_ProjectileMaxAngleOscillation
            , m_TypedData.m_ProjectileAngleOscillationIncrementation
            , projectileFx
        );

        // Start Projectile
        CharacterController enemy = CombatEnemyUtil.GetClosestEnemy(m_Caster.Position);
        if (enemy != null)
        {
            projectileFx.transform.LookAt(enemy.Position);
        }
        else
        {
            // With no enemy, the look target is offset from the caster by at most one unit on x
            // and z, which gives a random horizontal heading.
            Vector3 randomPositionToLook = m_Caster.Position;
            float angle1 = Random.value * 360;
            float angle2 = Random.value * 360;
            randomPositionToLook.x += Mathf.Cos(angle1 * Mathf.Deg2Rad);
            randomPositionToLook.z += Mathf.Sin(angle2 * Mathf.Deg2Rad);
            projectileFx.transform.LookAt(randomPositionToLook);
        }

        projectile.OnCollisionEnterVehicle += OnCollisionEnterVehicle;
        projectile.Move();

        // Cooldown Handling
        if (m_RemainingTime > m_TypedData.m_ProjectileCooldown + DURATION_OFFSET)
        {
            // The coroutine is stopped before it is started, so only one countdown runs;
            // string-named start and stop must use the same name.
            StopCoroutine("Cooldown");
            StartCoroutine("Cooldown");
        }
    }

    // Displays the aura fx around the player
    private void AddAuraFx()
    {
        PlayingFX auraFx = PlayComboFX(m_TypedData.m_AuraFx, m_Caster.VisualTransform.position, Vector3.zero, m_RemainingTime + 3, m_RemainingTime);
        auraFx.SetFxColor(m_TypedData.m_AuraFxColorList);

        // Attach aura fx with caster global position
        auraFx.transform.SetParent(m_Caster.VisualTransform, true);
    }

    private IEnumerator Cooldown()
    {
        float time = m_TypedData.m_ProjectileCooldown;
        // Counts scaled frame time, so a paused timescale also pauses the next launch.
        while (time > 0f)
        {
            time -= Time.deltaTime;
            yield return null;
        }
        AddProjectile();
    }

    private void OnCollisionEnterVehicle(VehicleOutcomeVehicle a_Projectile)
    {
        // Unsubscribing first means that this vehicle's explosion and damage happen once, even if
        // it reports again.
        a_Projectile.OnCollisionEnterVehicle -= OnCollisionEnterVehicle;

        // Display explosion vfx
        PlayingFX explosionFx = PlayComboFX(m_TypedData.m_ExplosionFx, a_Projectile.transform.position, Vector3.zero, m_TypedData.m_ExplosionFxDuration);
        explosionFx.SetFxColor(m_TypedData.m_ExplosionFxColorList);

        // Apply explosion damage
        CharacterController[] enemyList = CombatEnemyUtil.GetEnemiesInRange(a_Projectile.transform.position, m_TypedData.m_ExplosionRadius).ToArray();
        for (int i = 0; i < enemyList.Length; i++)
        {
            enemyList[i].ReceiveHit(m_HitData);
        }

        // End Effect
        a_Projectile.Fx.AddToPool();
        // Removing the vehicle keeps ManagePhaseDone from pooling it a second time.
        m_ProjectileList.Remove(a_Projectile);
    }

    public override void ActivateEffects()
    {
        AddAuraFx();
        AddProjectile();
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        StopCoroutine("Cooldown");

        // A cancelled phase cuts the loop sound at once; a normal end fades it over
        // m_LoopSfxFadeOut.
        if (aIsPhaseCanceled)
        {
            if (m_LoopSfx != null) m_LoopSfx.Stop();
        }
        else
        {
            if (m_LoopSfx != null) m_LoopSfx.Stop(m_TypedData.m_LoopSfxFadeOut);
        }

        // Handling the remaining vehicle on screen
        if (m_ProjectileList != null)
        {
            // The count is cached before the loop; nothing in this loop removes entries, and the
            // list is cleared afterwards.
            for (int i = m_ProjectileList.Count, j = 0; j < i; j++)
            {
                m_ProjectileList[j].OnCollisionEnterVehicle -= OnCollisionEnterVehicle;
                m_ProjectileList[j].DeleteTargetHelper();

                // if outcome was done forcefully, don't spawn last explosion vfx
                if (!aIsPhaseCanceled) PlayComboFX(m_TypedData.m_ExplosionFx, m_ProjectileList[j].transform.position, Vector3.zero, m_TypedData.m_ExplosionFxDuration);
                m_ProjectileList[j].Fx.AddToPool();
            }

            m_ProjectileList.Clear();
            m_ProjectileList = null;
        }
    }

    #endregion MonoBehaviour implementation
}
