// Engine stand-in: PointerEventData, a pointer (mouse or touch) event with the values the caller gives it.
namespace UnityEngine.EventSystems
{
	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public GameObject pointerEnter { get; set; }
		public GameObject pointerPress { get; set; }
		public GameObject pointerDrag { get; set; }
		public RaycastResult pointerCurrentRaycast { get; set; }
		public RaycastResult pointerPressRaycast { get; set; }
		public bool eligibleForClick { get; set; }
		public int pointerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public float clickTime { get; set; }
		public int clickCount { get; set; }
		public Vector2 scrollDelta { get; set; }
		public bool dragging { get; set; }
		public InputButton button { get; set; }
		public Camera enterEventCamera => pointerCurrentRaycast.module != null ? pointerCurrentRaycast.module.eventCamera : null;
		public Camera pressEventCamera => pointerPressRaycast.module != null ? pointerPressRaycast.module.eventCamera : null;
	}
}
