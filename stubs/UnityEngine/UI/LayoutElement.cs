// Engine stand-in: LayoutElement, the sizes a layout group would give its object (kept, not applied).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class LayoutElement : UIBehaviour
	{
		public float minHeight { get; set; } = -1f;
	}
}
