// Engine stand-in: Canvas, the root of a UI. A root screen-space canvas covers the screen each frame: overlay in
// pixels (world = screen point), camera mode at planeDistance before worldCamera filling its view; a CanvasScaler
// gives the scale. It is a MonoBehaviour here so the frame loop can refit it (nothing is drawn).
using UnityEngine.UI;

namespace UnityEngine
{
	[RequireComponent(typeof(RectTransform))]
	public class Canvas : MonoBehaviour
	{
		public RenderMode renderMode { get; set; }
		public int sortingOrder { get; set; }
		public bool overrideSorting { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingLayerID { get; set; }
		public Camera worldCamera { get; set; }
		public float planeDistance { get; set; } = 100f;
		public bool pixelPerfect { get; set; }
		public float scaleFactor { get; set; } = 1f;
		public float referencePixelsPerUnit { get; set; } = 100f;

		public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;

		public Canvas rootCanvas
		{
			get
			{
				Canvas lRoot = this;
				foreach (var lCanvas in GetComponentsInParent<Canvas>()) lRoot = lCanvas;
				return lRoot;
			}
		}

		public Rect pixelRect => new Rect(0f, 0f, Screen.width, Screen.height);

		public static void ForceUpdateCanvases()
		{
			foreach (var lCanvas in FindObjectsOfType<Canvas>()) lCanvas.Fit();
		}

		private void OnEnable() { Fit(); }

		private void Update() { Fit(); }

		private void Fit()
		{
			var lRect = transform as RectTransform;
			if (lRect == null || !isRootCanvas || renderMode == RenderMode.WorldSpace) return;
			var lScaler = GetComponent<CanvasScaler>();
			if (lScaler != null) scaleFactor = lScaler.ComputeScale();
			Camera lCamera = renderMode == RenderMode.ScreenSpaceCamera ? worldCamera : null;
			float lScale = scaleFactor;
			if (lCamera != null)
			{
				float lHalf = lCamera.orthographic ? lCamera.orthographicSize : Mathf.Tan(lCamera.fieldOfView * 0.5f * Mathf.Deg2Rad) * planeDistance;
				lScale *= 2f * lHalf / Screen.height;
			}
			lRect.anchorMin = lRect.anchorMax = lRect.pivot = new Vector2(0.5f, 0.5f);
			lRect.sizeDelta = new Vector2(Screen.width, Screen.height) / scaleFactor;
			lRect.localScale = Vector3.one * lScale;
			lRect.rotation = lCamera != null ? lCamera.transform.rotation : Quaternion.identity;
			lRect.position = lCamera != null ? lCamera.transform.position + lCamera.transform.forward * planeDistance : new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
		}
	}
}
