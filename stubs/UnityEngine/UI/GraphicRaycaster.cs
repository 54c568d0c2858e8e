// Engine stand-in: GraphicRaycaster, finds the raycast-target graphics of its canvas under a screen point.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : BaseRaycaster
	{
		public override Camera eventCamera
		{
			get
			{
				var lCanvas = GetComponent<Canvas>();
				return lCanvas == null || lCanvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : lCanvas.worldCamera;
			}
		}

		/// An overlay canvas is drawn over the cameras, in its sorting order.
		public override int sortOrderPriority
		{
			get
			{
				var lCanvas = GetComponent<Canvas>();
				return lCanvas != null && lCanvas.renderMode == RenderMode.ScreenSpaceOverlay ? lCanvas.sortingOrder : base.sortOrderPriority;
			}
		}

		/// Overlay canvases of one sorting order are drawn in the hierarchy's order.
		public override int renderOrderPriority
		{
			get
			{
				var lCanvas = GetComponent<Canvas>();
				return lCanvas != null && lCanvas.renderMode == RenderMode.ScreenSpaceOverlay ? lCanvas.renderOrder : base.renderOrderPriority;
			}
		}

		/// Graphics later in the hierarchy are drawn on top, so they get a greater depth.
		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			var lCanvas = GetComponent<Canvas>();
			Camera lCamera = eventCamera;
			var lGraphics = GetComponentsInChildren<Graphic>();
			for (int i = 0; i < lGraphics.Length; i++)
			{
				var lGraphic = lGraphics[i];
				if (!lGraphic.raycastTarget || !lGraphic.IsActive()) continue;
				if (System.Array.Exists(lGraphic.GetComponentsInParent<CanvasGroup>(), g => g.enabled && !g.blocksRaycasts)) continue;
				if (!RectTransformUtility.RectangleContainsScreenPoint(lGraphic.rectTransform, eventData.position, lCamera)) continue;
				resultAppendList.Add(new RaycastResult
				{
					gameObject = lGraphic.gameObject,
					module = this,
					depth = i,
					sortingOrder = lCanvas != null ? lCanvas.sortingOrder : 0
				});
			}
		}
	}
}
