// Engine stand-in: VerticalLayoutGroup, a column layout (settings only).
namespace UnityEngine.UI
{
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}
}
