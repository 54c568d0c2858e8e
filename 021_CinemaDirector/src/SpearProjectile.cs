/*
 * Drives a pooled thrown spear. Shoot resets the per-throw state, sets a launch velocity and
 * starts a countdown that returns the spear to its pool. In flight, Update spins the spear. The
 * first hit in OnHit stops it, damages a hitable knight or enemy with an impact FX, and then
 * either sticks it to a knight's chest bone or kills it. Update kills a stuck spear once its
 * knight is gone, loses its visual or turns invincible.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class SpearProjectile : Projectile
{
    /// <summary>
    /// Height used for the vertical launch speed sqrt(2 * g * height) in BallisticVelocity.
    /// </summary>
    public float m_BalisticHeight = 1f;
    /// <summary>
    /// Seconds from Shoot until WaitAndDisappear returns the spear, whether it is flying or stuck.
    /// </summary>
    public float m_TimeToDisappear = 5f;
    public float m_SpearSpeed = 25f;

    //=========================================================================
    //methods
    //=========================================================================

	#region Public Methods
    //internal
    private int mDamage;
    private CharacterController mThrower;
    private KnightController m_KnightController;
    private bool m_HasHitSomething;
    private float mDisapearTimeLeft;
    private RData m_ImpactFX;
    private List<FXColor> m_HitFXColors;

    //API
    public void Shoot(Vector3 aTarget, int aDamage, CharacterController aThrower, RData aImpactFX, List<FXColor> aHitFXColors = null)
    {
        mThrower = aThrower;
        mDamage = aDamage;
        // Each per-throw field is reset because the same pooled object is thrown again.
        m_HasHitSomething = false;
        transform.GetComponent<Rigidbody>().isKinematic = false;
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        mDisapearTimeLeft = m_TimeToDisappear;
        m_ImpactFX = aImpactFX;
        m_HitFXColors = aHitFXColors;
        transform.localScale = Vector3.one;
        m_KnightController = null;
        // The launch velocity is set only after isKinematic is turned off.
        GetComponent<Rigidbody>().velocity = BallisticVelocity( aTarget, transform.position, m_BalisticHeight);
        GetComponent<Collider>().enabled = true;

        // Without a thrower, the layer mask keeps its previous setting.
        if(aThrower != null)
        {
            InitLayerMask(aThrower.IsAlly());
        }

        // Started by name; the countdown uses mDisapearTimeLeft as set above.
        StartCoroutine("WaitAndDisappear");
    }

    private Vector3 BallisticVelocity( Vector3 aTarget, Vector3 aFrom, float aMaxHeight ) {
        Vector3 toTarget = aTarget-aFrom;
        Vector3 gravity = Physics.gravity;

        FakeGravity fakeGravity = GetComponent<FakeGravity>();
        // FakeGravity's Strength is added to the gravity's y before its magnitude is taken.
        if( fakeGravity != null ) gravity.y += fakeGravity.Strength;

        // Direction and speed come from m_SpearSpeed; the y of this vector is then overwritten.
        Vector3 v = toTarget.normalized * m_SpearSpeed;
        float vy = Mathf.Sqrt( 2f * gravity.magnitude * aMaxHeight );
        // With a gravity magnitude of 9.81 and a height of 1, vy = sqrt(19.62) ≈ 4.43. Throwing
        // from y 2 at a target at y 0 subtracts 2, giving 2.43.
        v.y = vy - (aFrom.y-aTarget.y);

        return v;
    }

    private void Start()
    {

    }

    private void Update()
    {
        if(!m_HasHitSomething)
        {
            // Spins at 200 degrees per second about its own forward axis.
            transform.RotateAround(transform.position, transform.forward, Time.deltaTime * 200);
        }
        else
        {
            // A stuck spear is killed once its knight is missing, has no visual or is invincible.
            if(m_KnightController == null || m_KnightController.VisualReference == null || m_KnightController.IsInvincible)
            {
                Kill();
            }
        }
    }

    public override void OnEnterPool()
    {
        // Shoot turns the collider back on, so a spear in the pool cannot register hits.
        GetComponent<Collider>().enabled = false;
        base.OnEnterPool();
    }

    public override void OnExitPool()
    {
        base.OnExitPool();
    }

    public override void Kill()
    {
        // Kill returns the object through its PlayingFX, if it has one.
        PlayingFX lPlayingFX = GetComponent<PlayingFX>();

        if(lPlayingFX != null)
        {
            lPlayingFX.AddToPool();
            lPlayingFX = null;
        }
    }
	#endregion

	#region Private and Protected Methods
    protected override void OnHit(Collider other)
    {
        // Only the first collision counts.
        if(m_HasHitSomething)
        {
            return;
        }

        m_HasHitSomething = true;
        // Freezes the spear so it stays where it hit.
        GetComponent<Collider>().enabled = false;
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        transform.GetComponent<Rigidbody>().isKinematic = true;
        
        if(other.gameObject.layer == LayerConstants.KNIGHT || other.gameObject.layer == LayerConstants.ENEMY)
        {
            HitableObject otherhitableObject = other.GetComponent<HitableObject>();
            
            HitData hitData = new HitData(mDamage, mThrower, null);

            if(otherhitableObject != null)
            {
                // The impact FX plays 1 unit above the target and is tinted only when hit colours
                // were passed to Shoot.
                PlayingFX lPlayingFX = MonoSingleton<FXManager>.Instance.PlayFX(m_ImpactFX, other.transform.position + Vector3.up, Quaternion.identity.eulerAngles, 5f, "CombatSpecific");
                if(m_HitFXColors != null)
                {
                    lPlayingFX.SetFxColor(m_HitFXColors);
                }
                otherhitableObject.ReceiveHit(hitData);
            }

            CharacterController otherControllerChara = other.GetComponent<CharacterController>();
            
            // The spear sticks only to a non-invincible knight that has a visual reference; any
            // other knight or enemy hit kills it.
            bool attachedToKnight = otherControllerChara && !otherControllerChara.IsInvincible && otherControllerChara.IsKnight() && otherControllerChara.VisualReference;
            
            if(attachedToKnight)
            {
                m_KnightController = otherControllerChara as KnightController;
                // Parenting to the chest bone makes the spear follow the knight until Update or
                // the countdown removes it.
                gameObject.transform.parent = m_KnightController.KnightVisualRef.ChestBone;
            }
            else
            {
                Kill();
            }
        }
        else
        {
            Kill();
        }
    }

    public override void Bounce(Vector3 aDirection)
    {
        // The component is fetched before base.Bounce. After the bounce, a random torque of 0 to
        // 100 on each axis tumbles the spear, and trajectory prediction is turned off.
        TrajectoryPrediction lTrajectoryPrediction = GetComponent<TrajectoryPrediction>();
        base.Bounce(aDirection);

        GetComponent<Rigidbody>().AddTorque(new Vector3(UnityEngine.Random.Range(0f, 100f), UnityEngine.Random.Range(0f, 100f), UnityEngine.Random.Range(0f, 100f)));

        if(lTrajectoryPrediction != null)
        {
            lTrajectoryPrediction.enabled = false;
        }
    }

    private IEnumerator WaitAndDisappear()
    {        
        while(mDisapearTimeLeft > 0)
        {
            mDisapearTimeLeft -= Time.deltaTime;
            yield return null;
        }

        // Unparented first so a spear stuck to a chest bone leaves the knight before it goes back
        // to the pool.
        this.gameObject.transform.parent = null;

        PlayingFX lPlayingFX = GetComponent<PlayingFX>();

        if(lPlayingFX != null)
        {
            lPlayingFX.AddToPool();
            lPlayingFX = null;
        }
    }    
	#endregion
}
