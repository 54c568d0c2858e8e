// Engine stand-in: GraphicRaycaster, finds the raycast-target graphics of its canvas under a screen point.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : BaseRaycaster
	{
		/// Graphics later in the hierarchy are drawn on top, so they get a greater depth.
		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			var lCanvas = GetComponent<Canvas>();
			Camera lCamera = lCanvas == null || lCanvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : lCanvas.worldCamera;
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
					depth = i,
					sortingOrder = lCanvas != null ? lCanvas.sortingOrder : 0
				});
			}
		}
	}
}
