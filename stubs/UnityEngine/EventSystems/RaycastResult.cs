// Engine stand-in: RaycastResult, one hit of an EventSystems raycast.
namespace UnityEngine.EventSystems
{
	public struct RaycastResult
	{
		public GameObject gameObject;
		public BaseRaycaster module;
		public float distance;
		public int index;
		public int depth;
		public int sortingOrder;
		public Vector3 worldPosition;
		public Vector2 screenPosition;

		public bool isValid => module != null && gameObject != null;

		public void Clear() { this = default(RaycastResult); }
	}
}
