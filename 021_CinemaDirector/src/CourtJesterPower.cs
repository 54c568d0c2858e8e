/*
 * Runs the court jester power as a timed show driven by three coroutines started together at
 * unleash. The jester appears after 2.1 s, four surprise boxes appear from 3.1 s, and from 6 s
 * each box throws two dynamites that explode after their flight and damage nearby enemies. The
 * coroutines share state through fields: SpawnBoxes reads m_CourtJester, which SpawnJester set a
 * second earlier, and SpawnDynamites reads m_Boxes and m_JesterFX. The delay constants must keep
 * this order. Every hit uses the single HitData built in UnleashPower.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class CourtJesterPower : Power
{
    private CourtJesterData m_TypedPowerData;

    private PlayingFX m_CastingFX;
    private PlayingFX m_CarpetFX;
    private PlayingFX m_JesterFX;
    private List< PlayingFX > m_Boxes;
    private CourtJester m_CourtJester;

    private Vector3 m_SpawnPos;
    private Animator m_CarpetAnimator;
    private HitData m_HitData;

    private const int BOX_NUMBER = 4;
    private const float SPAWN_JESTER_DELAY = 2.1f;
    private const float SPAWN_BOXES_DELAY = 3.1f;
    private const float SPAWN_DYNAMITES_DELAY = 6f;
    private const float DYNAMITES_COOLDOWN = 0.2f;
    private const float PUFF_DURATION = 2.0f;
    private const float EXPLODE_DURATION = 1.0f;
    private const float WAIT_TO_OPEN_DURATION = 1.0f;

    public override void Cast()
    {
        // UnleashPower and the coroutines it starts read m_TypedPowerData, so it is resolved
        // before UnleashPower is handed to the caster's CastPower.
        m_TypedPowerData = mPowerData.SpecificData as CourtJesterData;

        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_HitData = new HitData( m_TypedPowerData.m_FlatBaseDamage, mCaster, mPowerData.m_PowerElement );
        m_HitData.AttackPowerPercent = m_TypedPowerData.m_AP;
        m_HitData.PowerColor = mPowerData.PowerColor;
        // Every dynamite hit from this power is flagged as a critical.
        m_HitData.IsCrit = true;

        m_CastingFX = PlayPowerFX( m_TypedPowerData.m_CastingFX, mCaster.Position, Vector3.zero, GetDuration(), ( GetDuration() - m_TypedPowerData.m_WaitingTimeFadeParticules ) );
        m_CastingFX.GetComponent< FXReference >().ChildFx.GetComponent< FXStartColor >().SetColor( m_TypedPowerData.m_Colors );
        m_CastingFX.SetParent( mCaster.transform );

        // The jester, its carpet and the puffs all use this one spot, chosen once per unleash.
        m_SpawnPos = GetRandomPositionAroundCenter( 0, 0, null, 0.2f );

        m_CarpetFX = PlayPowerFX( m_TypedPowerData.m_CarpetFX, m_SpawnPos, Vector3.zero, GetDuration(), ( GetDuration() - m_TypedPowerData.m_WaitingTimeFadeParticules ) );
        m_CarpetAnimator = m_CarpetFX.GetComponent< FXReference >().GetSpecificChild( 0 ).GetComponent< Animator >();
        // Clears any pending exit trigger so the carpet stays until SpawnBoxes sets it after the
        // fourth box.
        m_CarpetAnimator.ResetTrigger( "to_out" );

        // All three start at once and each waits its own delay, so their relative timing comes
        // only from the constants above.
        StartCoroutine( "SpawnJester" );
        StartCoroutine( "SpawnBoxes" );
        StartCoroutine( "SpawnDynamites" );

        GameAudioManager.Instance.Play2DSound( m_TypedPowerData.m_AppearSFX, 1, 0 );
    }

    private IEnumerator SpawnJester()
    {
        yield return new WaitForSeconds( SPAWN_JESTER_DELAY );

        m_JesterFX = PlayPowerFX( m_TypedPowerData.m_JestroFX, m_SpawnPos, Vector3.zero, GetDuration(), ( GetDuration() - m_TypedPowerData.m_WaitingTimeFadeParticules ) );
        PlayPowerFX( m_TypedPowerData.m_CastingPuffFX, m_SpawnPos, Vector3.zero, PUFF_DURATION, -1.0f );
        m_CourtJester = m_JesterFX.GetComponent< CourtJester >();

        GameAudioManager.Instance.Play3DSound( m_TypedPowerData.m_JestroAppearSFX, m_JesterFX.transform.position, 0, 500 );

        // The jester stays for whatever time PowerActivationManager reports as remaining at this
        // moment, then leaves with a second puff.
        yield return new WaitForSeconds( PowerActivationManager.Instance.RemainingTime );

        GameAudioManager.Instance.Play3DSound( m_TypedPowerData.m_JestroDisappearSFX, m_JesterFX.transform.position, 0, 500 );

        PlayPowerFX( m_TypedPowerData.m_CastingPuffFX, m_SpawnPos, Vector3.zero, PUFF_DURATION, -1.0f );
        m_JesterFX.AddToPool();
    }

    private IEnumerator SpawnBoxes()
    {
        yield return new WaitForSeconds( SPAWN_BOXES_DELAY );

        m_Boxes = new List<PlayingFX>();
        List<Animator> animators = new List<Animator>();

        GameAudioManager.Instance.Play2DSound( m_TypedPowerData.m_BoxMusicSFX, 1, 0 );

        // Each box spawns at the matching anchor in the jester's m_Boxes, 0.2 s apart. Its
        // animator is frozen at speed 0 so the box stays closed for now.
        for( int i = 0; i < BOX_NUMBER; i++ )
        {
            PlayingFX box = PlayPowerFX( m_TypedPowerData.m_SurpriseBoxFX, m_CourtJester.m_Boxes[i].position, Vector3.zero, GetDuration(), ( GetDuration() - m_TypedPowerData.m_WaitingTimeFadeParticules ) );
            animators.Add( box.GetComponent< FXReference >().GetSpecificChild( 0 ).GetComponent< Animator >() );

            PlayPowerFX( m_TypedPowerData.m_CastingPuffFX, m_CourtJester.m_Boxes[i].position, Vector3.zero, PUFF_DURATION, -1.0f );

            m_Boxes.Add( box );

            GameAudioManager.Instance.Play3DSound( m_TypedPowerData.m_BoxAppearSFX, box.transform.position, 0, 500 );

            animators[ i ].speed = 0.0f;

            yield return new WaitForSeconds( DYNAMITES_COOLDOWN );
        }

        // After the last box the carpet exits. One second later the boxes are unfrozen one by one,
        // 0.2 s apart, in the order they appeared.
        m_CarpetAnimator.SetTrigger( "to_out" );

        yield return new WaitForSeconds( WAIT_TO_OPEN_DURATION );

        for( int i = 0; i < BOX_NUMBER; i++ )
        {
            animators[ i ].speed = 1.0f;

            yield return new WaitForSeconds( DYNAMITES_COOLDOWN );
        }
    }

    private IEnumerator SpawnDynamites()
    {
        yield return new WaitForSeconds( SPAWN_DYNAMITES_DELAY );

        for( int i = 0; i < BOX_NUMBER; i++ )
        {
            // A new excluded list per box means only the second throw from the same box avoids the
            // first throw's target; another box can pick the same enemy again.
            List< CharacterController > excludedList = new List< CharacterController >();

            SpawnDynamite( i, excludedList );
            SpawnDynamite( i, excludedList );

            yield return new WaitForSeconds( DYNAMITES_COOLDOWN );
        }
    }

    private void SpawnDynamite( int aBoxIndex, List< CharacterController > aExcludedList )
    {
        PlayingFX fx = PlayPowerFX( m_TypedPowerData.m_DynamiteFX, m_Boxes[aBoxIndex].transform.position, Vector3.zero, m_TypedPowerData.m_DynamiteDuration, -1.0f );

        // Distance is measured from this power's own transform, not from the box. The enemy is
        // kept only if it lies in that box's quadrant; otherwise the dynamite lands on a random
        // point near the box.
        CharacterController closestEnemy = CombatEnemyUtil.GetClosestEnemy( this.transform.position, aExcludedList );
        if( !IsInTheBoxZone( aBoxIndex, closestEnemy ) )
        {
            closestEnemy = null;
        }

        fx.GetComponent< CourtJesterDynamite >().Init( m_TypedPowerData, closestEnemy );

        StartCoroutine( Explode( fx.transform) );

        if( closestEnemy != null )
        {
            // The target is excluded from the second throw only while another enemy is alive, so a
            // lone enemy can take both dynamites.
            if( CombatEnemyUtil.GetAliveEnemyList().Count > 1 )
            {
                aExcludedList.Add( closestEnemy );
            }
        }

        GameAudioManager.Instance.Play3DSound( m_TypedPowerData.m_DynamiteLaunchSFX, fx.transform.position, 0, 500 );
    }

    /// <summary>
    /// Splits the ground into quadrants around the jester on x and z, with ties on the "at or
    /// above" side. With the jester at (0,0,0), an enemy at (2,0,-1) is in box 1's zone only. A
    /// null target or an index outside 0 to 3 gives false.
    /// </summary>
    private bool IsInTheBoxZone( int aBoxIndex, CharacterController aTarget )
    {
        bool isInTheBoxZone = false;

        if( aTarget != null )
        {
            switch( aBoxIndex )
            {
                case 0: isInTheBoxZone = aTarget.Position.x >= m_JesterFX.transform.position.x
                                        && aTarget.Position.z >= m_JesterFX.transform.position.z;
                        break;

                case 1: isInTheBoxZone = aTarget.Position.x >= m_JesterFX.transform.position.x
                                        && aTarget.Position.z < m_JesterFX.transform.position.z;
                        break;

                case 2: isInTheBoxZone = aTarget.Position.x < m_JesterFX.transform.position.x
                                        && aTarget.Position.z < m_JesterFX.transform.position.z;
                        break;

                case 3: isInTheBoxZone = aTarget.Position.x < m_JesterFX.transform.position.x
                                        && aTarget.Position.z >= m_JesterFX.transform.position.z;
                        break;
            }
        }

        return isInTheBoxZone;
    }

    private IEnumerator Explode( Transform aTransform )
    {
        // The blast happens wherever the dynamite's transform is after the same duration its
        // flight uses.
        yield return new WaitForSeconds( m_TypedPowerData.m_DynamiteDuration );

        PlayPowerFX( m_TypedPowerData.m_DynamiteExplosionFX, aTransform.position, Vector3.zero, EXPLODE_DURATION, -1 );

        ApplyDamage( aTransform.position );

        GameAudioManager.Instance.Play3DSound( m_TypedPowerData.m_ExplodeSFX, aTransform.position, 0, 500 );
    }

    private void ApplyDamage( Vector3 aPosition )
    {
        // Each targetable enemy within m_Range is hit once per blast, so an enemy caught by
        // several blasts is hit several times.
        List< CharacterController > enemyList = CombatEnemyUtil.GetEnemiesInRange( aPosition, m_TypedPowerData.m_Range, null );

        for( int i = 0; i < enemyList.Count; i++ )
        {
            if( enemyList[ i ].IsTargetable() )
            {
                enemyList[ i ].ReceiveHit( m_HitData );
            }
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        
    }
}
