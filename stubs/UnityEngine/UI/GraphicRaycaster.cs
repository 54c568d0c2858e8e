// Engine stand-in: GraphicRaycaster, finds the raycast-target graphics of its canvas under a screen point.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : BaseRaycaster
	{
		public bool ignoreReversedGraphics = true;

		public override Camera eventCamera
		{
			get
			{
				var lCanvas = GetComponent<Canvas>();
				return lCanvas == null || lCanvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : lCanvas.worldCamera;
			}
		}

		private static bool BlocksRaycasts(Transform aTransform)
		{
			for (var t = aTransform; t != null; t = t.parent)
			{
				var lGroup = t.GetComponent<CanvasGroup>();
				if (lGroup == null || !lGroup.enabled) continue;
				if (!lGroup.blocksRaycasts) return false;
				if (lGroup.ignoreParentGroups) break;
			}
			return true;
		}

		/// Graphics later in the hierarchy are drawn on top, so they get a greater depth.
		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			var lCanvas = GetComponent<Canvas>();
			var lGraphics = GetComponentsInChildren<Graphic>();
			for (int i = 0; i < lGraphics.Length; i++)
			{
				var lGraphic = lGraphics[i];
				if (!lGraphic.raycastTarget || !lGraphic.IsActive() || !BlocksRaycasts(lGraphic.transform)) continue;
				if (!RectTransformUtility.RectangleContainsScreenPoint(lGraphic.rectTransform, eventData.position, eventCamera)) continue;
				resultAppendList.Add(new RaycastResult
				{
					gameObject = lGraphic.gameObject,
					module = this,
					depth = i,
					sortingOrder = lCanvas != null ? lCanvas.sortingOrder : 0,
					screenPosition = eventData.position
				});
			}
		}
	}
}
