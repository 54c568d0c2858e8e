// Engine stand-in: Space, the frame Translate/Rotate work in.
namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }
}
