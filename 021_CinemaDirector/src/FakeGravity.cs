/*
 * Adds constant downward acceleration to the Rigidbody each physics step, regardless of its mass.
 */
using UnityEngine;

public class FakeGravity : MonoBehaviour
{
	public float Strength = -34f;

	protected void FixedUpdate()
	{
		GetComponent<Rigidbody>().AddForce(0f, Strength, 0f, ForceMode.Acceleration);
	}
}
