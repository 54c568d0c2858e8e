/*
 * Runs the water conjuration phase. It spawns a vortex FX at the combat zone centre, or at the
 * caster when the lookup throws. It then starts a coroutine that adds each targetable non-boss
 * enemy to a pull list once, attaching a water trail to it. CoroutineUpdate drags every enemy in
 * that list toward the vortex at a fixed speed. ManagePhaseDone clears and drops the lists, and
 * CoroutineUpdate then stops pulling.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class WaterConjuration : ComboPowerConjuration
{

    private WaterConjurationData mData;
    private List<CharacterController> mEnemyPullList;// Used to filter new enemies, we need to keep as a field to prevent garbage collection
    /// <summary>
    /// Enemies are added once and are not removed individually; the list is only cleared when the
    /// phase ends.
    /// </summary>
    private List<CharacterController> mEnemiesBeingPulledList;
    private List<PlayingFX> mWaterTrails;
    private PlayingFX mVortex;

    /// <summary>
    /// Also used as the transform passed to ConjurationDone.
    /// </summary>
    private Transform arenaCenter;
    #region Combo Power Methods

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        mData = aPhaseData as WaterConjurationData;

        mEnemyPullList = new List<CharacterController>();
        mEnemiesBeingPulledList = new List<CharacterController>();
        mWaterTrails = new List<PlayingFX>();

        MonoSingleton<GameAudioManager>.Instance.Play2DSound(mData.m_AppearSFX, 1f, 0);
        PlayComboFX(mData.m_GenericMechCastFX, m_Caster.Position, Vector3.zero, m_Duration - DEFAULT_FX_FADE_OUT);

        try
        {
            arenaCenter = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center;
        }
        catch
        {
            arenaCenter = m_Caster.transform;
        }

        // Only x and z come from the centre; the vortex is placed at a fixed height of 0.8.
        Vector3 position = new Vector3() { x = arenaCenter.position.x, y = 0.8f, z = arenaCenter.position.z };
        mVortex = PlayComboFX(mData.m_VortexFX, position, Vector3.zero, m_Duration, m_Duration - DEFAULT_FX_FADE_OUT);
        StartCoroutine("AttractAndWeakenEnemies");
    }

    // Update movement toward mVortex
    protected override void CoroutineUpdate()
    {
        if (mEnemiesBeingPulledList != null && mVortex != null)
        {
            for (int i = 0; i < mEnemiesBeingPulledList.Count; i++)
            {
                CharacterController enemy = mEnemiesBeingPulledList[i];
                // Example: a strength of 4 at 0.02 s per frame moves 0.08 units; MoveTowards stops
                // at the vortex instead of overshooting.
                enemy.transform.position = Vector3.MoveTowards(enemy.Position, mVortex.transform.position, mData.m_VortexAttractionStrength * Time.deltaTime);
            }
        }
    }

    private IEnumerator AttractAndWeakenEnemies()
    {
        while (true)
        {
            /// Flooor all enemie to mVortex
            mEnemyPullList = CombatEnemyUtil.GetTargetableEnemyList();

            for (int i = 0; i < mEnemyPullList.Count; i++)
            {
                CharacterController enemy = mEnemyPullList[i];

                // Bosses are never pulled, and Contains keeps an enemy from getting a second
                // trail.
                if (!enemy.GetEnemyData().m_IsBoss && !mEnemiesBeingPulledList.Contains(enemy))
                {
                    PlayingFX trail = MonoSingleton<FXManager>.Instance.PlayFX(mData.m_WaterTrailFX, enemy.Position, Vector3.zero, m_Duration, "Power", m_Duration - DEFAULT_FX_FADE_OUT);
                    // Parenting the trail makes it follow the enemy while it is pulled.
                    trail.transform.SetParent(enemy.transform);
                    mEnemiesBeingPulledList.Add(enemy);
                }
            }

            yield return new WaitForEndOfFrame();
        }
    }

    protected override void CallConjurationDoneEvent()
    {
        ConjurationDone(arenaCenter, this);
    }

    // End all coroutine and spawn cast finishing animation 

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        // Nulling this list makes CoroutineUpdate skip its loop, which ends the pulling.
        if (mEnemiesBeingPulledList != null)
        {
            mEnemiesBeingPulledList.Clear();
            mEnemiesBeingPulledList = null;
        }
        if (mWaterTrails != null)
        {
            mWaterTrails.Clear();
            mWaterTrails = null;
        }

        if (mEnemyPullList != null)
        {
            mEnemyPullList.Clear();
            mEnemyPullList = null;
        }
    }
    #endregion
}
