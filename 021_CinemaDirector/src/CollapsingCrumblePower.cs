/*
 * Raises four pillars at the corners of a square near the combat area. Each pillar collapses when
 * an opposing character comes close, or just before the power fades. A collapse starts
 * PillarCollapsing, which for a fixed window uses a TargetHelper to stun characters around the
 * pillar and hit them at a regular interval. Whether the caster is a knight decides the target
 * side, the damage ratio and the stun length. ManagePowerDone stops every coroutine and clears the
 * zones of pillars still in the list.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;


public class CollapsingCrumblePower : Power
{        
    // Runtime
    private float                                           m_DmgRatio;
    private CollapsingCrumbleData                           m_TypedPowerData;
    private Vector3                                         m_SpawnPointCenter;
    private List<PillarStuff>                               m_Pillars;   
    private CharacterController                             m_PowerCaster;
    private HitData                                         m_HitData;
    private CombatCamera                                    m_Cam;

    /// <summary>
    /// Runtime record for one pillar. m_EffectZone stays null until the pillar collapses.
    /// </summary>
    private class PillarStuff
    {
        /// <summary>
        /// The zone's RefreshTargetRule reads this value on every refresh, so a changed value would
        /// move the damage area.
        /// </summary>
        public Vector3          m_Position;             //Warning, must not change
        public PlayingFX        m_FX;
        public bool             m_IsDestroyed;
        public Animator         m_Animator;
        public TargetHelper     m_EffectZone;
    }

    public override void Cast()
    {        
        m_TypedPowerData = mPowerData.SpecificData as CollapsingCrumbleData;

        if( mCaster != null)
        {
            // Knight path. CastPower calls UnleashPower back.
            m_PowerCaster = mCaster;
            m_DmgRatio = 1.0f;

            mCaster.CastPower( m_TypedPowerData.GenericData.PowerID, UnleashPower );
        }
        else
        {
            // Enemy path. The power is activated through PowerActivationManager instead, and
            // damage is scaled down by the boss ratio.
            m_PowerCaster = mEnemyCaster;

            MonoSingleton<PowerActivationManager>.Instance.ActivatePower(EPower.COLLAPSING_CRUMBLE
                                                                         , m_TypedPowerData.Duration
                                                                         , false );

            m_DmgRatio = m_TypedPowerData.m_BossDmgRatio;
        }
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_SpawnPointCenter = GetRandomPositionAroundCenter( 1.0f );

        m_Cam = MonoSingleton<CombatManager>.Instance.GetCombatCamera;

        m_HitData = new HitData( m_TypedPowerData.m_FlatDamage, m_PowerCaster, mPowerData.m_PowerElement )
        {
            PowerColor              = mPowerData.PowerColor,
            AttackPowerPercent      = m_TypedPowerData.m_AttackPower * m_DmgRatio,
        };


        // The four corners are the center offset by ±halfDist on x and on z. With the default 10
        // these are (±5, 0, ±5).
        float halfDist = m_TypedPowerData.m_DistanceBetweenPillars * 0.5f; 
        m_Pillars = new List<PillarStuff>()
        {
            SpawnPillar( m_SpawnPointCenter + Vector3.forward * halfDist + Vector3.left * halfDist),
            SpawnPillar( m_SpawnPointCenter + Vector3.back    * halfDist + Vector3.left * halfDist),
            SpawnPillar( m_SpawnPointCenter + Vector3.forward * halfDist + Vector3.right * halfDist),
            SpawnPillar( m_SpawnPointCenter + Vector3.back    * halfDist + Vector3.right * halfDist)
        };  

        MonoSingleton<GameAudioManager>.Instance.Play2DSound( m_TypedPowerData.m_PillarAppear_SFX );
        MonoSingleton<GameAudioManager>.Instance.Play2DSound( m_TypedPowerData.m_IconAppear_SFX );

        PlayAuraFX( m_TypedPowerData.m_ForbiddenAuraFX, m_TypedPowerData.m_ForbiddenAuraFXColors );

        // Both coroutines set m_IsDestroyed before calling DestroyPillar, so a pillar collapses
        // only once whichever coroutine reaches it first.
        StartCoroutine( "CheckPillarProximity" );
        StartCoroutine( "WaitAndDestroyRemainingPillar" );
    }
        
    private IEnumerator WaitAndDestroyRemainingPillar()
    {        
        // Collapses every pillar just before the fade time. Pillars that already collapsed are
        // skipped here.
        yield return new WaitForSeconds( GetDuration() - m_TypedPowerData.m_WaitingTimeFadeParticules );

        FunctionUtil.uForEach( m_Pillars, aPillar =>
        {
            if( !aPillar.m_IsDestroyed )
            {
                aPillar.m_IsDestroyed = true;
                DestroyPillar( aPillar );
            }
        } );
    }

    /// <summary>
    /// Checks every pillar still standing on each frame. It stops after four collapses triggered by
    /// proximity. Pillars collapsed by the timed coroutine do not count toward the four.
    /// </summary>
    private IEnumerator CheckPillarProximity()
    {
        int pillarDestroyed = 0;

        while( pillarDestroyed < 4 )
        {
            FunctionUtil.uForEach( m_Pillars, aPillar =>
            {
                if( !aPillar.m_IsDestroyed && CheckForValidTargetInRange( aPillar.m_Position, m_TypedPowerData.m_PillarCollapseRadius) )
                {
                    pillarDestroyed++;
                    aPillar.m_IsDestroyed = true;
                    DestroyPillar( aPillar );
                }
            } );

            yield return null;
        }
    }
    
    /// <summary>
    /// A knight caster targets enemies, and any other caster targets knights and allies.
    /// </summary>
    private List<CharacterController> GetValidTargets( Vector3 aOrigin, float aRadius )
    {
        List<CharacterController> lTargets;

        if( m_PowerCaster.IsKnight() )
        {
            lTargets = CombatEnemyUtil.FindEnemiesInRange( aOrigin, aRadius);
        }
        else
        {            
            lTargets = CombatEnemyUtil.FindKnightAndAlliesInRange( aOrigin, aRadius);
        }

        return lTargets;        
    }    

    private bool CheckForValidTargetInRange( Vector3 aOrigin, float aRadius )
    {
        if( m_PowerCaster.IsKnight() )
        {
            return CombatEnemyUtil.CheckForEnemyInRange( aOrigin, aRadius );
        }
        else
        {
            return CombatEnemyUtil.CheckForKnightAndAlliesInRange( aOrigin, aRadius ); 
        }
    }    

    /// <summary>
    /// A knight caster stuns enemies for m_EnemyStunDuration. Otherwise the knights are stunned for
    /// m_KnightStunDuration.
    /// </summary>
    private float GetStunDuration()
    {
        if( m_PowerCaster.IsKnight() )
        {
            return m_TypedPowerData.m_EnemyStunDuration;
        }

        return m_TypedPowerData.m_KnightStunDuration;
    }
    
    private PillarStuff SpawnPillar( Vector3 aPosition )
    {
        PillarStuff pillar = new PillarStuff()
        {
            m_FX = PlayPowerFX( m_TypedPowerData.m_PillarFX, aPosition, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration() ),
            m_Position = aPosition
        };

        // The Animator is taken from the first specific child of the effect's FXReference.
        // DestroyPillar triggers its crash animation.
        pillar.m_Animator = pillar.m_FX.GetComponent< FXReference >().GetSpecificChild( 0 ).GetComponent< Animator >();

        return pillar;
    }   
    
    private void DestroyPillar( PillarStuff aPillar )
    {                
        MonoSingleton<GameAudioManager>.Instance.Play2DSound( m_TypedPowerData.m_PillarCrumble_SFX );
        MonoSingleton<GameAudioManager>.Instance.Play2DSound( m_TypedPowerData.m_Laugh_SFX );

        PlayPowerFX( m_TypedPowerData.m_CollapseFX, aPillar.m_Position, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration() );

        aPillar.m_Animator.SetTrigger( "Tower Crash" );

        // The zone stuns characters that enter it, ends the stun of those that leave, and rebuilds
        // its list from GetValidTargets around the pillar.
        aPillar.m_EffectZone = new TargetHelper()
        {
            OnCharacterAdded = AddStunnedEffect,

            OnCharacterRemoved = aCharacter =>
            {
                StunnedEffect lStunnedEffect = aCharacter.GetComponent< StunnedEffect >();

                if( lStunnedEffect != null )
                {
                    lStunnedEffect.EndEffect();
                }
            },

            RefreshTargetRule = () => GetValidTargets( aPillar.m_Position, m_TypedPowerData.m_CollapseEffectRadius)
        };

        // Started by name with the pillar as its argument, so StopAllCoroutines also ends it.
        StartCoroutine( "PillarCollapsing", aPillar );
    }

    private IEnumerator PillarCollapsing( PillarStuff aPillar )
    {
        if( m_Cam != null)
        {
            m_Cam.AddCameraShake( new CamShake( m_TypedPowerData.m_ShakeDuration.uGetRandom(), m_TypedPowerData.m_ShakeIntensity.uGetRandom(), 1.0f ) );
        }

        // Only the shake happens during this delay. No damage is dealt yet.
        yield return new WaitForSeconds( m_TypedPowerData.m_DelayBeforeDamage );
    
        float elapsedTime       = 0;
        // Starting at 0 makes the first frame tick at once. For example, a 1 s window with a 0.75
        // s tick hits at about 0 s and about 0.75 s, two ticks in all.
        float nextDamageTime    = 0;
        float duration          = m_TypedPowerData.m_CollapseDuration - m_TypedPowerData.m_DelayBeforeDamage;
        
        // Update Damage
        while( elapsedTime < duration ) 
        {            
            elapsedTime += Time.deltaTime;
            
            if( Time.time > nextDamageTime )
            {                    
                // Refreshing calls the added and removed callbacks, so stuns follow characters
                // into and out of the radius.
                aPillar.m_EffectZone.UpdateTargets();

                nextDamageTime = Time.time + m_TypedPowerData.m_DelayBetweenDamageTick;
                
                FunctionUtil.uForEach( aPillar.m_EffectZone.m_Targets, aCharacter =>
                {
                    aCharacter.ReceiveHit( m_HitData );

                    if( m_Cam != null)
                    {
                        m_Cam.AddCameraShake( new CamShake( m_TypedPowerData.m_ShakeDuration.uGetRandom(), m_TypedPowerData.m_ShakeIntensity.uGetRandom(), 1.0f ) );
                    }
                } );
            }
            
            yield return null;
        }
        
        // Once collapsed, the pillar is dropped from the list and its effect fades back into the
        // pool.
        m_Pillars.Remove( aPillar );

        aPillar.m_FX.FadeAndAddToPool( m_TypedPowerData.m_CollapseFadeoutDuration );
    }

    /// <summary>
    /// Returns early if the character already has a StunnedEffect, so standing in two zones does
    /// not stack or restart the stun.
    /// </summary>
    private void AddStunnedEffect( CharacterController a_Enemy )
    {
        StunnedEffect lStunnedEffect = a_Enemy.GetComponent< StunnedEffect >();
        if( lStunnedEffect != null )
        {
            return;
        }

        lStunnedEffect = a_Enemy.AddStatusEffect<StunnedEffect>( mPowerData.PowerColor );
        if (lStunnedEffect != null)
        {
            StunnedEffectData lStunnedEffectData = new StunnedEffectData();

            lStunnedEffectData.m_Duration = GetStunDuration();
            lStunnedEffectData.m_Icon = EFX.STUNNED_FX;
            lStunnedEffectData.m_StatusClass = typeof( StunnedEffect );
            lStunnedEffectData.m_PowerColor = mPowerData.PowerColor;
            lStunnedEffectData.m_PowerElement = mPowerData.m_PowerElement;

            lStunnedEffect.Init( lStunnedEffectData );
        }

    }
    /// <summary>
    /// Stops the pillar coroutines and any camera shake, then clears the targets of every pillar
    /// still in the list.
    /// </summary>
    protected override void ManagePowerDone( bool a_IsPowerCanceled )
    {
        base.StopAllCoroutines();

        if( m_Cam != null )
        {
            m_Cam.StopCamShake();
        }

        if( m_Pillars != null )
        {
            FunctionUtil.uForEach( m_Pillars, aPillar =>
            {
                if( aPillar.m_EffectZone != null )
                {
                    aPillar.m_EffectZone.ClearTargets();
                }
            } );
        }
    }
}
