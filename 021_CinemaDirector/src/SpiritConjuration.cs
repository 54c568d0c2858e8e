/*
 * Conjuration phase that picks a centre, which is the current combat zone's centre, or the caster
 * when that lookup throws. It attaches a glow to the caster, scatters fog FX around the centre,
 * plays an appear sound and applies a flee crowd-control to every targetable enemy. Enemies that
 * accept the fear are remembered, and fog FX are kept, so a cancelled phase can release the fear
 * by its id and pool the fog early. The same centre transform is what CallConjurationDoneEvent
 * reports.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class SpiritConjuration : ComboPowerConjuration
{
    private const string SCARED_ID = "SpiritConjFear";
    private SpiritConjurationData mData;
    private Transform mImpactZone;
    private List<PlayingFX> mFogList;
    private List<CharacterController> mScaredEnemies;
    private CrowdControlledInfo mFearCC;

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        mData = aPhaseData as SpiritConjurationData;
        mScaredEnemies = new List<CharacterController>();
        CombatZone currentZone;
        // Any exception from the lookup or from reading m_Center, such as a null zone, falls back
        // to the caster's transform.
        try
        {
            currentZone = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone();
            mImpactZone = currentZone.m_Center;
        }
        catch
        {
            mImpactZone = m_Caster.transform;
        }
        FleeParams fleeParam = new FleeParams();
        fleeParam.m_CasterGO = m_Caster.gameObject;
        fleeParam.m_Duration = mData.m_FearDuration;
        // float.MaxValue puts no range limit on the flee through this parameter.
        fleeParam.m_FleeRange = float.MaxValue;
        fleeParam.m_Icon = EFX.FEAR_ICON;
        fleeParam.m_PoolName = "Power";
        fleeParam.m_TrailColors = null;
        fleeParam.m_TrailFX = null;
        fleeParam.m_TrailParent = null;
        // Template only; each enemy gets its own copy in AddFearEffect.
        mFearCC = new CrowdControlledInfo(SCARED_ID, typeof(FleeBehaviour), ECrowdControlPriority.FEARED, m_PowerData.PowerColor, new object[] { fleeParam });
        // mImpactZone must already be set here, because the fog, sound and glow calls all read
        // positions from it or from the caster.
        AddMechGlowEffect();
        SpawnFog();
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(mData.m_AppearSFX, mImpactZone.position, 0f, 500f);
        StartleAllEnemies();
    }

    private void SpawnFog()
    {
        mFogList = new List<PlayingFX>();
        int i = 0;
        while (i < mData.m_NumOfFogPoints)
        {
            // Each fog point lies between the min and max ranges; with defaults 3 and 3.1 the
            // points form a near ring of radius 3.
            Vector3 randomPosition = CombatEnemyUtil.GetRandomPositionAround(mImpactZone, mData.m_MaxFogPointRange, mData.m_MinFogPointRange, 0.7f);
            // Fade starts at fog duration minus fade time: with defaults, 4 - 1 = 3 s.
            mFogList.Add(PlayComboFX(mData.m_FogFX, randomPosition, Vector3.zero, mData.m_FogDuration, mData.m_FogDuration - mData.m_FogFadeoutTime));
            i++;
        }
    }

    private void StartleAllEnemies()
    {
        List<CharacterController> targetableEnemies = CombatEnemyUtil.GetTargetableEnemyList();
        int i = 0;
        while (i < targetableEnemies.Count)
        {
            AddFearEffect(targetableEnemies[i]);
            i++;
        }
    }

    private void AddFearEffect(CharacterController enemy)
    {
        // Only enemies for which GetCrowdControlled returns true are recorded for later release.
        if (enemy.GetCrowdControlled(new CrowdControlledInfo(mFearCC)))
        {
            mScaredEnemies.Add(enemy);
        }
    }

    private void AddMechGlowEffect()
    {
        // The glow lasts the whole phase duration, and -1 is passed as the fade time.
        PlayingFX glowFX = PlayComboFX(mData.m_CastFX, m_Caster.Position, Vector3.zero, m_Duration, -1f);
        glowFX.SetFxColor(mData.m_FXColors);
        // Parented so the glow follows the caster.
        glowFX.transform.SetParent(m_Caster.transform);
    }
 
    protected override void CallConjurationDoneEvent()
    {
        ConjurationDone(mImpactZone, this);
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        // Cleanup happens only on cancel; a normal end leaves fog to expire on its own duration
        // and the fear to run out.
        if (aIsPhaseCanceled)
        {
            if (mFogList != null)
            {
                for (int i = 0; i < mFogList.Count; i++)
                {
                    mFogList[i].AddToPool();
                }

                mFogList.Clear();
                // Nulled so that a repeated cancel skips the fog loop.
                mFogList = null;
            }

            if (mScaredEnemies != null)
            {
                for (int i = 0; i < mScaredEnemies.Count; i++)
                {
                    mScaredEnemies[i].ReleaseCrowdControl(SCARED_ID);
                }
            }
        }
    }
}
