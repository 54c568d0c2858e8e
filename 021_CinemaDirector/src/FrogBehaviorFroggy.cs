/*
 * Holds inspector references to the frog's animator, collider, sampler, body and root, which
 * FrogBehaviorFrogSquash.Init reads.
 */
using UnityEngine;

public class FrogBehaviorFroggy : MonoBehaviour
{
	public Animator					m_Animator;
	public BoxCollider			m_Collider;
	public CollisionSampler m_Sampler;
	public Rigidbody				m_Body;
	public Transform m_RootTransform;
}
