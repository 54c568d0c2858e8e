/*
 * Casts a lure that places a hitzone near the closest enemy, or ahead of the caster when there is
 * none, and for a search period taunts living enemies toward the hitzone body. Cast hands
 * UnleashPower to the caster as a callback, which spawns the hitzone and restarts the SearchTarget
 * coroutine. m_EnemyList is shared between unleash and each search pass so an enemy is taunted at
 * most once per unleash. Hitzone events deal the hits and play splashes, and ManagePowerDone ends
 * everything, stopping sounds and unhooking events on cancel or making the hitzone disappear
 * otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class DazzlingLurePower : Power
{
    private const string TAUNT_ID = "DazzlingLureTaunt";
    private const string SEARCH_TARGET = "SearchTarget";

    private DazzlingLureData mTypedPowerData;
    private DazzlingLureHitzone m_Hitzone;
    private AudioObject m_PulseFx;
    private List<CharacterController> m_EnemyList;
    private PlayingFX m_ActivateFX;

    public override void Cast()
    {
        // The `as` cast yields null when SpecificData is another type, and every later step
        // dereferences mTypedPowerData, so this power's data must be a DazzlingLureData.
        mTypedPowerData = mPowerData.SpecificData as DazzlingLureData;
        // The rest of the power runs only when the caster invokes the UnleashPower callback.
        mCaster.CastPower(mPowerData.PowerID, UnleashPower, null);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        // A new list per unleash lets enemies taunted by an earlier cast be taunted again.
        m_EnemyList = new List<CharacterController>();
        SpawnHitZone();
        // Stopping by name ends a search still running from a previous unleash, since the
        // coroutine is started by the same string.
        StopCoroutine(SEARCH_TARGET);
        StartCoroutine(SEARCH_TARGET);
    }

    /// <summary>
    /// With tauntDuration 6, offset 1 and interval 0.5, the search lasts 5 s and rescans about
    /// every 0.5 s; an enemy first found at 2 s is taunted for 3 s, so all taunts end together when
    /// the attack animation plays.
    /// </summary>
    private IEnumerator SearchTarget()
    {
        float intervalTime = 0;
        float searchTime = 0;

        float tauntDuration = PowerUtil.GetDuration(mTypedPowerData.m_TauntDuration, mPowerData.PowerColor);
        float searchDuration = tauntDuration - mTypedPowerData.m_TauntDurationOffset;

        Vector3 hitzoneBodyPos = m_Hitzone.m_Body.transform.position;

        m_PulseFx = MonoSingleton<GameAudioManager>.Instance.Play3DSound
            (mTypedPowerData.m_HitzonePulseSfxLinkage, hitzoneBodyPos, 0f, 500f);
        if (m_PulseFx != null)
        {
            // Clearing the reference when the sound finishes lets the later Stop calls skip a
            // sound that has already ended.
            m_PulseFx.SetPlayingCompleteCallback(delegate (IAudioObject aAudioObject)
            {
                m_PulseFx = null;
            });
        }

        PlayPowerFX(
            mTypedPowerData.m_TauntFx,
            hitzoneBodyPos,
            Vector3.forward,
            tauntDuration,
            searchDuration,
            false);

        // The first pass taunts every enemy alive at the start for the whole search period.
        SetTarget(searchDuration);

        while (searchTime < searchDuration)
        {
            float deltaTime = Time.deltaTime;
            intervalTime += deltaTime;
            searchTime += deltaTime;

            if (intervalTime >= mTypedPowerData.m_SearchInterval)
            {
                intervalTime = 0;

                float setTargetDuration = searchDuration - searchTime;
                // searchTime is increased after the loop test, so on the last frame it can pass
                // searchDuration and this would go negative.
                setTargetDuration = setTargetDuration >= 0 ? setTargetDuration : 0;

                SetTarget(setTargetDuration);
            }

            yield return 0;
        }

        m_Hitzone.PlayAttackAnim();

        if (m_PulseFx != null)
        {
            m_PulseFx.Stop();
        }
    }

    private void SpawnHitZone()
    {
        // The effect outlives the power by the particle fade time, and the hitzone component must
        // sit on this effect's object.
        m_ActivateFX = PlayPowerFX(
            mTypedPowerData.m_ActivateFx,
            mCaster.Position,
            Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules,
            GetDuration());

        m_Hitzone = m_ActivateFX.GetComponent<DazzlingLureHitzone>();

        Vector3 casterPos = mCaster.transform.position;

        Vector3 spawnPosition;

        CharacterController closestEnemy = CombatEnemyUtil.GetClosestEnemy(mCaster.transform.position, null, true);

        spawnPosition = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(
            m_Hitzone.GetComponent<Collider>(),
            closestEnemy != null ? closestEnemy.transform.position : mCaster.transform.position + mCaster.transform.forward * mTypedPowerData.m_SpawningDistance,
            0f);

        Ray ray = new Ray(spawnPosition + Vector3.up, -Vector3.up);

        RaycastHit hit;
        // Only the terrain is hit. If nothing is hit, hit.point stays zero and both
        // heights become 0.1.
        Physics.Raycast(ray, out hit, mTypedPowerData.m_RaycastDistance, (int)LayerMaskConstants.GROUND);

        // The caster point takes its height from the ground under the spawn point, not under the
        // caster, so both lie at one level.
        spawnPosition.y = hit.point.y + 0.1f;
        casterPos.y = hit.point.y + 0.1f;

        // Handlers are attached before Spawn so any event raised during spawning is seen.
        m_Hitzone.OnCollisionDetected += OnCollisionDetected;
        m_Hitzone.OnDisapearSplash += OnDisapearSplash;

        m_Hitzone.Spawn(spawnPosition, casterPos, mTypedPowerData);

        MonoSingleton<GameAudioManager>.Instance.Play3DSound(mTypedPowerData.m_HitzoneAppearSfxLinkage, m_Hitzone.m_Body.transform.position, 0f, 500f);
    }

    private void OnCollisionDetected(List<CharacterController> a_CharacterList)
    {
        // Unsubscribing first makes this a one-shot: only the first collision report deals damage,
        // one hit per listed character.
        m_Hitzone.OnCollisionDetected -= OnCollisionDetected;

        Vector3 hitzonBodyPos = m_Hitzone.m_Body.transform.position;
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(mTypedPowerData.m_HitzoneHitSfxLinkage, hitzonBodyPos, 0f, 500f);
        PlayPowerFX(mTypedPowerData.m_SplashFx, hitzonBodyPos, Vector3.forward, mTypedPowerData.m_SplashFxDuration);
        PlayPowerFX(mTypedPowerData.m_SplashFx, hitzonBodyPos, Vector3.forward, mTypedPowerData.m_SplashFxDuration);

        for (int i = 0, count = a_CharacterList.Count; i < count; i++)
        {
            AddHit(a_CharacterList[i]);
        }
    }

    private void OnDisapearSplash()
    {
        // Same one-shot pattern as the collision handler.
        m_Hitzone.OnDisapearSplash -= OnDisapearSplash;

        Vector3 hitzonBodyPos = m_Hitzone.m_Body.transform.position;
        PlayPowerFX(mTypedPowerData.m_SplashFx, hitzonBodyPos, Vector3.forward, mTypedPowerData.m_SplashFxDuration);
        PlayPowerFX(mTypedPowerData.m_SplashFx, hitzonBodyPos, Vector3.forward, mTypedPowerData.m_SplashFxDuration);
    }

    private void AddHit(CharacterController a_CharacterController)
    {
       // Each hit carries flat damage, caster, element, color and attack ratio; ReceiveHit on the
       // target applies it.
       HitData hitData = new HitData(
            mTypedPowerData.m_FlatDamage,
            mCaster,
            mPowerData.m_PowerElement);

        hitData.PowerColor = mPowerData.PowerColor;
        hitData.AttackPowerPercent = mTypedPowerData.m_RatioDamage; 

        a_CharacterController.ReceiveHit(hitData);
    }

    private void SetTarget(float a_TauntDuration)
    {
        // Enemies already in m_EnemyList are excluded and each newcomer is added, so late arrivals
        // get a shorter taunt.
        List<CharacterController> ennemyList = CombatEnemyUtil.GetEnemyAliveListExcept(m_EnemyList);

        for (int i = 0, enemyNumber = ennemyList.Count; i < enemyNumber; i++)
        {
            m_EnemyList.Add(ennemyList[i]);

            // The taunt values travel untyped in this order: required distance, duration, then the
            // hitzone body transform to follow.
            ennemyList[i].GetCrowdControlled(new CrowdControlledInfo(
                TAUNT_ID,
                typeof(TauntBehaviour),
                ECrowdControlPriority.BLIND,
                mPowerData.PowerColor,
                new object[] 
                { 
                    mTypedPowerData.m_TauntDistanceNeeded,
                    a_TauntDuration,
                    m_Hitzone.m_Body.transform 
                }));
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Stopping coroutines first keeps the search from playing the attack or retaunting after
        // the power ends.
        StopAllCoroutines();

        if (a_IsPowerCanceled)
        {
            if (m_PulseFx != null)
            {
                m_PulseFx.Stop();
            }

            if (m_Hitzone != null)
            {
                m_Hitzone.OnCollisionDetected -= OnCollisionDetected;
                m_Hitzone.OnDisapearSplash -= OnDisapearSplash;
            }
        }
        else if (m_Hitzone != null)
        {
            m_Hitzone.Disappear();
        }
    }
}
