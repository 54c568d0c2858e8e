/*
 * Drives one bat sent at an enemy. It arcs over one second to a point three units along the
 * enemy's up axis, then speeds up its wings, plays its exit and sends a heal sphere back to the
 * caster. Half a second later it hits the enemy if the enemy is still targetable. Init must run
 * first, since it caches the data and both child animators before starting the flight. With a null
 * enemy the bat stays where it spawned.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class CrimsonBat : MonoBehaviour
{
    private CharacterController m_Enemy;
    private CharacterController m_Caster;
    private CrimsonBatData m_Data;
    private Animator m_Animator;
    private Animator m_WingsAnimator;

    private const float FLY_DURATION = 1;
    private const float ATTACK_DURATION = 0.5f;

    private HitData m_HitData;
    private PlayingFX m_HealSphereFX;

    public void Init( CrimsonBatData aData, CharacterController aEnemy, HitData aHitData, CharacterController aCaster )
    {
        m_Data = aData;
        m_Enemy = aEnemy;
        m_Caster = aCaster;
        m_HitData = aHitData;

        m_Animator = this.GetComponent< FXReference >().GetSpecificChild( 0 ).GetComponent< Animator >();
        m_Animator.ResetTrigger( "to_out" );

        m_WingsAnimator = this.GetComponent< FXReference >().GetSpecificChild( 1 ).GetComponent< Animator >();
        SetWingSpeed( m_Data.m_WingsNormalSpeed );

        FXManager.Instance.PlayFX( m_Data.m_CastingFX, transform.position, Vector3.zero, 2, "Power" );

        StartCoroutine( "MoveToEnemy" );
    }

    private IEnumerator MoveToEnemy()
    {
        float currentTime = 0;
        Vector3 newPos = Vector3.zero;
        Vector3 startingPos = this.transform.position;

        if( m_Enemy != null )
        {
            while( currentTime < FLY_DURATION )
            {
                currentTime += Time.deltaTime;
                // Lerps from the fixed start toward the enemy's current position, so the bat
                // follows a moving enemy. The sine term adds m_BendingParam of height at the
                // midpoint and none at the ends.
                newPos = Vector3.Lerp( startingPos, ( m_Enemy.transform.position + m_Enemy.transform.up * 3 ), currentTime / FLY_DURATION );
                newPos.y +=  Mathf.Sin( Mathf.Clamp01( currentTime / FLY_DURATION ) *Mathf.PI ) * m_Data.m_BendingParam * Vector3.up.y;

                transform.position = newPos;
            
                yield return null;
            }

            StartCoroutine( AttackEnemy() );
        }
    }

    private IEnumerator AttackEnemy()
    {
        float currentTime = 0;

        SetWingSpeed( m_Data.m_WingsAttackSpeed );

        if( m_Enemy != null )
            GameAudioManager.Instance.Play3DSoundWithParent( m_Data.m_HitSFX, m_Enemy.transform, 1, 0 );
        
        // The exit animation and heal start at the beginning of the attack. Damage lands only
        // after ATTACK_DURATION.
        PlayEndCasting();
        PlayHealCaster();

        while( currentTime < ATTACK_DURATION )
        {
            currentTime += Time.deltaTime;
            yield return null;
        }

        if( m_Enemy != null && m_Enemy.IsTargetable() )
            m_Enemy.ReceiveHit( m_HitData );
    }

    private void PlayHealCaster()
    {
        if( m_Enemy != null && m_Enemy.IsTargetable() )
        {
            // The sphere starts at the enemy and lives for m_HealFlyDuration, the same time
            // MoveHealFX flies it.
            m_HealSphereFX = FXManager.Instance.PlayFX( m_Data.m_HealSpereFX, m_Enemy.Position, Vector3.zero, m_Data.m_HealFlyDuration, "Power" );
            StartCoroutine( MoveHealFX( m_HealSphereFX ) );
        }
    }

    private IEnumerator MoveHealFX( PlayingFX aFX )
    {
        float currentTime = 0;
        Vector3 newPos = Vector3.zero;
        Vector3 startingPos = aFX.transform.position;

        // The caster is healed as soon as the sphere sets off, not when it arrives.
        HealKnight();
        GameAudioManager.Instance.Play3DSoundWithParent( m_Data.m_HealSFX, m_Caster.transform, 1, 0 );

        while( currentTime < m_Data.m_HealFlyDuration )
        {
            currentTime += Time.deltaTime;
            // Lerps toward the caster's current position each frame, so the sphere follows a
            // moving caster.
            newPos = Vector3.Lerp( startingPos, m_Caster.Position, currentTime / m_Data.m_HealFlyDuration );
            newPos.y +=  Mathf.Sin( Mathf.Clamp01( currentTime / m_Data.m_HealFlyDuration ) *Mathf.PI ) * m_Data.m_BendingParam * Vector3.up.y;

            aFX.transform.position = newPos;

            yield return null;
        }

        // m_HealSphereFX is the same effect that PlayHealCaster passed in as aFX.
        m_HealSphereFX.AddToPool();
    }

    private void HealKnight()
    {
        HealEffectData healData = new HealEffectData( m_Data.m_HealRatio, 1, 0 );
        healData.m_PowerElement = m_Data.GenericData.m_PowerElement;
        healData.m_PowerColor = m_Data.GenericData.PowerColor;
        healData.m_StatusEffectFX = m_Data.m_HealFX;
        healData.m_WantSFX = true;
        healData.m_Duration = m_Data.m_HealFlyDuration;

        m_Caster.Heal( healData );      
    }

    private void PlayEndCasting()
    {
        FXManager.Instance.PlayFX( m_Data.m_CastingFX, transform.position, Vector3.zero, 2, "Power" );

        m_Animator.SetTrigger( "to_out" );
    }

    private void SetWingSpeed( float aSpeed )
    {
        m_WingsAnimator.speed = aSpeed;
    }
}
