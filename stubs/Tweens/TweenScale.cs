// Stand-in for the UI tweening library: tweens the local scale.
using UnityEngine;

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float aFactor)
	{
		transform.localScale = from * (1f - aFactor) + to * aFactor;
	}
}
