/*
 * Outcome phase of the bird combo power. ActivateEffects attaches an activation FX to the caster
 * and starts a loop that, while time remains, launches four bird projectiles in a ring every
 * m_Frequence seconds. Each bird is its own coroutine that moves its projectile forward for two
 * seconds, and damage comes from BirdOutcomeProjectile on collision. ManagePhaseDone stops the
 * loop and every tracked bird.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BirdOutcome : ComboPowerOutcome
{
    private const float ACTIVATE_FX_FADING_TIME = 1;
    private BirdOutcomeData m_TypedData;
    private HitData m_HitData;

    private IEnumerator m_SpawnBirdsCoroutine;
    private List<IEnumerator> m_AttackCoroutines;

    #region Init
    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);

        m_TypedData = aPhaseData as BirdOutcomeData;

        m_HitData = CreateComboHitData(m_TypedData.m_FlatDamage, m_TypedData.m_AttackPowerPercent, Color.yellow, m_PowerData.PowerColor);

        m_SpawnBirdsCoroutine = Send4Birds();
        m_AttackCoroutines = new List<IEnumerator>();
    }
    #endregion


    #region Loop
    public override void ActivateEffects()
    {
        AddActivateFx();
        StartCoroutine(m_SpawnBirdsCoroutine);
    }

    private void AddActivateFx()  
    {
        // The duration is the remaining time plus ACTIVATE_FX_FADING_TIME; for example, 6 seconds
        // left gives 7.
        Transform fx = PlayComboFX(m_TypedData.m_ActivateFx, m_Caster.VisualTransform.position, Vector3.zero, m_RemainingTime + ACTIVATE_FX_FADING_TIME, m_RemainingTime).transform;
        fx.SetParent(m_Caster.VisualTransform, true);
    }

    private IEnumerator Send4Birds()
    {
        // Each pass fires four birds and then waits m_Frequence. With m_Frequence 3 and 7 seconds
        // remaining, volleys fire at 0, 3 and 6 seconds.
        while (m_RemainingTime > 0)
        {
            for (int i = 0; i < 4; ++i)
            {
                m_AttackCoroutines.Add(SpawnBird(i));
                StartCoroutine(m_AttackCoroutines[m_AttackCoroutines.Count - 1]);
            }

            MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedData.m_FireBirdsSFX, m_Caster.Position, 0, 500);
            yield return new WaitForSeconds(m_TypedData.m_Frequence);
        }
    }
    #endregion

    #region Spawning
    private IEnumerator SpawnBird(int aIndex)
    {
        const int BIRDS_NUMBER = 4;
        const float FLY_DURATION = 2;
        const float MAX_RANGE = 50;

        float flyTimer = 0;
        Vector3 spawnPosition = new Vector3(m_Caster.Position.x, 0.2f, m_Caster.Position.z);

        PlayingFX projectile = PlayComboFX(m_TypedData.m_Projectile, spawnPosition, Vector3.zero, FLY_DURATION);
        projectile.GetComponent<BirdOutcomeProjectile>().Init(m_TypedData, m_HitData);

        // Each index turns its bird 90 degrees further than the last, so indices 0 to 3 send the
        // volley out in four directions.
        projectile.transform.RotateAround(projectile.transform.position, Vector3.up, (360 / BIRDS_NUMBER) * aIndex );

        while (flyTimer < FLY_DURATION)
        {
            flyTimer += Time.deltaTime;
            // The projectile moves along its own forward at m_BirdSpeed per second; for example,
            // speed 5 over two seconds covers about 10 units.
            projectile.transform.Translate(projectile.transform.forward * m_TypedData.m_BirdSpeed * Time.deltaTime, Space.World);
            yield return null;
        }     
    }
    #endregion

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        StopCoroutine(m_SpawnBirdsCoroutine);

        for (int i = 0; i < m_AttackCoroutines.Count; i++)
        {
            StopCoroutine(m_AttackCoroutines[i]);
        }
        m_AttackCoroutines.Clear();
    }
}
