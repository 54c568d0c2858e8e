// Engine stand-in: HorizontalLayoutGroup, a row layout (children are not moved).
namespace UnityEngine.UI
{
	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}
}
