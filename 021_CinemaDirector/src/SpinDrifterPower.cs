/*
 * Runs a timed storm power. Cast hands UnleashPower to the caster's cast, and UnleashPower builds
 * the hit data, plays an activation effect on the caster and starts two coroutines. After a
 * two-second intro, one coroutine drops rain and then chains the pull, wave and knock-up steps.
 * The other rings the caster with lightning, then re-triggers a random strike every one to four
 * seconds. Knocked-up enemies take the stored hit only when their knock-up behaviour reports done,
 * and ManagePowerDone stops every coroutine and releases enemies still under crowd control.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class SpinDrifterPower : Power
{
    #region Consts/Readonly
    /// <summary>
    /// Wait before rain and lightning start. It is also subtracted from GetDuration() when sizing
    /// lightning lifetimes, since those effects start this much later.
    /// </summary>
    private const float INTRO_DELAY = 2f;
    /// <summary>
    /// Id used both to apply the knock-up and, in OnBehaviourDone, to tell its completion apart
    /// from other behaviours such as the pull.
    /// </summary>
    private const string KNOCK_UP_ID = "SpinDrifterKnockedUP";
    private const string PULL_ENEMY_ID = "SpinDrifterPull_Enemy";
    #endregion
    
    #region Private Variables
    /// <summary>
    /// Typed view of mPowerData.SpecificData, set in Cast; null if the specific data is of another
    /// type.
    /// </summary>
    private SpinDrifterData mTypedPowerData = null;
    private PlayingFX m_ActivateObject = null;
    private PlayingFX m_WaveObject = null;
    private PlayingFX m_WaveCrashObject = null;

    /// <summary>
    /// Lightning effects added by SpawnAllLighting, indexed 0 to m_LightNumber - 1 so
    /// SpawnRandomLighting can pick one to replay.
    /// </summary>
    private List<PlayingFX> m_LightingObjects = null;
    /// <summary>
    /// Enemies found by KnockUpEnemy; ManagePowerDone walks this list to undo their crowd control.
    /// </summary>
    private List<CharacterController> m_EnemyList = null;

    /// <summary>
    /// Set in UnleashPower so the first pass of the lightning loop spawns the full ring once before
    /// switching to random strikes.
    /// </summary>
    private bool m_SpawnAllLighting = false;

    /// <summary>
    /// Damage dealt to each knocked-up enemy when its knock-up behaviour ends.
    /// </summary>
    private HitData m_HitData = null;
    private AudioObject m_LoopSFX = null;
    #endregion
    
    #region Public Methods / Functions
    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as SpinDrifterData;
        // The caster plays the cast and calls UnleashPower back, so every effect waits for that
        // callback.
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_HitData = new HitData(mTypedPowerData.m_FlatBaseDamage, mCaster, mPowerData.m_PowerElement)
        {
            AttackPowerPercent = mTypedPowerData.m_AttackPowerPercent,
            PowerColor = mPowerData.PowerColor
        };

        m_SpawnAllLighting = true;
        // Fresh lists for each unleash; ManagePowerDone clears and nulls the lightning list.
        m_LightingObjects = new List<PlayingFX>();
        m_EnemyList = new List<CharacterController>();

        m_ActivateObject = PlayPowerFX(mTypedPowerData.m_ActivateFX, mCaster.VisualTransform.position, Vector3.zero);
        // Parented so the activation effect follows the caster.
        m_ActivateObject.transform.SetParent(mCaster.transform);

        StartCoroutine(SpawnRain());
        StartCoroutine(SpawnLighting());
    }

    IEnumerator SpawnRain()
    {
        yield return new WaitForSeconds(INTRO_DELAY);
        PlayPowerFX(mTypedPowerData.m_RainFX, mCaster.transform.position, Vector3.zero);
        
        // The pull, and the wave it chains, start only once the rain has appeared.
        StartCoroutine("PullEnemies");
    }
    
    IEnumerator SpawnLighting()
    {
        yield return new WaitForSeconds(INTRO_DELAY);
        
        // Runs until StopAllCoroutines in ManagePowerDone. The random branch always yields, so the
        // loop never spins within one frame.
        while (true)
        {
            if (m_SpawnAllLighting)
            {
                m_SpawnAllLighting = false;
                SpawnAllLighting();
            }
            else
            {
                // Integer Random.Range excludes its upper bound, so the wait is 1, 2, 3 or 4 whole
                // seconds.
                int rand = Random.Range(1, 5);
                yield return new WaitForSeconds(rand);
                SpawnRandomLighting();
            }            
        }
    }

    private void SpawnRandomLighting()
    {
        MonoSingleton<AudioManager>.Instance.PlaySound("SpinDrifter_Lightning_Strike_SFX");

        // Index from 0 to m_LightNumber - 1, matching the entries SpawnAllLighting added.
        int rand = Random.Range(0, mTypedPowerData.m_LightNumber);
        if (m_LightingObjects[rand] != null)
        {
            // Turning the object off and on replays the existing strike instead of spawning a new
            // one.
            m_LightingObjects[rand].gameObject.SetActive(false);
            m_LightingObjects[rand].gameObject.SetActive(true);
        }
    }

    private void SpawnAllLighting()
    {
        MonoSingleton<AudioManager>.Instance.PlaySound("SpinDrifter_Lightning_Strike_SFX");

        for (int i = 0; i < mTypedPowerData.m_LightNumber; ++i)
        {
            // The lifetime covers the rest of the power after the intro plus the fade time, and
            // the last argument is when fading begins. Example: duration 10 and fade 1 give a
            // lifetime of 9 with fading from 8.
            var thunder = PlayPowerFX(mTypedPowerData.m_LightingFX, mCaster.VisualTransform.position, Vector3.zero, GetDuration() - INTRO_DELAY + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration() - INTRO_DELAY);
            // Spreads the strikes evenly around the caster; with 6 lights, each is rotated 60
            // degrees further than the one before.
            thunder.transform.RotateAround(mCaster.transform.position, mCaster.transform.up , (360f / mTypedPowerData.m_LightNumber) * i);
            thunder.transform.Translate(this.transform.forward * mTypedPowerData.m_VotexDiameter);
            thunder.SetParent(mCaster.VisualTransform);
            m_LightingObjects.Add(thunder);
        }
    }

    IEnumerator PullEnemies()
    {
        var currentEnemyList = CombatEnemyUtil.GetEnemyAliveListExcept(null);

        for (int i= 0; i < currentEnemyList.Count;++i)
        {
            if (currentEnemyList[i] != null && currentEnemyList[i].IsTargetable())
            {
                // The trail lasts as long as the pull and is parented to the enemy so it follows
                // it.
                var lPullingFX = PlayPowerFX(mTypedPowerData.m_PullTrailFX, currentEnemyList[i].transform.position, Vector3.zero, mTypedPowerData.m_PullDuration);
                lPullingFX.transform.SetParent(currentEnemyList[i].transform);
                currentEnemyList[i].GetCrowdControlled(new CrowdControlledInfo(PULL_ENEMY_ID, typeof(PullEnemyBehavior), ECrowdControlPriority.BLIND, mPowerData.PowerColor, mTypedPowerData.m_PullForce, mCaster.transform, mTypedPowerData.m_PullDuration));
            }
        }
        // Waits out the pull so the wave starts after enemies have been drawn toward the caster.
        yield return new WaitForSeconds(mTypedPowerData.m_PullDuration);

        StartCoroutine("SpawnWave");
    }
    
    IEnumerator SpawnWave()
    {
        var closestEnemy = CombatEnemyUtil.GetClosestEnemy(mCaster.transform.position);

        MonoSingleton<AudioManager>.Instance.PlaySound("SpinDrifter_Wave_SFX");

        if (closestEnemy != null)
        {
            // Turns the caster toward the closest enemy, if there is one, so the wave spawned
            // along its forward heads that way.
            mCaster.transform.LookAt(closestEnemy.transform.position);
        }
        
        // Spawned four units in front of the caster and parented to it.
        m_WaveObject = PlayPowerFX(mTypedPowerData.m_WaveFX, mCaster.transform.position + mCaster.transform.forward * 4f, mCaster.transform.forward, mTypedPowerData.m_WaveTimer);
        m_WaveObject.transform.SetParent(mCaster.transform);
        // The knock-up happens as the wave appears; the crash follows after m_WaveTimer.
        KnockUpEnemy();

        yield return new WaitForSeconds(mTypedPowerData.m_WaveTimer);

        MonoSingleton<AudioManager>.Instance.PlaySound("SpinDrifter_Wave_Crash_SFX");

        // The crash appears wherever the wave object stands when its timer ends.
        m_WaveCrashObject = PlayPowerFX(mTypedPowerData.m_WaveCrashFX, m_WaveObject.transform.position, m_WaveObject.transform.forward, mTypedPowerData.m_WaveCrashTimer);
        m_WaveCrashObject.transform.SetParent(mCaster.transform);
    }

    private void KnockUpEnemy()
    {
        // Replaces the list made in UnleashPower with the enemies within m_VotexDiameter of the
        // caster.
        m_EnemyList = CombatEnemyUtil.GetEnemiesInRangeExcept(mCaster.transform.position, mTypedPowerData.m_VotexDiameter);

        for (int i= 0; i < m_EnemyList.Count ; ++i)
        {
            if(m_EnemyList[i].IsDead())
                break;

            if (m_EnemyList[i] != null && m_EnemyList[i].IsTargetable())
            {
                // No damage here; the handler subscribed below applies m_HitData when the knock-up
                // finishes.
                m_EnemyList[i].KnockBack(Vector3.up, mTypedPowerData.m_KnockUpStrength);
                m_EnemyList[i].GetCrowdControlled(new CrowdControlledInfo(KNOCK_UP_ID, typeof(KnockedInAirBehavior), ECrowdControlPriority.KNOCKED_IN_AIR, mPowerData.PowerColor));
                m_EnemyList[i].CrowdControlledBehaviorDone += OnBehaviourDone;
            }
        }
    }

    void OnBehaviourDone(CharacterController aEnemy, string aCcId)
    {
        // Completions with other ids, such as the pull, are ignored. Unsubscribing before the hit
        // means each subscription yields a single hit.
        if(aCcId == KNOCK_UP_ID)
        {
            aEnemy.CrowdControlledBehaviorDone -= OnBehaviourDone;
            aEnemy.ReceiveHit(m_HitData);
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Stops the lightning loop and any pending rain, pull or wave step.
        StopAllCoroutines();
        
        if (m_LightingObjects != null)
        {
            m_LightingObjects.Clear();
            m_LightingObjects = null;
        }
        
        if (m_EnemyList != null)
        {
            for (int i = 0; i < m_EnemyList.Count; ++i)
            {
                // Releases only enemies that are still crowd-controlled and not immune. Removing
                // the handler keeps a knock-up hit from landing after the power has ended.
                if (m_EnemyList[i] != null && !m_EnemyList[i].IsImmuneToCrowdControl && m_EnemyList[i].IsCrowdControlled())
                {
                    m_EnemyList[i].CrowdControlledBehaviorDone -= OnBehaviourDone;
                    m_EnemyList[i].ReleaseCrowdControl(PULL_ENEMY_ID);
                    m_EnemyList[i].ReleaseCrowdControl(KNOCK_UP_ID);
                    m_EnemyList[i].GoIdle();
                }
            }
        }
        
        if (m_LoopSFX)
            m_LoopSFX.Stop(2f);
    }
    #endregion
}
