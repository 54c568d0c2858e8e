// Engine stand-in: ISubmitHandler, an EventSystems handler interface.
namespace UnityEngine.EventSystems
{
	public interface ISubmitHandler : IEventSystemHandler
	{
		void OnSubmit(BaseEventData eventData);
	}
}
