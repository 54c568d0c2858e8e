/*
 * A floss effect that follows an enemy until it is told to fly to the caster, and reports when it
 * touches a knight-layer object. Init hooks collision, stores the speed and both characters and
 * points the follow script at the enemy. StartMoveToKnight detaches from the enemy once and moves
 * towards the destination every frame. On contact, OnHit raises OnCollected and then Kill stops
 * the movement, unhooks collision and returns the child PlayingFX to its pool.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class CandyFlossProjectile : UnityBehaviour, IPoolableObject
{
    public event System.Action<CandyFlossProjectile> OnCollected;

    public CollisionSampler                     m_CollisionSampler;
    public SimpleFollow                         m_FollowScript;

    /// <summary>
    /// True once the floss is travelling; it blocks a restart and makes OnHit ignore contact while
    /// the floss still follows its enemy.
    /// </summary>
    private bool                                mIsActivated;
    private float                               m_FloatSpeed;
    private CharacterController                 m_Destination;
    /// <summary>
    /// Public so CandyFlossPower can match floss to a dying enemy; nulled once the floss starts
    /// travelling.
    /// </summary>
    public CharacterController                  m_Enemy;

    public void Init(CharacterController aKnight, CharacterController aEnemy, float aMoveSpeed)
    {
        // Each Init adds the collision handler; OnHit and Kill remove it.
        m_CollisionSampler.OnCollisionStart += OnHit;
        m_FloatSpeed                         = aMoveSpeed;
        m_Destination                        = aKnight;
        m_Enemy                              = aEnemy;
        m_FollowScript.m_Target              = m_Enemy.transform;
        mIsActivated                         = false;
    }

    public void StartMoveToKnight()
    {
        if (!mIsActivated)
        {
            mIsActivated = true;
            RemoveEnemyRef();
            StartCoroutine("MakeProjectileTravel");
        }
    }

    public void RemoveEnemyRef()
    {
        m_FollowScript.OnEnterPool();
        m_Enemy                              = null;
    }

    private IEnumerator MakeProjectileTravel()
    {
        while (mIsActivated)
        {
            // The destination's position is read each frame, so the floss tracks a moving caster.
            MoveToTarget(m_Destination);
            yield return null;
        }
    }

    private void MoveToTarget(CharacterController aTarget)
    {
        // Moves at most speed × deltaTime without overshooting: speed 10 at 60 fps moves about
        // 0.17 units per frame.
        transform.position  = Vector3.MoveTowards(transform.position, aTarget.Position, m_FloatSpeed * Time.deltaTime);
    }

    public void Kill()
    {
        StopCoroutine("MakeProjectileTravel");
        m_CollisionSampler.OnCollisionStart -= OnHit;
        PlayingFX lPlayingFX = GetComponentInChildren<PlayingFX>();
        if (lPlayingFX)
        {
            lPlayingFX.AddToPool();
            lPlayingFX           = null;
        }
    }

    protected void OnHit(GameObject aOther)
    {
        // Contact counts only after StartMoveToKnight and only with the knight layer.
        if (mIsActivated && aOther.layer == LayerConstants.KNIGHT)
        {
            m_CollisionSampler.OnCollisionStart -= OnHit;
            
            if ( OnCollected != null )
            {
                OnCollected(this);
            }
            Kill();
        }
    }

    public void OnEnterPool()
    {
    }

    public void OnExitPool()
    {
    }
}
