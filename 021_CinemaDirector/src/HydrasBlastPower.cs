/*
 * Summons a three-headed hydra above the caster that strikes the closest enemy with one beam per
 * head and then chains up to two bounces to random enemies. UnleashPower builds the shared hit
 * data and cooldown, spawns the hydra FX and starts DischargeLightning and HydraGoOut.
 * DischargeLightning and BounceLightning share mTargets, the enemies hit in the current discharge,
 * so that each bounce starts from an enemy already hit. ManagePowerDone stops every coroutine and
 * clears that list.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Represents the power HYDRAS BLAST.
/// </summary>
public class HydrasBlastPower : Power
{
    private const string APP_SFX = "HydraAppear_SFX";
    private const string LOOP_SFX = "HydraLoop_SFX";
    private const string THUNDER_SFX = "HydraLightninng_SFX";

    private const float MAX_RADIUS = 10.0f;
    private const float Y_OFFSET = .5f;
    private const float MAX_SHOCK_DURATION = 1.5f;
    private const float MAX_SHOCK_ANGLE = 7.5f;
    /// <summary>
    /// Delay after a discharge starts before the first bounce; the second bounce waits 0.2 s.
    /// </summary>
    private const float INTERMISSION = .1f;

    /// <summary>
    /// Head transforms are child indices 0 to 2 of the hydra FX; index 3 holds its animator.
    /// </summary>
    private const int MAX_HEAD = 3;

    private Animator mAnimator;
    private HydrasBlastData mData;
    /// <summary>
    /// Built once per unleash and reused for every pause between discharges.
    /// </summary>
    private WaitForSeconds mCooldown;
    private AudioObject mLoopSFX;
    private HitData mSingleBeamHitData;

    private List<CharacterController> mTargets;
    private List<Transform> mHeadList;

    public override void Cast()
    {
        mData = mPowerData.SpecificData as HydrasBlastData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        // One HitData object serves every beam and bounce hit.
        mSingleBeamHitData = new HitData(mData.m_FlatDamage, mCaster, mPowerData.m_PowerElement)
        {
            AttackPowerPercent = mData.m_APPercent,
            PowerColor = mPowerData.PowerColor,
            FxPoolName = "Power"
        };

        mTargets = new List<CharacterController>();
        mCooldown = new WaitForSeconds(mData.m_CooldownBetweenAttacks);

        SpawnHydra();
        StartCoroutine("DischargeLightning");
        StartCoroutine("HydraGoOut");
    }

    private IEnumerator HydraGoOut()
    {
        // The exit animation starts m_WaitingTimeFadeParticules before the end; a 10 s power with
        // a 1 s fade triggers it at 9 s.
        yield return new WaitForSeconds(GetDuration() - mData.m_WaitingTimeFadeParticules);
        mAnimator.SetTrigger("to_out");
    }

    private void SpawnHydra()
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(APP_SFX, mCaster.Position);

        float duration = GetDuration();
        PlayingFX casting = PlayPowerFX(mData.m_CastingFX, mCaster.Position, Vector3.zero, duration + mData.m_WaitingTimeFadeParticules, duration);
        // Parenting to the overhead transform keeps both FX with the caster.
        casting.transform.SetParent(mCaster.VisualReference.OverheadTransform);

        PlayingFX hydra = PlayPowerFX(mData.m_HydraFX, mCaster.Position, Vector3.zero, duration + mData.m_WaitingTimeFadeParticules, duration);
        hydra.transform.SetParent(mCaster.VisualReference.OverheadTransform);

        mHeadList = new List<Transform>();
        for (int i = 0; i < MAX_HEAD; i++)
        {
            mHeadList.Add(hydra.GetComponent<FXReference>().GetSpecificChild(i).transform);
        }
        
        mAnimator = hydra.GetComponent<FXReference>().GetSpecificChild(3).GetComponent<Animator>();
        mAnimator.ResetTrigger("to_out");

        mLoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(LOOP_SFX, hydra.transform);

        if (mLoopSFX)
        {
            // Clearing the reference when the sound finishes keeps ManagePowerDone from stopping a
            // sound that has already ended.
            mLoopSFX.SetPlayingCompleteCallback((IAudioObject aAudioObject) =>
            {
                mLoopSFX = null;
            });
        }
    }

    /// <summary>
    /// After a 2 s delay the loop repeats: hit the closest targetable enemy once, keep the head
    /// beams aimed at it for m_AttackDuration, start the bounces, then wait the cooldown.
    /// </summary>
    private IEnumerator DischargeLightning()
    {
        yield return new WaitForSeconds(2.0f);

        List<TargetingLightning> lightningList = new List<TargetingLightning>();

        while (true)
        {
            CharacterController enemy = CombatEnemyUtil.GetClosestEnemy(mCaster.Position, null);
            bool isFisrtLightningStarted = false;
            bool isSecondLightningStarted = false;

            lightningList.Clear();
            mTargets.Clear();

            if (enemy != null && enemy.IsTargetable())
            {
                mTargets.Add(enemy);

                for (int i = 0; i < mHeadList.Count; i++)
                {
                    // One beam per head, aimed one unit above the enemy's position.
                    lightningList.Add(CreateTargetingLightning(mHeadList[i], enemy.Position + Vector3.up));
                }

                float pewDuration = mData.m_AttackDuration;
                float nextLightningTimer = Time.time;

                EnemyReceiveHit(enemy);

                while (pewDuration > 0.0f)
                {
                    pewDuration -= Time.deltaTime;

                    for (int i = 0; i < lightningList.Count; i++)
                    {
                        lightningList[i].UpdateOriginPos(mHeadList[i].position);
                        lightningList[i].UpdateTargetPos(enemy.Position + Vector3.up);
                    }

                    // BounceLightning adds its end enemy to mTargets before its first yield, which
                    // lets the second bounce start from that enemy. With closest enemy A, a bounce
                    // at 0.1 s hits random B other than A, and at 0.2 s one from B hits any enemy
                    // other than B.
                    if ((nextLightningTimer + INTERMISSION) < Time.time && !isFisrtLightningStarted && mTargets.Count > 0)
                    {
                        StartCoroutine(BounceLightning(mTargets[0]));
                        isFisrtLightningStarted = true;
                    }

                    if ((nextLightningTimer + .2f) < Time.time && !isSecondLightningStarted && mTargets.Count > 1)
                    {
                        StartCoroutine(BounceLightning(mTargets[1]));
                        isSecondLightningStarted = true;
                    }

                    yield return null;
                }
            }

            // The cooldown also runs when no enemy was found.
            yield return mCooldown;
        }
    }

    /// <summary>
    /// Picks a random enemy other than the start one and, when one exists, hits it once and keeps a
    /// beam between the two for m_AttackDuration; otherwise it does nothing.
    /// </summary>
    private IEnumerator BounceLightning(CharacterController aStartEnemy)
    {
        CharacterController startEnemy = aStartEnemy;
        List<CharacterController> excludedEnemies = new List<CharacterController>();
        excludedEnemies.Add(aStartEnemy);

        CharacterController endEnemy = CombatEnemyUtil.GetRandomEnemy(excludedEnemies);

        if (endEnemy != null)
        {
            mTargets.Add(endEnemy);

            TargetingLightning lightning = CreateTargetingLightning(startEnemy.transform, endEnemy.Position + Vector3.up);

            float pewDuration = mData.m_AttackDuration;

            EnemyReceiveHit(endEnemy);

            while (pewDuration > 0.0f)
            {
                pewDuration -= Time.deltaTime;

                lightning.UpdateOriginPos(startEnemy.Position + Vector3.up);
                lightning.UpdateTargetPos(endEnemy.Position + Vector3.up);

                yield return null;
            }
        }
    }

    private void EnemyReceiveHit(CharacterController aEnemy)
    {
        PlayingFX fx = PlayPowerFX(mData.m_ShockFX, aEnemy.Position + Vector3.up, Vector3.zero, 1.0f);
        // Parenting lets the shock FX follow the enemy's visual.
        fx.SetParent(aEnemy.VisualReference.m_VisualParent);

        aEnemy.ReceiveHit(mSingleBeamHitData);
    }

    private TargetingLightning CreateTargetingLightning(Transform aBasePosition, Vector3 aTarget)
    {
        PlayingFX beamFX = PlayPowerFX(mData.m_BeamFX, aBasePosition.position, Vector3.zero, mData.m_AttackDuration);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(THUNDER_SFX, aBasePosition.position);

        // Attack duration divided by power duration, such as 0.5 / 10 = 0.05.
        float lightningVoltage = mData.m_AttackDuration / mData.Duration;
        TargetingLightning lightning = new TargetingLightning(beamFX, aBasePosition.position, aTarget, lightningVoltage, true);

        return lightning;
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Ends the discharge loop, any bounces and HydraGoOut.
        StopAllCoroutines();
        if (mLoopSFX)
        {
            // Passes 1 on a normal end and 0 on cancel.
            mLoopSFX.Stop(a_IsPowerCanceled ? 0 : 1);
        }

        if (mTargets != null)
        {
            mTargets.Clear();
            mTargets = null;
        }
    }   
}
