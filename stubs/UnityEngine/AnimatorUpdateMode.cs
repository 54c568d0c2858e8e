// Engine stand-in: AnimatorUpdateMode, how an Animator steps its time.
namespace UnityEngine
{
	public enum AnimatorUpdateMode
	{
		Normal = 0,
		AnimatePhysics = 1,
		UnscaledTime = 2,
	}
}
