// Engine stand-in: Outline, a shadow drawn on four sides.
namespace UnityEngine.UI
{
	public class Outline : Shadow
	{
	}
}
