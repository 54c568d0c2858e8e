// Engine stand-in: SendMessageOptions (an error is logged when a required receiver is missing).
namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
