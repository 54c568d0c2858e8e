// Engine stand-in: IScrollHandler, an EventSystems handler interface.
namespace UnityEngine.EventSystems
{
	public interface IScrollHandler : IEventSystemHandler
	{
		void OnScroll(PointerEventData eventData);
	}
}
