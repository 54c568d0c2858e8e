// Engine stand-in: BaseRaycaster, the base of the components that find what a pointer is over.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class BaseRaycaster : UIBehaviour
	{
		public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

		/// The camera the raycaster sees through (none for a screen overlay).
		public abstract Camera eventCamera { get; }

		/// The order of the raycaster among those seen through no camera.
		public virtual int sortOrderPriority { get { return int.MinValue; } }

		/// The order of the raycaster among those of the same sort order priority.
		public virtual int renderOrderPriority { get { return int.MinValue; } }
	}
}
