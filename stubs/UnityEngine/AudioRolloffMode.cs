// Engine stand-in: AudioRolloffMode, how a 3D sound fades with distance (kept only).
namespace UnityEngine
{
	public enum AudioRolloffMode
	{
		Logarithmic,
		Linear,
		Custom,
	}
}
