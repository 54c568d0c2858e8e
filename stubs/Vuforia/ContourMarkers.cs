// Stand-in for the Vuforia library: the contour-marker tracker. While the device camera and the object tracker run, it
// reports to its handlers as found the marker whose id the setting VUFORIA_CONTOUR_MARKER names, and as lost when they stop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
	public interface IContourMarkerTrackerEventHandler
	{
		void OnInitialized();
		void OnContourMarkerDetected(ContourMarkerResult aResult);
		void OnContourMarkerLost(ContourMarker aMarker);
	}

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
		private readonly List<IContourMarkerTrackerEventHandler> m_Handlers = new List<IContourMarkerTrackerEventHandler>();
		private ContourMarker m_Found;

		public void RegisterContourMarkerTrackerEventHandler(IContourMarkerTrackerEventHandler aHandler)
		{
			if (!m_Handlers.Contains(aHandler))
			{
				m_Handlers.Add(aHandler);
				aHandler.OnInitialized();
			}
		}

		public void UnregisterContourMarkerTrackerEventHandler(IContourMarkerTrackerEventHandler aHandler) { m_Handlers.Remove(aHandler); }

		private void Update()
		{
			ObjectTracker lTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
			bool lTracking = CameraDevice.Instance.IsActive() && lTracker != null && lTracker.IsActive;
			uint lID;
			if (m_Found == null && lTracking && uint.TryParse(Environment.GetEnvironmentVariable("VUFORIA_CONTOUR_MARKER"), out lID))
			{
				m_Found = new ContourMarker { MarkerID = lID };
				ContourMarkerResult lResult = new ContourMarkerResult { ContourMarker = m_Found };
				foreach (IContourMarkerTrackerEventHandler lHandler in m_Handlers.ToArray())
					lHandler.OnContourMarkerDetected(lResult);
			}
			else if (m_Found != null && !lTracking)
			{
				ContourMarker lLost = m_Found;
				m_Found = null;
				foreach (IContourMarkerTrackerEventHandler lHandler in m_Handlers.ToArray())
					lHandler.OnContourMarkerLost(lLost);
			}
		}
	}
}
