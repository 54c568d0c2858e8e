// Engine stand-in: PointerEventData, a pointer (mouse or touch) event with the values the caller gives it.
namespace UnityEngine.EventSystems
{
	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 scrollDelta { get; set; }
		public InputButton button { get; set; }
	}
}
