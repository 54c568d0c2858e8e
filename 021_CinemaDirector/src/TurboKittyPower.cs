/*
 * Defines the data and behaviour of a speed-boost power. UnleashPower adds a move-speed status
 * effect for the power's duration and starts a loop sound. It also plays the ears, aura, burst,
 * trail and kitty effects, all parented to the caster or its head bone. While the aura's particle
 * system exists, Update turns its particle start rotation to match the caster's facing each frame.
 * ManagePowerDone only stops the loop sound and leaves the effects to their own durations.
 */
using UnityEngine;

using BelmeZa;


public class TurboKittyData : PowerData
{
  public RData m_KittyEars;
  public RData m_CastBurstFX;
  public RData m_KittyFX;
  public RData m_TrailFX;
  public RData m_AuraFX;

  /// <summary>
  /// Passed as the SpeedMultiplier of the move-speed status effect.
  /// </summary>
  public float m_SpeedModifier = 1.0f;
  public System.Collections.Generic.List<FXColor> m_PowerColors = new System.Collections.Generic.List<FXColor>();
}


public class TurboKittyPower : Power
{
  private const string LOOP_SFX = "TurboKitty_Loop";
  private const float BURST_SURATION = 3.0f;
  #region Private properties

  private TurboKittyData m_PowerData = null;

  private ChangeMoveSpeedEffectData m_BuffData = null;
  private ChangeMoveSpeedEffect m_BuffEffect = null;

  private ParticleSystem m_ParticleSystem = null;

  private AudioObject m_LoopSFX = null;
  #endregion


  public override void Cast()
  {
    this.m_PowerData = mPowerData.SpecificData as TurboKittyData;

    mCaster.CastPower( mPowerData.PowerID, UnleashPower, null );
  }

  private void Update()
  {
    if ( this.m_ParticleSystem != null )
    {
      UpdatePawAngle();
    }
  }

  public override void UnleashPower()
  {
    base.UnleashPower();
    
    m_BuffData = new ChangeMoveSpeedEffectData();
    m_BuffData.m_Duration = GetDuration();
    m_BuffData.m_Caster = mCaster;
    m_BuffData.m_PowerColor = mPowerData.PowerColor;
    m_BuffData.m_PowerElement = mPowerData.m_PowerElement;
    m_BuffData.SpeedMultiplier = m_PowerData.m_SpeedModifier;
    m_BuffData.m_StatusClass = typeof( ChangeMoveSpeedEffect );

    m_BuffEffect = mCaster.AddStatusEffect<ChangeMoveSpeedEffect>( mPowerData.PowerColor, true );

    // The effect is initialised only if AddStatusEffect returned one.
    if ( m_BuffEffect != null )
    {
      m_BuffEffect.Init( m_BuffData );
    }
    m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound( LOOP_SFX );
    if ( m_LoopSFX != null )
    {
      m_LoopSFX.SetPlayingCompleteCallback( ( i_Sound ) => { m_LoopSFX = null; } );
    }
    float duration = GetDuration();
    // Effects stop after the duration but stay alive for the fade time; e.g. 8 seconds plus a
    // 1-second fade gives 9.
    float visualTotalDuration = duration + m_PowerData.m_WaitingTimeFadeParticules;

    var trans = mCaster.transform;

    // Visual
    PlayingFX kittyEars = PlayPowerFX( m_PowerData.m_KittyEars, mCaster.KnightVisualRef.HeadBone.position,
      mCaster.KnightVisualRef.HeadBone.forward, visualTotalDuration, duration );

    kittyEars.SetParent( mCaster.KnightVisualRef.HeadBone );
    PlayingFX aura = PlayPowerFX( m_PowerData.m_AuraFX, mCaster.Position, mCaster.transform.forward, visualTotalDuration, duration );

    // Child 0 of the aura holds the particle system whose start rotation follows the caster.
    GameObject auraObj = aura.GetComponent<FXReference>().GetSpecificChild( 0 );
    if( auraObj != null )
    {
      m_ParticleSystem = auraObj.GetComponent<ParticleSystem>();
    }
    if ( m_ParticleSystem != null && auraObj != null)
    {
      var main = m_ParticleSystem.main;
      // Start rotation is in radians, so a caster yaw of 90 degrees gives about 1.571.
      main.startRotation = mCaster.transform.rotation.eulerAngles.y * Mathf.Deg2Rad;
    }
    aura.SetParent( trans );

    // The burst lasts a fixed 3 seconds, whatever the power's duration.
    PlayingFX castBurstFX = PlayPowerFX( m_PowerData.m_CastBurstFX, mCaster.Position, Vector3.zero, BURST_SURATION );
    castBurstFX.SetParent( trans );
    castBurstFX.SetFxColor( m_PowerData.m_PowerColors );

    PlayingFX kitty = PlayPowerFX( m_PowerData.m_TrailFX, mCaster.Position, Vector3.zero, visualTotalDuration, duration );
    kitty.SetParent( trans );
    kitty.SetFxColor( m_PowerData.m_PowerColors );
    PlayPowerFX( m_PowerData.m_KittyFX, mCaster.Position, Vector3.zero, GetDuration() + m_PowerData.m_WaitingTimeFadeParticules,
      GetDuration() ).SetParent(trans);

  }

  private void UpdatePawAngle()
  {
    if( m_ParticleSystem != null )
    {
      var main = m_ParticleSystem.main;
      main.startRotation = mCaster.transform.rotation.eulerAngles.y * Mathf.Deg2Rad;
    }
  }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
      if ( m_LoopSFX != null )
      {
        m_LoopSFX.Stop( a_IsPowerCanceled ? 0.0f : 1.0f );
      }
    }
}
