/*
 * Every frame, while m_AttachTo is set, moves this object onto the target's position and rotation,
 * each switchable by a flag, and then adds m_LocalOffset.
 */
using UnityEngine;

public class AttachToTransform : MonoBehaviour {

	public Transform m_AttachTo;
	public bool m_FollowPosition = true;
	public bool m_FollowOrientation = true;
	public Vector3 m_LocalOffset = Vector3.zero;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if( m_AttachTo != null )
		{
			if( m_FollowPosition )
			{
				transform.position = m_AttachTo.position;
			}

			// The offset is added along world axes, not rotated with the target.
			transform.position += m_LocalOffset;

			if( m_FollowOrientation )
			{
				transform.rotation = m_AttachTo.rotation;
			}
		}
	}
}
