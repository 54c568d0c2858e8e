// Engine stand-in: IPointerEnterHandler, an EventSystems handler interface.
namespace UnityEngine.EventSystems
{
	public interface IPointerEnterHandler : IEventSystemHandler
	{
		void OnPointerEnter(PointerEventData eventData);
	}
}
