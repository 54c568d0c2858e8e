/*
 * Lootable cheese that falls to the ground, stops there, and waits to be picked up. Init must run
 * before it lands, because landing reads the stored data and duration. Touching the ground turns
 * off its physics, starts the base class's float and track/magnet coroutines, and plays an idle
 * FX. The magnet starting stops that FX. When looted, the cheese returns its own PlayingFX to the
 * pool and raises OnCheeseCatched. The pool callbacks restore the collider, the rigidbody and the
 * trail, so a reused cheese falls again.
 */
using System;
using BelmeZa;
using UnityEngine;


public class FoulSteamCheese : LootableObject
{
    #region Const

    #endregion

    #region Attributes

    public RData		            m_CheeseIdle;
    public GameObject	            m_Trail;

    private	PlayingFX	            m_IdleFX;
    private	FoulSteamData	        m_FoulSteamData;
    private	float						m_Duration;

    /// <summary>
    /// Raised from OnLooted; FoulSteamPower subscribes to it.
    /// </summary>
    public event Action OnCheeseCatched;

    public void	Init	( string aPowerPool, CharacterController aCaster, FoulSteamData aFoulSteamData)
    {
        mPoolGroupName		= aPowerPool;
        m_FoulSteamData		= aFoulSteamData;
		// The power's base duration, adjusted for the power color by PowerUtil. Landing uses it to
		// size the idle FX.
		m_Duration			= PowerUtil.GetDuration(m_FoulSteamData.Duration, m_FoulSteamData.GenericData.PowerColor);
    }

    #endregion

    #region IPoolable

    public override void		OnEnterPool()
    {
        if(m_IdleFX != null)
        {
            m_IdleFX.AddToPool();
            m_IdleFX					= null;
        }

        m_Trail.SetActive(false);
        base.OnEnterPool();
    }

    public override void		OnExitPool()
    {
        GetComponent<Collider>().enabled			= true;
        GetComponent<Rigidbody>().isKinematic		= false;

        // The loot distance is set back to 4 each time the cheese leaves the pool.
        m_LootDistance			                    = 4.0F;

        m_Trail.SetActive(true);
        base.OnExitPool();
    }
    #endregion

    protected override void OnCollisionEnter(Collision aOther)
    {
        // Only a hit on the ground layer makes the cheese settle; other hits leave it falling.
        if(aOther.gameObject.layer	== LayerConstants.GROUND)
        {
            
            // Turning off the collider and making the rigidbody kinematic stops further physics,
            // so the coroutines can move the cheese freely.
            GetComponent<Collider>().enabled		    = false;
            GetComponent<Rigidbody>().isKinematic		= true;

            // Coroutines started by name are looked up by method name at runtime, so renaming them
            // breaks this silently.
            StartCoroutine("Float");
            StartCoroutine("TrackPlayerAndMagnet");

            Vector3 pos								    = transform.position;
            // The idle FX sits at height 0.1, just above the ground plane, under the cheese.
            pos.y									    = 0.1F; 


            // The lifetime is the duration plus the particle fade wait, with m_Duration as the
            // last argument. Example: 8 and 2 give 10.
            m_IdleFX								= MonoSingleton<FXManager>.Instance.PlayFX  ( m_CheeseIdle,
																								  pos,
																								  Vector3.forward,
																								  m_Duration + m_FoulSteamData.m_WaitingTimeFadeParticules,
                                                                                                  mPoolGroupName,
                                                                                                  m_Duration);
        }
    }

    /// <summary>
    /// Stops the idle FX as soon as the magnet pull begins, without pooling it, and drops the
    /// reference so OnEnterPool does not pool it again.
    /// </summary>
    protected override void OnMagnetStart()
    {
        if (m_IdleFX != null)
        {
            m_IdleFX.Stop();
            m_IdleFX = null;
        }
    }

    protected override void     OnLooted(CharacterController aLootedBy, ESFX aLootSound)
    {
        // The cheese recycles itself through its own PlayingFX before notifying listeners.
        PlayingFX pfx				= GetComponent<PlayingFX>();
        if(pfx != null)
        {
            pfx.AddToPool();
            pfx			            = null;
        }
        if (OnCheeseCatched != null)
        {
            OnCheeseCatched();
        }
    }


}
