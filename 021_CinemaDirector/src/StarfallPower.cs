/*
 * Makes the caster the centre of a starfall. UnleashPower plays the power sound, a short burst and
 * a lasting aura, all attached to the caster, then starts MakeStarFall. That coroutine calls
 * SpawnMeteors at once and then after every star spawn cooldown, each time dropping one meteor
 * above every living enemy within the aura range. It runs until ManagePowerDone stops it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class StarfallPower : Power
{

    #region Var.

    private const float BURST_LIFETIME = 3.0f;
    private const string POWER_SOUND = "Power_Starfall";
    private const string STAR_SOUND = "Starfall_Star";
    private const float Y_OFFSET = 20.0f;

    private const float WAIT_ACTIVATION_TIME = 2.0f;

    private StarfallData m_PowerData;
    private List<CharacterController> m_EnemiesToHit;

    private PlayingFX m_Aura;
    private PlayingFX m_Burst;

    #endregion 
    #region public.    
    
    public override void Cast()
    {
        m_PowerData = mPowerData.SpecificData as StarfallData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower, null);
    }

    private IEnumerator MakeStarFall()
    {
        while (true)
        {
            SpawnMeteors();
            yield return new WaitForSeconds(m_PowerData.m_StarSpawnCD);
        }
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        // The sound follows the caster for the length of the power.
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(POWER_SOUND, mCaster.transform, 1f, GetDuration());
        m_Burst = PlayPowerFX(  m_PowerData.m_BurstFX,
                                 mCaster.transform.position,
                                 Vector3.zero,
                                 BURST_LIFETIME + m_PowerData.m_WaitingTimeFadeParticules,
                                 BURST_LIFETIME);
        m_Burst.SetParent(mCaster.transform);

        m_Aura  = PlayPowerFX(  m_PowerData.m_AuraFX,
                                 mCaster.transform.position,
                                 Vector3.zero,
                                 GetDuration() + m_PowerData.m_WaitingTimeFadeParticules,
                                 GetDuration());
        m_Aura.SetParent(mCaster.transform);
        
        StartCoroutine(MakeStarFall());
    }

    #endregion 
    #region Private .    

    private void CheckEnemiesInRange()
    {
        // The enemy set is rebuilt for every wave, so enemies that enter or leave the aura range
        // are picked up.
        m_EnemiesToHit = CombatEnemyUtil.GetEnemiesInRange(mCaster.transform.position, m_PowerData.m_AuraRange);
    }

    private void SpawnMeteors()
    {
        CheckEnemiesInRange();

        if (m_EnemiesToHit.Count > 0)
        {
            // The star sound plays once per wave, not once per meteor, and only when an enemy is
            // in range.
            MonoSingleton<AudioManager>.Instance.PlaySound(STAR_SOUND, 1.0f);
            for (int i = 0; i < m_EnemiesToHit.Count; ++i)
            {
                if (m_EnemiesToHit[i] != null && !m_EnemiesToHit[i].IsDead())
                {
                    Vector3 pos = m_EnemiesToHit[i].transform.position;
                    // The meteor starts 20 units above its target: an enemy at height 0 gets a
                    // meteor at height 20.
                    pos.y += Y_OFFSET;
                    PlayingFX star = PlayPowerFX(m_PowerData.m_MeteorFX,
                                                  pos,
                                                   Vector3.forward, 0);
                    StarfallMeteor meteor = star.GetComponent<StarfallMeteor>();
                    // Each meteor homes in on its own enemy and deals its damage itself on
                    // contact.
                    meteor.Init(m_PowerData, m_EnemiesToHit[i], mCaster);
                }
            }
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopAllCoroutines();
    }  
    #endregion 

}
