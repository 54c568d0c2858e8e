/*
 * Fires homing wasp projectiles from the caster, up to a configured count, and may poison the
 * enemies they strike. Cast stores the typed data and has the caster play the cast, whose callback
 * runs UnleashPower. UnleashPower plays the activation FX and sound and spawns the first wasp;
 * each spawn restarts a timer coroutine that spawns the next. Wasps call back through two events:
 * one asks for a target, and one fires on reaching an enemy, which stops the wasp, deals the hit
 * and rolls for poison. ManagePowerDone stops the sound, the timer and every wasp, and ends poison
 * on living enemies.
 */
using System.Collections;
using System.Collections.Generic;

using BelmeZa;

using UnityEngine;

public class WaspMissilePower : Power
{

    private const float COMPLETE_REVOLUTION = 360f;
    private const string WAIT_SPAWN_PROJECTILE = "WaitSpawnProjectile";
    private const string WASP_MISSILE_SFX = "SpawnWasp";

    private const float WASP_LIFETIME = 10f;
    private const float WASP_FADETIME = 7f;

    /// <summary>
    /// Set in Cast; every later method reads it, so Cast must run before UnleashPower.
    /// </summary>
    private WaspMissileData m_TypedPowerData;

    /// <summary>
    /// Holds every wasp spawned during the cast; nothing here removes entries, so its count is also
    /// the number spawned so far, which caps further spawns.
    /// </summary>
    private List<Wasp> m_ProjectileList;

    private PlayingFX m_Activate;
    /// <summary>
    /// Cleared by the completion callback so ManagePowerDone only stops a sound that is still
    /// playing.
    /// </summary>
    private AudioObject m_AudioObj;

    //========================================================================//
    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as WaspMissileData;
        mCaster.CastPower(mPowerData.PowerID,()=>{UnleashPower();},null);
    }
    //========================================================================//

    //========================================================================//
    public override void UnleashPower()
    {
        base.UnleashPower();

        // The activation FX is parented to the caster so it follows them while the wasps spawn.
        m_Activate = PlayPowerFX(m_TypedPowerData.m_FXActivate, mCaster.transform.position,Vector3.zero ,0f, -1, false);
        m_Activate.SetParent(mCaster.transform);

        m_AudioObj = MonoSingleton<GameAudioManager>.Instance.Play3DSound("Activate", mCaster.transform.position);
        if (m_AudioObj != null)
        {
            m_AudioObj.SetPlayingCompleteCallback((aAudioObject) => m_AudioObj = null);
        }

        // A fresh list per unleash, so the spawn cap counts from zero on each cast.
        m_ProjectileList = new List<Wasp>();

        SpawnProjectile();
    }
    //========================================================================//

    //========================================================================//
    // Coroutine body
    private IEnumerator WaitSpawnProjectile()
    {
        // Once the list reaches m_MaxProjectileCount the coroutine ends without spawning, which
        // ends the chain. Example: with a cap of 3, UnleashPower spawns the first wasp, two timed
        // runs spawn the second and third, and the next run finds 3 and exits.
        if (m_ProjectileList.Count < m_TypedPowerData.m_MaxProjectileCount)
        {
            float time = 0f;
            // Accumulates frame time until m_WaspSpawnRate seconds have passed; yield return 0
            // resumes on the next frame.
            while (time < m_TypedPowerData.m_WaspSpawnRate)
            {
                time += Time.deltaTime;
                yield return 0;
            }
            SpawnProjectile();
        }
    }
    //========================================================================//

    //========================================================================//

    private void SpawnProjectile()
    {
        // Spawns one wasp FX, wires its events, registers it, and initialises it with a target
        // from GetNearestEnemy (possibly null) and a random offset, then restarts the spawn timer.
        PlayingFX lProjectile = PlayPowerFX(m_TypedPowerData.m_FXWasp, Vector3.zero, Vector3.zero, 0f, -1, false);

        MonoSingleton<GameAudioManager>.Instance.Play2DSound(WASP_MISSILE_SFX);

        Wasp lController = lProjectile.GetComponent<Wasp>();
        Vector3 lPosOffset = Vector3.zero;
        // Each of x and y draws its own random angle and its own distance between the configured
        // min and max offsets; the result is handed to Init as the wasp's position offset.
        lPosOffset.x = Mathf.Cos(Random.Range(0f, COMPLETE_REVOLUTION)) * Random.Range(m_TypedPowerData.m_ProjectilMinDistanceOffset, m_TypedPowerData.m_ProjectilMaxDistanceOffset);
        lPosOffset.y = Mathf.Sin(Random.Range(0f, COMPLETE_REVOLUTION)) * Random.Range(m_TypedPowerData.m_ProjectilMinDistanceOffset, m_TypedPowerData.m_ProjectilMaxDistanceOffset);
        // These subscriptions are removed in OnEnemyRequest (once a target is found) and in
        // StopProjectile.
        lController.OnEnemyRequest += OnEnemyRequest;
        lController.OnAttackEnemy += OnAttackEnemy;

        m_ProjectileList.Add(lController);

        lController.Init(mCaster, GetNearestEnemy(), m_TypedPowerData, lPosOffset);

        // StopCoroutine by name only stops coroutines started by the same name, so stopping before
        // starting keeps a single pending spawn timer.
        StopCoroutine(WAIT_SPAWN_PROJECTILE);
        StartCoroutine(WAIT_SPAWN_PROJECTILE);
    }

    /// <summary>
    /// Called by a wasp that needs a target. With none in range it stays subscribed and can ask
    /// again; once one is found the handler unsubscribes, so the wasp keeps that target.
    /// </summary>
    private void OnEnemyRequest(Wasp a_Projectile)
    {
        CharacterController lEnemy = GetNearestEnemy();
        if (lEnemy != null)
        {
            a_Projectile.OnEnemyRequest -= OnEnemyRequest;
            a_Projectile.SetEnemy(lEnemy);
        }
    }

    //========================================================================//
    private void OnAttackEnemy(CharacterController a_Enemy,Wasp a_Projectile)
    {
        // The wasp is stopped first so it raises no further events for this strike.
        StopProjectile(a_Projectile);

        PlayPowerFX(m_TypedPowerData.m_FXExplosion, a_Enemy.transform.position,Vector3.zero,m_TypedPowerData.m_ExplosionDuration);

        AddHit(a_Enemy);

        // Poison applies when a uniform roll in [0,1] is at or below the chance from
        // PowerUtil.GetEffect for this power colour; for example, a chance of 0.3 poisons about
        // 30% of hits.
        if (Random.Range(0.0f, 1.0f) <= PowerUtil.GetEffect(m_TypedPowerData.m_PoisonChanceToApplied, mPowerData.PowerColor))
        {
            AddPoisonEffect(a_Enemy);
        }
    }

    //========================================================================//
    //========================================================================//
    private void AddHit(CharacterController a_Enemy)
    {
        // Builds one minimum-strength hit that carries the explosion FX and sound, the flat base
        // damage and the attack power percent from the typed data.
        HitData lHitData = new HitData(
            m_TypedPowerData.m_FlatBaseDamage,
            mCaster,
            mPowerData.m_PowerElement);

        lHitData.PowerColor = mPowerData.PowerColor;
        lHitData.AttackPowerPercent = m_TypedPowerData.m_AttackPowerPercent;
        lHitData.HitFX = m_TypedPowerData.m_FXExplosion;
        lHitData.HitSoundName = "Explosion";
        lHitData.FxPoolName = "Power";
        lHitData.HitStrength = EHitStrength.MIN;

        a_Enemy.ReceiveHit(lHitData);
    }

    //========================================================================//
    private void AddPoisonEffect(CharacterController a_Enemy)
    {
        // Any poison already on the enemy is ended first, so the enemy is left with the new
        // poison's duration and damage.
        PoisonEffect lStatus = a_Enemy.GetComponent<PoisonEffect>();
        if (lStatus != null)
        {
            lStatus.EndEffect();
        }

        lStatus = a_Enemy.AddStatusEffect<PoisonEffect>(mPowerData.PowerColor,false);
        // AddStatusEffect can return null, in which case no poison data is built.
        if(lStatus != null)
        {
            PoisonStatusData lStatusData = new PoisonStatusData();

            lStatusData.m_PowerColor = mPowerData.PowerColor;
            lStatusData.HitFrequency = m_TypedPowerData.m_PoisonFrequency;
            // Duration is scaled by power colour through PowerUtil.GetDuration. Ticks use the
            // caster and power element with their own base damage and attack percent.
            lStatusData.m_Duration = PowerUtil.GetDuration(m_TypedPowerData.m_PoisonDuration, mPowerData.PowerColor);

            lStatusData.m_PowerColor = mPowerData.PowerColor;
            lStatusData.m_PowerElement = mPowerData.m_PowerElement;

            lStatusData.m_HitData = new HitData(m_TypedPowerData.m_PoisonDotBaseDamage, mCaster, mPowerData.m_PowerElement);
            lStatusData.m_HitData.AttackPowerPercent = m_TypedPowerData.m_PoisonAttakPowerPercent;
            lStatusData.m_HitData.PowerColor = mPowerData.PowerColor;

            lStatus.Init(lStatusData);
        }
    }
    //========================================================================//


    //========================================================================//
    private CharacterController GetNearestEnemy()
    {
        List<CharacterController> lEnemyList = CombatEnemyUtil.GetEnemiesInRange(mCaster.transform.position, m_TypedPowerData.m_PowerRange);
        // With no enemy in range the result is null; SpawnProjectile passes that to Init, and
        // OnEnemyRequest leaves the wasp waiting.
        if (lEnemyList.Count == 0)
        {
            return null;
        }

        // Takes the first enemy in range that has no PoisonEffect, which favours unpoisoned
        // targets; if every enemy is poisoned it picks one at random.
        CharacterController lNoStatusEnemy = null;
        for (int i = 0, lCount = lEnemyList.Count; i < lCount; i++)
        {
            if (lEnemyList[i].GetComponent<PoisonEffect>() == null)
            {
                lNoStatusEnemy = lEnemyList[i];
                break;
            }
        }

        // Random.Range with int arguments excludes the upper bound, so the index stays in
        // 0..Count-1.
        return lNoStatusEnemy != null ? lNoStatusEnemy : lEnemyList[Random.Range(0, lEnemyList.Count)];
    }
    //========================================================================//

    //========================================================================//

    private void StopProjectile(Wasp a_Projectile)
    {
        // Unhooks both events, halts the wasp's coroutines and stops its particle emitters; the
        // wasp stays in m_ProjectileList.
        a_Projectile.OnEnemyRequest -= OnEnemyRequest;
        a_Projectile.OnAttackEnemy -= OnAttackEnemy;
        a_Projectile.StopAllCoroutines();
        MonoSingleton<FXManager>.Instance.StopParticleEmitters(a_Projectile.gameObject);
    }

    private void StopAllProjectile()
    {
        if (m_ProjectileList != null)
        {
            // i caches the count and j is the index.
            for (int i = m_ProjectileList.Count, j = 0; j < i; j++)
            {
                StopProjectile(m_ProjectileList[j]);
            }
        }
    }
    //========================================================================//

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if (m_AudioObj != null)
        {
            m_AudioObj.Stop();
        }

        // Ends PoisonEffect on every alive enemy, whichever source applied it.
        List<CharacterController> lCharList = CombatEnemyUtil.GetAliveEnemyList();
        CharacterController lCharController;
        for(int i = 0; i < lCharList.Count; i++){
            lCharController = lCharList[i];
            PoisonEffect lPoisonEffect = lCharController.GetComponent<PoisonEffect>();
            if (lPoisonEffect != null)
            {
                lPoisonEffect.EndEffect();
            }
        }

        // The spawn timer is stopped before the wasps, so no new wasp appears after they are
        // stopped.
        StopAllCoroutines();
        StopAllProjectile();
    }

}
