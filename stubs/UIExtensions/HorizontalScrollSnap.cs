// Stand-in for the UI extensions library: the paged horizontal scroll view (nothing is laid out, so Invalidate, which
// goes back to the first page, has nothing to move).
namespace UnityEngine.UI.Extensions
{
	public class HorizontalScrollSnap : MonoBehaviour
	{
		public void Invalidate() { }
	}
}
