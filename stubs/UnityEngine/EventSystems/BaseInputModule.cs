// Engine stand-in: BaseInputModule, the base of the components that turn input into events; its EventSystem runs it each frame.
namespace UnityEngine.EventSystems
{
	[RequireComponent(typeof(EventSystem))]
	public abstract class BaseInputModule : UIBehaviour
	{
		public abstract void Process();
	}
}
