/*
 * Summons a shark hitzone that travels from the caster toward the nearest enemy, or toward a point
 * ahead of the caster, then strikes whatever it finds there. UnleashPower builds the shared
 * HitData and spawns the FX and hitzone. A chain of coroutines, each started by name, then runs in
 * order: wait, poll for enemies around the hitzone's target, attack, wait again, apply the hits
 * and force the power done. m_EnemyList, m_LoopingSfx and m_Hitzone are shared by these steps, and
 * ManagePowerDone stops the chain and clears them whenever the power ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SharkAttackPower : Power
{
    /// <summary>
    /// Filled in Cast from the power's specific data; every later step reads its delays, ranges and
    /// FX from it.
    /// </summary>
    private SharkAttackData mTypedPowerData;

    private const string SEARCH_TARGET = "SearchTarget";
    private const string WAIT_BEFORE_SEARCHING = "WaitBeforeSearching";
    private const string WAIT_AFTER_ATTACK = "WaitAfterAttack";

    private SharkAttackHitzone m_Hitzone;
    private PlayingFX m_ActivateFx;
    private PlayingFX m_GenericCastingFx;
    private List<CharacterController> m_EnemyList;
    private AudioObject m_LoopingSfx;
    private HitData m_HitData;

    /// <summary>
    /// The cast only registers UnleashPower with the caster; the hitzone and coroutines start when
    /// that callback runs.
    /// </summary>
    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as SharkAttackData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        // Built once per unleash and reused for every enemy hit in HitAllEnemy: flat damage plus a
        // ratio of attack power, tagged with the power's color.
        m_HitData = new HitData(mTypedPowerData.m_FlatDamage, mCaster, mPowerData.m_PowerElement);
        m_HitData.PowerColor = mPowerData.PowerColor;
        m_HitData.AttackPowerPercent = mTypedPowerData.m_RatioDamage;
        SpawnHitZone();
    }
    private void SpawnHitZone()
    {
        // The activation FX carries the SharkAttackHitzone component fetched below, so it must be
        // spawned before the hitzone can be used.
        m_ActivateFx = PlayPowerFX(mTypedPowerData.m_ActivateFx, Vector3.zero, Vector3.zero, 0f, -1f);
        m_GenericCastingFx = PlayPowerFX(mTypedPowerData.m_GenericCastingFx, Vector3.zero, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration());

        GameAudioManager.Instance.Play3DSound(mTypedPowerData.m_AppearSfxLinkage, m_ActivateFx.transform.position, 0f, 500f);
        m_LoopingSfx = GameAudioManager.Instance.Play3DSound(mTypedPowerData.m_LoopingSfxLinkage, m_ActivateFx.transform.position, 0f, 500f);
        if (m_LoopingSfx != null)
        {
            // Clears the field once the loop finishes on its own, so the later Stop calls in
            // SearchTarget and ManagePowerDone skip an audio object that has already ended.
            m_LoopingSfx.SetPlayingCompleteCallback(delegate(BelmeZa.IAudioObject aAudioObject) { m_LoopingSfx = null; });
        }

        m_Hitzone = m_ActivateFx.gameObject.GetComponent<SharkAttackHitzone>();

        Vector3 from = mCaster.transform.position;
        Vector3 to = mCaster.transform.position;

        // The destination is the closest enemy's position, or m_SpawningDistance straight ahead of
        // the caster when there is none. It is then moved to the nearest spot inside the arena
        // where the hitzone's collider fits.
        CharacterController closestEnemy = CombatEnemyUtil.GetClosestEnemy(mCaster.transform.position);
        to = CombatManager.Instance.GetClosestPositionInArenaForObject(
            m_Hitzone.m_Collider,
            closestEnemy != null ? closestEnemy.transform.position : mCaster.transform.position + mCaster.transform.forward * mTypedPowerData.m_SpawningDistance,
            0.0f);

        // Start and destination are set to the same fixed height, so the hitzone's path stays
        // level.
        from.y = 0.1f;
        to.y = 0.1f;

        m_ActivateFx.transform.position = from;
        m_GenericCastingFx.transform.position = from;

        m_Hitzone.SetTargetPosition(to);


        // The coroutine is stopped and started by its string name, because StopCoroutine(string)
        // only stops coroutines started that way; restarting it like this keeps a single instance
        // running.
        StopCoroutine(WAIT_BEFORE_SEARCHING);
        StartCoroutine(WAIT_BEFORE_SEARCHING);
    }

    /// <summary>
    /// Counts Time.deltaTime frame by frame. For example, a 1-second delay at 60 fps takes about 60
    /// frames before Search is called.
    /// </summary>
    private IEnumerator WaitBeforeSearching()
    {
        float time = 0f;
        while (time < mTypedPowerData.m_WaitBeforeSearchingDelay)
        {
            time += Time.deltaTime;
            yield return 0;
        }

        m_Hitzone.Search();

        StopCoroutine(SEARCH_TARGET);
        StartCoroutine(SEARCH_TARGET);
    }

    /// <summary>
    /// Polls once per frame for enemies within m_DetectEnemyRange of the hitzone's target, and
    /// keeps going until at least one is found. The list from the last poll is the set of enemies
    /// damaged later.
    /// </summary>
    private IEnumerator SearchTarget()
    {
        m_EnemyList = new List<CharacterController>();

        do
        {
            m_EnemyList = CombatEnemyUtil.GetEnemiesInRange(
                m_Hitzone.m_Target.transform.position,
                mTypedPowerData.m_DetectEnemyRange,
                null
                ,
            (int)LayerMaskConstants.ENEMY
            );

            yield return 0;
        }
        while (m_EnemyList.Count <= 0);

        // The looping sound only lasts while the shark is searching, so it is stopped here once a
        // target is found.
        if (m_LoopingSfx != null)
        {
            m_LoopingSfx.Stop();
            m_LoopingSfx = null;
        }

        m_Hitzone.Attack();

        StopCoroutine(WAIT_AFTER_ATTACK);
        StartCoroutine(WAIT_AFTER_ATTACK);
    }

    /// <summary>
    /// The hits land only after m_WaitAfterAttackDelay. The power is then forced done, which ends
    /// it without waiting for its full duration.
    /// </summary>
    private IEnumerator WaitAfterAttack()
    {
        float time = 0f;
        while (time < mTypedPowerData.m_WaitAfterAttackDelay)
        {
            time += Time.deltaTime;
            yield return 0;
        }

        if (m_EnemyList != null)
        {
            GameAudioManager.Instance.Play3DSound(mTypedPowerData.m_HitSfxLinkage, m_ActivateFx.transform.position, 0f, 500f);
            HitAllEnemy();
        }

        PowerActivationManager.Instance.ForcePowerDone(mPowerData.PowerID);
    }

    /// <summary>
    /// Bosses, elites and BIG enemies take m_HitData damage. Every other enemy is knocked out
    /// outright unless it is immune to the power's color, in which case it is left untouched. The
    /// list is released afterwards, so ManagePowerDone has nothing left to clear.
    /// </summary>
    private void HitAllEnemy()
    {
        for (int i = m_EnemyList.Count, j = 0; j < i; j++)
        {
            EnemyController enemyController = m_EnemyList[j].GetComponent<EnemyController>();
            if (enemyController.IsBoss || enemyController.IsElite || enemyController.GetEnemyData().m_EnemySize == EEnemySize.BIG)
            {
                AddHit(m_EnemyList[j]);
            }
            else
            {
                if(!enemyController.IsImmuneToColor(mPowerData.PowerColor))
                {
                    m_EnemyList[j].GoKO();
                }
            }
        }
        if (m_EnemyList != null)
        {
            m_EnemyList.Clear();
            m_EnemyList = null;
        }
    }

    private void AddHit(CharacterController a_CharacterController)
    {
        a_CharacterController.ReceiveHit(m_HitData);
    }

    /// <summary>
    /// Stops whichever step of the coroutine chain is running. The hitzone's own coroutines are
    /// stopped only on cancel; on a normal finish it is left to play out.
    /// </summary>
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopAllCoroutines();

        if (m_EnemyList != null)
        {
            m_EnemyList.Clear();
            m_EnemyList = null;
        }

        if (m_LoopingSfx != null)
        {
            m_LoopingSfx.Stop();
            m_LoopingSfx = null;
        }

        if (a_IsPowerCanceled && m_Hitzone != null)
        {
            m_Hitzone.StopAllCoroutines();
            m_Hitzone = null;
        }
    }
}
