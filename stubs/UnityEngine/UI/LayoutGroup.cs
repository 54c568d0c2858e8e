// Engine stand-in: LayoutGroup, the base of the layout groups (children are not moved).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class LayoutGroup : UIBehaviour
	{
	}
}
