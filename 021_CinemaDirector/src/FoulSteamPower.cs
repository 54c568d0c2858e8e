/*
 * Drops a cheese near the caster. When it is looted, the caster is healed and gets a damaging
 * trail. Cast hands UnleashPower to the caster as the callback. UnleashPower spawns the cheese FX,
 * clamps it into the arena, initialises its script and subscribes to OnCheeseCatched. The handler
 * unsubscribes, creates the toxic trail for the rest of the power's time, plays the eating sound,
 * heals the caster and plays a benevolence FX. ManagePowerDone only removes the subscription, so a
 * cheese eaten after the power ends does nothing here.
 */
using UnityEngine;
using BelmeZa;

public class FoulSteamPower : Power
{
    #region Const

    #endregion

    #region Attributes

    private FoulSteamData               m_TypedPowerData;

    private PlayingFX                   m_Cheese;
    private PlayingFX                   m_ToxicPerfume;

    private DamageTrail                 m_DmgTrail;
    private FoulSteamCheese             m_CheeseScript;

    #endregion

    public override void	    Cast()
    {
        m_TypedPowerData			    = mPowerData.SpecificData as FoulSteamData;
		mCaster.CastPower       ( mPowerData.PowerID                        ,
                                  UnleashPower ); 
    }

    #region Animation Yield

    public override void    UnleashPower()
    {
		base.UnleashPower();
                
        // A random point inside a sphere of radius m_SpawnRange around the caster, with its height
        // replaced by m_YOffset so the cheese falls from above. Example: caster at the origin with
        // range 10 gives x and z within 10 and y = 10.
        Vector3 cheesePosition                = mCaster.transform.position + UnityEngine.Random.insideUnitSphere * m_TypedPowerData.m_SpawnRange;
        cheesePosition.y                    = m_TypedPowerData.m_YOffset;

        // FX use same duration as power because it is now waiting for user to get it
        m_Cheese                = PlayPowerFX( m_TypedPowerData.m_FX_FoulSteamCheese, 
												cheesePosition, 
												Vector3.forward, 
												GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules,
												GetDuration(),
                                                false );
        
        // Clamping needs the spawned FX's collider, so it happens after PlayPowerFX and then moves
        // the cheese to the clamped point.
        cheesePosition				        = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject( m_Cheese.GetComponent<Collider>(),
																								cheesePosition );
        										
        m_Cheese.transform.position         = cheesePosition;

		MonoSingleton<AudioManager>.Instance.PlaySound( "Power_FoulSteam",
														cheesePosition,
														null,
														1.0F,
														0.0F,
                                                        0.0F);

        m_CheeseScript                      = m_Cheese.GetComponent<FoulSteamCheese>();
        // Init must come before the cheese touches the ground, because landing reads the duration
        // it stores.
        m_CheeseScript.Init                 ("Power", mCaster, m_TypedPowerData);

		m_CheeseScript.OnCheeseCatched		+= OnCheeseCatched;

    }
    #endregion

    private void        OnCheeseCatched()
    {
        // Unsubscribing first makes the handler run once per cheese, even if the event is raised
        // again.
        m_CheeseScript.OnCheeseCatched		-= OnCheeseCatched;

        CreateToxicPerfume	                ();

        MonoSingleton<AudioManager>.Instance.PlaySound( "Eating_Cheese",
                                                        mCaster.transform.position,
                                                        null,
                                                        1.0F,
                                                        0.0F,
                                                        0.0F);

        // The heal amount is the heal percentage passed through GetEffect, tagged with this
        // power's element and color.
        mCaster.Heal			            (GetEffect(m_TypedPowerData.m_HealPercentage), mPowerData.m_PowerElement, mPowerData.PowerColor);
		PlayPowerFX							( m_TypedPowerData.m_FX_MajesticBenevolence	,
																						  mCaster.transform.position,
                                                                                          Vector3.one,
                                                                                          2.0F);

    }

    public void		    CreateToxicPerfume()
    {
        // The trail lasts exactly as long as the power has left at the moment the cheese is eaten.
        float particuleDuration	            = MonoSingleton<PowerActivationManager>.Instance.RemainingTime;

        m_ToxicPerfume						= PlayPowerFX		( m_TypedPowerData.m_FX_SmokeTrail,
																  mCaster.transform.position,
																  Vector3.zero,
                                                                  particuleDuration + m_TypedPowerData.m_WaitingTimeFadeParticules,
																  particuleDuration,
                                                                  false );
        // Parenting to the caster makes the trail follow them.
        m_ToxicPerfume.SetParent			(mCaster.transform);
        m_DmgTrail							= m_ToxicPerfume.GetComponent<DamageTrail>();

        // Damage ticks every m_HitFrequency seconds, using the base damage and the attack power
        // percent from the data.
        m_DmgTrail.Init						( m_TypedPowerData.m_HitFrequency,
                                              -3.0F,
											  m_TypedPowerData.m_ToxicDotBaseDamage,
											  m_TypedPowerData.m_ToxicPerfumeAttackPowerPercent,
                                              "Whiparella_Toxic_Perfume_Hit_SFX",
                                              mCaster.gameObject,
                                              mPowerData.PowerColor,
                                              mPowerData.m_PowerElement,
                                              "Power",
                                              - Vector3.up);
    }

    /// <summary>
    /// Only the event link is removed; the cheese and trail FX run out on their own lifetimes.
    /// </summary>
    protected override void     ManagePowerDone(bool a_IsPowerCanceled)
    {
		if(m_CheeseScript)
		{
			m_CheeseScript.OnCheeseCatched -= OnCheeseCatched;
		}
    }
}
