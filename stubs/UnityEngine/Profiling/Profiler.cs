// Engine stand-in: UnityEngine.Profiling.Profiler; an object's memory is its texture pixels (4 bytes each), else 0.
namespace UnityEngine.Profiling
{
	public static class Profiler
	{
		public static int GetRuntimeMemorySize(Object o) { Texture t = o as Texture; return t != null ? t.width * t.height * 4 : 0; }
	}
}
