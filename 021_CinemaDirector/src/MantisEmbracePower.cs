/*
 * While the power lasts, the caster gets arms parented at the spine, a damage-dealt buff and a
 * charge delay of float.MaxValue; the original delay is kept and restored in ManagePowerDone. Each
 * OnAttack from the caster plays two arm strikes m_AttackDelay apart. For most knights, OnEnemyHit
 * applies each landed hit a second time. For the Aaron type, the hit data is stored instead, and
 * after the second strike it is applied to the target captured when the attack began.
 * ManagePowerDone stops the coroutines, fades the arms, ends the buff and unsubscribes both
 * events.
 */
using System.Collections.Generic;
using System.Collections;
using BelmeZa;
using UnityEngine;

public class MantisEmbracePower : Power
{
    private const string ATT_SFX            = "Mantis_Attack_SFX";
    private const string APP_SFX            = "Mantis_Appear_SFX";
    private const string OUT_TRIG           = "to_out";
    private const string ATT_1              = "Attack_1";
    private const string ATT_2              = "Attack_2";
    private const string ATT_3              = "Attack_3";
    /// <summary>
    /// These strings must match the coroutine method names exactly, because StartCoroutine is
    /// called with them.
    /// </summary>
    private const string ATTACK_ID          = "DoDoubleAttack";
    private const string AARON_ATTACK_ID    = "DoDoubleAaronAttack";

    private const float FX_DURATION = 2.0f;
    
    /// <summary>
    /// Written into the knight's ChargeDelayTime for as long as the power lasts.
    /// </summary>
    private const float CHARGE_OVERRIDE = float.MaxValue;
    
    private float            m_ChargeDelayKeeper;
    private MantisEmbraceData m_Data;
    private Animator          m_AnimFader;
    private Animator          m_AnimArms;
    private DamageDealtModifierEffectData m_BuffData;
	private WaitForSeconds    m_DoubleAttackDelay;
    private HitData           m_AaronArrowHitData;
    /// <summary>
    /// Counts OnAttack calls since the last double attack finished, and each coroutine sets it back
    /// to 0. Only the Aaron path reads it: a new attack starts only when the count is 1, so attacks
    /// made during a pending Aaron double attack are ignored.
    /// </summary>
    private int               m_AttackLimiter;
    
    private PlayingFX         m_ArmsFX;

    public override void Cast()
    {
        m_Data = mPowerData.SpecificData as MantisEmbraceData;
        mCaster.CastPower( mPowerData.PowerID, UnleashPower, null );
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        
        PlayPowerFX
        (
            m_Data.m_CastingFX, 
            mCaster.GetSpineBone().position,
            Vector3.zero,
            2.0f,
            -1,
            false
        );
        
        // Must be read before the override is written; ManagePowerDone writes this value back.
        m_ChargeDelayKeeper = mCaster.GetKnightData().ChargeDelayTime;
        
        mCaster.GetKnightData().ChargeDelayTime = CHARGE_OVERRIDE;
        
        m_AttackLimiter     = 0;
        
        BuffKnight( true );

        MonoSingleton<GameAudioManager>.Instance.Play3DSound( APP_SFX, mCaster.Position, 0f, 500f );

        SwapWeapon( true );

        // One cached WaitForSeconds is reused for every delay in both coroutines.
        m_DoubleAttackDelay = new WaitForSeconds( m_Data.m_AttackDelay );
        
        mCaster.OnHitEnemy  += OnEnemyHit;
        mCaster.OnAttack    += OnAttack;
    }

    private void OnAttack()
    {
        ++m_AttackLimiter;

        if( mCaster.GetKnightType() == EKnightType.Aaron )
        {
            if( m_AttackLimiter == 1 )
            {
                StartCoroutine( AARON_ATTACK_ID );
            }
        }
        
        else
        {
            // Every non-Aaron attack starts its own coroutine, so attacks in quick succession can
            // overlap.
            StartCoroutine( ATTACK_ID );    
        }
        
    }

#region Double Attack

    private IEnumerator DoDoubleAttack()
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSound( ATT_SFX, mCaster.Position, 0f, 500f );
        
        // A BIG combo attack uses Attack_3 for both strikes; otherwise the pair is Attack_1 then
        // Attack_2. The combo type is read again after the delay.
        if( mCaster.GetComboAttackType() == KNIGHT_ATTACK_TYPE.BIG )
        {
            m_AnimArms.SetTrigger( ATT_3 );
        }
        
        else 
        {
            m_AnimArms.SetTrigger( ATT_1 );
        }

        yield return m_DoubleAttackDelay;
        
        MonoSingleton<GameAudioManager>.Instance.Play3DSound( ATT_SFX, mCaster.Position, 0f, 500f );

        if( mCaster.GetComboAttackType() == KNIGHT_ATTACK_TYPE.BIG )
        {
            m_AnimArms.SetTrigger( ATT_3 );
        }
        
        else 
        {
            m_AnimArms.SetTrigger( ATT_2 );
        }
        m_AttackLimiter = 0;
    }
    
    private IEnumerator DoDoubleAaronAttack()
    {
        // The target is captured now, so the stored hit lands on it even if the caster has changed
        // target by the time the hit data arrives.
        HitableObject hitObj = mCaster.GetTarget;
        MonoSingleton<GameAudioManager>.Instance.Play3DSound( ATT_SFX, mCaster.Position, 0f, 500f );
        
        if( mCaster.GetComboAttackType() == KNIGHT_ATTACK_TYPE.BIG )
        {
            m_AnimArms.SetTrigger( ATT_3 );
        }
        
        else 
        {
            m_AnimArms.SetTrigger( ATT_1 );
        }

        bool hitDataAcquired = false;

        // Polls every m_AttackDelay seconds. The check runs before the wait, so the second strike
        // comes at least one delay after the first even if the data is already set. If no hit ever
        // arrives, the loop runs until ManagePowerDone stops it and m_AttackLimiter never returns
        // to 0, so no further Aaron double attack starts.
        while( !hitDataAcquired )
        {
            hitDataAcquired = m_AaronArrowHitData != null;
            yield return m_DoubleAttackDelay;
        }

        MonoSingleton<GameAudioManager>.Instance.Play3DSound( ATT_SFX, mCaster.Position, 0f, 500f );

        if( mCaster.GetComboAttackType() == KNIGHT_ATTACK_TYPE.BIG )
        {
            m_AnimArms.SetTrigger( ATT_3 );
        }
        
        else 
        {
            m_AnimArms.SetTrigger( ATT_2 );
        }

        // Unity's bool check on the object skips the hit if the target has been destroyed.
        if( hitObj )
        {
            hitObj.ReceiveHit( m_AaronArrowHitData );
        }
        
        m_AaronArrowHitData = null;
        m_AttackLimiter = 0;
    }
    
    #endregion

    private void BuffKnight( bool IsActivatingPower )
    {
        DamageDealtModifier lComponent;
        
        // With true, builds the buff data (multiplier m_DamageBoost, lasting GetDuration) and adds
        // a DamageDealtModifier; with false, ends whichever DamageDealtModifier is on the caster.
        if( IsActivatingPower )
        {
            m_BuffData = new DamageDealtModifierEffectData();
            //Set the parameters of the buff data here
            m_BuffData.m_Caster = mCaster;
            m_BuffData.DamageMultiplier =  m_Data.m_DamageBoost;
            m_BuffData.m_Duration       = GetDuration();
            m_BuffData.m_PowerColor     = mPowerData.PowerColor;
            m_BuffData.m_PowerElement   = mPowerData.m_PowerElement;
            m_BuffData.m_StatusClass    = typeof( DamageDealtModifier );
            
            lComponent = mCaster.AddStatusEffect< DamageDealtModifier >( mPowerData.PowerColor, true );
            if( lComponent )
            {
                lComponent.Init( m_BuffData );
            }
        }
        
        else
        {
            lComponent = mCaster.GetComponent< DamageDealtModifier >();
            if( lComponent )
            {
                lComponent.EndEffect();
            }
        }
    }

    private void OnEnemyHit( GameObject aHitEnemy, HitData aHitData )
    {
        CharacterController lHitEnemy = aHitEnemy.GetComponent< CharacterController >();
        // For non-Aaron knights the same HitData is passed to ReceiveHit again at once, so each
        // landed hit is received twice.
        if( mCaster.GetKnightType() != EKnightType.Aaron )
        {
            lHitEnemy.ReceiveHit( aHitData );
        }
        
        else
        {
            m_AaronArrowHitData = aHitData;
        }
    }
    
    private void SwapWeapon( bool IsActivatingPower )
    {
        if( IsActivatingPower )
        {            
            // StartCoroutine runs SetupArms up to its first yield, so m_ArmsFX is already assigned
            // when the animators are looked up below.
            StartCoroutine( "SetupArms" );
        }
        
        if( !m_AnimFader || !m_AnimArms )
        {
            Animator[] anims = m_ArmsFX.GetComponentsInChildren< Animator >();
            
            // Relies on the order of the arm FX hierarchy: the first Animator found is the fader
            // and the second drives the arms.
            m_AnimFader = anims[ 0 ];
            m_AnimArms  = anims[ 1 ];
        }
        
        if ( !IsActivatingPower && m_AnimFader != null ) 
        {
            m_AnimFader.SetTrigger( OUT_TRIG );
        }
    }
    
    private IEnumerator SetupArms()
    {
        // The arms spawn far from the scene and are moved onto the spine bone and parented to the
        // caster only after two frames.
        m_ArmsFX = PlayPowerFX 
        (
            m_Data.m_ArmFX, 
            new Vector3( 10000, 10000, 10000 ), 
            mCaster.transform.forward,
            GetDuration() + m_Data.m_WaitingTimeFadeParticules,
            -1,
            false
        );
        
        yield return null;
        yield return null;
        
        m_ArmsFX.transform.position = mCaster.GetSpineBone().position;
        m_ArmsFX.SetParent( mCaster.transform );
    }

    protected override void ManagePowerDone( bool a_IsPowerCanceled )
    {
        // Stopping the coroutines first cancels pending strikes and, if it is still waiting,
        // SetupArms, so the arms are then never moved or parented.
        StopAllCoroutines();
        
        if( mCaster != null )
        {
            mCaster.GetKnightData().ChargeDelayTime = m_ChargeDelayKeeper;
        }

        m_AaronArrowHitData = null;

        SwapWeapon( false );
        BuffKnight( false );
        
        if( mCaster != null )
        {
            mCaster.OnHitEnemy  -= OnEnemyHit;
            mCaster.OnAttack    -= OnAttack;
        }
    }
    
}
