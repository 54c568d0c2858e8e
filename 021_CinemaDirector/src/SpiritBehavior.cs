using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Tombstone phase: spawns homing ghosts at the nearest enemy on a fixed or random interval for
/// mData.m_Duration.
/// </summary>
public class SpiritBehavior : ComboPowerBehavior
{
    const float ANIM_TIMING = 0.5f;

    private SpiritBehaviorData mData;

    private PlayingFX       mTombstone;
    private TweenPosition   mTweenUp;
    private TweenPosition   mTweenDown;

    private HitData mGhostHitData;

    private List<SpiritBehaviorGhostProjectile> mGhostList;

    private bool mIsDone;

    #region Methods

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        mData = aPhaseData as SpiritBehaviorData;

        mGhostHitData = new HitData(mData.m_FlatDamage, m_Caster, aPowerData.m_PowerElement)
        {
            AttackPowerPercent = mData.m_AttackPowerPercent,
            PowerColor = aPowerData.PowerColor,
            IsCrit = true
        };

        mIsDone = false;

        mGhostList = new List<SpiritBehaviorGhostProjectile>();
    }

    public override void ActivateEffects()
    {
        AddMechGlowEffect();

        MakeTombStoneAppear();

        if(mData.m_GhostLaunchAtRandomInterval)
        {
            StartCoroutine("LaunchGhostsAtRandomIntervals");
        }
        else
        {
            StartCoroutine("LaunchGhosts");
        }
        
    }

    /// <summary>
    /// This function will make the tombstone pop up
    /// </summary>
    private void MakeTombStoneAppear()
    {
        // The tombstone FX starts fading m_TombstoneDisappearTime seconds before the phase ends.
        mTombstone = PlayComboFX(mData.m_TombstoneFX, this.transform.position, Vector3.zero, m_Duration, m_Duration - mData.m_TombstoneDisappearTime);
        GameAudioManager.Instance.Play3DSoundWithParent(mData.m_TombstoneUpSFX, mTombstone.transform);

        TweenPosition[] allTweens = mTombstone.GetComponentInChildren<FXReference>().GetSpecificChild(0).GetComponents<TweenPosition>();
        // This runs before mTweenUp and mTweenDown are assigned, so the null checks make it change
        // nothing here.
        ActivateTombDownTween(false);
        // The first TweenPosition on child 0 is the rise and the second is the sink, so component
        // order on the prefab matters.
        mTweenUp    = allTweens[0];
        mTweenDown  = allTweens[1];
    }

    /// <summary>
    /// This function will launch the projectile ghost that will attack targets
    /// </summary>
    /// <returns></returns>
    private IEnumerator LaunchGhosts()
    {
        // One ghost fires right away and then one every m_GhostLaunchDelay seconds. With a
        // 10-second duration and a 2-second delay, five ghosts fire, and the sink tween starts on
        // the fourth launch, when effectTime reaches 2, which is no more than 2.5.
        float effectTime = mData.m_Duration;

        while(effectTime > 0)
        {
            effectTime -= mData.m_GhostLaunchDelay;
            SpawnProjectileGhost();

            // mIsDone makes sure the sink tween is triggered only once.
            if (effectTime <= (mData.m_GhostLaunchDelay + 0.5f) && !mIsDone)
            {
                mIsDone = true;
                ActivateTombDownTween(true);
            }

            CheckForInactiveGhosts();

            yield return new WaitForSeconds(mData.m_GhostLaunchDelay);
        }
    }

    /// <summary>
    /// This si to assign new targets to ghost previously spawned if there are 
    /// enemies left but all the ghosts spawned are inactive
    /// </summary>
    private void CheckForInactiveGhosts()
    {
        if (mGhostList != null)
        {
            for (int i = 0; i < mGhostList.Count; i++)
            {
                if (!mGhostList[i].mGivenTarget)
                {
                    CharacterController enemyTarget = CombatEnemyUtil.GetClosestEnemy(mGhostList[i].transform.position);
                    if (enemyTarget)
                    {
                        mGhostList[i].mGivenTarget = enemyTarget;
                    }
                }
            }
        }
    }

    /// <summary>
    /// This function will launch the projectile ghost at random intervals that is represented as mData.m_MinGhostInterval and mData.m_MaxGhostInterval
    /// </summary>
    /// <returns></returns>
    private IEnumerator LaunchGhostsAtRandomIntervals()
    {
        float effectTime = mData.m_Duration;

        while(effectTime > 0)
        {
            // Each step draws a new interval between the min and max values, and that same value
            // is both subtracted and waited, so the number of ghosts varies from cast to cast.
            float randomizer = Random.Range(mData.m_MinGhostInterval, mData.m_MaxGhostInterval);
            effectTime -= randomizer;
            SpawnProjectileGhost();

            if (effectTime <= (randomizer + 0.5f) && !mIsDone)
            {
                mIsDone = true;
                ActivateTombDownTween(true);
            }

            CheckForInactiveGhosts();

            yield return new WaitForSeconds(randomizer);
        }
    }

    /// <summary>
    /// This function will activate the tween for the tombstone to do the party dance up and down or vice versa
    /// </summary>
    /// <param name="isGoingDown"></param>
    private void ActivateTombDownTween(bool isGoingDown)
    {
        if (mTweenUp != null)
        {
            mTweenUp.enabled = !isGoingDown;
        }

        if (mTweenDown != null)
        {
            mTweenDown.enabled = isGoingDown;
        }
    }

    /// <summary>
    /// This function will spawn the projectile ghost and then assign a random enemy(if there is any)
    /// </summary>
    private void SpawnProjectileGhost()
    {
        //Get enemy target
        CharacterController enemyTarget = CombatEnemyUtil.GetClosestEnemy(mTombstone.transform.position);

        //Create spectre
        Vector3 position = new Vector3(mTombstone.transform.position.x, mTombstone.transform.position.y + mData.m_GhostLaunchPositionHeight, mTombstone.transform.position.z);

        // With no enemy alive the ghost still launches, flying to a random point 3 to 7 units away
        // by default.
        if (enemyTarget)
        {
            // Ghost FX lifetime is tied to the remaining phase time.
            PlayingFX spectreFX = PlayComboFX(mData.m_SpectreFX, position, Vector3.zero, m_RemainingTime, -1f);
            SpiritBehaviorGhostProjectile ghost = spectreFX.GetComponentInChildren<SpiritBehaviorGhostProjectile>();
            ghost.Init(mData, m_PowerData, mGhostHitData, m_Caster, enemyTarget, Vector3.zero);
            mGhostList.Add(ghost);
        }
        else
        {
            Vector3 randomPosition = CombatEnemyUtil.GetRandomPositionAroundPosition(position, mData.m_GhostRandomFlyMAX, mData.m_GhostRandomFlyMIN, 0.7f);
            PlayingFX spectreFX = PlayComboFX(mData.m_SpectreFX, position, Vector3.zero, m_RemainingTime, -1f);
            SpiritBehaviorGhostProjectile ghost = spectreFX.GetComponentInChildren<SpiritBehaviorGhostProjectile>();
            ghost.Init(mData, m_PowerData, mGhostHitData, m_Caster, null, randomPosition);
            mGhostList.Add(ghost);
        }
    }

    /// <summary>
    /// this function will spawn the lasting line FX
    /// </summary>
    private void AddMechGlowEffect()
    {
        PlayingFX target = PlayComboFX(mData.m_CastFX, m_Caster.Position, Vector3.zero, m_Duration);

        target.SetFxColor(mData.m_FXColors);

        // Parented so the glow follows the caster.
        target.transform.SetParent(m_Caster.transform);
    }

    // Override this to handle special cases(like destroying list objects, pauses, etc)
    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        if(mData.m_GhostLaunchAtRandomInterval)
        {
            // The coroutine is stopped by the same name string that started it, so both strings
            // must stay the same.
            StopCoroutine("LaunchGhostsAtRandomIntervals");
        }
        else
        {
            StopCoroutine("LaunchGhosts");
        }

        if(mGhostList != null)
        {
            for (int i = 0; i < mGhostList.Count; i++)
            {
                // Surviving ghosts are killed whether the phase ended normally or was canceled.
                mGhostList[i].Kill();
            }
            mGhostList.Clear();
            mGhostList = null;
        }


    }
    #endregion
}
