// Engine stand-in: VerticalLayoutGroup, a column layout (children are not moved).
namespace UnityEngine.UI
{
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}
}
