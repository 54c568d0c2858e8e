// Engine stand-in: Outline, a shadow on four sides (nothing is drawn).
namespace UnityEngine.UI
{
	public class Outline : Shadow
	{
	}
}
