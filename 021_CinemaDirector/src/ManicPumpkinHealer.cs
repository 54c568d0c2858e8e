/*
 * Physics-driven pickup. Init turns the rigidbody and collider back on, stores the idle FX,
 * timings and pool group, and throws the object with an impulse. On first contact with the ground
 * layer it freezes in place and starts an idle FX above itself, and a magnet start stops that FX.
 * Looting returns its own PlayingFX to the pool and raises OnLootableCatched before the base loot
 * logic runs. Pool entry and exit reset the motion, the trail child and the idle FX so the object
 * can be reused.
 */
using UnityEngine;
using System;
using BelmeZa;

public class ManicPumpkinHealer : LootableObject
{
    /// <summary>
    /// Raised from OnLooted with this healer, before the base loot handling runs; ManicPumpkinPower
    /// subscribes here and removes its handler inside the callback.
    /// </summary>
    public Action<ManicPumpkinHealer> OnLootableCatched;
    public Rigidbody m_Rigidbody;
    public Collider m_Collider;
    public FXReference m_FXReference;
    /// <summary>
    /// Height added to the landing position for the idle FX.
    /// </summary>
    public float m_YOffset;
    /// <summary>
    /// Child index passed to m_FXReference.GetSpecificChild to find the trail, which is hidden on
    /// pool entry and shown on pool exit.
    /// </summary>
    public int m_TrailChildId;

    private PlayingFX m_SelfFx;
    private RData m_RDataIdleFx;
    private PlayingFX m_IdleFx;

    public PlayingFX SelfFx { get { return m_SelfFx; } }

    /// <summary>
    /// Initializes the physic behaviour.
    /// </summary>
    public void Init( RData a_RDataIdleFx, PlayingFX a_SelfFx, float a_ActivationTime, float a_LifeTime, 
        string a_PoolGroupName, Vector3 a_Impulse )
    {
        m_Rigidbody.isKinematic = false;
        m_Collider.enabled = true;
        m_RDataIdleFx = a_RDataIdleFx;
        m_SelfFx = a_SelfFx;
        mPoolGroupName = a_PoolGroupName;
        m_ActivationTime = a_ActivationTime;
        m_LifeTime = a_LifeTime;
        m_Rigidbody.AddForce( a_Impulse, ForceMode.Impulse );
    }

    protected override void OnCollisionEnter( Collision aOther )
    {
        // Contacts with any other layer are ignored entirely, including the base handling.
        if( aOther.gameObject.layer == LayerConstants.GROUND )
        {
            // Disabling the collider and making the body kinematic holds it at the landing point,
            // so no further contacts reach this method.
            m_Collider.enabled = false;
            m_Rigidbody.isKinematic = true;

            Vector3 lPos = transform.position;
            lPos.y += m_YOffset;
            // The idle FX lasts m_LifeTime, the same value stored as the loot lifetime in Init.
            m_IdleFx = MonoSingleton<FXManager>.Instance.PlayFX( m_RDataIdleFx, lPos, Vector3.forward, 
                m_LifeTime, mPoolGroupName, -1, false, false );
            base.OnCollisionEnter( aOther );
        }
    }

    protected override void OnMagnetStart()
    {
        if( m_IdleFx != null )
        {
            m_IdleFx.Stop();
            m_IdleFx = null;
        }
    }

    /// <summary>
    /// called when this gets looted
    /// </summary>
    protected override void OnLooted( CharacterController aLootedBy, ESFX aLootSound )
    {
        PlayingFX lFx = GetComponent< PlayingFX >();
        if( lFx != null )
        {
            lFx.AddToPool();
            lFx = null;
        }

        if( OnLootableCatched != null )
        {
            OnLootableCatched( this );
        }

        base.OnLooted( aLootedBy, aLootSound );
    }

    public override void OnEnterPool()
    {
        m_Rigidbody.velocity = Vector3.zero;
        m_Rigidbody.angularVelocity = Vector3.zero;
        m_FXReference.GetSpecificChild( m_TrailChildId ).SetActive( false );
        if( m_IdleFx != null )
        {
            m_IdleFx.AddToPool();
            m_IdleFx = null;
        }

        base.OnEnterPool();
    }

    public override void OnExitPool()
    {
        m_Rigidbody.isKinematic = false;
        m_FXReference.GetSpecificChild( m_TrailChildId ).SetActive( true );
        base.OnExitPool();
    }
}
