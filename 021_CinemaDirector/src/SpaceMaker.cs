/*
 * Clears other bodies out of this object's volume before making it solid. While the collider is a
 * trigger, it samples overlapping objects on the m_ToMove layers, pushes each one away and samples
 * again. Once nothing overlaps, it turns the collider solid and raises OnSpaceMade.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(CollisionSampler))]
public class SpaceMaker : MonoBehaviour
{
    public LayerMask m_ToMove = new LayerMask();

    public bool m_LockY = true;

    private CollisionSampler mCollisionSampler = null;
    public event Action OnSpaceMade = null;

    private void OnEnable()
    {
        GetComponent<Collider>().isTrigger = true;
        mCollisionSampler = GetComponent<CollisionSampler>();
        mCollisionSampler.SampleCollisions(OnCollisionSampled, (LayerMaskConstants)m_ToMove.value);
    }

    private void OnCollisionSampled(List<GameObject> aObjectToMove)
    {
        if(aObjectToMove.Count == 0)
        {
            GetComponent<Collider>().isTrigger = false;
            if (OnSpaceMade != null)
                OnSpaceMade();
        }
        else
        {
            for(int i = 0 ; i < aObjectToMove.Count ; i++)
            {
                Vector3 vForce = aObjectToMove[i].transform.position - transform.position;
                if(m_LockY)
                    vForce.y = 0;
                // Each overlapping object needs a Rigidbody. Bodies already moving at 10 or faster
                // get no extra push; the others gain a velocity change of 2 directed away from
                // this object's position.
                if (aObjectToMove[i].GetComponent<Rigidbody>().velocity.magnitude < 10)
                    aObjectToMove[i].GetComponent<Rigidbody>().AddForce(vForce.normalized*2f, ForceMode.VelocityChange);
            }
            mCollisionSampler.SampleCollisions(OnCollisionSampled, (LayerMaskConstants)m_ToMove.value);
        }
    }
}
