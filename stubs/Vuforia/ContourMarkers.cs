// Stand-in for the Vuforia library: the contour-marker tracker (no camera, so no marker is ever found or lost to tell its
// handlers of).
using UnityEngine;

namespace Vuforia
{
	/// What the tracker would call on its handlers (it never calls).
	public interface IContourMarkerTrackerEventHandler { }

	public class ContourMarker
	{
		public uint MarkerID;
	}

	public class ContourMarkerResult
	{
		public ContourMarker ContourMarker;
	}

	public class ContourMarkerTrackerBehaviour : MonoBehaviour
	{
		public void RegisterContourMarkerTrackerEventHandler(IContourMarkerTrackerEventHandler aHandler) { }
		public void UnregisterContourMarkerTrackerEventHandler(IContourMarkerTrackerEventHandler aHandler) { }
	}
}
