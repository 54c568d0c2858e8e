// Engine stand-in: EventSystem, the current selection, raycasts over every active raycaster, and each frame its input
// module (a BaseInputModule on the same object) turning input into events.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		private bool m_Selecting;

		public static EventSystem current { get; set; }

		public GameObject currentSelectedGameObject { get; private set; }

		public int pixelDragThreshold { get; set; } = 10;

		protected override void OnEnable() { current = this; }

		protected override void OnDisable() { if (current == this) current = null; }

		protected virtual void Update()
		{
			var lModule = GetComponent<BaseInputModule>();
			if (current == this && lModule != null && lModule.IsActive()) lModule.Process();
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			if (m_Selecting || selected == currentSelectedGameObject) return;
			m_Selecting = true;
			var lEvent = new BaseEventData(this);
			ExecuteEvents.Execute(currentSelectedGameObject, lEvent, ExecuteEvents.deselectHandler);
			currentSelectedGameObject = selected;
			ExecuteEvents.Execute(selected, lEvent, ExecuteEvents.selectHandler);
			m_Selecting = false;
		}

		/// Hits of every active raycaster, the front-most first.
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			foreach (var lRaycaster in FindObjectsOfType<BaseRaycaster>())
				if (lRaycaster.IsActive()) lRaycaster.Raycast(eventData, raycastResults);
			raycastResults.Sort(RaycastComparer);
		}

		/// As the engine orders them: between raycasters, the deeper camera first when both see through one, then the
		/// overlay's sorting order and the canvas drawn last; then the hit's sorting order and its depth in the hierarchy.
		private static int RaycastComparer(RaycastResult lhs, RaycastResult rhs)
		{
			if (lhs.module != rhs.module && lhs.module != null && rhs.module != null)
			{
				Camera lLeftCamera = lhs.module.eventCamera, lRightCamera = rhs.module.eventCamera;
				if (lLeftCamera != null && lRightCamera != null && lLeftCamera.depth != lRightCamera.depth)
					return lRightCamera.depth.CompareTo(lLeftCamera.depth);
				if (lhs.module.sortOrderPriority != rhs.module.sortOrderPriority)
					return rhs.module.sortOrderPriority.CompareTo(lhs.module.sortOrderPriority);
				if (lhs.module.renderOrderPriority != rhs.module.renderOrderPriority)
					return rhs.module.renderOrderPriority.CompareTo(lhs.module.renderOrderPriority);
			}
			return lhs.sortingOrder != rhs.sortingOrder ? rhs.sortingOrder.CompareTo(lhs.sortingOrder) : rhs.depth.CompareTo(lhs.depth);
		}
	}
}
