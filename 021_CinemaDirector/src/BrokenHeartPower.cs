/*
 * Drops a large heart near the center of the combat zone, or near the caster if there is no zone.
 * After a short delay the heart lands and deals area damage. It then keeps hopping along an arc to
 * the closest enemy, damaging on every landing, while enough power time remains. When bouncing
 * ends, it drops to the ground, plays its Break animation and splits into small hearts. The moving
 * heart effect, the single reused hit data and the current target are state shared by the
 * coroutine and the landing code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class BrokenHeartPower : Power
{
    BrokenHeartData m_TypedPowerData;
    Transform m_SpawnTransform;
    PlayingFX m_ActivateFX;
    HitData m_HitData;
    Transform m_TargetTransforme;
    Animator m_Animator;
    const float FIRST_LANDING_DELAY = 0.3f;
    const int HEARTS_NUMBER = 5;
    const float TWO_SECONDS = 2f;
    CombatCamera m_Cam;
    CamShake m_CamShake;

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as BrokenHeartData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        m_Cam = BelmeZa.MonoSingleton<CombatManager>.Instance.GetCombatCamera;
        m_CamShake = new CamShake(m_TypedPowerData.m_CameraShakeDuration,m_TypedPowerData.m_CameraShakeIntensity,m_TypedPowerData.m_CameraShakeDamping);
        // One hit is built once and reused for every landing.
        m_HitData = new HitData(m_TypedPowerData.m_FlatBaseDamage, mCaster, mPowerData.m_PowerElement);
        m_HitData.AttackPowerPercent = m_TypedPowerData.m_AP;
        m_HitData.PowerColor = mPowerData.PowerColor;
        SetSpawnTransform();
        m_ActivateFX = PlayPowerFX(m_TypedPowerData.m_ActivateFX, m_SpawnTransform.position, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), false);
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_FallSFX, m_ActivateFX.transform, 1, 0);
        // Paired with OnAddedToPool, which resets the animator when the heart effect returns to
        // the pool.
        m_ActivateFX.OnAddedToPool += OnAddedToPool;

        StartCoroutine(BrokenHeartBounce());
        // This relies on child 0 of the effect's FXReference having an Animator.
        m_Animator = m_ActivateFX.GetComponent<FXReference>().GetSpecificChild(0).GetComponent<Animator>();
    }

    //callback for making sure the animator is correctly reset between uses
    void OnAddedToPool(PlayingFX aFX)
    {
        // Clearing Break keeps a reused heart from starting out broken, and unsubscribing stops
        // the reset from running on later pool returns.
        m_Animator.ResetTrigger("Break");
        m_ActivateFX.OnAddedToPool -= OnAddedToPool;
    }

    IEnumerator BrokenHeartBounce()
    {
        yield return new WaitForSeconds(FIRST_LANDING_DELAY);
        PlayLanding(true);

        List<CharacterController> excludedEnemies = new List<CharacterController>();
        // Bouncing stops early enough to leave time for the small hearts. For example, with a
        // frequency of 1 and a heart duration of 2, it continues only while more than 3 seconds
        // remain.
        while (MonoSingleton<PowerActivationManager>.Instance.RemainingTime > m_TypedPowerData.m_BounceFrequence + m_TypedPowerData.m_HeartDuration)
        {
            yield return new WaitForSeconds(m_TypedPowerData.m_BounceFrequence);
            // With one enemy or none alive, the exclusion is cleared so the same enemy can be
            // targeted again.
            if (CombatEnemyUtil.GetAliveEnemyList().Count <= 1)
            { excludedEnemies.Clear(); }
            CharacterController enemy = CombatEnemyUtil.GetClosestEnemy(m_ActivateFX.transform.position, excludedEnemies);
            if (enemy != null)
            {
                excludedEnemies.Clear();
                // Only the last target is excluded, so the heart moves between enemies instead of
                // bouncing on one.
                excludedEnemies.Add(enemy);
                m_TargetTransforme = enemy.transform;
                Vector3 newPos = Vector3.zero;
                float currentTime = 0f;
                Vector3 bending = Vector3.up;
                Vector3 startPos = m_ActivateFX.transform.position;
                MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_BounceSFX, m_ActivateFX.transform, 1, 0);

                while (currentTime < m_TypedPowerData.m_BounceDuration)
                {
                    currentTime += Time.deltaTime;
                    // Blends from the bounce start toward the target's current position each frame,
                    // so the heart follows an enemy that moves.
                    newPos = Vector3.Lerp(startPos, m_TargetTransforme.position, currentTime / m_TypedPowerData.m_BounceDuration);
                    // The sine adds an arc that peaks halfway through. For example, with a 0.5
                    // second bounce at 0.25 seconds, sin(π/2) is 1, so the heart is raised by the
                    // full m_BendingParam.
                    newPos.y += bending.y * Mathf.Sin(Mathf.Clamp01(currentTime / m_TypedPowerData.m_BounceDuration) * Mathf.PI) * m_TypedPowerData.m_BendingParam;
                    m_ActivateFX.transform.position = newPos;
                    yield return null;
                }
                // Landing reads m_TargetTransforme for the impact effect, so it must run after the
                // target is set.
                PlayLanding(false);
            }
        }

        // The heart is put back at ground height before it breaks.
        m_ActivateFX.transform.position = new Vector3(m_ActivateFX.transform.position.x, 0, m_ActivateFX.transform.position.z);
        m_Animator.SetTrigger("Break");
        SpawnSmallHearts();
    }

    private void PlayLanding(bool aIsFirstLanding)
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_LandingSFX, m_ActivateFX.transform, 1, 0);

        if (m_Cam != null)
        {
            m_Cam.AddCameraShake(m_CamShake);
        }

        // The first landing plays its effects at the spawn point; later landings play at the heart
        // and at the target.
        if (aIsFirstLanding)
        {
            PlayPowerFX(m_TypedPowerData.m_Generic_Stone_ExplosionFX, m_SpawnTransform.position, Vector3.zero);
            PlayPowerFX(m_TypedPowerData.m_Generic_SmokeRingFX, m_SpawnTransform.position, Vector3.zero);
            PlayPowerFX(m_TypedPowerData.m_LandingFX, m_SpawnTransform.position, Vector3.zero);
        }
        else
        {
            PlayPowerFX(m_TypedPowerData.m_LandingFX, m_ActivateFX.transform.position, Vector3.zero);
            PlayPowerFX(m_TypedPowerData.m_ImpactFX, m_TargetTransforme.position, Vector3.zero);
        }

        // Every landing, the first included, damages enemies around the heart.
        DoAOEDamage();
    }

    private void SpawnSmallHearts()
    {
        // The count from GetEffect only divides the circle, using integer math, while the loop
        // always spawns HEARTS_NUMBER hearts. When the count is 5, the hearts face 0, 72, 144, 216
        // and 288 degrees.
        int totalSpawned = (int)GetEffect(HEARTS_NUMBER);
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_SplitSFX, m_ActivateFX.transform, 1, 0);
        for (int i = 0; i < HEARTS_NUMBER; ++i)
        {
            Vector3 angle = new Vector3(0, i *360 / totalSpawned, 0);
            PlayingFX smallHeart = PlayPowerFX(m_TypedPowerData.m_HeartFX, m_ActivateFX.transform.position, Vector3.zero, m_TypedPowerData.m_HeartDuration + m_TypedPowerData.m_WaitingTimeFadeParticules,  m_TypedPowerData.m_HeartDuration, false);
            smallHeart.transform.eulerAngles = angle;
            // Each small heart is pushed one unit along its own facing, away from the center.
            smallHeart.transform.position = smallHeart.transform.position + smallHeart.transform.forward;
            smallHeart.GetComponent<BrokenHeartSmallHeart>().Init(smallHeart, m_TypedPowerData, mCaster);
        }
    }

    private void ResetDissolve(PlayingFX aFX)
    {
        // Sets _Dissolve to -1 on every material of the child effect's renderers, and unsubscribes
        // itself so it runs once per subscription.
        aFX.OnAddedToPool -= ResetDissolve;
        var renderers = aFX.GetComponent<FXReference>().ChildFx.GetComponentsInChildren<Renderer>();
        Material[] mats;
        Renderer rend;
        for (int i = 0; i < renderers.Length; ++i)
        {
            rend = renderers[i];
            if (rend != null)
            {
                mats = rend.materials;
                for (int j = 0; j < mats.Length; ++j)
                {
                    mats[j].SetFloat("_Dissolve", -1);
                }
            }
        }
    }

    private void SetSpawnTransform()
    {
        if (BelmeZa.MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone() == null)
        {
            m_SpawnTransform = mCaster.transform;
        }
        else
        {
            m_SpawnTransform = BelmeZa.MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.transform;
        }

        // The chosen transform itself is moved to a random point within half the area range.
        m_SpawnTransform.position = CombatEnemyUtil.GetRandomPositionAround(m_SpawnTransform, m_TypedPowerData.m_AOERange / 2, 0, 0.7f);
    }

    private void DoAOEDamage()
    {
        // The damage radius is half of m_AOERange, and only the enemy layer is checked.
        List<CharacterController> effectiveEnemies = CombatEnemyUtil.GetEnemiesInRange(m_ActivateFX.transform.position, m_TypedPowerData.m_AOERange / 2, null, (int)LayerMaskConstants.ENEMY);
        for (int i = 0; i < effectiveEnemies.Count; ++i)
        {
            effectiveEnemies[i].ReceiveHit(m_HitData);
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Ending stops the bouncing coroutine; the heart effect keeps its own lifetime and fade
        // timing.
        StopAllCoroutines();
    }
}
