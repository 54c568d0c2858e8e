/*
 * Sends playback and playback-error events for videos through the shared AnalyticsManager. The
 * playback percentage picks one of three completion events. Both events carry the title under the
 * current voice-over language code plus the raw position.
 */
using UnityEngine;
using I2.Loc;

public class IPHubVideoAnalytics
{
	private const int COMPLETED_AT_LEAST_0 = 0;
	private const int COMPLETED_AT_LEAST_40 = 40;
	private const int COMPLETED_AT_LEAST_90 = 90;
	
    /**
	 * Storing a reference to shared manager object
	 */
	private AnalyticsManager m_Manager = null;

	/**
	 * Class constructor
	 */
	public IPHubVideoAnalytics(AnalyticsManager aManager)
    {
        m_Manager = aManager;
    }

    public void LogVideoPlaybackEvent(int aVideoPlaybackPercentPosition, string aVideoTitle)
    {
		// Create item earning analytics event
		string[] lParameters;

		AnalyticsEvent lVideoPlaybackEvent = AnalyticsEvent.IPHubVideoPlaybackCompletedAtLeast0;
		// Checked from the highest threshold down. For example, 65 gives the at-least-40 event, 95
		// gives at-least-90, and anything under 40, including negative values, keeps the
		// at-least-0 event.
		if (aVideoPlaybackPercentPosition >= COMPLETED_AT_LEAST_90)
		{
			lVideoPlaybackEvent = AnalyticsEvent.IPHubVideoPlaybackCompletedAtLeast90;
		}
		else if(aVideoPlaybackPercentPosition >= COMPLETED_AT_LEAST_40)
		{
			lVideoPlaybackEvent = AnalyticsEvent.IPHubVideoPlaybackCompletedAtLeast40;
		}
		


		m_Manager.CreateParameterArray(3, out lParameters, true);
		// The key is the current language code, so the same title is reported under a different
		// key for each language.
		m_Manager.SetupParameter(LocalizationManager.CurrentLanguageCodeVO, aVideoTitle, 2, ref lParameters);
		m_Manager.SetupParameter("Playback Position", aVideoPlaybackPercentPosition.ToString(), 3, ref lParameters);
		m_Manager.LogEventWithParameters(lVideoPlaybackEvent, lParameters);
    }

	public void LogPlaybackVideoErrorEvent(int aVideoPlaybackPercentPosition, string aVideoTitle)
	{
		// Create item earning analytics event
		string[] lParameters;
		// Same layout as the playback event, but always sent as the error event whatever the
		// position.
		m_Manager.CreateParameterArray(3, out lParameters, true);
		m_Manager.SetupParameter(LocalizationManager.CurrentLanguageCodeVO, aVideoTitle, 2, ref lParameters);
		m_Manager.SetupParameter("Playback Position", aVideoPlaybackPercentPosition.ToString(), 3, ref lParameters);
		m_Manager.LogEventWithParameters(AnalyticsEvent.IPHubVideoPlaybackError, lParameters);
	}
}
