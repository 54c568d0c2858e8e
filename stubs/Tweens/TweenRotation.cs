// Stand-in for the UI tweening library: tweens the local rotation between two sets of euler angles.
using UnityEngine;

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float aFactor)
	{
		transform.localRotation = Quaternion.Euler(from * (1f - aFactor) + to * aFactor);
	}
}
