// Engine stand-in: StandaloneInputModule, turns the mouse (the left button; a touch is the same pointer) into pointer
// events on what the EventSystem's raycasts find at Input.mousePosition: enter/exit, down, up, click, drag and scroll.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
	public class StandaloneInputModule : BaseInputModule
	{
		private readonly List<RaycastResult> m_Hits = new List<RaycastResult>();
		private List<GameObject> m_Hovered = new List<GameObject>();
		private PointerEventData m_Pointer;

		public override void Process()
		{
			EventSystem lSystem = GetComponent<EventSystem>();
			Vector2 lPosition = Input.mousePosition;
			if (m_Pointer == null) m_Pointer = new PointerEventData(lSystem) { position = lPosition };
			PointerEventData lPointer = m_Pointer;
			lPointer.delta = lPosition - lPointer.position;
			lPointer.position = lPosition;
			lPointer.scrollDelta = Input.mouseScrollDelta;
			lPointer.button = PointerEventData.InputButton.Left;
			lSystem.RaycastAll(lPointer, m_Hits);
			lPointer.pointerCurrentRaycast = m_Hits.FirstOrDefault();
			GameObject lOver = lPointer.pointerCurrentRaycast.gameObject;

			HandleEnterAndExit(lPointer, lOver);
			if (Input.GetMouseButtonDown(0)) Press(lSystem, lPointer, lOver);
			if (Input.GetMouseButtonUp(0)) Release(lPointer, lOver);
			if (lPointer.pointerDrag != null && lPointer.delta != Vector2.zero) Drag(lSystem, lPointer);
			if (lPointer.scrollDelta != Vector2.zero)
				ExecuteEvents.ExecuteHierarchy(lOver, lPointer, ExecuteEvents.scrollHandler);
		}

		/// Exit to the objects the pointer left, enter to those it is now over (the object and the ones above it).
		private void HandleEnterAndExit(PointerEventData aPointer, GameObject aOver)
		{
			var lChain = new List<GameObject>();
			for (Transform t = aOver == null ? null : aOver.transform; t != null; t = t.parent) lChain.Add(t.gameObject);
			foreach (GameObject lLeft in m_Hovered.Where(g => !lChain.Contains(g)).ToArray())
				ExecuteEvents.Execute(lLeft, aPointer, ExecuteEvents.pointerExitHandler);
			foreach (GameObject lEntered in lChain.Where(g => !m_Hovered.Contains(g)).ToArray())
				ExecuteEvents.Execute(lEntered, aPointer, ExecuteEvents.pointerEnterHandler);
			m_Hovered = lChain;
			aPointer.pointerEnter = aOver;
		}

		private static void Press(EventSystem aSystem, PointerEventData aPointer, GameObject aOver)
		{
			aPointer.pressPosition = aPointer.position;
			aPointer.eligibleForClick = true;
			aPointer.dragging = false;
			aPointer.delta = Vector2.zero;
			// A press elsewhere than on the selected object's selectable clears the selection.
			if (ExecuteEvents.GetEventHandler<ISelectHandler>(aOver) != aSystem.currentSelectedGameObject) aSystem.SetSelectedGameObject(null);
			aPointer.pointerPress = ExecuteEvents.ExecuteHierarchy(aOver, aPointer, ExecuteEvents.pointerDownHandler)
				?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(aOver);
			aPointer.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(aOver);
		}

		/// Up to what was pressed, a click when released over the same object, and the end of a drag.
		private static void Release(PointerEventData aPointer, GameObject aOver)
		{
			ExecuteEvents.Execute(aPointer.pointerPress, aPointer, ExecuteEvents.pointerUpHandler);
			if (aPointer.eligibleForClick && aPointer.pointerPress != null && aPointer.pointerPress == ExecuteEvents.GetEventHandler<IPointerClickHandler>(aOver))
				ExecuteEvents.Execute(aPointer.pointerPress, aPointer, ExecuteEvents.pointerClickHandler);
			if (aPointer.pointerDrag != null && aPointer.dragging)
				ExecuteEvents.Execute(aPointer.pointerDrag, aPointer, ExecuteEvents.endDragHandler);
			aPointer.eligibleForClick = aPointer.dragging = false;
			aPointer.pointerPress = aPointer.pointerDrag = null;
		}

		/// A drag begins once the pointer has moved the drag threshold from where it was pressed; it cancels the press.
		private static void Drag(EventSystem aSystem, PointerEventData aPointer)
		{
			if (!aPointer.dragging && (aPointer.pressPosition - aPointer.position).sqrMagnitude >= aSystem.pixelDragThreshold * aSystem.pixelDragThreshold)
			{
				ExecuteEvents.Execute(aPointer.pointerDrag, aPointer, ExecuteEvents.beginDragHandler);
				aPointer.dragging = true;
			}
			if (!aPointer.dragging) return;
			if (aPointer.pointerPress != aPointer.pointerDrag)
			{
				ExecuteEvents.Execute(aPointer.pointerPress, aPointer, ExecuteEvents.pointerUpHandler);
				aPointer.eligibleForClick = false;
				aPointer.pointerPress = null;
			}
			ExecuteEvents.Execute(aPointer.pointerDrag, aPointer, ExecuteEvents.dragHandler);
		}
	}
}
