/*
 * Runs a power in two phases. For m_DelayToEat seconds, each new enemy the caster hits gets a
 * floss effect attached and is recorded. Then the floss flies back to the caster, growing the
 * cone, and four chomps each damage every recorded enemy and heal the caster. UnleashPower resets
 * the per-cast lists and counter, subscribes OnHitEnemy to the caster and starts
 * WaitCollectCandyAndHit, which runs the phases in order and ends the power through
 * PowerActivationManager. An enemy's death sends its floss home early. ManagePowerDone stops the
 * coroutine, removes every subscription, kills the remaining floss and nulls the lists.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using BelmeZa;


public class CandyFlossPower : Power
{
    private const string APP_SFX            = "Appear";
    private const string LOOP_SFX           = "Loop";
    private const string HIT_SFX            = "Hit";
    private const string HEAL_SFX           = "Heal";


    private const string EAT_TRIGGER        = "to_out";
    private const float PHASE_TWO_DURATION  = 3f;
    private const int NUM_OF_CHOMPS         = 4;

    private CandyFlossData      mData;
    /// <summary>
    /// Cached waits reused on every chomp instead of allocating each time.
    /// </summary>
    private WaitForSeconds      mChompAnimationDelay = new WaitForSeconds(0.3f);
    private WaitForSeconds      mAnimTimingWait      = new WaitForSeconds(0.6f);
    private HitData             mHitData;
    private HealEffectData      mHealData;
    /// <summary>
    /// Each enemy hit during the power, recorded once; every chomp damages all of them.
    /// </summary>
    private List<CharacterController> mAffectedEnemyList;
    /// <summary>
    /// Floss not yet collected; each entry is removed when it reaches the caster.
    /// </summary>
    private List<CandyFlossProjectile> mFlossFXList;
    private PlayingFX           mCandyConeFX;
    private CandyFlossCone      mCone;
    /// <summary>
    /// Number of distinct enemies hit; it scales the damage and sets the cone's growth step.
    /// </summary>
    private int                 mNumOfHits;
    private AudioObject         mLoopSFX = null;

    public override void Cast()
    {
        mData = this.mPowerData.SpecificData as CandyFlossData;
        mCaster.CastPower(this.mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        mNumOfHits        = 0;
        mAffectedEnemyList = new List<CharacterController>();
        mFlossFXList      = new List<CandyFlossProjectile>();
        // Every hit the caster lands goes through OnHitEnemy until ManagePowerDone unsubscribes.
        mCaster.OnHitEnemy += OnHitEnemy;

        GameAudioManager.Instance.Play3DSound(APP_SFX, mCaster.Position);
        SpawnCone();

        // Started by name so ManagePowerDone can stop it with the same string.
        StartCoroutine("WaitCollectCandyAndHit");
    }

    private void SpawnCone()
    {
        // The cone lasts the eating delay plus the chomp phase plus the fade time.
        mCandyConeFX = PlayPowerFX(mData.m_CandyConeFX, mCaster.Position, Vector3.zero, 
                                   mData.m_DelayToEat + PHASE_TWO_DURATION + mData.m_WaitingTimeFadeParticules, 
                                   mData.m_DelayToEat);
        mCandyConeFX.GetComponent<SimpleFollow>().m_Target = mCaster.transform;
        mCone = mCandyConeFX.GetComponentInChildren<CandyFlossCone>();
        // For example, a m_StartFlossPercent of 0.2 starts the candy at scale (0.2, 0.2, 0.2).
        mCone.m_CandyScaler.transform.localScale = Vector3.one * mData.m_StartFlossPercent;

        mLoopSFX = GameAudioManager.Instance.Play3DSoundWithParent(LOOP_SFX, mCaster.transform);
        if (mLoopSFX)
        {
            mLoopSFX.SetPlayingCompleteCallback(
                (IAudioObject aAudioObject) =>
                {
                    mLoopSFX = null;
                }
            );
        }
    }

    private void SpawnHealBall()
    {
        // Spawnhealball
        PlayingFX lHealBall   = PlayPowerFX(mData.m_HealBallFX, mCaster.Position, Vector3.zero, 3f);
        lHealBall.SetParent(mCaster.transform);
    }

    private IEnumerator WaitCollectCandyAndHit()
    { 
        yield return new WaitForSeconds(mData.m_DelayToEat);
        bool lHasEnemiesToHit = false;
        // Both lists must be non-empty: if nobody was hit, or every floss already returned because
        // its enemy died, the chomps still animate but deal no damage or heal.
        if (mFlossFXList.Count > 0 && mAffectedEnemyList.Count > 0)
        {
            lHasEnemiesToHit = true;
            CollectCandy();
            // Damage and heal data are built here because they depend on how many enemies were hit
            // by the end of the first phase.
            InitDataWithNumOfEnemies(mNumOfHits);
            SpawnHealBall();
        }

        mCone.m_Animator.SetTrigger(EAT_TRIGGER);
        yield return mAnimTimingWait;
        int lChompPass = 0;
        // The chomp phase takes 0.6 + 4 × 0.3 + 0.6 = 3.0 s, the same as the PHASE_TWO_DURATION
        // used for the cone's lifetime.
        while (lChompPass < NUM_OF_CHOMPS)
        {
            ++lChompPass;

            if (lHasEnemiesToHit)
            {
                DoHealAndDamage();
            }
            yield return mChompAnimationDelay;
        }

        yield return mAnimTimingWait;
        mCone.m_Animator.ResetTrigger(EAT_TRIGGER);

        // Ends the power once the eating animation has played out.
        PowerActivationManager.Instance.ForcePowerDone(mPowerData.PowerID);
    }

    private void DoHealAndDamage()
    {
        for (int lEnemyCounter = 0; lEnemyCounter < mAffectedEnemyList.Count; ++lEnemyCounter)
        {
            mAffectedEnemyList[lEnemyCounter].ReceiveHit(mHitData);
        }

        mCaster.Heal(mHealData);
    }

    private void CollectCandy()
    {
        if (mFlossFXList != null)
        {
            for (int lFlossCounter = 0; lFlossCounter < mFlossFXList.Count; ++lFlossCounter)
            {
                CandyFlossProjectile lFlossScript = mFlossFXList[lFlossCounter].GetComponent<CandyFlossProjectile>();
                if (lFlossScript)
                {
                    // StartMoveToKnight ignores floss that is already travelling, so floss sent
                    // home by a death is not restarted.
                    lFlossScript.StartMoveToKnight();
                }
            }
        }
    }

    private void OnCollectedToGrowCone(CandyFlossProjectile aReturnedFloss)
    {
        aReturnedFloss.OnCollected -= OnCollectedToGrowCone;
        // Each returned floss adds 1/mNumOfHits to every axis: with 4 hits and a start of 0.2, the
        // scale reaches 1.2 once all four are collected.
        mCone.m_CandyScaler.transform.localScale += Vector3.one / mNumOfHits;
        mFlossFXList.Remove(aReturnedFloss);
    }

    private void OnHitEnemy(GameObject aHitObject, HitData aHitData)
    {
        // Only objects on the enemy layer are tracked; the hit sound still plays for every hit on
        // one.
        if (aHitObject.layer == LayerConstants.ENEMY)
        {

            CharacterController lEnemy = aHitObject.GetComponent<CharacterController>();
            GameAudioManager.Instance.Play3DSound(HIT_SFX, lEnemy.Position, 0f);

            // Repeat hits on a recorded enemy are ignored. The handler stays subscribed during the
            // chomps, so an enemy first hit then is added too and takes the remaining chomps.
            if (!mAffectedEnemyList.Contains(lEnemy))
            {
                // Spawn fx attached
                ++mNumOfHits;
                PlayingFX lFlossFX = PlayPowerFX(mData.m_EnemyCotonFX, lEnemy.Position, Vector3.zero, GetDuration());
                CandyFlossProjectile lCandyFlossScript = lFlossFX.GetComponent<CandyFlossProjectile>();
                lCandyFlossScript.Init(mCaster, lEnemy, mData.m_ProjectileMoveSpeed);

                // A death sends this enemy's floss back to the caster early.
                lEnemy.DeathReached += OnEnemyDeath;
                lCandyFlossScript.OnCollected += OnCollectedToGrowCone;

                mFlossFXList.Add(lCandyFlossScript);
                mAffectedEnemyList.Add(lEnemy);
            }
        }
    }

    /// <summary>
    /// Finds the floss still tied to this enemy; a floss already travelling has had m_Enemy cleared
    /// and no longer matches.
    /// </summary>
    private void OnEnemyDeath(CharacterController aDenemy)
    {
        aDenemy.DeathReached -= OnEnemyDeath;

        if (mFlossFXList != null)
        {
            CandyFlossProjectile lProjectileToAct = null;
            for (int lProjectileCounter = 0; lProjectileCounter < mFlossFXList.Count; ++lProjectileCounter)
            {
                if (aDenemy == mFlossFXList[lProjectileCounter].m_Enemy)
                {
                    lProjectileToAct = mFlossFXList[lProjectileCounter];
                    break;
                }
            }

            if (lProjectileToAct)
            {
                lProjectileToAct.StartMoveToKnight();
            }
        }
    }

    private void InitDataWithNumOfEnemies(int aNumEnemies)
    {
        // The totals scale with the enemy count and are split over the four chomps, with integer
        // division on the flat part: base 30 with 3 enemies gives 90 / 4 = 22 per chomp.
        mHitData              = new HitData(mData.m_FlatDamageBase * aNumEnemies / NUM_OF_CHOMPS, 
                                            mCaster, 
                                            mPowerData.m_PowerElement)
                                {
                                   AttackPowerPercent   = mData.m_APPPercentBase * aNumEnemies / NUM_OF_CHOMPS,
                                   HitFX                = mData.m_ImpactFX,
                                   FxPoolName           = "Power",
                                   PowerColor           = mPowerData.PowerColor,
                                };

        // The heal per chomp is the hit's Damage times the heal percent, truncated: Damage 22 at
        // 0.5 heals 11.
        mHealData             = new HealEffectData( (int)( mHitData.Damage * mData.m_HealPercentFromDamage ) )
                                {
                                   m_Caster            = mCaster,
                                   m_StatusClass       = typeof(HealEffect),
                                
                                   m_PowerColor        = mPowerData.PowerColor,
                                   m_PowerElement      = mPowerData.m_PowerElement,
                                    
                                   m_SFX               = HEAL_SFX,
                                   m_WantSFX           = true,
                                };
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {

        StopCoroutine("WaitCollectCandyAndHit");

       

        // The lists are null before UnleashPower and after an earlier cleanup, hence the guards
        // throughout.
        if (mCaster != null)
        {
            mCaster.OnHitEnemy -= OnHitEnemy;
        }

        if (mCone)
        {
            mCone.m_Animator.ResetTrigger(EAT_TRIGGER);
        }
        
        if (mLoopSFX)
        {
            mLoopSFX.Stop(a_IsPowerCanceled ? 0.0f : 1.0f);
        }

        if (mAffectedEnemyList != null)
        {
            for (int lEnemyCounter = 0; lEnemyCounter < mAffectedEnemyList.Count; ++lEnemyCounter)
            {
                if (mAffectedEnemyList[lEnemyCounter] != null)
                {
                    mAffectedEnemyList[lEnemyCounter].DeathReached -= OnEnemyDeath;
                }
            }
            mAffectedEnemyList.Clear();
            mAffectedEnemyList = null;
        }

        if (mFlossFXList != null)
        {
            for (int lProjectileCounter = 0; lProjectileCounter < mFlossFXList.Count; ++lProjectileCounter)
            {
                if(mFlossFXList[lProjectileCounter] != null)
                {
                    CandyFlossProjectile lProjectile = mFlossFXList[lProjectileCounter].GetComponent<CandyFlossProjectile>();
                    if (lProjectile)
                    {
                        // Unsubscribing before Kill keeps floss still in flight from growing the
                        // cone after the power ends.
                        lProjectile.OnCollected -= OnCollectedToGrowCone;
                        lProjectile.Kill();
                    }
                }
            }
            mFlossFXList.Clear();
            mFlossFXList = null;
        }
    }
}
