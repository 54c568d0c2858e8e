/*
 * Casts the crimson bat power. Once unleashed it plays a casting effect on the caster and loops
 * until ManagePowerDone stops it. Every m_Frequence seconds it sends a bat from above the caster
 * at the closest targetable enemy. The previous target is excluded from the next pick, and that
 * exclusion is dropped when one enemy or none is left alive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class CrimsonBatPower : Power
{
    private CrimsonBatData m_TypedPowerData;

    private List<CharacterController> m_ExcludedEnemies;
    private HitData m_HitData;

    private const float TOTAL_BATS_DURATION = 2;

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as CrimsonBatData;

        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_ExcludedEnemies = new List<CharacterController>();
        PlayingFX genericCasting;

        m_HitData = new HitData( m_TypedPowerData.m_FlatBaseDamage, mCaster, mPowerData.m_PowerElement );
        m_HitData.PowerColor = mPowerData.PowerColor;
        m_HitData.AttackPowerPercent = m_TypedPowerData.m_AP;

        GameAudioManager.Instance.Play3DSound( m_TypedPowerData.m_AppearSFX, mCaster.Position, 0, 500 );

        genericCasting = PlayPowerFX( m_TypedPowerData.m_GenericCastingFX, mCaster.Position, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration() );
        genericCasting.GetComponent< FXReference >().ChildFx.GetComponent< FXStartColor >().SetColor( m_TypedPowerData.m_GenericCasting_Color );
        genericCasting.SetParent( mCaster.transform );

        StartCoroutine( "SpawnCrimsonBats" );
    }

    private IEnumerator SpawnCrimsonBats()
    {
        while( true )
        {
            float tick = 0;

            CharacterController enemy = null;

            // Polls once per frame until GetClosestEnemy returns a targetable enemy outside the
            // excluded list.
            while( enemy == null || !enemy.IsTargetable() )
            {
                enemy = CombatEnemyUtil.GetClosestEnemy( mCaster.Position, m_ExcludedEnemies );
                yield return null;
            }

            PlayCrimsonBatsFX( enemy );

            AddEnemyToExcludeList( enemy );

            while( tick < m_TypedPowerData.m_Frequence )
            {
                tick += Time.deltaTime;
                yield return null;
            }

            // With one or no enemies alive the exclusion is cleared, so a lone enemy can keep
            // being picked.
            if( CombatEnemyUtil.GetAliveEnemyList().Count <= 1 )
            {
                m_ExcludedEnemies.Clear();
            }
        }
    }

    private void PlayCrimsonBatsFX( CharacterController aEnemy )
    {
        // Each bat spawns m_BatOffsetY above the caster, facing from the caster toward the enemy.
        PlayingFX fx = PlayPowerFX( m_TypedPowerData.m_CrimsonBatFX, mCaster.Position + Vector3.up * m_TypedPowerData.m_BatOffsetY, ( aEnemy == null ) ? mCaster.transform.forward : aEnemy.Position - mCaster.Position, 2, -1 );
        fx.GetComponent< CrimsonBat >().Init( m_TypedPowerData, aEnemy, m_HitData, mCaster );

        GameAudioManager.Instance.Play3DSoundWithParent( m_TypedPowerData.m_FlySFX, fx.transform, 1, 0 );
    }

    private void AddEnemyToExcludeList( CharacterController aEnemy )
    {
        // Only the latest target is kept, so an enemy is skipped for just one pick. With two
        // enemies A and B alive, and A the closer, bats go A, B, A, B.
        m_ExcludedEnemies.Clear();
        m_ExcludedEnemies.Add( aEnemy );
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopCoroutine ( "SpawnCrimsonBats" );
    }
}
