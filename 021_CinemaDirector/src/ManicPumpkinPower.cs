using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using BelmeZa;
using System;

/// <summary>
/// Pumpkin power: it scares nearby enemies in repeated cycles, then cracks and bursts into healing
/// pickups once too little power time remains.
/// </summary>
public class ManicPumpkinPower : Power
{
    private const string CROWD_CONTROL_FEAR_ID = "ManicPumpkinFeared";

    private PlayingFX m_ActivateFx;
    private ManicPumpkinData m_TypedPowerData;
    private ManicPumpkinObject m_ManicPumpkinObject;
    private Coroutine m_Cooldown;
    //List for the healer object
    private List< GameObject > m_HealerList;
    //behaviour executed when enemies are feared
    private FleeParams m_FleeParams;
    //List of enemieds feared this Cast
    private List< CharacterController > m_FearedEnemyList;
    
    /// <summary>
    /// call PowerManager.CastPower( this, a callback for normal behaviour )
    /// </summary>
    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as ManicPumpkinData;
        mCaster.CastPower( m_TypedPowerData.GenericData.PowerID, UnleashPower, null );
    }

    /// <summary>
    /// this is the callback method for the cast( normal behaviour )
    /// </summary>
    public override void UnleashPower()
    {
        base.UnleashPower();

        // Lists are rebuilt per cast; ManagePowerDone nulls them at the end.
        m_HealerList = new List< GameObject >();
        m_FearedEnemyList = new List< CharacterController >();
        
        CreateActivateFx( mCaster.Position );
    }

    /// <summary>
    /// Plays the activation FX and sets up the fear parameters.
    /// </summary>
    private void CreateActivateFx( Vector3 a_Position ) 
    {
        MonoSingleton<GameAudioManager>.Instance.Play2DSound( m_TypedPowerData.m_ActivateSfx );

        PlayPowerFX( m_TypedPowerData.m_ImpactFx, a_Position, Vector3.zero, m_TypedPowerData.m_ImpactFxDuration, -1, false );
        PlayPowerFX( m_TypedPowerData.m_BurstFx, a_Position, Vector3.zero, m_TypedPowerData.m_BurstFxDuration, -1, false );

        //FX Object
        m_ActivateFx = PlayPowerFX( m_TypedPowerData.m_ActivateFx, a_Position, Vector3.zero, m_TypedPowerData.Duration, -1, false );

        m_ManicPumpkinObject = m_ActivateFx.GetComponent< ManicPumpkinObject >();
        m_ManicPumpkinObject.Init( m_TypedPowerData.m_ActivateFxCrackDuration );

        // Fleeing enemies run from the pumpkin object rather than from the caster.
        m_FleeParams = new FleeParams() 
        {
            m_Duration = m_TypedPowerData.m_FearDuration,
            m_Icon = EFX.FEAR_ICON,
            m_PoolName = "Power",
            m_CasterGO = m_ActivateFx.gameObject,
            m_FleeRange = m_TypedPowerData.m_FearFleeDistance
        };

        Fear();
    }

    /// <summary>
    /// Starts the fear effect
    /// </summary>
    private void Fear()
    {
        MonoSingleton<GameAudioManager>.Instance.Play2DSound( m_TypedPowerData.m_ActivateSfx );
        m_ManicPumpkinObject.Fear();

        // Ring FX
        PlayPowerFX( m_TypedPowerData.m_FearRingFx, m_ManicPumpkinObject.transform.position, Vector3.zero, 
            m_TypedPowerData.m_FearRingFxDuration, -1, false );

        if( m_Cooldown != null )
        {
            StopCoroutine( m_Cooldown );
        }
        // Each Fear restarts the cooldown cycle, so Cooldown and Fear alternate until Shake ends
        // the loop.
        m_Cooldown = StartCoroutine( "Cooldown" );
    }

    /// <summary>
    /// Fears the enemies in range.
    /// </summary>
    private void FearEnemies()
    {
        List< CharacterController > lEnemyList = CombatEnemyUtil.GetCharactersInRange( 
            m_ManicPumpkinObject.transform.position, m_TypedPowerData.m_FearRange, (int)LayerMaskConstants.ENEMY, null );

        int lLength = lEnemyList.Count;
        for( int i = 0; i < lLength; i += 1 )
        {
            bool lApplyCrowdControl = lEnemyList[ i ].GetCrowdControlled( new CrowdControlledInfo
                (
                    CROWD_CONTROL_FEAR_ID,
                    typeof( FleeBehaviour ),
                    ECrowdControlPriority.FEARED,
                    m_TypedPowerData.GenericData.PowerColor,
                    new object[]{ m_FleeParams }
                ) );
            // Only enemies that actually accepted the fear are tracked, so release only touches
            // those.
            if( lApplyCrowdControl == true )
            {
                m_FearedEnemyList.Add( lEnemyList[ i ] );
            }
        }
    }

    /// <summary>
    /// Starts the shake effect. Crack FX on face  and shake animation ( not scary )
    /// </summary>
    private void Shake()
    {
        MonoSingleton<GameAudioManager>.Instance.Play2DSound( m_TypedPowerData.m_CrackSfx );
        // Subscribed here and removed in OnFadeOutCompleted or on cancel, so the burst runs once
        // per crack.
        m_ManicPumpkinObject.OnFadeOutCompleted += OnFadeOutCompleted;
        m_ManicPumpkinObject.Shake();
        // crack Fx
        m_ManicPumpkinObject.PlayCrack();
        //Shake Fx
        PlayPowerFX ( m_TypedPowerData.m_ShakeFx, m_ManicPumpkinObject.transform.position, Vector3.zero, 
            m_TypedPowerData.m_ShakeFxDuration, -1, false );
    }

    /// <summary>
    /// Called when the crack animation is ended. Launch the object which will heal party members.
    /// </summary>
    private void OnFadeOutCompleted()
    {
        MonoSingleton<GameAudioManager>.Instance.Play2DSound( m_TypedPowerData.m_ExplodeSfx );
        m_ManicPumpkinObject.OnFadeOutCompleted -= OnFadeOutCompleted;

        //Explosion
        Vector3 lPos = m_ManicPumpkinObject.transform.position;
        // Both the explosion and the pickups spawn at the raised position.
        lPos.y += m_TypedPowerData.m_ExplosionFxYOffset;
        PlayPowerFX( m_TypedPowerData.m_ExplosionFx, lPos, Vector3.zero, m_TypedPowerData.m_ExplosionFxDuration, -1, false );

        for( int i = 0; i < m_TypedPowerData.m_HealingCount; i += 1 )
        {
            CreateHealerObj( lPos );
        }

        if( m_ActivateFx != null )
        {
            // The pumpkin FX is pooled right after the burst; the pickups outlive it.
            m_ActivateFx.AddToPool();
            m_ActivateFx = null;
        }
    }


    /// <summary>
    /// Spawns a healer object at specified position. 
    /// </summary>
    private void CreateHealerObj( Vector3 a_Pos )
    {
        // Place a projectile & healing pool
        PlayingFX lFx = PlayPowerFX( m_TypedPowerData.m_ProjectileFx, a_Pos, Vector3.zero, 
            m_TypedPowerData.m_ProjectileFxDuration, -1, false );
        m_HealerList.Add( lFx.gameObject );

        // Setup physic simulation
        ManicPumpkinHealer lHealer = lFx.GetComponent<ManicPumpkinHealer>();
        // Random X and Z act as sideways impulse, with a fixed upward force, so the pickups
        // scatter around the burst point.
        float lXAngle = UnityEngine.Random.Range( m_TypedPowerData.m_ProjectileFxMinXAngle, 
            m_TypedPowerData.m_ProjectileFxMaxXAngle );
        float lZAngle = UnityEngine.Random.Range( m_TypedPowerData.m_ProjectileFxMinZAngle, 
            m_TypedPowerData.m_ProjectileFxMaxZAngle );
        lHealer.Init( m_TypedPowerData.m_IdleFx, lFx, m_TypedPowerData.m_ProjectileFxTimeActivation, 
                      m_TypedPowerData.m_ProjectileFxDuration, "Power", 
                      new Vector3( lXAngle, m_TypedPowerData.m_ProjectileFxYForce, lZAngle ) );

        lHealer.m_LootDistance = m_TypedPowerData.m_ProjectileFxLootDistance;
        lHealer.OnLootableCatched += OnLootableCatched;
    }

    /// <summary>
    /// remove the projectile from list and apply the healing effect.
    /// </summary>
    /// <param name="a_Healer"> Healer.</param>
    private void OnLootableCatched( ManicPumpkinHealer a_Healer )
    {
        // Unsubscribe first, since the pickup is pooled and reused.
        a_Healer.OnLootableCatched -= OnLootableCatched;
        m_HealerList.Remove( a_Healer.gameObject );
        a_Healer.SelfFx.AddToPool();

        // Each pickup heals the caster by the configured ratio scaled for the power color.
        mCaster.DirectHeal( PowerUtil.GetEffect( m_TypedPowerData.m_HealingRatio, m_TypedPowerData.GenericData.PowerColor ) );
    }

    /// <summary>
    /// Fears enemies at intervals, then fears again or shakes depending on the remaining time.
    /// </summary>
    private IEnumerator Cooldown()
    {
        float lTime = 0f;
        float lFearInterval = 0f;
        float lDeltaTime = 0f;
        
        while( lTime < m_TypedPowerData.m_CooldownDuration )
        {
            lDeltaTime = Time.deltaTime;
            lTime += lDeltaTime;
            lFearInterval += lDeltaTime;
            // Fear hits enemies every m_FearInterval seconds; the counter resets to 0, so any
            // leftover time in a frame is dropped.
            if( lFearInterval >= m_TypedPowerData.m_FearInterval )
            {
                lFearInterval = 0f;
                FearEnemies();
            }
            yield return null;
        }

        // Scare again if enough power time remains for another cooldown cycle and a full burst
        // afterwards; otherwise start the crack and burst.
        if( MonoSingleton<PowerActivationManager>.Instance.RemainingTime >= 
            m_TypedPowerData.m_CooldownDuration + m_TypedPowerData.m_AfterExplosionDuration )
        {
            Fear();
        }
        else
        {
            Shake();
        }
        
    }

    /// <summary>
    /// clear all healer in m_HealerList
    /// </summary>
    private void ClearHealer()
    {
        ManicPumpkinHealer lHealer;
        int lLength = m_HealerList.Count;
        for( int i = 0; i < lLength; i += 1 )
        {
            // Pickups may already be pooled, hence the null check before unsubscribing.
            lHealer = m_HealerList[ i ].gameObject.GetComponent< ManicPumpkinHealer >();
            if( lHealer != null )
            {
                lHealer.OnLootableCatched -= OnLootableCatched;
            }
        }

        m_HealerList.Clear();
        m_HealerList = null;
    }

    /// <summary>
    /// called when the power is done
    /// </summary>
    protected override void ManagePowerDone( bool a_IsPowerCanceled )
    {
        //Stops cooldown
        if( m_Cooldown != null )
        {
            StopCoroutine( m_Cooldown );
            m_Cooldown = null;
        }

        // Unsubscribes the remaining healers
        if( m_HealerList != null )
        {
            ClearHealer();
        }

        // Stops FearStatus
        if( m_FearedEnemyList != null )
        {
            int lLength = m_FearedEnemyList.Count;
            for( int i = 0; i < lLength; i += 1 )
            {
                // Unity null check skips enemies destroyed while feared.
                if( m_FearedEnemyList[ i ] )
                {
                    m_FearedEnemyList[ i ].ReleaseCrowdControl( CROWD_CONTROL_FEAR_ID );
                }
            }
            m_FearedEnemyList.Clear();
            m_FearedEnemyList = null;
        }

        // On a normal end the pumpkin has already burst and pooled itself; only a cancel has to
        // clean it up here.
        if( a_IsPowerCanceled == true )
        {
            if( m_ManicPumpkinObject != null )
            {
                m_ManicPumpkinObject.OnFadeOutCompleted -= OnFadeOutCompleted;
                m_ManicPumpkinObject = null;
            }

            if( m_ActivateFx != null )
            {
                m_ActivateFx.AddToPool();
                m_ActivateFx = null;
            }
        }
    }
}
