// Engine stand-in: Shadow, a drop-shadow effect (nothing is drawn).
namespace UnityEngine.UI
{
	public class Shadow : BaseMeshEffect
	{
	}
}
