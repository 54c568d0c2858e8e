/*
 * Finds the ground point under the centre of the camera view and shows a sky glow above it. After
 * a one-second intro it lowers the spawn point to ground level and spawns tentacles. One second
 * after that, a loop strikes every targetable enemy each m_AttackFrequence seconds with damage and
 * electrocution FX, and paralyses the survivors. m_CanAttack and the coroutines tie the loop to
 * the power's lifetime: ManagePowerDone clears the flag, stops all coroutines and plays the
 * tentacles' exit animation.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;
using System.Collections.Generic;

public class ManowarPower : Power
{
    /// <summary>
    /// Used for both waits in SpawnTentacles and subtracted from the tentacle durations, so
    /// tentacles appear one second in and attacks start two seconds in.
    /// </summary>
    private const float INTRO_DELAY = 1.0f;
	
	private ManowarData mTypedPowerData;

	private PlayingFX           m_TentaclesObject;
    private List<CharacterController> m_Enemies;

	private Vector3 m_SpawnPos;
	private bool    m_CanAttack;

    public override void Cast()
    {
		mTypedPowerData = mPowerData.SpecificData as ManowarData;
        mCaster.CastPower( mPowerData.PowerID, UnleashPower, null );
    }
	
	public override void UnleashPower()
    {
        base.UnleashPower();

		m_CanAttack = false;

		// The glow sits m_YOffsetForGlow above the ground point; SpawnTentacles subtracts the same
		// offset, so glow and tentacles share one x,z position.
		m_SpawnPos = GetWorldPosAtViewportPoint( 0.5f, 0.5f  );
		m_SpawnPos.y += mTypedPowerData.m_YOffsetForGlow;
		PlayPowerFX ( mTypedPowerData.m_SkyGlowFX, m_SpawnPos, Vector3.zero, 
           GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), false );

		StartCoroutine (SpawnTentacles());
    }

	IEnumerator SpawnTentacles()
	{
        yield return new WaitForSeconds(INTRO_DELAY);
        
		m_CanAttack = true;
		m_SpawnPos.y -= mTypedPowerData.m_YOffsetForGlow;		

		// The durations are shortened by INTRO_DELAY because the tentacles spawn one second after
		// the power started, so they end with it.
		m_TentaclesObject = PlayPowerFX ( mTypedPowerData.m_ManowarFX, m_SpawnPos, Vector3.zero, 
           GetDuration() - INTRO_DELAY + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration() - INTRO_DELAY, false );

		MonoSingleton<GameAudioManager>.Instance.Play3DSound( "Manowar_Appear", m_TentaclesObject.transform.position, 0f, 500f );

        yield return new WaitForSeconds(INTRO_DELAY);
        
		StartCoroutine (DoPowerDamage ());
	}



	IEnumerator DoPowerDamage()
	{

		// Enemies are queried again on every tick, so enemies that become targetable later are
		// also hit.
		while(m_CanAttack)
		{
			m_Enemies = CombatEnemyUtil.GetTargetableEnemyList ();
			// One HitData is built per tick and shared by every enemy hit in that tick.
			HitData lHitData = new HitData( mTypedPowerData.m_FlatBaseDamage, mCaster, mPowerData.m_PowerElement );
			lHitData.AttackPowerPercent		= mTypedPowerData.m_AttackPowerPercent;
			lHitData.PowerColor = mTypedPowerData.GenericData.PowerColor;
            
			MonoSingleton<GameAudioManager>.Instance.Play2DSound( "Manowar_hit" );

			for (int i = 0; i < m_Enemies.Count; i++)
			{

				PlayPowerFX ( mTypedPowerData.m_ElectrocuteFX, m_Enemies[i].transform.position, Vector3.zero, 1.0f, -1, false );

				m_Enemies[i].ReceiveHit(lHitData);

				//Paralyze
				if ( !m_Enemies[i].IsDead()) 
				{
					// If the enemy still has a StopAnimationBehaviour, the existing effects are
					// Reset instead of adding new ones. Otherwise a StatusEffect and an
					// AnimationStopped crowd control are applied, both lasting
					// GetEffect(m_ParalyzeDuration).
					StopAnimationBehaviour lAnimStopped = m_Enemies[ i ].GetComponent< StopAnimationBehaviour >();
					StatusEffect lStatus =  m_Enemies[ i ].GetComponent< StatusEffect >();
					if( lStatus != null && mCaster == lStatus.Caster )
					{
						lStatus.Reset();
					}

					if( lAnimStopped != null ) 
					{
						lAnimStopped.Reset();
					}
					else 
					{
						lStatus = m_Enemies[ i ].AddStatusEffect< StatusEffect >( mPowerData.PowerColor, false );
						if( lStatus != null ) 
						{
							StatusEffectData lStatusData = new StatusEffectData();
							lStatusData.m_Duration 		  = GetEffect( mTypedPowerData.m_ParalyzeDuration ) ;
							lStatusData.m_Color			  = Color.white;
							lStatusData.m_PowerColor	  = mPowerData.PowerColor;
							lStatusData.m_PowerElement	  = mPowerData.m_PowerElement;
							lStatus.Init( lStatusData );
						}
						m_Enemies[ i ].GetCrowdControlled( new CrowdControlledInfo( "AnimationStopped", typeof( StopAnimationBehaviour ), ECrowdControlPriority.ANIMATION_STOPPED, 
                        mPowerData.PowerColor, new object[]{ GetEffect( mTypedPowerData.m_ParalyzeDuration ),
                    EFX.STUNNED_FX } ) );

					}
				}
			}

			yield return new WaitForSeconds( mTypedPowerData.m_AttackFrequence );
		}
	}

	private Vector3 GetWorldPosAtViewportPoint( float vx, float vy )
	{
        // Casts a ray through the viewport point (0.5, 0.5 is the screen centre) and intersects it
        // with the horizontal plane through the origin, so a hit gives a point with y = 0.
        Ray r = MonoSingleton<CombatManager>.Instance.GetCamera.ViewportPointToRay( new Vector3( vx, vy ) );

		Plane xz = new Plane( Vector3.up, Vector3.zero );
		float distance; // the distance from the ray origin to the ray intersection of the plane
		xz.Raycast( r, out distance );
		
		return r.GetPoint( distance ); // distance along ray
	}	


    /// <summary>
    /// (optional) called when the power is done after its duration has passed or if it is cancelled
    /// each Power can decide on a specific behaviour to be implemented when the power is done
    /// </summary>
	protected override void ManagePowerDone( bool a_IsPowerCanceled )
	{
		m_CanAttack = false;

		// This also stops SpawnTentacles, so a power that ends within the first INTRO_DELAY
		// seconds never spawns tentacles.
		StopAllCoroutines();

		// A cancel has already put the tentacles back in their pool.
		if ( m_TentaclesObject != null && m_TentaclesObject.gameObject.activeInHierarchy ) 
		{
			m_TentaclesObject.GetComponentInChildren<Animator>().SetTrigger("out");
		}
		MonoSingleton<GameAudioManager>.Instance.Play2DSound( "Manowar_Disappear" );
	}
}
