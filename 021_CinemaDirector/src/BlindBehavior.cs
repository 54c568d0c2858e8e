/*
 * Spins the character in place at one full turn per second.
 */
using UnityEngine;

public class BlindBehavior : CrowdControledBehaviour
{
	public override void OnUpdate()
	{
		transform.Rotate(0f, 360 * Time.deltaTime, 0f);
	}
}
