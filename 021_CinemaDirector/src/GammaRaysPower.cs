/*
 * Fires a beam from the knight's shield bone that turns toward the closest target and burns and
 * blinds enemies inside a cone. UnleashPower builds the burn and blind status data once and starts
 * IrradiateEnemies. That coroutine sets up the beam, starts the aiming loop, waits for the beam
 * animation, then starts the burn loop and the loop sound. The burn loop refreshes the affected
 * list at half the hit frequency: it ends effects on enemies that left the cone and applies or
 * resets effects on those inside. ManagePowerDone stops every coroutine, ends effects on enemies
 * still affected, and stops the loop sound.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class GammaRaysPower : Power
{
	private const string APP_SFX				= "GammaRaysAppear_SFX";
	private const string LOOP_SFX				= "GammaRaysLoop_SFX";
	/// <summary>
	/// Seconds between the beam appearing and the first burn pass.
	/// </summary>
	private const float BEAM_ANIM_TIMING		= 1.0F;
    #region Attributes

	private PlayingFX							mGammaBeamFX;
	private KnightController					mTarget;
	private List<CharacterController>			mAffectedEnemyList;
	
	/// <summary>
	/// Cached wait reused by BurnTargets, so no new WaitForSeconds is made each pass.
	/// </summary>
	private WaitForSeconds						mCheckAffectedList;

	private AudioObject							mLoopSFX;

	private GammaRaysData		mData;
	private BlindEffectData		mBlindData;
	private BurnStatusData		mBurnData;

    #endregion

	#region Current Power Yield

	public override void		Cast()
	{
		mData	= mPowerData.SpecificData as GammaRaysData;
		
		mCaster.CastPower( mPowerData.PowerID,
						             UnleashPower );
	}

	public override void		UnleashPower()
	{
		base.UnleashPower	();
		// The cone is checked twice per damage tick. Example: a frequency of 1.0 gives a check
		// every 0.5 s.
		mCheckAffectedList		=  new WaitForSeconds( mData.m_DoTHitFrequency / 2.0F );
		// The beam's origin and cone come from the KnightController on this same object, not from
		// mCaster.
		mTarget					=  GetComponent<KnightController>();

		mAffectedEnemyList		= new List<CharacterController>();

		// Blind and burn last the full power duration. One data object is shared by every enemy
		// hit this cast.
		mBlindData				= new BlindEffectData()
		{
			m_Caster		= mCaster,
			m_StatusClass	= typeof( BlindEffect ),
			m_Duration		= GetDuration(),
            m_PowerColor    = mPowerData.PowerColor,
			m_PowerElement  = mPowerData.m_PowerElement,
			mMissChance		= mData.m_BlindMissChance,
			m_PoolName		= "Power"
		};

		mBurnData				= new BurnStatusData 
        { 
            m_Caster            = mCaster, 
            m_PowerColor        = mPowerData.PowerColor,
			m_Duration			= GetDuration(), 
			m_Color				= Color.green,
			m_StatusClass		= typeof(BurnEffect),
			m_PowerElement		= mPowerData.m_PowerElement,
			m_PoolName			= "Power",
			HitFrequency		= mData.m_DoTHitFrequency,
			m_HitData			= new HitData(mData.m_BeamFlatDamage, mCaster, mPowerData.m_PowerElement)
								  {
									  AttackPowerPercent	= mData.m_BeamAP,
									  PowerColor			= mPowerData.PowerColor
								  }
		};
		
		// Started by name; StopAllCoroutines in ManagePowerDone still stops it and the coroutines
		// it starts.
		StartCoroutine	( "IrradiateEnemies" );
	}
    #endregion

	#region Attributes
	/// <summary>
	/// Turns the beam toward the closest target every frame until the coroutines are stopped.
	/// </summary>
	private IEnumerator			UpdateBeam()
	{
		while( true )
		{
			// Make the lazors look at the CLOSEST MINION
			if( mTarget && mGammaBeamFX )
			{
				Quaternion	tempRot				= Quaternion.LookRotation( CombatEnemyUtil.GetClosestTargetDirection( mTarget ) );
				mGammaBeamFX.transform.rotation	= tempRot;
			}

			yield return null;
		}
	}

	private IEnumerator			IrradiateEnemies()
	{
		SetupBeam			();

		StartCoroutine	( "UpdateBeam" );

		yield return	new WaitForSeconds( BEAM_ANIM_TIMING );

		StartCoroutine	( "BurnTargets" );

		mLoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent( LOOP_SFX,
																																							 mCaster.transform, 1 );

		if( mLoopSFX )
		{
			mLoopSFX.SetPlayingCompleteCallback( delegate( IAudioObject IAudioObject )
																					 {
																						 mLoopSFX	= null;
																					 } );
		}
	}

	/// <summary>
	/// Loops until StopAllCoroutines, filtering the list and then applying effects to each enemy
	/// still in the cone.
	/// </summary>
	private IEnumerator			BurnTargets()
	{
		while( true )
		{
			FilterEnemyList		();

            for (int i = 0; i < mAffectedEnemyList.Count; i++)
            {
				ApplyEffects    ( mAffectedEnemyList[ i ] );
			}

			yield return		mCheckAffectedList;
		}
	}

	private void		FilterEnemyList	()
	{
		// Previously affected enemies outside the new cone lose their effects; the cone list
		// then replaces the affected list.
		List<CharacterController>	tempListCopy	= new List<CharacterController>( mAffectedEnemyList );

		// Cone width comes from m_RayDimensions.x and range from .y, for example (2, 15) for a
		// beam 2 wide reaching 15.
		List<CharacterController>	tempNewList		= CombatEnemyUtil.GetEnemiesInCone( mTarget.transform,
																							 mData.m_RayDimensions.x,
																							 mData.m_RayDimensions.y );

        for (int i = 0; i < tempListCopy.Count; i++)
		{
			CharacterController			tempEnemy		= tempListCopy[ i ];
            
			if( !tempNewList.Contains( tempEnemy ) )
			{
				RemoveEffects			( tempEnemy );
			}
		}

		tempListCopy.Clear			();
		tempListCopy				= null;
		mAffectedEnemyList.Clear	();
		mAffectedEnemyList			= null;
		mAffectedEnemyList			= tempNewList;
	}

	/// <summary>
	/// Ends any burn or blind component on the enemy. Enemies without them are skipped.
	/// </summary>
	private void RemoveEffects( CharacterController aRemovedEnemy )
	{
		BurnEffect					tempBurnEffet	= aRemovedEnemy.GetComponent<BurnEffect>();
		BlindEffect					tempBlindEffet	= aRemovedEnemy.GetComponent<BlindEffect>();

		if( tempBurnEffet )
		{
			tempBurnEffet.EndEffect();
		}
		if( tempBlindEffet )
		{
			tempBlindEffet.EndEffect();
		}
	}

	/// <summary>
	/// An enemy already burning or blinded gets Reset instead of a second effect. A new effect is
	/// initialised with the shared data only if AddStatusEffect returned one.
	/// </summary>
	private void ApplyEffects( CharacterController aCharacter )
	{
		BurnEffect	tempBurnEffet	= aCharacter.GetComponent<BurnEffect>();
		BlindEffect	tempBlindEffet	= aCharacter.GetComponent<BlindEffect>();
		if( tempBurnEffet )
		{
			tempBurnEffet.Reset();
		}
		else
		{
            tempBurnEffet = aCharacter.AddStatusEffect<BurnEffect>(mPowerData.PowerColor, false);
			if( tempBurnEffet )
			{
				tempBurnEffet.Init	( mBurnData );
			}
		}
		if( tempBlindEffet )
		{
			tempBlindEffet.Reset ();
		}
		else
		{
            tempBlindEffet = aCharacter.AddStatusEffect<BlindEffect>(mPowerData.PowerColor, false);
			if( tempBlindEffet )
			{
				tempBlindEffet.Init	( mBlindData );
			}
		}
	}

	/// <summary>
	/// The beam FX is spawned at the caster, then reparented to the shield bone with zero local
	/// position and rotation. UpdateBeam then sets its world rotation.
	/// </summary>
	private void SetupBeam()
	{
		float duration					= GetDuration();

		mGammaBeamFX					= PlayPowerFX( mData.m_Lazors,
														mCaster.Position,
														CombatEnemyUtil.GetClosestTargetDirection(mTarget),
														duration + mData.m_WaitingTimeFadeParticules,
														duration,
														false);
		mGammaBeamFX.transform.parent	= mTarget.GetShieldBone();
		mGammaBeamFX.transform.localPosition	= Vector3.zero;
		mGammaBeamFX.transform.localRotation	= Quaternion.Euler( Vector3.zero );

		MonoSingleton<GameAudioManager>.Instance.Play3DSound( APP_SFX, mGammaBeamFX.transform.position );
	}
	#endregion

	/// <summary>
	/// Ends effects on every enemy still in the list, so none keep burning or blinding after the
	/// beam stops.
	/// </summary>
	protected override void ManagePowerDone( bool a_IsPowerCanceled )
	{
		StopAllCoroutines	();

		if( ( mAffectedEnemyList != null ) )
		{
			for( int i = 0; i < mAffectedEnemyList.Count; i++ )
			{
				RemoveEffects( mAffectedEnemyList[ i ] );
			}
			mAffectedEnemyList.Clear();
			mAffectedEnemyList = null;
		}

		if( mLoopSFX )
		{
			// The loop sound gets a 1-second stop on a normal end and an immediate stop when
			// canceled.
			mLoopSFX.Stop( a_IsPowerCanceled ? 0 : 1 );
		}
	}
}
