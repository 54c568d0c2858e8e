// Engine stand-in: IDeselectHandler, an EventSystems handler interface.
namespace UnityEngine.EventSystems
{
	public interface IDeselectHandler : IEventSystemHandler
	{
		void OnDeselect(BaseEventData eventData);
	}
}
