/*
 * Drops three bells around the battlefield and strikes every targetable enemy once, with more
 * damage the more distinct bells the player rang before they burst. A cast runs the aura and
 * knockback hook, then a coroutine that shows shadows, drops bells at the shadow positions, lands
 * them and later explodes them. Shadow placement fills m_PresetBellPos, which bell spawning,
 * landing effects and the third bell's geometry all index by bell ID 0 to 2. Ring events gather
 * distinct IDs in m_BellsRungIDs, and that count scales both the damage and the explosion camera
 * shake. ManagePowerDone stops the coroutine before nulling the shared lists.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

/// <summary>
/// When this power is used, three giant chrome bells drop on the battlefield.
/// The player must hit the bells before they explode. The damage is associated
/// with the number of bells rung, and the more bells are rung, the more damage
/// is done to all enemies.
/// </summary>
public class ChromeBellPower : Power
{
    const string APP_SFX = "ChromeBell_Appear_SFX";
    const string EXP_SFX = "ChromeBell_Explode_SFX";
    const string BELL1_SFX = "ChromeBell_HitBell_01_SFX";
    const string BELL2_SFX = "ChromeBell_HitBell_02_SFX";
    const string BELL3_SFX = "ChromeBell_HitBell_03_SFX";
    /// <summary>
    /// Passed to StartCoroutine by name, so it must match the DoBellDropSequence method name
    /// exactly.
    /// </summary>
    const string BELL_DROP_ID = "DoBellDropSequence";
    const string EXPLODE_BELLS_ID = "DoDamageAndVFX";
    const float FX_DURATION = 1.5f;
    const float SHADOW_FX_DURATION = 2.5f;

    ChromeBellData m_Data;
    CombatCamera m_Cam;
    List<ChromeBellDome> m_Bells;
    /// <summary>
    /// Holds each bell ID at most once, so its Count stays between 0 and 3.
    /// </summary>
    List<int> m_BellsRungIDs;
    /// <summary>
    /// Indexed by bell ID; filled by SpawnShadows and read by SpawnBells and SelectBellPositions.
    /// </summary>
    List<Vector3> m_PresetBellPos;

    /////////////////////////////////////////////////////////////////////

    public override void Cast()
    {
        m_Data = mPowerData.SpecificData as ChromeBellData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    /////////////////////////////////////////////////////////////////////

    public override void UnleashPower()
    {
        // Call the base class because it contains useful stuff
        base.UnleashPower();

        m_Bells = new List<ChromeBellDome>();
        m_BellsRungIDs = new List<int>();
        m_PresetBellPos = new List<Vector3>();
        m_Cam = CombatManager.Instance.GetCombatCamera;

        PlayingFX aura = PlayPowerFX(m_Data.m_AuraFX, mCaster.Position, Vector3.zero, GetDuration());
        aura.SetParent(mCaster.transform);

        // Adds knockback to the caster's normal hits while the power lasts; ManagePowerDone
        // removes it.
        mCaster.OnHitEnemy += OnEnemyHit;

        // Starts by name through BELL_DROP_ID rather than by calling the iterator.
        StartCoroutine(BELL_DROP_ID);
    }

    /////////////////////////////////////////////////////////////////////

    void OnEnemyHit(GameObject aHitEnemy, HitData ignored)
    {
        // Only objects on the enemy layer are pushed back; the hit data plays no part.
        if (aHitEnemy.layer == LayerConstants.ENEMY)
        {
            // Apply knockback
            CharacterController cht = aHitEnemy.GetComponent<CharacterController>();
            if (cht)
            {
                // Pushes away from the caster along the line caster to enemy.
                cht.KnockBack(cht.Position - mCaster.Position, m_Data.m_HitKnockbackStr);
            }
        }
    }

    /////////////////////////////////////////////////////////////////////

    void SpawnBells()
    {
        // Needs three entries already in m_PresetBellPos, so SpawnShadows must run first.
        for (int i = 0; i < 3; i++)
        {
            Vector3 bellPos = m_PresetBellPos[i];
            ChromeBellDome bell = PlayPowerFX(m_Data.m_BellFX, bellPos, Vector3.zero, GetDuration() + m_Data.m_WaitingTimeFadeParticules, GetDuration()).
                GetComponentInChildren<ChromeBellDome>();

            // Passing i gives each bell the ID that OnDomeHit and GetDomeSFXByID receive later.
            bell.Init(m_Data, mCaster, i);
            bell.OnDomeHit += OnDomeHit;
            m_Bells.Add(bell);
        }
    }

    /////////////////////////////////////////////////////////////////////

    IEnumerator DoBellDropSequence()
    {
        // Also fills m_PresetBellPos, so bells land exactly where their shadows appeared.
        SpawnShadows();

        yield return new WaitForSeconds(m_Data.m_ShadowDropBellTiming);

        SpawnBells();

        // Wait for the ground impact
        yield return new WaitForSeconds(m_Data.m_GroundImpactDelay);

        // Play the impact FX at each bell position
        for (int i = 0; i < m_PresetBellPos.Count; i++)
        {
            PlayPowerFX(m_Data.m_GroundImpactFX, m_PresetBellPos[i], Vector3.zero, GetDuration());
            MonoSingleton<GameAudioManager>.Instance.Play3DSound(GetDomeSFXByID(i), m_PresetBellPos[i]);
        }

        if (m_Cam)
        {
            m_Cam.AddCameraShake(m_Data.m_BellsLandCamShake);
        }

        // once the FX has disappeared - damage and kill
        yield return new WaitForSeconds(RemainingTime - m_Data.m_WaitingTimeFadeParticules);
        DoDamageAndVFX();
        // false keeps the list so ManagePowerDone can still reach the bells.
        KillBells(false);
    }

    /////////////////////////////////////////////////////////////////////

    void SpawnShadows()
    {
        for (int i = 0; i < 3; i++)
        {
            Vector3 shadowPos = SelectBellPositions(i);
            PlayPowerFX(m_Data.m_ShadowFX, shadowPos, Vector3.zero, SHADOW_FX_DURATION);

            m_PresetBellPos.Add(shadowPos);
        }
    }

    /////////////////////////////////////////////////////////////////////

    void DoDamageAndVFX()
    {
        // Find all the targetable enemies
        List<CharacterController> targetableList = CombatEnemyUtil.GetTargetableEnemyList();

        if (m_Cam)
        {
            // Duration and intensity scale with the rung count while damping stays fixed; with two
            // bells rung both double, and with none they are zero.
            var shake = new CamShake(
                m_Data.m_ExplosionBaseCamShake.m_Duration * m_BellsRungIDs.Count,
                m_Data.m_ExplosionBaseCamShake.m_Intensity * m_BellsRungIDs.Count,
                m_Data.m_ExplosionBaseCamShake.m_Damping);

            m_Cam.AddCameraShake(shake);
        }

        // Break the bells - play particles and SFX
        for (int i = 0; i < m_Bells.Count; i++)
        {
            // Uses the bell's own flag; index i matches the ID given in SpawnBells, so each bell
            // plays its own sound.
            if (m_Bells[i].m_HasRung)
            {
                PlayPowerFX(m_Data.m_BellBurstFX, m_Bells[i].transform.position, Vector3.zero, FX_DURATION);
                MonoSingleton<GameAudioManager>.Instance.Play3DSound(GetDomeSFXByID(i), m_Bells[i].transform.position);
            }
        }

        // Play the explosion sound
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(EXP_SFX);

        // For example, 2 distinct bells give m_TwoBellsRungPercent as AttackPowerPercent.
        float dmgMultiplier = GetDamagePercentage(m_BellsRungIDs.Count);
        HitData hit = new HitData(m_Data.m_FlatDamage, mCaster, mPowerData.m_PowerElement)
        {
            AttackPowerPercent = dmgMultiplier,
            PowerColor = mPowerData.PowerColor
        };

        // Apply the damages
        for (int i = 0; i < targetableList.Count; i++)
        {
            // One shared HitData goes to every enemy that was targetable when this method began.
            targetableList[i].ReceiveHit(hit);
        }
    }

    /////////////////////////////////////////////////////////////////////

    float GetDamagePercentage(int aNumOfBellsRung)
    {
        switch (aNumOfBellsRung)
        {
            case 0:
                return m_Data.m_NoBellsRungPercent;

            case 1:
                return m_Data.m_OneBellRungPercent;

            case 2:
                return m_Data.m_TwoBellsRungPercent;

            case 3:
                return m_Data.m_AllBellsRungPercent;
        }

        // Any count outside 0 to 3 yields no attack power bonus.
        return 0f;
    }

    /////////////////////////////////////////////////////////////////////

    void KillBells(bool isPowerEnded)
    {
        // Null when the power ends before UnleashPower ran, or after an earlier KillBells(true).
        if (m_Bells != null)
        {
            for (int i = 0; i < m_Bells.Count; i++)
            {
                if (m_Bells[i] != null)
                {
                    m_Bells[i].Kill();
                    m_Bells[i].OnDomeHit -= OnDomeHit;
                }
            }

            if (isPowerEnded)
            {
                m_Bells.Clear();
                m_Bells = null;
            }
        }
    }

    //////////////////////////////////////////////////////////////////////

    Vector3 SelectBellPositions(int aBellID)
    {
        Vector3 pos = Vector3.zero;
        if (aBellID == 0)
        {
            // The first bell sits at the minimum distance from a random point around the center.
            pos = GetRandomPositionAroundCenter(m_Data.m_MinBellDistance);
        }
        else if (aBellID == 1)
        {
            // The second bell lands near the first, with the maximum and then the minimum distance
            // passed.
            pos = CombatEnemyUtil.GetRandomPositionAroundPosition(m_PresetBellPos[0], m_Data.m_MaxBellDistance, m_Data.m_MinBellDistance);
        }
        else
        { // use rotation calcul to place it from the two other bells
            // Rotates bell 0 around bell 1 by 60 degrees in the XZ plane, forming an equilateral
            // triangle; with bell 1 at (0,0,0) and bell 0 at (2,0,0), the result is (1,0,1.732), 2
            // from both.
            float sinForThirdPos = (float)System.Math.Sin(System.Math.PI / 3.0);
            float cosForThirdPos = (float)System.Math.Cos(System.Math.PI / 3.0);
            pos = new Vector3
            {
                x = m_PresetBellPos[1].x + (cosForThirdPos * (m_PresetBellPos[0].x - m_PresetBellPos[1].x)) - (sinForThirdPos * (m_PresetBellPos[0].z - m_PresetBellPos[1].z)),
                y = 0,
                z = sinForThirdPos * (m_PresetBellPos[0].x - m_PresetBellPos[1].x) + (cosForThirdPos * (m_PresetBellPos[0].z - m_PresetBellPos[1].z)) + m_PresetBellPos[1].z,
            };
        }

        return pos;
    }

    /////////////////////////////////////////////////////////////////////

    void OnDomeHit(Vector3 aDomePos, int aDomeID)
    {
        // check if the bell has already been rung - if not add the VFX
        if (!m_BellsRungIDs.Contains(aDomeID))
        {
            // A bell counts only on its first hit; later hits still play sound and hit FX.
            m_BellsRungIDs.Add(aDomeID);
            PlayPowerFX(m_Data.m_SynchFX, aDomePos, Vector3.zero, GetDuration());
        }

        MonoSingleton<GameAudioManager>.Instance.Play3DSound(GetDomeSFXByID(aDomeID), aDomePos);

        // Play the impact FX
        PlayPowerFX(m_Data.m_HitFX, aDomePos, Vector3.zero, FX_DURATION);
    }

    /////////////////////////////////////////////////////////////////////

    string GetDomeSFXByID(int aDomeID)
    {
        switch (aDomeID)
        {
            case 0:
                return BELL1_SFX;

            case 1:
                return BELL2_SFX;

            case 2:
                return BELL3_SFX;
        }

        // IDs other than 0 to 2 get string.Empty.
        return string.Empty;
    }

    /////////////////////////////////////////////////////////////////////

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Stopped first so the sequence cannot spawn, damage or index lists after they are nulled
        // below.
        StopAllCoroutines();

        if (mCaster != null)
        {
            mCaster.OnHitEnemy -= OnEnemyHit;
        }

        // true also clears and nulls the list, which ends the bell references.
        KillBells(true);

        if (m_BellsRungIDs != null)
        {
            m_BellsRungIDs.Clear();
            m_BellsRungIDs = null;
        }

        if (m_PresetBellPos != null)
        {
            m_PresetBellPos.Clear();
            m_PresetBellPos = null;
        }


        if (m_Cam)
        {
            m_Cam.StopCamShake();
        }
    }
}
