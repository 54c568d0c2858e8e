/*
 * Spawns three coloured peppers around the caster and turns them into a fire breath that grows
 * stronger as the caster walks over them. Cast asks the caster to cast, and that later calls
 * UnleashPower, which builds the shared hit data, spawns the peppers and starts a coroutine that
 * runs every frame. Each frame the coroutine checks for pickups. Once a pepper is eaten, it keeps
 * a loop sound, the breath for the current level and the periodic area damage going.
 * ManagePowerDone stops the coroutine and fades or stops the peppers, breath, loop sound and
 * camera shake.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using BelmeZa;


public class TripleHabaneroPower : Power
{
  #region private properties

  private TripleHabaneroData m_TypedPowerData = null;
  private TripleHabaneroData.LevelDefinition m_CurrentBurningLevel = null;
  /// <summary>
  /// Holds red, yellow and green in that order after UnleashPower; UpdateBreath colours the breath
  /// by walking this list.
  /// </summary>
  private List<PepperObject> m_Peppers = null;
  private HitData m_HitData = null;
  /// <summary>
  /// Goes from 0 to 3 and is one more than the m_LevelDefinitions index that UpdateBreath uses.
  /// </summary>
  private int m_PepperAte = 0;
  private PlayingFX m_CurrentBreath = null;
  private CombatCamera m_Cam = null;
  private AudioObject m_LoopSFX = null;
  #endregion

  #region public methods

  public override void Cast()
  {
    m_TypedPowerData = mPowerData.SpecificData as TripleHabaneroData;
    mCaster.CastPower( mPowerData.PowerID, UnleashPower, null );
  }

  public override void UnleashPower()
  {
    base.UnleashPower();
    m_Cam = CombatManager.Instance.GetCombatCamera;
    m_HitData = new HitData( 0, mCaster, this.mPowerData.m_PowerElement );
    m_HitData.AttackPowerPercent = 0.0f;
    m_HitData.PowerColor = this.mPowerData.PowerColor;

    this.m_Peppers = new List<PepperObject>()
      {
        SpawnPepperObject( TripleHabaneroData.PepperColor.RED ),
        SpawnPepperObject( TripleHabaneroData.PepperColor.YELLOW ),
        SpawnPepperObject( TripleHabaneroData.PepperColor.GREEN ),
      };

    MonoSingleton<GameAudioManager>.Instance.Play2DSound( m_TypedPowerData.m_Appear_SFX );
    StartCoroutine( "ItsGettingHotInHere" );
  }
  #endregion

  #region private methods
  #region Update
  private IEnumerator ItsGettingHotInHere()
  {
    // Starting at zero makes the first damage tick happen on the first frame a pepper is eaten.
    // After that the ticks are spaced by the level's delay, e.g. Time.time 5.0 with a delay of 0.5
    // sets the next tick to 5.5.
    float nextTick = 0.0f;
    yield return null;
    while ( true )
    {
      m_Peppers.uForEach( UpdatePepper );
      if ( m_PepperAte > 0 )
      {
        if ( m_LoopSFX == null )
        {
          m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound( m_TypedPowerData.m_FireLoop_SFX );
        }

        UpdateBreath();
        if ( Time.time > nextTick )
        {
          nextTick = Time.time + m_CurrentBurningLevel.m_DelayBetweenDamageTick;
          // The damage area is a triangle from the caster to two points m_DamageZoneLength ahead
          // and m_DamageZoneWidth apart. With length 4 and width 2, the two far corners sit 4
          // units forward and 1 unit to each side. Level values are copied into the shared HitData
          // before each tick.
          Vector3 centerPoint = mCaster.Position + mCaster.transform.forward * m_CurrentBurningLevel.m_DamageZoneLength;
          Vector3 leftPoint = centerPoint + mCaster.transform.right * m_CurrentBurningLevel.m_DamageZoneWidth * -0.5f;
          Vector3 rightPoint = centerPoint + mCaster.transform.right * m_CurrentBurningLevel.m_DamageZoneWidth * 0.5f;
          m_HitData.FlatDamage = m_CurrentBurningLevel.m_FlatDamage;
          m_HitData.AttackPowerPercent = m_CurrentBurningLevel.m_AttackPower;
          CombatEnemyUtil.FindEnemiesInArea( new Vector3[] { mCaster.Position, leftPoint, rightPoint } )
            .uForEach( ( CharacterController aCharacter ) => { aCharacter.ReceiveHit( m_HitData ); } );
        }
      }

      yield return null;
    }
  }

  private void UpdatePepper(  PepperObject aPepper )
  {
    if ( aPepper.m_IsEaten )
    {
      return;
    }

    // Comparing squared distances avoids a square root; a pickup distance of 2 means a squared
    // distance under 4.
    float dist = ( aPepper.m_FX.transform.position - mCaster.Position ).sqrMagnitude;
    if ( dist < FunctionUtil.uSquared( m_TypedPowerData.m_PickupDistance ) )
    {
      aPepper.m_FX.FadeAndAddToPool( m_TypedPowerData.m_WaitingTimeFadeParticules );
      // Setting m_IsEaten makes later frames skip this pepper, so each pepper counts only once.
      m_PepperAte++;
      aPepper.m_IsEaten = true;
      MonoSingleton<GameAudioManager>.Instance.Play2DSound( m_TypedPowerData.m_Eat_SFX );
    }
  }

  private void UpdateBreath()
  {
    // This runs only while m_PepperAte is at least 1, so the index is 0 to 2. The breath is
    // rebuilt only when the level changes, e.g. eating the second pepper moves from entry 0 to
    // entry 1 and fades the old breath out.
    if ( m_CurrentBurningLevel == null ||
      m_CurrentBurningLevel != m_TypedPowerData.m_LevelDefinitions[m_PepperAte - 1] )
    {
      m_CurrentBurningLevel = m_TypedPowerData.m_LevelDefinitions[m_PepperAte - 1];
      
      if( m_CurrentBreath != null )
      {
        m_CurrentBreath.FadeAndAddToPool( m_TypedPowerData.m_WaitingTimeFadeParticules );
      }

      m_CurrentBreath = PlayPowerFX( m_CurrentBurningLevel.m_BreathFX, mCaster.GetVisorBone().position, mCaster.transform.forward,
        RemainingTime + m_TypedPowerData.m_WaitingTimeFadeParticules, RemainingTime );
      m_CurrentBreath.transform.SetParent( mCaster.transform );

      // Configure Color
      FXReference fxRef = m_CurrentBreath.GetComponent<FXReference>();
      // Eaten peppers are visited in list order, not in the order they were eaten, and the n-th
      // one colours the n-th FXStartColor script of the breath.
      int index = 0;
      m_Peppers.FindAll( pepper => pepper.m_IsEaten ).uForEach(
        ( PepperObject aPepper ) => { ( fxRef.GetSpecificScript( index++ ) as FXStartColor ).SetColor(
          m_TypedPowerData.m_PepperColors.Find( ( TripleHabaneroData.ColorMapping a ) =>
            a.m_PepperColor == aPepper.m_Color ).m_FXColors ); } );

      if( m_Cam != null )
      {
        m_Cam.AddCameraShake( new CamShake( RemainingTime + m_TypedPowerData.m_WaitingTimeFadeParticules,
          m_CurrentBurningLevel.m_CameraShake.m_Intensity, m_CurrentBurningLevel.m_CameraShake.m_Damping ) );
      }
    }
  }

  private PepperObject SpawnPepperObject( TripleHabaneroData.PepperColor aColor )
  {
    PepperObject pepper = new PepperObject
      {
        m_FX = PlayPowerFX( m_TypedPowerData.m_PepperFX, GetRandomPositionAroundCenter( m_TypedPowerData.m_SpawnRadius, 0.0f, null, 0.2f ),
          Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration() ),
        m_Color = aColor
      };

    // Only the child whose index equals this pepper's colour enum value is shown, and it gets the
    // matching FX colours; the children for every other mapped colour are hidden.
    m_TypedPowerData.m_PepperColors.uForEach( ( TripleHabaneroData.ColorMapping aPepperColor ) =>
      {
        if( aPepperColor.m_PepperColor == aColor )
        {
          pepper.m_FX.SetFxColor( aPepperColor.m_FXColors );
          pepper.m_FX.GetComponent<FXReference>().GetSpecificChild( (int)aPepperColor.m_PepperColor ).SetActive( true );
        }
        else
        {
          pepper.m_FX.GetComponent<FXReference>().GetSpecificChild( (int)aPepperColor.m_PepperColor ).SetActive( false );
        }
      } );

    return pepper;
  }

  #endregion

  protected override void ManagePowerDone( bool a_IsPowerCanceled )
  {
    // Stopping the coroutine first keeps it from restarting the breath or the loop sound while
    // they are being torn down.
    StopAllCoroutines();
    if( this.m_Peppers != null )
    {
      this.m_Peppers.uForEach( ( PepperObject aPepper ) => {
        if( aPepper.m_FX.gameObject.activeInHierarchy )
        {
          aPepper.m_FX.FadeAndAddToPool( m_TypedPowerData.m_WaitingTimeFadeParticules );
        }
      } );
    }

    if( m_CurrentBreath != null && m_CurrentBreath.gameObject.activeInHierarchy )
    {
      m_CurrentBreath.FadeAndAddToPool( m_TypedPowerData.m_WaitingTimeFadeParticules );
    }
    m_CurrentBreath = null;

    if( m_LoopSFX != null )
    {
      m_LoopSFX.Stop( m_TypedPowerData.m_WaitingTimeFadeParticules );
      m_LoopSFX = null;
    }

    if( m_Cam != null )
    {
      m_Cam.StopCamShake();
    }
  }
  #endregion

  #region Private class
  private class PepperObject
  {
    public PlayingFX m_FX = null;
    public TripleHabaneroData.PepperColor m_Color = TripleHabaneroData.PepperColor.RED;

    public bool m_IsEaten = false;
  }
  #endregion
}
