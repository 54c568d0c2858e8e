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
			raycastResults.Sort((a, b) => b.sortingOrder != a.sortingOrder ? b.sortingOrder.CompareTo(a.sortingOrder) : b.depth.CompareTo(a.depth));
		}
	}
}
