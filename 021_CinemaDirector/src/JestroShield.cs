/*
 * A shield that can be hit. It starts as a trigger and stays passable while any knight or enemy
 * overlaps it, pushing each of them outward at every sample. It turns solid once a sample finds
 * nothing. Each hit lowers a counter, and OnBreak is raised when the counter runs out.
 */
using System;
using UnityEngine;

public class JestroShield : HitableObject
{
    private CollisionSampler mCollisionSampler;

    private int mHitToDestroy = 10;
    private int mHitLeftToDestroy = 10;

    public event Action OnBreak;

    public void Init()
    {
        GetComponent<Collider>().isTrigger = true;
        mCollisionSampler = GetComponent<CollisionSampler>();
        mCollisionSampler.SampleCollisions(OnCollisionSampled, LayerMaskConstants.KNIGHT | LayerMaskConstants.ENEMY);
    }

    private void OnCollisionSampled(System.Collections.Generic.List<GameObject> aKnights)
    {
        if (aKnights.Count == 0)
        {
            // The shield only becomes solid once the overlap is empty, so nothing is left trapped
            // inside its collider.
            GetComponent<Collider>().isTrigger = false;
        }
        else
        {
            //Manually pushback knights
            for (int i = 0; i < aKnights.Count; i++)
            {
                Vector3 lPushBackDir =  aKnights[i].transform.position - transform.position;
                // VelocityChange ignores mass, so every body gets the same 1.5 outward push.
                aKnights[i].GetComponent<Rigidbody>().AddForce(lPushBackDir.normalized * 1.5f, ForceMode.VelocityChange);
            }

            //Sample again
            mCollisionSampler.SampleCollisions(OnCollisionSampled, LayerMaskConstants.KNIGHT | LayerMaskConstants.ENEMY);
        }
    }

    public override void ReceiveHit(HitData aHitData)
    {
        mHitLeftToDestroy--;
        // The event fires on every hit at or below zero, not just once. For example,
        // SetHitToDestroy(10) fires it on the tenth hit and on each hit after that.
        if (mHitLeftToDestroy <= 0)
        {
            if (OnBreak != null) OnBreak();
        }
    }

    public void SetHitToDestroy(int aHitCount)
    {
        mHitToDestroy = aHitCount;
        mHitLeftToDestroy = mHitToDestroy;
    }
}
