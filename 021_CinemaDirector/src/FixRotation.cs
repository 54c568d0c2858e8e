/*
 * Records the world rotation at Start and reapplies it every LateUpdate, after Update changes, to
 * hold orientation fixed.
 */
using UnityEngine;

public class FixRotation:MonoBehaviour
{

	private Quaternion initialRot;

	void Start(){
		initialRot = transform.rotation;
	}

	void LateUpdate(){
		transform.rotation = initialRot;
	}
}
