/*
 * Runs a two-phase crowd-control power. While the storm lasts, living targetable enemies get a
 * paralysis status and the caster gets a damage bonus for the whole power. When the storm ends, a
 * coroutine confuses every eligible enemy for the remaining time and stores each enemy with its
 * effect. The hit handler removes enemies from that list as they die. The power ends early when no
 * enemies remain at storm end, or when the last confused enemy dies. ManagePowerDone stops the
 * coroutine and the sounds, and on cancel it lifts the confusion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class BrainfreezePower : Power
{
    /// <summary>
    /// The same id applies the crowd control and later releases it, so the two uses must match.
    /// </summary>
    private const string CONFUSED_ID = "Confused";

    private BrainfreezeData mTypedPowerData;
    private List<CharacterController> m_ColoredEnemies;
    /// <summary>
    /// Pairs each confused enemy with its effect, so a death or a cancel can return that exact
    /// effect to the pool.
    /// </summary>
    private List<EnemyDotFx> m_ConfusedEnemies;
    private float m_ConfusedDuration;

    private AudioObject m_LoopSFX;
    private AudioObject m_EnemyLoopSFX;

    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as BrainfreezeData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        m_ColoredEnemies = new List<CharacterController>();
        m_ConfusedEnemies = new List<EnemyDotFx>();
        // Confusion fills the time left after the storm; for example, a 10 second power with a 3
        // second storm confuses enemies for 7 seconds.
        m_ConfusedDuration = GetDuration() - mTypedPowerData.m_StormDuration;
        m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(mTypedPowerData.m_SnowstormSFX);

        PlayPowerFX(mTypedPowerData.m_SummonFX, mCaster.transform.position, Vector3.zero, 1);
        // The storm effect is placed on the ground point seen at the center of the screen.
        PlayPowerFX(mTypedPowerData.m_SnowstormFX, GetWorldPosAtViewportPoint(0.5f, 0.5f), Vector3.zero, mTypedPowerData.m_StormDuration + mTypedPowerData.m_WaitingTimeFadeParticules, mTypedPowerData.m_StormDuration, false);
        ApplyColorEffect();
        AddDamageModifier();

        mCaster.OnHitEnemy += this.OnHitEnemy;
        // Stopping the named coroutine first keeps a repeated unleash from running two confusion
        // passes.
        StopCoroutine("ApplyConfusedEffect");
        StartCoroutine("ApplyConfusedEffect");
    }

    private Vector3 GetWorldPosAtViewportPoint(float vx, float vy)
    {
        // Casts a ray from the combat camera through the viewport point and returns where it meets
        // the horizontal plane at height zero.
        Ray r = MonoSingleton<CombatManager>.Instance.GetCamera.ViewportPointToRay(new Vector3(vx, vy));
        Plane p = new Plane(Vector3.up, Vector3.zero);
        float distFromCam;
        p.Raycast(r, out distFromCam);
        return r.GetPoint(distFromCam);
    }

    private void ApplyColorEffect()
    {
        
        List<CharacterController> tempList = CombatEnemyUtil.GetTargetableEnemyList();

        for (int i = 0; i < tempList.Count; i++)
        {
            if (!tempList[i].IsDead())
            {
                // The status data below sets ParalyzedEffect as the class, and the status lasts
                // only as long as the storm.
                StatusEffect effect = tempList[i].AddStatusEffect<StatusEffect>(mPowerData.PowerColor, false);
                if (effect != null)
                {
                    StatusEffectData dat = new StatusEffectData();
                    dat.m_Color = Color.white;
                    dat.m_Duration = mTypedPowerData.m_StormDuration;
                    dat.m_StatusClass = typeof(ParalyzedEffect);
                    dat.m_PowerColor = mPowerData.PowerColor;
                    dat.m_PowerElement = mPowerData.m_PowerElement;
                    effect.Init(dat);

                    // The check keeps an enemy from being listed twice.
                    if (!m_ColoredEnemies.Contains(tempList[i]))
                    {
                        m_ColoredEnemies.Add(tempList[i]);
                    }

                }
            }
        }

    }

    private void AddDamageModifier()
    {
        // Unlike the enemy statuses, this bonus lasts the whole power, and its multiplier is
        // scaled through GetEffect.
        DamageDealtModifier effect = mCaster.AddStatusEffect<DamageDealtModifier>(mPowerData.PowerColor, true);

        if (effect != null)
        {
            DamageDealtModifierEffectData dat = new DamageDealtModifierEffectData();
            dat.m_Duration = GetDuration();
            dat.m_PoolName = "Power";
            dat.DamageMultiplier = GetEffect(mTypedPowerData.m_IncreaseAttackPercent);
            dat.m_StatusClass = typeof(DamageDealtModifier);
            dat.m_PowerColor = mPowerData.PowerColor;
            dat.m_PowerElement = mPowerData.m_PowerElement;
            effect.Init(dat);
        }
    }

    private IEnumerator ApplyConfusedEffect()
    {
        // Confusion starts only once the storm, and with it the paralysis, has ended.
        yield return new WaitForSeconds(mTypedPowerData.m_StormDuration);
        List<CharacterController> enemyList = CombatEnemyUtil.GetTargetableEnemyList();

        // With no enemies left there is nothing to confuse, so the power ends at once.
        if (enemyList.Count == 0)
        {
            MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
        }
        else
        {
            m_EnemyLoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(mTypedPowerData.m_EnemyLoopSFX);
            for (int i = 0; i < enemyList.Count; i++)
            {
                // Dead enemies, enemies immune to crowd control and enemies immune to this power's
                // color are skipped.
                if (!enemyList[i].IsDead() && !enemyList[i].IsImmuneToCrowdControl && !enemyList[i].IsImmuneToColor(mPowerData.PowerColor))
                {
                    PlayingFX fx = PlayPowerFX(mTypedPowerData.m_DotFX, enemyList[i].transform.position, Vector3.zero, m_ConfusedDuration, m_ConfusedDuration - mTypedPowerData.m_WaitingTimeFadeParticules, false);
                    // The effect keeps its world position while it is parented to the enemy, so it
                    // follows that enemy.
                    fx.transform.SetParent(enemyList[i].transform, true);

                    // Confusion uses BLIND priority, and the argument array gives its duration and
                    // icon.
                    enemyList[i].GetCrowdControlled(new CrowdControlledInfo(CONFUSED_ID, typeof(ConfusedBehaviour),
                                                                                   ECrowdControlPriority.BLIND, mPowerData.PowerColor,
                                                                                   new object[] { m_ConfusedDuration, EFX.BLIND_ICON }));
                    m_ConfusedEnemies.Add(new EnemyDotFx(fx, enemyList[i]));
                }
            }
        }
    }

    private void OnHitEnemy(GameObject aEnemy, HitData aDamage)
    {
        CharacterController charCont = aEnemy.GetComponent<EnemyController>();
        // Only a hit that left the enemy dead changes the tracked list.
        if (charCont.IsDead())
        {
            int index = -1;
            for (int i = 0; i < m_ConfusedEnemies.Count; i++)
            {
                if (m_ConfusedEnemies[i].m_Enemy == charCont)
                {
                    m_ConfusedEnemies[i].m_Fx.AddToPool();
                    index = i;
                    break;
                }
            }
            if (index >= 0)
            {
                m_ConfusedEnemies.RemoveAt(index);
                // When the last confused enemy dies, the power ends early.
                if (m_ConfusedEnemies.Count == 0)
                {
                    MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
                }
            }
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // This also stops a confusion pass that is still waiting when the power ends during the
        // storm.
        StopAllCoroutines();

        if (m_ColoredEnemies != null)
        {
            m_ColoredEnemies.Clear();
            m_ColoredEnemies = null;
        }

        // The storm loop is missing when the power ends before UnleashPower or its sound did not
        // play.
        if (m_LoopSFX != null)
        {
            m_LoopSFX.Stop(1f);
        }
        if (m_EnemyLoopSFX != null)
        {
            m_EnemyLoopSFX.Stop(1f);
        }

        // On a normal end, confusion and its effects run out by themselves; only a cancel releases
        // them early and pools the effects.
        if (a_IsPowerCanceled && m_ConfusedEnemies != null)
        {
            for (int i = 0; i < m_ConfusedEnemies.Count; i++)
            {
                if (m_ConfusedEnemies[i].m_Enemy != null)
                {
                    m_ConfusedEnemies[i].m_Enemy.ReleaseCrowdControl(CONFUSED_ID);
                }
                if (m_ConfusedEnemies[i].m_Fx != null)
                {
                    m_ConfusedEnemies[i].m_Fx.AddToPool();
                }
            }

            m_ConfusedEnemies.Clear();
            m_ConfusedEnemies = null;
        }

        if (mCaster != null)
        {
            mCaster.OnHitEnemy -= this.OnHitEnemy;
        }
    }

    /// <summary>
    /// Holds one confused enemy together with the effect attached to it.
    /// </summary>
    class EnemyDotFx
    {
        public PlayingFX m_Fx;
        public CharacterController m_Enemy;

        public EnemyDotFx(PlayingFX a_Fx, CharacterController a_Enemy)
        {
            m_Fx = a_Fx;
            m_Enemy = a_Enemy;
        }
    }
}
