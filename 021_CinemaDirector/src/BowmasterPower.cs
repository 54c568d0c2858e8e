/*
 * Runs the Bowmaster power. Once the caster finishes casting, it builds one HitData for all
 * arrows, plays a casting effect that follows the caster, and spawns the bot. It subscribes to the
 * bot's events before calling Init. After m_Delay seconds the bot goes idle and starts acting.
 * Each shot spawns an arrow at the bot's spawn point along its facing and tracks it. On an arrow's
 * first enemy contact, the power hits that enemy, points non-boss, non-elite enemies at the bot,
 * plays the impact effect and pools the arrow. When the power ends, the bot is sent out and
 * remaining arrows are stopped and pooled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class BowmasterPower : Power
{
    #region Members
    BowmasterData m_TypedPowerData;
    BowmasterBot m_Bot;

    List<BowmasterArrow> m_ProjectileList;
    HitData m_HitData;
    #endregion

    public override void Cast()
    {
        // Read here and used later by the UnleashPower callback.
        m_TypedPowerData = mPowerData.SpecificData as BowmasterData;

        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_ProjectileList = new List<BowmasterArrow>();

        m_HitData = new HitData(m_TypedPowerData.m_FlatDamage, mCaster, mPowerData.m_PowerElement)
        {
            AttackPowerPercent = m_TypedPowerData.m_AttackPercent,
            HitSoundName = m_TypedPowerData.m_HitSfx,
            PowerColor = mPowerData.PowerColor
        };

        AddCastingFx();
        AddBotFx();
    }

    void AddBotFx()
    {
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_AppearSfx);
        // The bot effect lives for the remaining time plus the fade wait, for example 12 + 1 = 13
        // seconds.
        GameObject botGO = PlayPowerFX(m_TypedPowerData.m_BotFx, mCaster.Position, Vector3.zero, RemainingTime + m_TypedPowerData.m_WaitingTimeFadeParticules).gameObject;
        m_Bot = botGO.GetComponent<BowmasterBot>();

        // Subscribed before Init. Init only enters NONE, so no shots or footsteps come until
        // GoIdle.
        m_Bot.OnShoot += OnShoot;
        m_Bot.OnFootstepReady += OnFootstepReady;

        m_Bot.Init(m_TypedPowerData.m_AttackCooldown,
            m_TypedPowerData.m_FleeDistance,
            m_TypedPowerData.m_Speed,
            m_TypedPowerData.m_RotationSpeed,
            m_TypedPowerData.m_MinimumMoveTime,
            m_TypedPowerData.m_MinimumAttackTime,
            m_TypedPowerData.m_FootstepInterval);

        // Stopping by name first cancels any earlier BotDelay still running on this power.
        StopCoroutine("BotDelay");
        StartCoroutine("BotDelay");
    }

    void OnFootstepReady()
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_FootstepSfx, m_Bot.transform.position);
    }

    void OnShoot()
    {
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_ShootSfx);

        // Arrow effects last at most the remaining power time and fly along the bot's facing,
        // which CustomLookAt turned toward the closest enemy.
        PlayingFX projectileFX = PlayPowerFX(m_TypedPowerData.m_ProjectileFx, m_Bot.ProjectileSpawnPoint, m_Bot.transform.forward, RemainingTime);

        BowmasterArrow projectile = projectileFX.gameObject.GetComponent<BowmasterArrow>();

        m_ProjectileList.Add(projectile);

        projectile.OnProjectileCollision += OnProjectileCollision;
        projectile.Init(m_TypedPowerData.m_ProjectileSpeed, projectileFX);
    }

    void OnProjectileCollision(BowmasterArrow a_Projectile, CharacterController a_Enemy)
    {
        // Unsubscribing here means this handler runs at most once per arrow.
        a_Projectile.OnProjectileCollision -= OnProjectileCollision;

        a_Enemy.ReceiveHit(m_HitData);

        // Pulls the enemy's aggression to the bot; the cast gives null when the enemy is no
        // EnemyController, and SetTarget then does nothing.
        SetTarget(a_Enemy as EnemyController);

        // Removing the arrow keeps ManagePowerDone from stopping and pooling it a second time.
        m_ProjectileList.Remove(a_Projectile);
        AddImpactFx(a_Projectile.transform.position);
        a_Projectile.Fx.AddToPool();
    }

    void SetTarget(EnemyController a_Enemy)
    {
        if (a_Enemy != null && !a_Enemy.IsBoss && !a_Enemy.IsElite)
        {
            a_Enemy.SetTarget(m_Bot);
        }
    }

    void AddImpactFx(Vector3 a_Pos)
    {
        // Lifetime is the impact duration plus the fade wait, and the duration itself is passed as
        // the last argument.
        PlayingFX fx = PlayPowerFX(m_TypedPowerData.m_ImpactFx, a_Pos, Vector3.zero, m_TypedPowerData.m_ImpactFxDuration + m_TypedPowerData.m_WaitingTimeFadeParticules, m_TypedPowerData.m_ImpactFxDuration);
        fx.SetFxColor(m_TypedPowerData.m_ImpactFxColorArray);
    }

    IEnumerator BotDelay()
    {
        WaitForEndOfFrame waitFps = new WaitForEndOfFrame();

        float time = m_TypedPowerData.m_Delay;

        // Counts down by frame time, so a delay of 1 takes about 60 frames at 60 fps.
        while (time > 0)
        {
            time -= Time.deltaTime;
            yield return waitFps;
        }

        m_Bot.GoIdle();
    }

    void AddCastingFx()
    {
        PlayingFX fx = PlayPowerFX(m_TypedPowerData.m_CastingFx, mCaster.Position, Vector3.zero, m_TypedPowerData.m_CastingFxDuration + m_TypedPowerData.m_WaitingTimeFadeParticules, m_TypedPowerData.m_CastingFxDuration);
        fx.SetFxColor(m_TypedPowerData.m_CastingFxColorArray);
        // Keeps the casting effect on the caster's visual while it plays.
        fx.SetFollowParent(mCaster.VisualTransform, Vector3.zero);
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Stopped first so a pending delay can't call GoIdle after GoOut.
        StopCoroutine("BotDelay");

        if (m_Bot != null)
        {
            m_Bot.OnShoot -= OnShoot;
            m_Bot.OnFootstepReady -= OnFootstepReady;
            m_Bot.GoOut();
        }

        if (m_ProjectileList != null)
        {
            // The count is taken once into i, and j walks the list.
            for (int i = m_ProjectileList.Count, j = 0; j < i; j++)
            {
                if (m_ProjectileList[j] != null)
                {
                    m_ProjectileList[j].OnProjectileCollision -= OnProjectileCollision;
                    m_ProjectileList[j].Stop();
                    m_ProjectileList[j].Fx.AddToPool();

                    // Impact effects for leftover arrows appear only on a normal end, not on
                    // cancel.
                    if (!a_IsPowerCanceled)
                    {
                        AddImpactFx(m_ProjectileList[j].transform.position);
                    }
                }
            }

            m_ProjectileList.Clear();
            // Nulling the list makes a repeated call skip this block.
            m_ProjectileList = null;
        }
    }
}
