using UnityEngine;

/// <summary> This class holds the references on all the Whiparella gameobject and components. </summary>
public class WhiparellaVisualReference : EnemyVisualReference
{
    public Transform                            m_TailJoint                     ;
    public Transform                            m_ToxicPerfumePosition          ;
    /// <summary>
    /// Contact with this sampler stops the chase and is also required before a tail slash.
    /// </summary>
    public CollisionSampler                     m_DistanceCollisionSampler ;
    /// <summary>
    /// Used both to start a tail slash and to confirm its hit.
    /// </summary>
    public CollisionSampler                     m_TailSlashCollisionSampler ;

}
