// Engine stand-in: Canvas, the root of a UI. A root screen-space canvas covers the screen each frame: overlay in
// pixels (world = screen point), camera mode at planeDistance before worldCamera filling its view. It is a
// MonoBehaviour here so the frame loop can refit it (nothing is drawn).
using System.Linq;

namespace UnityEngine
{
	[RequireComponent(typeof(RectTransform))]
	public class Canvas : MonoBehaviour
	{
		public RenderMode renderMode { get; set; }
		public int sortingOrder { get; set; }
		public Camera worldCamera { get; set; }
		public float planeDistance { get; set; } = 100f;

		/// The order the canvas is drawn in: the hierarchy's order, roots in the order they were made.
		public int renderOrder
		{
			get
			{
				int lOrder = 0;
				foreach (GameObject lRoot in EngineLoop.s_GameObjects.Where(g => !g.m_Destroyed && !g.m_IsAsset && g.transform.parent == null).ToArray())
					if (CountTo(lRoot.transform, ref lOrder)) break;
				return lOrder;
			}
		}

		private bool CountTo(Transform aTransform, ref int aOrder)
		{
			if (aTransform == transform) return true;
			aOrder++;
			foreach (Transform lChild in aTransform.m_Children) if (CountTo(lChild, ref aOrder)) return true;
			return false;
		}

		public static void ForceUpdateCanvases()
		{
			foreach (var lCanvas in FindObjectsOfType<Canvas>()) lCanvas.Fit();
		}

		private void OnEnable() { Fit(); }

		private void Update() { Fit(); }

		private void Fit()
		{
			var lRect = transform as RectTransform;
			bool lRoot = transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;
			if (lRect == null || !lRoot || renderMode == RenderMode.WorldSpace) return;
			Camera lCamera = renderMode == RenderMode.ScreenSpaceCamera ? worldCamera : null;
			float lScale = lCamera != null ? 2f * lCamera.HalfHeight(planeDistance) / Screen.height : 1f;
			lRect.anchorMin = lRect.anchorMax = lRect.pivot = new Vector2(0.5f, 0.5f);
			lRect.sizeDelta = new Vector2(Screen.width, Screen.height);
			lRect.localScale = Vector3.one * lScale;
			lRect.rotation = lCamera != null ? lCamera.transform.rotation : Quaternion.identity;
			lRect.position = lCamera != null ? lCamera.transform.position + lCamera.transform.forward * planeDistance : new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
		}
	}
}
