// Stand-in for the UI tweening library: tweens the local (or world) position.
using UnityEngine;

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	public bool worldSpace;

	protected override void OnUpdate(float aFactor)
	{
		Vector3 lValue = from * (1f - aFactor) + to * aFactor;
		if (worldSpace) transform.position = lValue;
		else transform.localPosition = lValue;
	}
}
