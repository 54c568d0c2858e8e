/*
 * Crowd-control behaviour that pulls its object toward a magnet transform at a constant speed. It
 * stops the object once it is within 0.1 units, and zeroes the velocity when the behaviour
 * finishes.
 */
using UnityEngine;
public class MagnetBehavior : CrowdControledBehaviour 
{
	private Transform m_Magnet;
	private float m_MagnetForce;

	public MagnetBehavior ()
	{
	}

	public override void OnEnter (object[] aParams)
	{
		m_Magnet = aParams [0] as Transform;
		// The second parameter is unboxed, so it must be a boxed float; a boxed int or double
		// throws here.
		m_MagnetForce = (float)aParams [1];
		
		BehaviorDone += OnDone;
	}

	public override void OnUpdate ()
	{
		Vector3 l_Delta = m_Magnet.position - this.transform.position;
		Vector3 l_Velocity;
		// For example, a magnet 3 units away on x with force 5 gives velocity (5, 0, 0), whatever
		// the distance.
		if (l_Delta.magnitude > 0.1f)
		{
			l_Velocity = l_Delta.normalized * m_MagnetForce;
		}
		else
		{
			l_Velocity = Vector3.zero;
		}

		GetComponent<Rigidbody>().velocity = l_Velocity;
	}

	public override void OnInterrupted ()
	{

	}

	private void OnDone()
	{
		BehaviorDone -= OnDone;
		GetComponent<Rigidbody>().velocity = Vector3.zero;
	}

	public void Reset ()
	{

	}

}
