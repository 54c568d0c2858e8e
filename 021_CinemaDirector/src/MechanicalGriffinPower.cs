/*
 * Runs the mechanical griffin power. After the cast it plays the griffin effect and sounds, then
 * drops a feather every m_Frequency seconds above a random enemy, or above a random point near the
 * caster when no enemy exists. Each feather is tracked until it lands; it is then removed and the
 * combat camera shakes. When the power ends, dropping stops and the remaining feathers lose their
 * landing handler.
 */
using UnityEngine;
using BelmeZa;
using System.Collections.Generic;
using System.Collections;


public class MechanicalGriffinPower : Power
{
    private const string SHRIEK = "AppearSFX";
    private const string SHADOW = "ShadowSFX";
    private const string FALL = "FallingSFX";

    private MechanicalGriffinData m_Data;
    private WaitForSeconds m_FeatherDropDelay;
    private List<MechanicalGriffinFeather> m_FeatherList;
    /// <summary>
    /// Radius in world units for random drop points around the caster when no enemy is found.
    /// </summary>
    private float MAX_RANDOM_RANGE = 8.0f;

    private CombatCamera m_Cam;

    public override void Cast()
    {
        m_Data = mPowerData.SpecificData as MechanicalGriffinData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        // One WaitForSeconds is built per cast and reused for every drop.
        m_FeatherDropDelay = new WaitForSeconds(m_Data.m_Frequency);
        m_FeatherList = new List<MechanicalGriffinFeather>();
        m_Cam = CombatManager.Instance.GetCombatCamera;

        PlayGriffinFX();
        StartCoroutine("SpawnFeather");
    }

    private void PlayGriffinFX()
    {
        PlayPowerFX(m_Data.m_ActivateFX, mCaster.Position, Vector3.forward, 1, -1);
        GameAudioManager.Instance.Play3DSoundWithParent(SHRIEK, mCaster.transform, 1.0f);
        GameAudioManager.Instance.Play3DSoundWithParent(SHADOW, mCaster.transform, 1.0f);
    }
    /// <summary>
    /// Waits before each drop, so the first feather falls one interval after the cast. The loop
    /// runs until ManagePowerDone stops it.
    /// </summary>
    private IEnumerator SpawnFeather()
    {
        while (true)
        {
            yield return m_FeatherDropDelay;

            CharacterController enemy = CombatEnemyUtil.GetRandomEnemy();
            Vector3 fallTargetVec;

            // if there is an enemy spawn a feather on its position
            if (enemy)
            {
                fallTargetVec = GetHigherVector(enemy.Position);
            }
            // else get a random position around the caster
            else
            {
                fallTargetVec = GetHigherVector(GetRandomPositionAroundCaster(MAX_RANDOM_RANGE, 0.0f, null));
            }

            // set up feather
           PlayingFX featherFX =  PlayPowerFX(m_Data.m_FeatherFX, fallTargetVec, Vector3.zero, m_Data.m_FeatherLifeDuration, -1);
            MechanicalGriffinFeather feather = featherFX.GetComponentInChildren<MechanicalGriffinFeather>();
            feather.Init(m_Data, mCaster);
            feather.OnGroundHit += OnFeatherGroundHit;
            m_FeatherList.Add(feather);

            GameAudioManager.Instance.Play3DSoundWithParent(FALL, featherFX.transform, 1.0f);
        }
    }

    /// <summary>
    /// Unhooks the landed feather and removes it from the list, so the list holds only feathers
    /// still falling.
    /// </summary>
    private void OnFeatherGroundHit(MechanicalGriffinFeather aFallenFeather)
    {
        aFallenFeather.OnGroundHit -= OnFeatherGroundHit;

        m_FeatherList.Remove(aFallenFeather);

        if(m_Cam)
        {
            m_Cam.AddCameraShake(m_Data.m_ImpactCamShake);
        }
    }

    /// <summary>
    /// Keeps the horizontal position and replaces the height with m_StartingHeight. An enemy at (3,
    /// 0, -2) with the default 2.0 gives (3, 2, -2).
    /// </summary>
    private Vector3 GetHigherVector(Vector3 aOriginalPos)
    {
        return new Vector3()
        {
            x = aOriginalPos.x,
            y = m_Data.m_StartingHeight,
            z = aOriginalPos.z,
        };
    }

    /// <summary>
    /// Stops feather spawning and camera shake, then unhooks feathers still falling so a late
    /// landing does not shake the camera.
    /// </summary>
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopAllCoroutines();

        if(m_Cam)
        {
            m_Cam.StopCamShake();
        }

        if(m_FeatherList!=null)
        {
            for(int i =0; i<m_FeatherList.Count; ++i)
            {
                m_FeatherList[i].OnGroundHit -= OnFeatherGroundHit;
            }
            
        }
    }
}
