// Engine stand-in: IEventSystemHandler, the base of every EventSystems handler interface.
namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler
	{
	}
}
