// Engine stand-in: ExecuteEvents, sends an event to the enabled handlers on a GameObject.
using System.Linq;

namespace UnityEngine.EventSystems
{
	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, e) => h.OnPointerClick((PointerEventData)e);
		public static readonly EventFunction<IBeginDragHandler> beginDragHandler = (h, e) => h.OnBeginDrag((PointerEventData)e);
		public static readonly EventFunction<IDragHandler> dragHandler = (h, e) => h.OnDrag((PointerEventData)e);
		public static readonly EventFunction<IEndDragHandler> endDragHandler = (h, e) => h.OnEndDrag((PointerEventData)e);
		public static readonly EventFunction<IScrollHandler> scrollHandler = (h, e) => h.OnScroll((PointerEventData)e);
		public static readonly EventFunction<ISelectHandler> selectHandler = (h, e) => h.OnSelect(e);
		public static readonly EventFunction<IDeselectHandler> deselectHandler = (h, e) => h.OnDeselect(e);

		private static T[] Handlers<T>(GameObject target)
		{
			return target == null ? new T[0] : target.GetComponents<Component>().Where(c => c is T && (!(c is Behaviour) || ((Behaviour)c).isActiveAndEnabled)).Cast<T>().ToArray();
		}

		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			var lHandlers = Handlers<T>(target);
			foreach (var lHandler in lHandlers) functor(lHandler, eventData);
			return lHandlers.Length > 0;
		}
	}
}
