/*
 * Scene points where the whip and shield effects spawn, plus the collision sampler that decides
 * whip strike range and hits.
 */
using UnityEngine;
public class WhiparellaSOAVisualReference : WhiparellaVisualReference {

	public Transform m_WhipJoint;
	public Transform m_AnticipationSpawn;
	public Transform m_ShieldOfAbsorbtionFxSpawn;
	public CollisionSampler m_WhipStrikeCollisionSampler; 
}
