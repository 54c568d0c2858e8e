/*
 * Runs a dash attack that slows every targetable enemy and then has the caster strike at enemies
 * or at random nearby spots one after another. UnleashPower builds the timing waits, filler
 * points, total duration, slow data and hit data, then starts StartHittingSequence.
 * StartHittingSequence places each strike's destination in the shared mCurrentTarget and starts
 * one MakeCobraStrike per strike. The strikes themselves only play effects. Damage is applied in
 * ManagePowerDone, which also returns the caster to mInitialPosition and gives back input, physics
 * and camera follow.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using System;


/// <summary>
/// The base Power supplies mCaster, mPowerData, PlayPowerFX and the ManagePowerDone hook.
/// </summary>
public class CobraBackstabPower : Power
{
    /// <summary>
    /// Seconds added to every gap between strikes, and the time counted per minimum attack in the
    /// duration.
    /// </summary>
    private const float MIN_WAIT = 0.25f;
    /// <summary>
    /// Radius of the circle where filler strike points are placed around the caster.
    /// </summary>
    private const float MIN_DIST = 5.0f;
    /// <summary>
    /// A dash counts as arrived once the caster is within this distance of its destination.
    /// </summary>
    private const float MIN_DISTANCE_TO_TARGET = 0.5f;


    private const string ATTACK_TRIGGER = "InstantChargingAttack";

    private const string DASH_SFX = "Dash_SFX";
    private const string APP_SFX = "Appear_SFX";
    private const string SLOW_SFX = "CobraBackstab_SlowDown_SFX";
    private const string BACK_TO_NORM_SFX = "CobraBackstab_SpeedUp_SFX";

    HitData                             mHitData;
    CobraBackstabData                   mData;
    /// <summary>
    /// Written by StartHittingSequence and read by MakeCobraStrike on every frame, so the strike
    /// that is running always heads for the latest value.
    /// </summary>
    Vector3                             mCurrentTarget;
    ChangeGlobalSpeedEffectData         mSlowedData;
    List< CharacterController >         mTargetList;
    List< Vector3 >                     mFillerLocations;
    WaitForSeconds                      mDelayBetweenTargets;        
    /// <summary>
    /// Caster position at setup, used as the return point of every dash and restored when the power
    /// ends.
    /// </summary>
    Vector3                             mInitialPosition;
    WaitForSeconds                      mAttackWait;
    CombatCamera                        mCam;   

    float IMPACT_FX_DURATION;

    /// <summary>
    /// Only reads the typed data. The attack begins when CastPower calls UnleashPower back.
    /// </summary>
    public override void Cast()
    {
        mData = mPowerData.SpecificData as CobraBackstabData;

        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        // Input stays off until ManagePowerDone turns it back on.
        mCaster.IsListeningInput = false;

        mTargetList = CombatEnemyUtil.GetTargetableEnemyList();


        // A knight type without a case below keeps a duration of 0. Its strikes then start at
        // once, and the gap between strikes is only the configured delay plus MIN_WAIT.
        float attackAnimDur = 0;

        switch (mCaster.GetKnightType())
        {
            case EKnightType.Axl:
                {
                    attackAnimDur = mData.m_AxlAttAnimDur;
                }
                break;
            case EKnightType.Clay:
                {
                    attackAnimDur = mData.m_ClayAttAnimDur;
                }
                break;
            case EKnightType.Aaron:
                {
                    attackAnimDur = mData.m_AaronAttAnimDur;
                }
                break;
            case EKnightType.Lance:
                {
                    attackAnimDur = mData.m_LanceAttAnimDur;
                }
                break;
            case EKnightType.Macy:
                {
                    attackAnimDur = mData.m_MacyAttAnimDur;
                }
                break;
        }

        mAttackWait = new WaitForSeconds( attackAnimDur);
        // Gap between strikes, equal to the configured delay plus MIN_WAIT plus the attack
        // animation. For example, 0.5 + 0.25 + 0.4 gives 1.15 s.
        mDelayBetweenTargets = new WaitForSeconds( mData.m_DelayBetweenTargets + MIN_WAIT + attackAnimDur);

        mFillerLocations = new List< Vector3 >();

        // The loop uses <=, so it makes m_MinNumOfAttacks + 1 points. For example, 3 attacks give
        // 4 points.
        for( int i=0; i <= mData.m_MinNumOfAttacks; i++ )
        {
            mFillerLocations.Add( CombatEnemyUtil.GetRandomPositionAround( mCaster.transform, MIN_DIST ,MIN_DIST, .7f ) );
        }

        // The duration is MinNumOfAttacks × 0.25, plus one gap for each enemy (or for each filler
        // point when there are no enemies), plus 1. With 3 attacks, 2 enemies and a 1.15 s gap
        // this is 0.75 + 2.3 + 1 = 4.05 s. With no enemies it is 0.75 + 4 × 1.15 + 1 = 6.35 s.
        if( mTargetList.Count > 0 )
        {
            mData.Duration = (mData.m_MinNumOfAttacks * MIN_WAIT) + (mTargetList.Count * ( mData.m_DelayBetweenTargets + MIN_WAIT + attackAnimDur ) ) + 1.0f;
        }
        else
        {
            mData.Duration = (mData.m_MinNumOfAttacks * MIN_WAIT) + (mFillerLocations.Count * ( mData.m_DelayBetweenTargets + MIN_WAIT + attackAnimDur ) ) + 1.0f;
        }

        // The slow lasts the whole power. The multiplier is the negated slow amount.
        mSlowedData = new ChangeGlobalSpeedEffectData()
        {
            m_Caster            = mCaster,
            m_Duration          = mData.Duration,
            m_Color             = Color.white,
            m_StatusClass       = typeof(ChangeGlobalSpeedEffect),
            m_PowerColor        = mPowerData.PowerColor,
            m_PowerElement      = mPowerData.m_PowerElement,
            m_SpeedMultiplier   = -mData.m_SlownDownAmount,
        };

        mHitData = new HitData( mData.m_FlatDamage, mCaster, mPowerData.m_PowerElement )
        {
            AttackPowerPercent = mData.m_APPercent,
            PowerColor = mPowerData.PowerColor,
        };
        
        mCam = MonoSingleton<CombatManager>.Instance.GetCombatCamera;

        if( mCam )
        {
            // Free camera follow stops so that the dashes do not drag the view. ManagePowerDone
            // turns it back on.
            mCam.IsFollowingTarget = false;
        }

        StartCoroutine( "StartHittingSequence" );        
    }

    IEnumerator StartHittingSequence()
    {     
        DoKnightSetup();
        SlowAllTargets();

        // One full gap passes before the first strike.
        yield return mDelayBetweenTargets;

        int current = 0;

        // Exactly m_MinNumOfAttacks strikes are made, whatever the number of enemies. With more
        // enemies than that, only the first ones in the list are aimed at.
        while( current < mData.m_MinNumOfAttacks )
        {
            // With no enemies, filler point number current is used.
            if( mTargetList.Count <= 0)
            {
                mCurrentTarget = mFillerLocations[current];
            }
            else if( mTargetList.Count < mData.m_MinNumOfAttacks && current >= mTargetList.Count )
            {
                mCurrentTarget = mTargetList[ UnityEngine.Random.Range(0,mTargetList.Count ) ].Position;
            }
            else
            {
                mCurrentTarget = mTargetList[current].Position;
            }

            current += 1;

            // The strike coroutine is started by name, so the StopAllCoroutines in ManagePowerDone
            // ends it along with this loop.
            StartCoroutine( "MakeCobraStrike" );
            
            yield return mDelayBetweenTargets;
        }
    }

    void SlowAllTargets()
    {
        MonoSingleton<GameAudioManager>.Instance.Play2DSound( SLOW_SFX );

        // An enemy is marked immune to normal attacks only when the speed effect was really added
        // to it. RemoveSlowAndHit clears the flag later.
        for( int i=0; i < mTargetList.Count; i++ )
        {
            var speedEffect = mTargetList[i].AddStatusEffect<ChangeGlobalSpeedEffect>( mPowerData.PowerColor );
            if( speedEffect )
            {
                mTargetList[i].IsImmuneToNormalAttack = true;
                speedEffect.Init( mSlowedData );
            }
        }
    }

    void DoKnightSetup()
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSound( APP_SFX, mCaster.Position );

        mInitialPosition = mCaster.Position;

        // Both effects follow the caster and last the power duration plus the particle fade time.
        var fx = this.PlayPowerFX( mData.m_CobraFX, mCaster.Position, Vector3.zero, mData.Duration + (mData.m_WaitingTimeFadeParticules), mData.Duration );
        fx.SetParent( mCaster.transform );

        var fx2 = this.PlayPowerFX( mData.m_CastingFX, mCaster.Position, Vector3.zero, mData.Duration + (mData.m_WaitingTimeFadeParticules), mData.Duration );
        fx2.SetParent( mCaster.transform );
        fx2.SetFxColor( mData.m_FXColours );

        // Physics is turned off for the dashes and turned back on in ManagePowerDone.
        mCaster.DisablePhysics( true, true, false );
    }

    IEnumerator MakeCobraStrike()
    {        
        float distanceToTarget = Vector3.Distance( mCaster.Position, mCurrentTarget );


        MonoSingleton<GameAudioManager>.Instance.Play3DSound( DASH_SFX, mCaster.Position );

        mCaster.transform.LookAt( mCurrentTarget );

        // The caster faces the target for one attack animation before moving.
        yield return mAttackWait;

        while( distanceToTarget > MIN_DISTANCE_TO_TARGET)
        {
            // The step is proportional to the distance left, so the dash slows as it nears the
            // target. For example, 10 units left with a speed of 5 and a deltaTime of 0.02 moves 1
            // unit. MoveTowards never overshoots.
            mCaster.transform.position = Vector3.MoveTowards( mCaster.Position, mCurrentTarget
                                                              , distanceToTarget * mData.m_KnightMoveSpeed * Time.deltaTime );

            distanceToTarget = Vector3.Distance( mCaster.Position, mCurrentTarget );

            yield return null;
        }
        
        // Plays only the impact visual. No hit data is applied here.
        this.PlayPowerFX( mData.m_ImpactFX, mCurrentTarget, Vector3.zero, IMPACT_FX_DURATION)
            .SetFxColor( mData.m_FXColours );

        distanceToTarget = Vector3.Distance( mCaster.Position, mInitialPosition );


        // Eases back to the start point in the same proportional way.
        while( distanceToTarget > MIN_DISTANCE_TO_TARGET)
        {
            mCaster.transform.position = Vector3.MoveTowards( mCaster.Position, mInitialPosition
                                                              , distanceToTarget * mData.m_KnightMoveSpeed * Time.deltaTime );

            distanceToTarget = Vector3.Distance( mCaster.Position, mInitialPosition );

            yield return null;
        }
    }

    /// <summary>
    /// Used at power end: for every stored target it clears the immunity, applies mHitData, plays
    /// the impact effect and ends any remaining slow.
    /// </summary>
    private void RemoveSlowAndHit( List< CharacterController > aList )
    {
        for( int i=0; i < aList.Count; i++ )
        {
            aList[i].IsImmuneToNormalAttack = false;
            aList[i].ReceiveHit( mHitData );
            this.PlayPowerFX( mData.m_ImpactFX, aList[i].Position, Vector3.zero, IMPACT_FX_DURATION)
                .SetFxColor( mData.m_FXColours );
            
            ChangeGlobalSpeedEffect slowEffect = aList[i].GetComponent<ChangeGlobalSpeedEffect>();
            if( slowEffect)
            {
                slowEffect.EndEffect();
            }
        }
    }

    void RebootCam()
    {
        MissionData lMission = MonoSingleton<CombatManager>.Instance.MissionData;
        MonoSingleton<CombatManager>.Instance.SetCameraPosFromData(MechUtil.IsMechMission(lMission) || MechUtil.IsArenaMechMission(lMission));
        CamFollowTarget lCameraCombatZone = MonoSingleton<CombatManager>.Instance.m_CameraCombatZone;
        lCameraCombatZone.m_Ori.m_Target = mCaster.VisualReference.m_CamTarget;
        lCameraCombatZone.m_Pos.m_Target = mCaster.VisualReference.m_CamTarget;
    }

    /// <summary>
    /// Runs on both cancel and normal end. Coroutines are stopped first so that no dash moves the
    /// caster after it is placed back.
    /// </summary>
    protected override void ManagePowerDone( bool a_IsPowerCanceled )
    {
        base.StopAllCoroutines();


        MonoSingleton<GameAudioManager>.Instance.Play2DSound( BACK_TO_NORM_SFX );

        if( mCaster )
        {
            mCaster.transform.position = mInitialPosition;
        }

        if( mCam )
        {
            mCam.IsFollowingTarget = true;
            mCam = null;
        }

        if( mCaster )
        {
            mCaster.IsListeningInput = true;
            mCaster.EnablePhysics();
        }

        if( mFillerLocations != null )
        {
            mFillerLocations.Clear();
            mFillerLocations = null;
        }

        if( mTargetList != null )
        {
            // Every enemy from the start of the power is hit here, once, at the end.
            RemoveSlowAndHit( mTargetList );
            mTargetList.Clear();
            mTargetList = null;
        }
    }
}
