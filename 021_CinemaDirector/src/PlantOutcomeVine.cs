/*
 * Moves one pooled vine FX along a direction with its rigidbody and damages each enemy it touches
 * at most once. Init stores the settings, subscribes OnObjectHit to the CollisionSampler and
 * starts MoveForward. KillVine removes the subscription, returns the FX to its pool and freezes
 * the body. The pool callbacks stop coroutines on entry and turn physics back on at exit, so Init
 * must run again for each launch.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

using BelmeZa;

public class PlantOutcomeVine : UnityBehaviour, IPoolableObject
{
    #region CONSTANT
    /// <summary>
    /// MoveForward compares this against summed Time.deltaTime, so a vine is killed after about 7
    /// seconds of frames.
    /// </summary>
    private const float MAX_DISTANCE = 7f;
    #endregion
    
    #region FIELD
    public Rigidbody              mBody;
    public CollisionSampler       mSampler;
    
    private PlantOutcomeData      mData;
    private bool                  mIsRolling;
    private HitData               mHitData;
    private Vector3               mTravelDir;
    private float                 mDistanceTraveled;
    private float                 mTravelSpeed;
    #endregion
    
    /// <summary>
    /// Enemies already hit during this launch. Init rebuilds the list and KillVine nulls it, which
    /// limits a vine to one hit per enemy per launch.
    /// </summary>
    private List<CharacterController> mHitEnemies;
    
    public void Init(PlantOutcomeData aData, Vector3 direction, HitData aHitData, float aMovementSpeed)
    {
        mTravelDir             = direction;
        mHitData               = aHitData;
        mData                  = aData;
        mTravelSpeed           = aMovementSpeed;
        
        mDistanceTraveled      = 0.0f;
        
        mSampler.OnCollisionStart += OnObjectHit;
        mHitEnemies                = new List<CharacterController>();
        
        mIsRolling                = true;
        StartCoroutine("MoveForward");
    }
    
    IEnumerator MoveForward()
    {
        while(true)
        {
            // The push only happens below the target speed. From rest, a VelocityChange of 4 (the
            // default speed) along the normalized direction brings the body straight to 4. No more
            // force is added while it stays at or above that.
            if(mBody.velocity.magnitude < mTravelSpeed)
            {
                mBody.AddForce(mTravelDir.normalized * mTravelSpeed, ForceMode.VelocityChange);
            }
            mDistanceTraveled += Time.deltaTime;
            if(mDistanceTraveled >= MAX_DISTANCE)
            {
                KillVine();                    
            }
            yield return new WaitForEndOfFrame();
        }
    }
    
    void OnObjectHit(GameObject aHitObject)
    {
        // Only objects on the enemy layer that carry a CharacterController count. The list check
        // stops repeat hits while the vine keeps touching the same enemy.
        if(aHitObject.layer == LayerConstants.ENEMY)
        {
            CharacterController hitCharacter = aHitObject.GetComponent<CharacterController>();
            if(hitCharacter && !mHitEnemies.Contains(hitCharacter))
            {
                mHitEnemies.Add(hitCharacter);
                hitCharacter.ReceiveHit(mHitData);
                MonoSingleton<FXManager>.Instance.PlayFX(   mData.mImpactFX,
                             hitCharacter.Position, Vector3.zero,
                             mData.m_Duration, "Power", mData.m_Duration - 1f);
            
            }
        }
    }
    
    public void KillVine()
    {
        // The flag makes the unsubscribe and the pool return happen once, even when KillVine runs
        // again from OnEnterPool or from later frames of MoveForward.
        if(mIsRolling)
        {
            mIsRolling = false;
            mSampler.OnCollisionStart -= OnObjectHit;
            PlayingFX fx = GetComponent<PlayingFX>();
            if(fx)
            {
                fx.AddToPool();
                fx = null;
            }
        }
        if(mHitEnemies != null)
        {
            mHitEnemies.Clear();
            mHitEnemies = null;
        }
        
        // The body is made kinematic and reset to rest at the origin. OnExitPool clears
        // isKinematic so the pushes work on the next launch.
        mBody.isKinematic = true;
        mBody.velocity = Vector3.zero;
        mBody.angularVelocity = Vector3.zero;
        mBody.position = Vector3.zero;
    }

    #region POOL
    public void OnEnterPool()
    {
        // Stopping coroutines first keeps MoveForward from running on a pooled vine once KillVine
        // has cleared its state.
        StopAllCoroutines();
        KillVine();
    }

    public void OnExitPool()
    {
        mBody.isKinematic = false;
    }
    #endregion
}
