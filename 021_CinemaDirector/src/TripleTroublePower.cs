/*
 * Spawns the weapon effect, waits for its TripleTroubleLance component, and initialises it around
 * a point near the caster. It then plays the appear and loop sounds, with an aura parented to the
 * caster. ManagePowerDone stops the spawn coroutine and the loop sound, then kills the lance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using BelmeZa;

public class TripleTroublePower : Power
{
  private const string APP_SFX = "TripleTrouble_Appear_SFX";
  private const string LOOP_SFX = "TripleTrouble_Loop_SFX";

  #region Private properties

  private TripleTroubleData m_Data = null;
  private TripleTroubleLance m_Lance = null;
  private AudioObject m_LoopSFX = null;
  private PlayingFX m_WeaponFX = null;

  private WaitForSeconds m_NullCheckDelay = new WaitForSeconds(0.25f);
  #endregion

    
  #region Power Implmentation
  public override void Cast()
  {
    this.m_Data = mPowerData.SpecificData as TripleTroubleData;
    mCaster.CastPower( mPowerData.PowerID, UnleashPower, null );
  }

  public override void UnleashPower()
  {
    base.UnleashPower();
    StartCoroutine( SpawnLance() );
    PlayPowerFX( m_Data.m_AuraFX, mCaster.Position, Vector3.zero,
      GetDuration() + m_Data.m_WaitingTimeFadeParticules, GetDuration() ).SetParent( mCaster.transform );
  }
  private IEnumerator SpawnLance()
  {
    m_WeaponFX = PlayPowerFX( m_Data.m_WeaponFX, mCaster.Position, Vector3.zero, GetDuration() );
    m_WeaponFX.enabled = true;

    // The component is fetched before each 0.25-second wait, so Init always runs at least one wait
    // after the effect is played.
    while (m_Lance == null)
    {
      m_Lance = m_WeaponFX.GetComponentInChildren<TripleTroubleLance>();
      yield return m_NullCheckDelay;
    }

    m_Lance.Init(m_Data, this.mCaster, GetRandomPositionAroundCenter(0, 0, null, 0.2f ));
    MonoSingleton<GameAudioManager>.Instance.Play2DSound( APP_SFX );
    m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound( LOOP_SFX );
    if ( m_LoopSFX )
    {
      // Clearing the reference when the sound completes keeps ManagePowerDone from stopping a
      // sound that has already finished.
      m_LoopSFX.SetPlayingCompleteCallback( ( i_Sound ) => { m_LoopSFX = null; } );
    }
  }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopAllCoroutines();
      if( m_LoopSFX )
      {
        // A cancel cuts the loop at once; a normal end fades it out over one second.
        m_LoopSFX.Stop( a_IsPowerCanceled ? 0.0f : 1.0f );
      }
      if ( m_Lance )
      {
        m_Lance.Kill(a_IsPowerCanceled);
      }
    }
  #endregion
}
