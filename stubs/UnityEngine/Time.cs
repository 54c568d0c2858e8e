// Engine stand-in: Time, advanced by EngineLoop with a fixed frame time of 0.02 s (real time too, as unscaled time) so runs repeat.
namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity, deltaTime is always 0.02 times timeScale, never measured, and
	/// realtimeSinceStartup advances only when a frame begins, in step with unscaledTime, rather
	/// than following the wall clock.
	/// </summary>
	public static class Time
	{
		internal const float FrameTime = 0.02f;
		internal static double s_Time, s_Unscaled, s_FixedTime;
		internal static float s_Delta = FrameTime, s_TimeScale = 1f, s_FixedDelta = FrameTime;
		internal static int s_FrameCount;
		internal static bool s_InFixed;

		public static float deltaTime { get { return s_InFixed ? s_FixedDelta : s_Delta; } }
		public static float unscaledDeltaTime { get { return FrameTime; } }
		public static float time { get { return (float)(s_InFixed ? s_FixedTime : s_Time); } }
		public static float unscaledTime { get { return (float)s_Unscaled; } }
		public static float realtimeSinceStartup { get { return (float)s_Unscaled; } }
		public static int frameCount { get { return s_FrameCount; } }
		public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value; } }
		public static float fixedDeltaTime { get { return s_FixedDelta; } set { s_FixedDelta = value; } }

		internal static void BeginFrame()
		{
			s_FrameCount++;
			s_Delta = FrameTime * s_TimeScale;
			s_Time += s_Delta;
			s_Unscaled += FrameTime;
		}
		internal static void Reset()
		{
			s_Time = s_Unscaled = s_FixedTime = 0;
			s_Delta = s_FixedDelta = FrameTime;
			s_TimeScale = 1f;
			s_FrameCount = 0;
			s_InFixed = false;
		}
	}
}
