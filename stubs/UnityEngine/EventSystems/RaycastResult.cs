// Engine stand-in: RaycastResult, one hit of an EventSystems raycast.
namespace UnityEngine.EventSystems
{
	public struct RaycastResult
	{
		public GameObject gameObject;
		public BaseRaycaster module;
		public int depth;
		public int sortingOrder;
	}
}
