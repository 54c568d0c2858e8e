// Engine stand-in: IPointerDownHandler, an EventSystems handler interface.
namespace UnityEngine.EventSystems
{
	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}
}
