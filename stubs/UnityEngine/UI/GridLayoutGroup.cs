// Engine stand-in: GridLayoutGroup, a grid layout (children are not moved).
namespace UnityEngine.UI
{
	public class GridLayoutGroup : LayoutGroup
	{
	}
}
