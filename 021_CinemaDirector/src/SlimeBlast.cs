using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

/// <summary>
/// When Slime Blast is activated, the captain shoots a big Slime Ball into the air.
/// It flies up then falls hard into the ground where the enemies were, 
/// it hits all near enemies, daming them and freezes the ones that are closer to the Slime for 2-3 seconds. 
/// Also, the Slime ball creates a mark on the ground with Slime coming out of it shortly when it hits the ground
/// </summary>
public class SlimeBlastData : PowerData
{
    public RData m_SlimeBlast = null;
    public RData m_SlimeBlastRain = null;
    public RData m_SlimeImpact = null;
	public int m_FlatBaseDamage = 10;
	public float m_AttackPowerPercent = 25f;
    public float m_Range = 5f;
    public Vector3 m_OffsetFromCenter;
    public float m_BallSpeed;
    public float m_FreezeDuration = 2f;
    public float m_SlimeHitRadius = 2f;
    public float m_BallSpawnInterval;
    public float m_StartingY = 20f;
}

/// <summary>
/// When Slime Blast is activated, the captain shoots a big Slime Ball into the air.
/// It flies up then falls hard into the ground where the enemies were, 
/// it hits all near enemies, daming them and freezes the ones that are closer to the Slime for 2-3 seconds. 
/// Also, the Slime ball creates a mark on the ground with Slime coming out of it shortly when it hits the ground
/// </summary>
public class SlimeBlastPower : Power
{
    SlimeBlastData m_TypedPowerData;
    SlimeBlastRain m_SlimeBlastRain;

    public SlimeBlastPower()
    {
    }


    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as SlimeBlastData;
        mCaster.CastPower( mPowerData.PowerID, UnleashPower );
    }


    public override void UnleashPower()
    {
        base.UnleashPower();
        MonoSingleton<AudioManager>.Instance.PlaySound( "Power_SlimeBlast" );
        Vector3 spawnPos = mCaster.transform.position;
        spawnPos.y += m_TypedPowerData.m_StartingY;
        // The rain object spawns m_StartingY above the caster with a lifetime of 0, which leaves
        // its end to Kill or Cancel.
        PlayingFX a_SlimeBlastRain = PlayPowerFX( m_TypedPowerData.m_SlimeBlastRain, spawnPos, Vector3.forward, 0f );
        m_SlimeBlastRain = a_SlimeBlastRain.gameObject.GetComponentInChildren<SlimeBlastRain>();
        m_SlimeBlastRain.Init( mCaster, new HitData( m_TypedPowerData.m_FlatBaseDamage, mCaster, mPowerData.m_PowerElement ){AttackPowerPercent = m_TypedPowerData.m_AttackPowerPercent,PowerColor = mPowerData.PowerColor}, LayerMaskConstants.ENEMY, m_TypedPowerData.m_Range );
    }


    protected override void ManagePowerDone( bool a_IsPowerCanceled )
    {
        // Only a cancel stops the rain early; a normal end leaves it to RainStopper.
        if( a_IsPowerCanceled && m_SlimeBlastRain != null )
        {
            m_SlimeBlastRain.Cancel();
        }
    }
}

/// <summary>
/// Slime Ball automatic projectile
/// </summary>
public class SlimeBlastBall : DirectProjectile
{
    CharacterController m_Thrower;
    LayerMaskConstants m_HitMask;
    SlimeBlastData m_Data;
    bool m_HasBlasted;


    public void Init( CharacterController aThrower, LayerMaskConstants aHitMask )
    {
        // FailSafeKill is restarted on every Init so a pooled ball reused before its last timer
        // ran out gets a full 6 seconds.
        GetComponent<TrajectoryPrediction>().Init( string.Empty, true );
        m_Data = PowerUtil.GetPowerData( EPower.SLIME_BLAST ).SpecificData as SlimeBlastData;
        m_Thrower = aThrower;
        m_HitMask = aHitMask;
        m_HasBlasted = false;
        StopCoroutine( "FailSafeKill" );
        StartCoroutine( "FailSafeKill" );
    }


    protected override void OnHit( Collider aOther )
    {
        // Spawn visuals
        Ray myRay = new Ray( transform.position + Vector3.up, -Vector3.up ); // start the raycast over so we get the real impact point
        RaycastHit hitInfo;
        if( Physics.Raycast( myRay, out hitInfo, System.Single.PositiveInfinity, ( int ) LayerMaskConstants.GROUND )
         || Physics.Raycast( myRay, out hitInfo, System.Single.PositiveInfinity, ( int ) LayerMaskConstants.ENEMY ) )
        {
            Vector3 hitPoint = hitInfo.point;
            GameObject mySlimeEmitterVFX = MonoSingleton<FXManager>.Instance.PlayFX( m_Data.m_SlimeImpact, hitPoint, Vector3.forward, 2f, "Power" ).gameObject;
            MonoSingleton<AudioManager>.Instance.PlaySound( "SlimeBlast_BallLand", mySlimeEmitterVFX.transform, 1f );
        }
        Kill();
    }


    /// <summary>
    /// Returning the ball to the pool ends it; the fail-safe timer is stopped first so it cannot
    /// pool the ball twice.
    /// </summary>
    public override void Kill()
    {
        StopCoroutine( "FailSafeKill" );
        PlayingFX myPlayingFX = GetComponent<PlayingFX>();
        if( myPlayingFX != null )
        {
            myPlayingFX.AddToPool();
            myPlayingFX = null;
        }
    }


    IEnumerator FailSafeKill()
    {
        yield return new WaitForSeconds( 6f );
        Kill();
    }


    // do nothing
    public override void Bounce( Vector3 aDirection )
    {
    }


    void OnTriggerEnter( Collider aOther )
    {
        // The layer bit is checked against the mask, so only objects on the hit layers set the
        // blast off.
        if( ( ( 1 << aOther.gameObject.layer ) & ( int ) m_HitMask ) == 0 )
            return; // it isn't our wanted Layers
        if( m_HasBlasted )
            return; // this ball already hit its enemies
        m_HasBlasted = true;

        // find enemies near the ball
        List<CharacterController> enemiesInRange = CombatEnemyUtil.GetCharactersInRange( transform.position, m_Data.m_SlimeHitRadius, ( int ) m_HitMask );

        // freeze the directly hit enemies first
        ParalyzedEffectData freezeEffectData = new ParalyzedEffectData()
        {
            m_Duration = PowerUtil.GetDuration( m_Data.m_FreezeDuration, m_Data.GenericData.PowerColor ),
            m_StatusClass = typeof( ParalyzedEffect ),
            m_CCBehaviorVisual = EFX.STUNNED_FX,
            m_PowerColor = m_Data.GenericData.PowerColor,
            m_PowerElement = m_Data.GenericData.m_PowerElement
        };

        HitData myHitData = new HitData( m_Data.m_FlatBaseDamage, m_Thrower, m_Data.GenericData.m_PowerElement )
                            {
                                AttackPowerPercent = m_Data.m_AttackPowerPercent,
                                PowerColor = m_Data.GenericData.PowerColor
                            };
        int enemyCount = enemiesInRange.Count;
        for( int i = 0; i < enemyCount; i++ )
        {
            // Every enemy within m_SlimeHitRadius is frozen first and then damaged; an enemy that
            // refuses the freeze still takes the hit.
            ParalyzedEffect paralyzedeffect = enemiesInRange[i].AddStatusEffect<ParalyzedEffect>( m_Data.GenericData.PowerColor );
            if( paralyzedeffect != null )
            {
                paralyzedeffect.Init( freezeEffectData );
            }
            enemiesInRange[i].ReceiveHit( myHitData );
        }
    }
}

public class SlimeBlastRain : MonoBehaviour
{
    CharacterController m_Caster;
    SlimeBlastData m_Data;
    /// <summary>
    /// The span constants are not read anywhere in this class.
    /// </summary>
    const float SPAWN_X_SPAN = 20f;
    const float SPAWN_Z_SPAN = 10f;
    float m_radius;
    bool m_SpawningBalls;
    LayerMaskConstants m_HitMask;
    PlayingFX m_LastProjectileFX;
    List<SlimeBlastBall> m_ProjectileList;


    public void Init( CharacterController aCaster, HitData aHitData, LayerMaskConstants aHitMask, float aRadius )
    {
        m_Data = PowerUtil.GetPowerData( EPower.SLIME_BLAST ).SpecificData as SlimeBlastData;
        m_ProjectileList = new List<SlimeBlastBall>();
        m_Caster = aCaster;
        m_radius = aRadius;
        m_SpawningBalls = true;
        m_HitMask = aHitMask;
        StopCoroutine( "Rain" );
        StartCoroutine( "Rain" );
        StopCoroutine( "RainStopper" );
        StartCoroutine( "RainStopper" );
    }


    IEnumerator RainStopper()
    {
        float myDuration = PowerUtil.GetDuration( m_Data.Duration, m_Data.GenericData.PowerColor );
        // Spawning stops two spawn intervals before the power duration runs out, so the last balls
        // have time to land: with 5 s and 0.5 s intervals it stops at 4 s.
        yield return new WaitForSeconds( myDuration - ( m_Data.m_BallSpawnInterval * 2f ) );
        m_SpawningBalls = false;

        // delete the script and make sure all trajectories are disabled
        Kill();
    }


    IEnumerator Rain()
    {
        while( m_SpawningBalls )
        {
            SpawnBall();
            yield return new WaitForSeconds( m_Data.m_BallSpawnInterval );
        }
    }


    void SpawnBall()
    {
        Vector3 myRandomTarget;
        // A knight caster aims at enemy zones and marks its trajectory as an ally; any other
        // caster aims at player zones and marks it as hostile.
        if( m_Caster.IsKnight() )
        {
            myRandomTarget = CombatEnemyUtil.GetRandomZoneTarget( m_Caster, m_radius, ( int ) LayerMaskConstants.ENEMY );
        }
        else
        {
            myRandomTarget = CombatEnemyUtil.GetRandomZoneTarget( m_Caster, m_radius, ( int ) LayerMaskConstants.KNIGHT );
        }
        m_LastProjectileFX = MonoSingleton<FXManager>.Instance.PlayFX( m_Data.m_SlimeBlast, myRandomTarget, Vector3.forward, 0f, "Power" );
        if( !m_Caster.IsKnight() )
        {
            TrajectoryPrediction projectile = m_LastProjectileFX.GetComponent<TrajectoryPrediction>();
            // The prediction is disabled and re-enabled around the flag change so it restarts with
            // the new side.
            projectile.enabled = false;
            projectile.m_IsAlly = false;
            projectile.enabled = true;
        }
        else
        {
            TrajectoryPrediction projectile = m_LastProjectileFX.GetComponent<TrajectoryPrediction>();
            projectile.enabled = false;
            projectile.m_IsAlly = true;
            projectile.enabled = true;
        }

        MonoSingleton<AudioManager>.Instance.PlaySound( "SlimeBlast_SpawnBall", m_LastProjectileFX.transform, 1f );
        SlimeBlastBall mySlimeBlastBall = m_LastProjectileFX.GetComponent<SlimeBlastBall>();
        TrailRenderer[] trails = mySlimeBlastBall.GetComponentsInChildren<TrailRenderer>();
        for( int i = 0; i < trails.Length; i++ )
        {
            // A negative trail time clears trails left over from the pooled object's earlier use.
            trails[i].time = -1;
        }

        mySlimeBlastBall.Init( m_Caster, m_HitMask );
        mySlimeBlastBall.Shoot( -Vector3.up, m_Data.m_BallSpeed );
        m_ProjectileList.Add( mySlimeBlastBall );
    }


    /// <summary>
    /// Only the most recent ball's trajectory is turned off here; m_LastProjectileFX must not be
    /// null, so this needs at least one ball spawned.
    /// </summary>
    void Kill()
    {
        // make sure the motion disappears
        m_LastProjectileFX.GetComponent<TrajectoryPrediction>().enabled = false;

        // delete the script if created
        PlayingFX myPlayingFX = GetComponent<PlayingFX>();
        if( myPlayingFX != null )
        {
            myPlayingFX.AddToPool();
            myPlayingFX = null;
        }
    }


    public void Cancel()
    {
        StopCoroutine( "Rain" );
        StopCoroutine( "RainStopper" );

        // Cancel pools every ball still in flight before pooling the rain itself.
        if( m_ProjectileList != null )
        {
            for( int i = 0; i < m_ProjectileList.Count; i++ )
            {
                if( m_ProjectileList[i] != null )
                {
                    m_ProjectileList[i].Kill();
                }
            }
            m_ProjectileList.Clear();
            m_ProjectileList = null;
        }
        Kill();
    }
}
