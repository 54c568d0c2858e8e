// Stand-in for the mobile analytics plug-in: nothing is sent; it keeps the timed actions started and not yet ended.
using System.Collections.Generic;

namespace com.adobe.mobile
{
	public static class ADBMobile
	{
		private static readonly HashSet<string> s_TimedActions = new HashSet<string>();

		public static void CollectLifecycleData(Dictionary<string, object> cdata) { }
		public static void PauseCollectingLifecycleData() { }
		public static void SetContext() { }
		public static void TrackAction(string action, Dictionary<string, object> cdata) { }
		public static void TrackState(string state, Dictionary<string, object> cdata) { }
		public static void TrackTimedActionStart(string action, Dictionary<string, object> cdata) { s_TimedActions.Add(action); }
		public static void TrackTimedActionUpdate(string action, Dictionary<string, object> cdata) { }
		public static void TrackTimedActionEnd(string action) { s_TimedActions.Remove(action); }
		public static bool TrackingTimedActionExists(string action) { return s_TimedActions.Contains(action); }
	}
}
