/*
 * Drops a cheese turret near the combat center that keeps firing slowing projectiles at the
 * closest enemy until the power ends. UnleashPower builds the shared hit data and slow-effect
 * data, spawns the cheese FX and listens to its animation events. The "CheeseImpact" event knocks
 * nearby enemies back and starts FireCheeseBall, which replays a firing animation at a fixed
 * interval. Each "FireCheeseBall" event spawns a SwissCheeseProjectile and hooks its events, and
 * slowed enemies are tracked until they die. ManagePowerDone stops the firing loop, unhooks every
 * handler and ends the slows still on tracked enemies.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

/// <summary>
/// Swiss Cheese power
/// </summary>
public class SwissCheesePower : Power
{
    // Data
    private SwissCheeseData m_PData;

    // FXs
    private PlayingFX m_CheeseFX;
    private PlayingFX m_CheeseBallFX;
    private EventProxy m_CheeseEventProxy;
    /// <summary>
    /// Holds only the latest projectile; each shot overwrites it, so ManagePowerDone unhooks just
    /// that one.
    /// </summary>
    private SwissCheeseProjectile m_CheeseProjectile;

    // Misc
    private HitData m_ProjectileHitData;
    private Transform m_CheeseTransform;
    private Animation m_CheeseAnimation;
    private AudioObject m_FallSFX;
    private ChangeGlobalSpeedEffectData m_EffectData;
    /// <summary>
    /// Enemies whose slow is ended when the power finishes.
    /// </summary>
    private List<CharacterController> m_SlowedEnemies = new List<CharacterController>();
    private Collider m_CheeseCollider;

    public SwissCheesePower()
    {
    }

    /// <see cref="Power.Cast"/>
    public override void Cast()
    {
        m_PData = mPowerData.SpecificData as SwissCheeseData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
        // Cleared here because ManagePowerDone unhooks the enemies but leaves the list filled.
        m_SlowedEnemies.Clear();
    }

    /// <see cref="Power.UnleashPower"/>
    public override void UnleashPower()
    {
        base.UnleashPower();

        // One HitData and one slow-effect data object are built per unleash and handed to every
        // projectile.
        m_ProjectileHitData = new HitData(m_PData.m_ProjectileDamageBase, mCaster, m_PData.GenericData.m_PowerElement);
        m_ProjectileHitData.PowerColor = m_PData.GenericData.PowerColor;
        m_ProjectileHitData.AttackPowerPercent = m_PData.m_ProjectileDamageAttackpercent;
        m_ProjectileHitData.HitSoundName = m_PData.m_Hit_SFX;

        m_EffectData = new ChangeGlobalSpeedEffectData();
        m_EffectData.m_Duration = m_PData.m_ProjectileEffectDuration;
        m_EffectData.m_SpeedMultiplier = GetNegatifEffect(m_PData.m_ProjectileEffectSpeedMultiplyer);
        m_EffectData.m_Icon = EFX.SLOW_ICON;
        m_EffectData.m_PoolName = "Power";
        m_EffectData.m_Color = m_PData.m_ProjectileEffectColor;
        m_EffectData.m_PowerColor = m_PData.GenericData.PowerColor;
        m_EffectData.m_StatusClass = typeof(ChangeGlobalSpeedEffect);
        m_EffectData.m_PowerElement = m_PData.GenericData.m_PowerElement;

        m_CheeseFX = PlayPowerFX(m_PData.m_CheeseFX, GetSpawnPosition(), Vector3.zero, GetDuration() + m_PData.m_WaitingTimeFadeParticules, GetDuration(), false);
        FXReference fxRef = m_CheeseFX.GetComponent<FXReference>();
        m_CheeseEventProxy = fxRef.ChildFx.GetComponent<EventProxy>();
        m_CheeseEventProxy.OnAnimationEvent += OnIntroCompleted;
        m_CheeseCollider = fxRef.GetSpecificChild(0).GetComponent<Collider>();
        CharacterController lBoss = CombatEnemyUtil.GetBoss();
        if (lBoss != null)
        {
            // Disables collisions between the cheese and the boss's collider.
            Physics.IgnoreCollision(m_CheeseCollider, lBoss.Collider);
        }
        m_CheeseTransform = m_CheeseEventProxy.transform;
        m_CheeseAnimation = m_CheeseEventProxy.GetComponent<Animation>();

        // Fall sfx
        m_FallSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_PData.m_Fall_SFX, m_CheeseTransform, 1f, 0f);
    }

    private Vector3 GetSpawnPosition()
    {
        Vector3 lSpawnPosition = mCaster.transform.position;
        // Outside a fight the cheese drops at the caster's position.
        if (MonoSingleton<EnemySpawnManager>.Instance.IsFightOngoing)
        {
            Vector3 lCombatCenter = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.position;
            lSpawnPosition = lCombatCenter;
            // Flattening the center to the caster's height makes the distance check horizontal.
            lCombatCenter.y = mCaster.transform.position.y;
            Vector3 lCasterVector = lCombatCenter - mCaster.transform.position;
            // Example: with a radius of 5 and the caster 2 units from the center, the offset is 3,
            // so the cheese lands 3 units past the center on the far side, 5 units from the
            // caster.
            float lOffset = m_PData.m_AppearRadius - lCasterVector.magnitude;
            if (lOffset > 0)
            {
                lCasterVector.Normalize();
                // A caster standing exactly on the center gives a zero vector, which Normalize
                // leaves at zero, so the cheese stays on the center.
                lSpawnPosition = lCombatCenter + lCasterVector * lOffset;
            }
        }
        // The spawn height is forced to 0 in every case.
        lSpawnPosition.y = 0;
        return lSpawnPosition;
    }

    private void OnIntroCompleted(string aParam)
    {
        // Other animation events are ignored and keep this handler attached.
        if (aParam == "CheeseImpact")
        {
            m_CheeseEventProxy.OnAnimationEvent -= OnIntroCompleted;
            PlayPowerFX(m_PData.m_GroundImpactFX, m_CheeseTransform.position, Vector3.zero, m_PData.m_GroundImpactDuration + m_PData.m_WaitingTimeFadeParticules, m_PData.m_GroundImpactDuration, false);

            if (m_FallSFX != null)
            {
                m_FallSFX.Stop();
            }
            MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_PData.m_Land_SFX, m_CheeseTransform.position, 0f, 500f);

            // Started by name with the delay as its single argument; StopAllCoroutines in
            // ManagePowerDone ends it.
            StartCoroutine("FireCheeseBall", m_PData.m_FireStartDelay);

            // Knock all nearby enemies
            Vector3 lCheesePosition = m_CheeseTransform.position;
            List<CharacterController> lEnemies = CombatEnemyUtil.FindEnemiesInRange(lCheesePosition, m_PData.m_GroundImpactRadius);
            for (int i = 0; i < lEnemies.Count; ++i)
            {
                // Null or untargetable entries are skipped.
                if (lEnemies[i] != null && lEnemies[i].IsTargetable())
                {
                    lEnemies[i].KnockBack(m_PData.m_GroundImpactForce, lCheesePosition, m_PData.m_GroundImpactRadius);
                }
            }

            // With no targetable enemy left, the cheese has nothing to fire at, so the power ends
            // at once.
            if (CombatEnemyUtil.GetTargetableEnemyList().Count == 0)
            {
                MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
            }
        }
    }

    private IEnumerator FireCheeseBall(float aDelay)
    {
        yield return new WaitForSeconds(aDelay);

        //Aura fx
        PlayPowerFX(m_PData.m_CheeseAuraFX, m_CheeseTransform.position, Vector3.zero, RemainingTime, RemainingTime - m_PData.m_WaitingTimeFadeParticules, false);

        // Never exits on its own; ManagePowerDone stops it.
        while (true)
        {
            // Removing before adding keeps exactly one OnFireCheeseBall subscription, even when
            // the previous cycle's event never fired.
            m_CheeseEventProxy.OnAnimationEvent -= OnFireCheeseBall;
            // Stopping first makes the clip restart from its beginning.
            m_CheeseAnimation.Stop();
            m_CheeseEventProxy.OnAnimationEvent += OnFireCheeseBall;
            m_CheeseAnimation.Play("FireCheeseBall");

            // Fire Explosion
            PlayPowerFX(m_PData.m_ExplosionFX, m_CheeseTransform.position, Vector3.zero, m_PData.m_ExplosionDuration + m_PData.m_WaitingTimeFadeParticules, m_PData.m_ExplosionDuration, false);
            MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_PData.m_CheeseFire_SFX, m_CheeseTransform.position, 0f, 500f);

            // Example with the defaults: a 0.5 second delay, then a shot every 2 seconds.
            yield return new WaitForSeconds(m_PData.m_FireRate);
        }
    }

    private void OnFireCheeseBall(string aParam)
    {
        if (aParam == "FireCheeseBall")
        {
            // Unhooked on the event, so each animation cycle fires at most one projectile.
            m_CheeseEventProxy.OnAnimationEvent -= OnFireCheeseBall;
            CharacterController lTarget = CombatEnemyUtil.GetClosestEnemy(m_CheeseTransform.position, null, true);
            // When no enemy is found, this cycle fires nothing.
            if (lTarget != null)
            {
                // The projectile spawns at the cheese's x and z and the target's height, 1.5 units
                // up; the shot direction is computed without that lift, so it is horizontal.
                Vector3 lTargetPosition = new Vector3(m_CheeseTransform.position.x, lTarget.Position.y, m_CheeseTransform.position.z);
                m_CheeseBallFX = MonoSingleton<FXManager>.Instance.PlayFX(m_PData.m_CheeseBallFX, lTargetPosition + Vector3.up * 1.5f, Vector3.zero, m_PData.m_ProjectileLifetime, "Power", -1f, false, false);
                m_CheeseProjectile = m_CheeseBallFX.GetComponent<SwissCheeseProjectile>();
                m_CheeseProjectile.OnEnemySlowed += OnEnemySlowed;
                m_CheeseProjectile.OnProjectileKilled += OnProjectileKilled;
                m_CheeseProjectile.OnLeavingCheeseBounds += OnProjectileLeavingCheeseBounds;
                m_CheeseProjectile.Init(m_ProjectileHitData, m_EffectData, m_PData, m_CheeseCollider.bounds, lTarget.transform);
                m_CheeseProjectile.Shoot(lTarget.Position - lTargetPosition, m_PData.m_ProjectileSpeed, m_PData.m_ProjectileLifetime);
            }
        }
    }

    private void OnProjectileLeavingCheeseBounds()
    {
        // Unhooked at once because the projectile raises this event on every frame it spends
        // outside the bounds.
        m_CheeseProjectile.OnLeavingCheeseBounds -= OnProjectileLeavingCheeseBounds;
        // The burst FX faces the projectile's travel direction at the point where it leaves the
        // cheese.
        PlayPowerFX(m_PData.m_CheeseBurstFX, m_CheeseProjectile.transform.position, m_CheeseProjectile.transform.forward, m_PData.m_ProjectileLifetime, -1f, false);
    }

    private void OnEnemySlowed(CharacterController aEnemy)
    {
        // Repeated reports for the same enemy neither subscribe again nor add it twice.
        if (!m_SlowedEnemies.Contains(aEnemy))
        {
            aEnemy.DeathReached += OnDeathReached;
            m_SlowedEnemies.Add(aEnemy);
        }
    }

    private void OnDeathReached(CharacterController aEnemy)
    {
        // A dead enemy drops out of the list, so ManagePowerDone does not touch its slow.
        aEnemy.DeathReached -= OnDeathReached;
        if (m_SlowedEnemies.Contains(aEnemy))
        {
            m_SlowedEnemies.Remove(aEnemy);
        }
    }

    private void OnProjectileKilled()
    {
        // The projectile is returning to the pool, so its handlers are removed to keep a reused
        // instance from calling into this power.
        m_CheeseProjectile.OnLeavingCheeseBounds -= OnProjectileLeavingCheeseBounds;
        m_CheeseProjectile.OnEnemySlowed -= OnEnemySlowed;
        m_CheeseProjectile.OnProjectileKilled -= OnProjectileKilled;
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopAllCoroutines();
        if (m_CheeseEventProxy != null)
        {
            m_CheeseEventProxy.OnAnimationEvent -= OnIntroCompleted;
            m_CheeseEventProxy.OnAnimationEvent -= OnFireCheeseBall;
        }

        if (m_FallSFX != null)
        {
            m_FallSFX.Stop();
        }

        if (m_CheeseProjectile != null)
        {
            m_CheeseProjectile.OnLeavingCheeseBounds -= OnProjectileLeavingCheeseBounds;
            m_CheeseProjectile.OnEnemySlowed -= OnEnemySlowed;
            m_CheeseProjectile.OnProjectileKilled -= OnProjectileKilled;
        }

        if (m_SlowedEnemies != null)
        {
            for (int i = 0; i < m_SlowedEnemies.Count; ++i)
            {
                // Ends whatever ChangeGlobalSpeedEffect component the enemy still has.
                ChangeGlobalSpeedEffect lChangeGlobalSpeedEffect = m_SlowedEnemies[i].GetComponent<ChangeGlobalSpeedEffect>();
                if (lChangeGlobalSpeedEffect != null)
                {
                    lChangeGlobalSpeedEffect.EndEffect();
                }
                m_SlowedEnemies[i].DeathReached -= OnDeathReached;
            }
        }
    }
}
