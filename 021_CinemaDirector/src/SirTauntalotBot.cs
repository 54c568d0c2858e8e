/*
 * Summoned decoy that wanders and absorbs hits: it never dies, is always targetable, and each hit
 * only raises OnHitReceived. OnExitPool must run before Init, because Init plays the summon state
 * on the move animator fetched there. After Move, a fixed-step coroutine walks it forward and
 * turns it in place while the collision sampler reports contacts. ToOut stops the walking and
 * triggers the exit animation.
 */
using BelmeZa;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SirTauntalotBot : HitableObject, IPoolableObject
{
    #region Inspector Values
    [Header("Spawn Out")]
    public string m_ToOutTriggerId = "to_out";

    [Header("Move Animator")]
    public string m_MoveState = "SirTauntalot_Move";
    public string m_SummonState = "SirTauntalot_Summon";
    #endregion
    #region Public Variables
    public Action OnHitReceived;
    public Action OnFootstepReady;

    public FXReference m_FXReference;
    public CollisionSampler m_CollisionSampler;
    #endregion
    #region Private Variables
    private const string MOVE_UPDATE = "MoveUpdate";

    /// <summary>
    /// Objects the sampler currently reports as touching; while this list is not empty the bot
    /// turns instead of walking.
    /// </summary>
    private List<GameObject> m_CollisionList;
    private Animator m_SpawnOutAnimator;
    private Animator m_MoveAnimator;

    private float m_RotationSpeed;
    private float m_PositionSpeed;
    private float m_FootstepInterval;

    private bool m_IsMoving;
    #endregion
    #region Properties Accessor
    public bool IsMoving
    {
        get { return m_IsMoving; }
    }
    #endregion
    #region Init/Exit Management
    public void Init(float a_RotationSpeed, float a_PositionSpeed, float a_FootstepInterval)
    {
        m_CollisionList = new List<GameObject>();
        m_RotationSpeed = a_RotationSpeed;
        m_PositionSpeed = a_PositionSpeed;
        m_FootstepInterval = a_FootstepInterval;

        m_CollisionSampler.OnCollisionStart += OnCollisionStart;
        m_CollisionSampler.OnCollisionEnd += OnCollisionEnd;
        // Random facing from 0 to 360 degrees around the vertical axis.
        transform.eulerAngles = new Vector3(0, UnityEngine.Random.value * 360.0f, 0);

        m_MoveAnimator.Play(m_SummonState);
    }
        
    private void OnCollisionStart(GameObject a_Go)
    {
        m_CollisionList.Add(a_Go);
    }

    private void OnCollisionEnd(GameObject a_Go)
    {
        m_CollisionList.Remove(a_Go);
    }

    public void ToOut()
    {
        m_IsMoving = false;
        // Started and stopped by name, since StopCoroutine with a string only stops coroutines
        // started with that same string.
        StopCoroutine(MOVE_UPDATE);
        m_SpawnOutAnimator.SetTrigger(m_ToOutTriggerId);
    }

    public void Move()
    {
        if (m_IsMoving)
            return;

        m_IsMoving = true;
        StopCoroutine(MOVE_UPDATE);
        // Stopping first ensures that no two movement loops run at once.
        StartCoroutine(MOVE_UPDATE);
    }

    private IEnumerator MoveUpdate()
    {
        WaitForFixedUpdate frame = new WaitForFixedUpdate();
        m_MoveAnimator.Play(m_MoveState);

        bool wasMoving = true;
        float a_Orient = 0.0f;
        float footstepInterval = 0;

        while (true)
        {            
            if (m_CollisionList.Count > 0)
            {
                if(wasMoving)
                {
                    // The turn direction is chosen once per blockage and kept until the way is
                    // clear.
                    a_Orient = UnityEngine.Random.value > 0.5f ? 1 : -1;
                    wasMoving = false;
                }

                // Rotation is per fixed step, not per second: 3 degrees at 50 steps a second turns
                // 150 degrees a second.
                transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y + m_RotationSpeed * a_Orient, transform.eulerAngles.z);                            
            }
            else
            {
                if(!wasMoving)
                {
                    // Resetting to zero makes a footstep fire on the first step after a blockage.
                    footstepInterval = 0;
                    wasMoving = true;
                }

                footstepInterval -= Time.fixedDeltaTime;
                if (footstepInterval <= 0)
                {
                    if (OnFootstepReady != null)
                        OnFootstepReady.Invoke();

                    // With a 0.5 s interval and a 0.02 s fixed step, a footstep fires about every
                    // 25 steps.
                    footstepInterval = m_FootstepInterval;
                }

                // Speed is in units per second, scaled by the fixed step.
                transform.position += transform.forward * m_PositionSpeed * Time.fixedDeltaTime;
            }
            yield return frame;
        }
    }
    #endregion
    #region HitableObject Implementation
    public override bool IsDead()
    {
        return false;
    }

    public override bool IsTargetable()
    {
        return true;
    }

    public override void ReceiveHit(HitData aHitData)
    {
        if (OnHitReceived != null)
            OnHitReceived.Invoke();
    }
    #endregion
    #region IPoolableObject Implementation
    public void OnEnterPool()
    {
        m_IsMoving = false;
        StopCoroutine(MOVE_UPDATE);
        // Clears a pending exit trigger, so a reused bot does not leave straight away.
        m_SpawnOutAnimator.ResetTrigger(m_ToOutTriggerId);
    }

    public void OnExitPool()
    {
        // Child 0 holds the exit animator and child 1 the move animator; the move child's scale is
        // reset to one.
        m_SpawnOutAnimator = m_FXReference.GetSpecificChild(0).GetComponent<Animator>();
                
        GameObject L_MoveChild = m_FXReference.GetSpecificChild(1);
        m_MoveAnimator = L_MoveChild.GetComponent<Animator>();        
        L_MoveChild.transform.localScale = Vector3.one;
    }
    #endregion
}
