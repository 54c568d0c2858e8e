// Stand-in for the tracking SDK: the tracker takes states, events and timed actions, writes each to the console and
// sends nothing anywhere.
using System;
using System.Collections.Generic;
using System.Linq;
using LEGO.Tracking.Interfaces;

namespace LEGO.Tracking
{
	public static class ModulesTracking
	{
		private static readonly ITracker s_Tracker = new TrackerStandIn();

		public static ITracker TrackMan(Modules aModules) { return s_Tracker; }
	}

	public static class TrackingLEGOID
	{
		public static void SetupLEGOID(ITracker aTracker) { }
	}

	internal class TrackerStandIn : ITracker, INavigationTracker, ITimedActionTracker
	{
		public INavigationTracker Navigation { get { return this; } }
		public ITimedActionTracker TimedAction { get { return this; } }

		public void TrackState(string aState) { Console.WriteLine("Tracking: state " + aState); }
		public void TrackCustom(Dictionary<string, object> aData) { Console.WriteLine("Tracking: custom " + Describe(aData)); }
		public void Start(string aAction, Dictionary<string, object> aData) { Console.WriteLine("Tracking: start " + aAction + " " + Describe(aData)); }
		public void End(string aAction) { Console.WriteLine("Tracking: end " + aAction); }

		private static string Describe(Dictionary<string, object> aData)
		{
			return aData == null ? "{}" : "{" + string.Join(", ", aData.Select(p => p.Key + ": " + p.Value).ToArray()) + "}";
		}
	}
}

namespace LEGO.Tracking.Interfaces
{
	public interface ITracker
	{
		INavigationTracker Navigation { get; }
		ITimedActionTracker TimedAction { get; }
		void TrackCustom(Dictionary<string, object> aData);
	}

	public interface INavigationTracker
	{
		void TrackState(string aState);
	}

	public interface ITimedActionTracker
	{
		void Start(string aAction, Dictionary<string, object> aData);
		void End(string aAction);
	}

	/// The analytics vendor's bridge (the tracker stand-in calls none of it).
	public interface IAdobeWrapper { }
}
