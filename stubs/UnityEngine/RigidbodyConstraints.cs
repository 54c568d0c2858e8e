// Engine stand-in: RigidbodyConstraints, the axes a Rigidbody may not move or turn along.
namespace UnityEngine
{
	[System.Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
		FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezeRotation = 112, FreezeAll = 126
	}
}
