// Engine stand-in: PointerEventData, a pointer (mouse or touch) event: where it is, what it is over, pressed and dragged.
namespace UnityEngine.EventSystems
{
	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public Vector2 scrollDelta { get; set; }
		public InputButton button { get; set; }
		public RaycastResult pointerCurrentRaycast { get; set; }
		public GameObject pointerEnter { get; set; }
		public GameObject pointerPress { get; set; }
		public GameObject pointerDrag { get; set; }
		public bool eligibleForClick { get; set; }
		public bool dragging { get; set; }
	}
}
