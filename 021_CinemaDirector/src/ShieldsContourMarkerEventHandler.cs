/*
 * Receives Vuforia contour marker events and hands each detection to the ShieldScanner on the same
 * GameObject. It registers with the tracker in Start and unregisters in OnDestroy. The scanner may
 * reject a detection; the rejected one is kept as pending and offered again every frame from
 * Update. This continues until the scanner accepts it or the marker is lost. While the accepted
 * count is zero, Update periodically switches the camera to triggered autofocus for one second,
 * then back to continuous autofocus.
 */
using UnityEngine;
using Vuforia;
using System.Collections;
using System.Collections.Generic;

// Class that implements the IContourMarkerTrackerEventHandler. 
public class ShieldsContourMarkerEventHandler : MonoBehaviour, IContourMarkerTrackerEventHandler
{
    /// <summary>
    /// The last-focus time starts at 0, so the first triggered focus comes once Time.time reaches
    /// 10. Each later one comes 10 s after the previous one.
    /// </summary>
    private const float AUTO_FOCUS_TRIGGER_TIMER_IN_SEC = 10;

    public ContourMarkerTrackerBehaviour m_ContourMarkerBehaviour;

    ShieldScanner mShieldScanner;
    float mLastAutoFocusTimeDone = 0.0f;
    /// <summary>
    /// Count of shields the scanner accepted; incremented on accepted detection and decremented on
    /// the loss of a marker that was not still pending.
    /// </summary>
    int m_ShieldDetected = 0;
    /// <summary>
    /// Latest detection the scanner rejected; null when nothing is waiting to be retried.
    /// </summary>
    ContourMarkerResult m_PendingContourMarkerResult;

    // Hash table to map the app ID's with the marker ID's
    Dictionary<uint, uint> hashTableAppID = new Dictionary<uint, uint>();

    void Start()
    {
        mShieldScanner = GetComponent<ShieldScanner>();

        if (m_ContourMarkerBehaviour)
        {
            m_ContourMarkerBehaviour.RegisterContourMarkerTrackerEventHandler(this);
        }

        hashTableAppID[100761696] = 0x00000000;
        hashTableAppID[2819721237] = 0x00000001;
        hashTableAppID[2148534273] = 0x00000002;

        if (!CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO))
        {
            DebugNex.LogError("Can't set continuous autofocus");
        }

    }

    void OnDestroy()
    {
        if (m_ContourMarkerBehaviour)
        {
            m_ContourMarkerBehaviour.UnregisterContourMarkerTrackerEventHandler(this);
        }
    }

    void Update()
    {
        
        float aFocusDelay = Time.time - mLastAutoFocusTimeDone;
       

        // Refocusing is skipped whenever the accepted-shield count is not zero.
        if (aFocusDelay >= AUTO_FOCUS_TRIGGER_TIMER_IN_SEC && m_ShieldDetected == 0)
        {
            AutoFocus();
        }

        // Retries the rejected detection each frame; acceptance clears it and increments the
        // count.
        if(m_PendingContourMarkerResult != null)
        {
            OnContourMarkerDetected(m_PendingContourMarkerResult);
        }

    }
    

    public void OnInitialized()
    {
    }

    public void OnContourMarkerDetected(ContourMarkerResult aContourMarkerResult)
    {
        DebugNex.Log("Contour Marker Detected: MarkerID=" + aContourMarkerResult.ContourMarker.MarkerID);

        if(mShieldScanner.OnShieldFound(aContourMarkerResult))
        {
            m_PendingContourMarkerResult = null;
            ++m_ShieldDetected;
        }
        else
        {
            m_PendingContourMarkerResult = aContourMarkerResult;
        }
    }

    public void OnContourMarkerLost(ContourMarker aContourMarker)
    {
        DebugNex.Log("Contour Marker Lost: MarkerID=" + aContourMarker.MarkerID);
        // The pending result is cleared for any lost marker, even one with a different MarkerID.
        bool aWasPending = m_PendingContourMarkerResult != null && m_PendingContourMarkerResult.ContourMarker.MarkerID == aContourMarker.MarkerID;
        m_PendingContourMarkerResult = null;
        mShieldScanner.OnShieldLost(aContourMarker.MarkerID);

        // A still-pending marker was never counted, so losing it leaves the count unchanged.
        if (!aWasPending)
        {
            --m_ShieldDetected;
        }
    }
    void AutoFocus()
    {
        mLastAutoFocusTimeDone = Time.time;
        StartCoroutine(TriggerAutoFocus());
    }
    IEnumerator TriggerAutoFocus()
    {
        if (!CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO))
        {
            DebugNex.LogError("Can't autofocus");
        }

        // Triggered autofocus is held for one second before continuous mode is restored.
        yield return new WaitForSeconds(1);

        if (!CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO))
        {
            DebugNex.LogError("Can't continuous autofocus");
        }
    }
}
