// Engine stand-in: EventSystem, the current selection and raycasts over every active raycaster (no input module).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }

		public GameObject currentSelectedGameObject { get; private set; }
		public GameObject firstSelectedGameObject { get; set; }
		public bool alreadySelecting { get; private set; }

		protected override void OnEnable() { current = this; }

		protected override void OnDisable() { if (current == this) current = null; }

		public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (alreadySelecting || selected == currentSelectedGameObject) return;
			alreadySelecting = true;
			ExecuteEvents.Execute(currentSelectedGameObject, pointer, ExecuteEvents.deselectHandler);
			currentSelectedGameObject = selected;
			ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
			alreadySelecting = false;
		}

		/// Hits of every active raycaster, the front-most first.
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			foreach (var lRaycaster in FindObjectsOfType<BaseRaycaster>())
				if (lRaycaster.IsActive()) lRaycaster.Raycast(eventData, raycastResults);
			raycastResults.Sort((a, b) => b.sortingOrder != a.sortingOrder ? b.sortingOrder.CompareTo(a.sortingOrder) : b.depth.CompareTo(a.depth));
		}

		public bool IsPointerOverGameObject()
		{
			var lResults = new List<RaycastResult>();
			RaycastAll(new PointerEventData(this) { position = Input.mousePosition }, lResults);
			return lResults.Count > 0;
		}
	}
}
