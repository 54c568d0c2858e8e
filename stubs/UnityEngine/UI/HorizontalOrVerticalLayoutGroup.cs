// Engine stand-in: HorizontalOrVerticalLayoutGroup, the base of the row and column layouts.
namespace UnityEngine.UI
{
	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
	}
}
