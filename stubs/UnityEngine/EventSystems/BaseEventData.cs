// Engine stand-in: BaseEventData, the event passed to the EventSystems handlers.
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}
}
