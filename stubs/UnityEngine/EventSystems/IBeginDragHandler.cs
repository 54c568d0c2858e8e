// Engine stand-in: IBeginDragHandler, an EventSystems handler interface.
namespace UnityEngine.EventSystems
{
	public interface IBeginDragHandler : IEventSystemHandler
	{
		void OnBeginDrag(PointerEventData eventData);
	}
}
