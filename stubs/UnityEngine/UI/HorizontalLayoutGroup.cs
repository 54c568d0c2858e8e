// Engine stand-in: HorizontalLayoutGroup, a row layout (settings only).
namespace UnityEngine.UI
{
	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}
}
