// Engine stand-in: QualitySettings; the device runs the first quality level.
namespace UnityEngine
{
	public static class QualitySettings
	{
		public static int GetQualityLevel() { return 0; }
	}
}
