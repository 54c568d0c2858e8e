/*
 * Forwards each analytics call to the static ADBMobile API from the Adobe Mobile library, so
 * callers can depend on IAdobeWrapper rather than on the library itself. Every method except
 * Logging passes its arguments straight through and does nothing else. Logging only stores the
 * flag in a field and does not pass it to ADBMobile.
 */
using com.adobe.mobile;
using LEGO.Tracking.Interfaces;
using System;
using System.Collections.Generic;

public class AdobeWrapper : IAdobeWrapper
{
    private bool _logging;

    public void CollectLifecycleData(Dictionary<string, object> cdata)
    {
        ADBMobile.CollectLifecycleData(cdata);
    }

    public void Logging(bool enable)
    {
        _logging = enable;
    }

    public void PauseCollectingLifecycleData()
    {
        ADBMobile.PauseCollectingLifecycleData();
    }

    public void SetContext()
    {
        ADBMobile.SetContext();
    }

    public void TrackAction(string action, Dictionary<string, object> cdata)
    {
        ADBMobile.TrackAction(action, cdata);
    }

    public void TrackState(string state, Dictionary<string, object> cdata)
    {
        ADBMobile.TrackState(state, cdata);
    }

    /// <summary>
    /// Timed actions are keyed by the action string, so the same string must be used for Start,
    /// Update and End.
    /// </summary>
    public void TrackTimedActionStart(String action, Dictionary<string, object> dict)
    {
        ADBMobile.TrackTimedActionStart(action, dict);
    }

    public void TrackTimedActionUpdate(String action, Dictionary<string, object> dict)
    {
        ADBMobile.TrackTimedActionUpdate(action, dict);
    }

    public void TrackTimedActionEnd(String action)
    {
        ADBMobile.TrackTimedActionEnd(action);
    }

    /// <summary>
    /// Reports whether ADBMobile currently holds a timed action with this name.
    /// </summary>
    public bool TrackingTimedActionExists(String action)
    {
        return ADBMobile.TrackingTimedActionExists(action);
    }
}
