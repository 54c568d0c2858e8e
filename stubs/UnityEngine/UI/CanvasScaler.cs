// Engine stand-in: CanvasScaler, the scale its Canvas applies for the screen size.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode { ConstantPixelSize = 0, ScaleWithScreenSize = 1, ConstantPhysicalSize = 2 }
		public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }

		public ScaleMode uiScaleMode = ScaleMode.ConstantPixelSize;
		public float scaleFactor = 1f;
		public float referencePixelsPerUnit = 100f;
		public Vector2 referenceResolution = new Vector2(800f, 600f);
		public ScreenMatchMode screenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
		[Range(0f, 1f)] public float matchWidthOrHeight;

		/// Screen pixels a canvas unit (physical size is taken as constant pixels).
		public float ComputeScale()
		{
			if (uiScaleMode != ScaleMode.ScaleWithScreenSize) return scaleFactor;
			float lW = Screen.width / referenceResolution.x, lH = Screen.height / referenceResolution.y;
			switch (screenMatchMode)
			{
				case ScreenMatchMode.Expand: return Mathf.Min(lW, lH);
				case ScreenMatchMode.Shrink: return Mathf.Max(lW, lH);
				default: return Mathf.Pow(2f, Mathf.Lerp(Mathf.Log(lW, 2f), Mathf.Log(lH, 2f), matchWidthOrHeight));
			}
		}
	}
}
