/*
 * Base for objects that can be hit. It holds character data and HP, tells listeners when the
 * object is disabled, and checks whether it stands on terrain or a platform.
 */
using UnityEngine;
using System;
using BelmeZa;

public abstract class HitableObject : UnityBehaviour, ICollisionSamplable
{
    public CharacterData m_HitableObjectData;
    private const float MAX_GROUNDED_HEIGHT = 1.8f;
    /// <summary>
    /// Squared form of MAX_GROUNDED_HEIGHT so the check can compare sqrMagnitude without a square
    /// root.
    /// </summary>
    private const float SQR_MAX_GROUNDED_HEIGHT = 1.8f * 1.8f;

    /// <summary>
    /// Starts at 0 by C# default, so IsDead reports true until a subclass assigns HP.
    /// </summary>
    protected int mHP;

    public abstract void ReceiveHit(HitData aHitData);

    public event Action<GameObject> OnDisabled;

    public virtual CharacterData GetData()
    {
        return m_HitableObjectData;
    }

    public EnemyData GetEnemyData()
    {
        return m_HitableObjectData as EnemyData;
    }

    /// <summary>
    /// Flattens the position onto y = 0, not onto the actual terrain height.
    /// </summary>
    public Vector3 GetPosOnFloor()
    {
        Vector3 lPos = transform.position;
        lPos.y = 0f;

        return lPos;
    }

    protected virtual void OnDisable()
    {
        if (null != OnDisabled)
        {
            OnDisabled(gameObject);
        }
    }

    public bool IsGrounded(bool IsABoulder = false)
    {
        //check for terrain
        RaycastHit lRaycastHit;
        // Casts from 1 unit above the object, 3 units down, against layer 10 only. A hit counts
        // when it lies within 1.8 of the cast origin. Standing at y 0.5 over ground at 0 gives a
        // distance of 1.5, so the object is grounded; at y 1.0 the distance is 2.0, so it is not.
        if (Physics.Raycast(transform.position + Vector3.up, -Vector3.up, out lRaycastHit, 3, 1 << 10))
        {
            float lSqrDist = (transform.position + Vector3.up - lRaycastHit.point).sqrMagnitude;
            if (lSqrDist <= SQR_MAX_GROUNDED_HEIGHT)
            {
                return true;
            }
        }

        //if it is a boulder returns here
        if (IsABoulder == true)
        {
            return false;
        }

        //check if is on something else
        return IsOnSomethingRelevant();
    }

    public bool IsOnSomethingRelevant()
    {
        Collider[] lMovingPlatformHit = Physics.OverlapSphere(transform.position, 2, 1 << 16);
        Collider[] lStaticPlatformHit = Physics.OverlapSphere(transform.position, 2, 1 << 15);
        // Layer 16 needs more than one overlap within radius 2, while any single overlap on layer
        // 15 is enough.
        if ((lMovingPlatformHit != null && lMovingPlatformHit.Length > 1) ||
            (lStaticPlatformHit != null && lStaticPlatformHit.Length > 0))
        {
            return true;
        }

        return false;
    }

    public virtual bool IsDead()
    {
        return mHP <= 0;
    }

    public virtual bool IsTargetable()
    {
        return true;
    }
}
