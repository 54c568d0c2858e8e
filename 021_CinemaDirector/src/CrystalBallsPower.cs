/*
 * Casts the crystal balls power. After the caster's cast callback, a large crystal effect appears
 * near the closest enemy. One second later a second effect carrying the CrystalBalls component
 * spawns at the same spot, along with a hit description built from the typed data. Ending the
 * power returns both effects to the pool when canceled, and always tears down the balls if they
 * were created.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class CrystalBallsPower : Power
{    
    // Power Data
    private CrystalBallsData m_TypedPowerData = null;

    // FX
    private PlayingFX m_CrystalBallsActivateFX;
    private PlayingFX m_CrystalBallsAttractFX;
    private CrystalBalls crystallBalls;

    // Constants
    const float WAIT_TO_ATRRACT = 1f;
    const float WAIT_TO_ELECTRIC = 1f;

    // =================================================
    // Power
    // =================================================

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as CrystalBallsData;
        // UnleashPower runs only when the caster invokes it, so the typed data must be cached
        // before this call.
        mCaster.CastPower(m_TypedPowerData.GenericData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        // Create the mega crystall ball
        m_CrystalBallsActivateFX = PlayPowerFX(m_TypedPowerData.m_ActivateFX, GetSpawnPosition(), Vector3.zero, 2f, -1f);
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.Appear_SFX, m_CrystalBallsActivateFX.transform);

        StartCoroutine(AttractEnemies());
    }

    private IEnumerator AttractEnemies()
    {
        yield return new WaitForSeconds(WAIT_TO_ATRRACT);

        // Every ball's explosion reuses this one HitData: flat damage 50 and attack power percent
        // 4 by default, tagged with the power's color and element.
        HitData hitData = new HitData(m_TypedPowerData.m_FlatBaseDamage, mCaster, mPowerData.m_PowerElement);
        hitData.PowerColor = m_TypedPowerData.GenericData.PowerColor;
        hitData.AttackPowerPercent = m_TypedPowerData.m_AP;

        // Attract enemies fx
        m_CrystalBallsAttractFX = PlayPowerFX(m_TypedPowerData.m_AttractFX, m_CrystalBallsActivateFX.transform.position, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration ());
        crystallBalls = m_CrystalBallsAttractFX.GetComponent<CrystalBalls>();
        crystallBalls.Init(m_TypedPowerData, hitData);
    }

    private Vector3 GetSpawnPosition()
    {
        return GetSpawnPositionForClosestEnemy(5f);
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if (a_IsPowerCanceled)
        {
            if (m_CrystalBallsActivateFX != null)
            {
                m_CrystalBallsActivateFX.AddToPool();
                m_CrystalBallsActivateFX = null;
            }

            if (m_CrystalBallsAttractFX != null)
            {
                m_CrystalBallsAttractFX.AddToPool();
                m_CrystalBallsAttractFX = null;
            }
        }

        // If the power ends within the first second, crystallBalls is still null and only the
        // pooled effects are handled.
        if (crystallBalls != null)
        {
            crystallBalls.OnPowerDone();
        }
    }
}
