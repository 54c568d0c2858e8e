// Stand-in for the UI tweening library: tweens the colour of the object's UI graphic, else of its renderer's material.
using UnityEngine;
using UnityEngine.UI;

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void OnUpdate(float aFactor)
	{
		Color lValue = Color.Lerp(from, to, aFactor);
		Graphic lGraphic = GetComponent<Graphic>();
		Renderer lRenderer = GetComponent<Renderer>();
		if (lGraphic != null) lGraphic.color = lValue;
		else if (lRenderer != null) lRenderer.material.color = lValue;
	}
}
