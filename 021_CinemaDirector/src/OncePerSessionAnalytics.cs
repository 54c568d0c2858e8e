/*
 * Sends a set of analytics events that describe the player's saved progress: mission, powers,
 * vehicles, team level, playtime, install version and app launch time. Each event is built the
 * same way. An array is created from AnalyticsManager, named values are put into numbered slots
 * starting at 2, and the array is sent with an AnalyticsEvent id. Raw numbers such as durations
 * and levels are first turned into grouping enum names or bucket strings.
 * LogAllOncePerSessionEvents sends the batch in a fixed order. Apart from the constructor's
 * manager reference, all state is read from singletons such as ProgressionManager and SaveManager.
 */
#define ENABLE_ANALYTICS

using System;
using System.Diagnostics;
/// <summary>
/// Everything needed to implement Once per session analytics
/// Those are the event that are needed to logged only one time per session started
/// </summary>
public class OncePerSessionAnalytics
{
    private AnalyticsManager m_Manager;
    public const int TOP7_MISSIONS = 7;

    /// <summary>
    /// Constructor to initiatized values
    /// </summary>
    public OncePerSessionAnalytics(AnalyticsManager aManager)
    {
        // Every parameter array and event send in this class goes through this reference. The
        // launch-time bucket lookup uses the AnalyticsManager singleton instead.
        m_Manager = aManager;
    }

    /// <summary>
    /// Logs all the once per session event at once when called
    /// </summary>
    [Conditional("ENABLE_ANALYTICS")]
    public void LogAllOncePerSessionEvents()
    {
        // Seven log calls run in sequence, and LogPowerCollection also sends the mastered-count
        // event, so eight events go out. The content language and previous-session playtime events
        // are not part of this batch. Because of the Conditional attribute, calls to this method
        // from other files are dropped at compile time unless those files define ENABLE_ANALYTICS.
        LogHighestMissionCompleted();
        LogPowerCollection();
        LogNumberOfVehicleBuilt();
        LogTeamLevel();
        LogTotalPlayTime();
        LogOriginalGameVersion();
        LogAppLaunchTimeEvent();
    }

    /// <summary>
    /// Logs the app launch time, or the app launch time with assets bundle when one was downloaded
    /// </summary>
    [Conditional("ENABLE_ANALYTICS")]
    public void LogAppLaunchTimeEvent()
    {
        string[] parameters;
        // Two slots are requested and only slot 2 is filled. In every method the highest index
        // passed to SetupParameter equals the size given here.
        m_Manager.CreateParameterArray(2, out parameters, true);
        // The download flag picks both the bucket enum and the event id, so a launch that fetched
        // asset bundles is reported under a separate event with its own duration groups.
        if (BelmeZa.MonoSingleton<AssetBundleManager>.Instance.m_HasDownloadedAssetBundle)
        {
            // realtimeSinceStartup is truncated to whole seconds before grouping, for example 12.8
            // becomes 12.
            string appTimeWithAssetBundleDuration = BelmeZa.MonoSingleton<AnalyticsManager>.Instance.GetGroupValue<EAppLaunchTimeWithABGrouping>((int)UnityEngine.Time.realtimeSinceStartup);

			m_Manager.SetupParameter("Duration", appTimeWithAssetBundleDuration, 2, ref parameters);
            m_Manager.LogEventWithParameters(AnalyticsEvent.AppLaunchTimeWithAssetBundle, parameters);
        }
        else
        {
            string appTimeDuration = BelmeZa.MonoSingleton<AnalyticsManager>.Instance.GetGroupValue<EAppLaunchTimeGrouping>((int)UnityEngine.Time.realtimeSinceStartup);

			m_Manager.SetupParameter("Duration", appTimeDuration, 2, ref parameters);
            m_Manager.LogEventWithParameters(AnalyticsEvent.AppLaunchTime, parameters);
        }
    }

    /// <summary>
    /// Logs the highest completed mission event, one time per session
    /// </summary>
    [Conditional("ENABLE_ANALYTICS")]
    void LogHighestMissionCompleted()
    {
        // Read as a whole, the condition logs when a mission has been completed, or when none has
        // but this is not the first game session. In a first session with order -1 the method
        // sends nothing. In session 2 with order -1 it sends "-1" as the mission id.
        if ((BelmeZa.MonoSingleton<ProgressionManager>.Instance.HighestCompletedMissionOrder == -1 && BelmeZa.MonoSingleton<AnalyticsManager>.Instance.GameSessionNumber > 1u)
            || BelmeZa.MonoSingleton<ProgressionManager>.Instance.HighestCompletedMissionOrder != -1)
        {
            string[] parameters;
            // Gets the total session duration in seconds from the manager and wraps it so it can
            // be bucketed by PlayTimeGrouping.
            TimeSpan newTimeSpan = TimeSpan.FromSeconds(m_Manager.GetNewGameSessionTotalDuration());

            /// Take the time played HighestMissionCompleted and convert into grouping
            EPlayTimeGrouping timePlayedGrouping = AnalyticsManager.ProgressionAnalytics.PlayTimeGrouping(newTimeSpan);
            m_Manager.CreateParameterArray(3, out parameters, true);

            /// Configure parameters
            m_Manager.SetupParameter("Mission ID", BelmeZa.MonoSingleton<ProgressionManager>.Instance.HighestCompletedMissionOrder.ToString(), 2, ref parameters);
            m_Manager.SetupParameter("Total Playtime", timePlayedGrouping.ToString(), 3, ref parameters);

            /// Send the actuall event only with the parameters
            m_Manager.LogEventWithParameters(AnalyticsEvent.HighestMissionCompleted, parameters);
        }
    }

    /// <summary>
    /// Log the Number Of Power {Color} [YELLOW, WHITE, RED, GREEN, BLUE]
    /// </summary>
    [Conditional("ENABLE_ANALYTICS")]
    void LogPowerCollection()
    {
        // Each count is the size of the list of unlocked, released powers for one color. Forbidden
        // powers are counted by their own helper and sent separately.
        int bluePowerCount = PowerUtil.GetUnlockedReleasedPowerByColor(EPowerColor.BLUE).Count;
        int greenPowerCount = PowerUtil.GetUnlockedReleasedPowerByColor(EPowerColor.GREEN).Count;
        int redPowerCount = PowerUtil.GetUnlockedReleasedPowerByColor(EPowerColor.RED).Count;
        int whitePowerCount = PowerUtil.GetUnlockedReleasedPowerByColor(EPowerColor.WHITE).Count;
        int yellowPowerCount = PowerUtil.GetUnlockedReleasedPowerByColor(EPowerColor.YELLOW).Count;
        int forbiddenPowerCount = PowerUtil.GetForbiddenPowerCount();

		//Logs a screen change to log the power owned level:
		AnalyticsManager.ScreenAnalytics.LogPowerOwnLevelChanged(LogPowerOwnedLevel());

		string[] parameters;
        // Seven slots, with indices 2 to 7 used by the five colors and the forbidden count.
        m_Manager.CreateParameterArray(7, out parameters, true);
        m_Manager.SetupParameter("Amount of Powers Blue", bluePowerCount.ToString(), 2, ref parameters);
        m_Manager.SetupParameter("Amount of Powers Green", greenPowerCount.ToString(), 3, ref parameters);
        m_Manager.SetupParameter("Amount of Powers Red", redPowerCount.ToString(), 4, ref parameters);
        m_Manager.SetupParameter("Amount of Powers White", whitePowerCount.ToString(), 5, ref parameters);
        m_Manager.SetupParameter("Amount of Powers Yellow", yellowPowerCount.ToString(), 6, ref parameters);
        m_Manager.SetupParameter("Amount of Forbidden Powers", forbiddenPowerCount.ToString(), 7, ref parameters);
        m_Manager.LogEventWithParameters(AnalyticsEvent.PowerCollection, parameters);

        // Sends a second event, so one call to this method produces two power events.
        LogPowerCollectionMasteredCount();
    }


    [Conditional("ENABLE_ANALYTICS")]
    void LogPowerCollectionMasteredCount()
    {        
        // The extra true argument is passed the same way for each of the five colors.
        int bluePowerMasteredCount = PowerUtil.GetMasteredPowerCountByColor(EPowerColor.BLUE, true);
        int greenPowerMasteredCount = PowerUtil.GetMasteredPowerCountByColor(EPowerColor.GREEN, true);
        int redPowerMasteredCount = PowerUtil.GetMasteredPowerCountByColor(EPowerColor.RED, true);
        int whitePowerMasteredCount = PowerUtil.GetMasteredPowerCountByColor(EPowerColor.WHITE, true);
        int yellowPowerMasteredCount = PowerUtil.GetMasteredPowerCountByColor(EPowerColor.YELLOW, true);

        // The total covers the five colors only. The forbidden mastered count is not added to it
        // and goes in its own slot.
        int powerCollectionMasteredCount = bluePowerMasteredCount +
                                            greenPowerMasteredCount +
                                            redPowerMasteredCount +
                                            whitePowerMasteredCount +
                                            yellowPowerMasteredCount;

        int forbiddenPowerMasteredCount = PowerUtil.GetMasteredForbiddenPowerCount();

        string[] parameters;
        // Eight slots: the five colors at 2 to 6, the color total at 7 and the forbidden count at
        // 8.
        m_Manager.CreateParameterArray(8, out parameters, true);
        m_Manager.SetupParameter("Amount of Powers Blue Mastered", bluePowerMasteredCount.ToString(), 2, ref parameters);
        m_Manager.SetupParameter("Amount of Powers Green Mastered", greenPowerMasteredCount.ToString(), 3, ref parameters);
        m_Manager.SetupParameter("Amount of Powers Red Mastered", redPowerMasteredCount.ToString(), 4, ref parameters);
        m_Manager.SetupParameter("Amount of Powers White Mastered", whitePowerMasteredCount.ToString(), 5, ref parameters);
        m_Manager.SetupParameter("Amount of Powers Yellow Mastered", yellowPowerMasteredCount.ToString(), 6, ref parameters);

        m_Manager.SetupParameter("Power collection masterered count", powerCollectionMasteredCount.ToString(), 7, ref parameters);
        m_Manager.SetupParameter("Forbidden Power masterered count", forbiddenPowerMasteredCount.ToString(), 8, ref parameters);

        m_Manager.LogEventWithParameters(AnalyticsEvent.PowerCollectionMasteredCount, parameters);
    }
    

    /// <summary>
    /// Logs the number of Vehicle built and the Levels of the different vehicles built
    /// </summary>
    [Conditional("ENABLE_ANALYTICS")]
    void LogNumberOfVehicleBuilt()
    {
        GarageProgressionManager garageProgressionManager = ProgressionManager.GarageProgressionManager;

        // The event has a variable size: one slot for the built count plus one per built vehicle.
        int amountOfVehiclesToSend;             // Number of parameters to send for the analytics message, the length of the parameters array
        int amountOfVehiclesLeveled = 0;        // We already got how many vehicles we have, so now we do a counter from 0 - garageProgressionManager.m_VehicleProgressionByKnight.Count
        int amountOfVehiclesBuilt = m_Manager.getVehicleBuiltCount();         // Get how many Vehicles we have

        // For example, with 2 built vehicles the array has length 4. Slot 2 holds the count, and
        // slots 3 and 4 hold the vehicle levels.
        amountOfVehiclesToSend = 2 + amountOfVehiclesBuilt;    // Set the length of the parameters

        string[] parameters;
        m_Manager.CreateParameterArray(amountOfVehiclesToSend, out parameters, true);
        m_Manager.SetupParameter("Vehicle built amount", amountOfVehiclesBuilt.ToString(), 2, ref parameters);

        // Walks every vehicle progression entry but writes only fully built ones.
        // amountOfVehiclesLeveled advances only on those, so the k-th built vehicle (counting from
        // 0) goes to slot k + 3 whatever its position in the list.
        for (int i = 0; i < garageProgressionManager.m_VehicleProgressionByKnight.Count; i++)
        {
            if (garageProgressionManager.m_VehicleProgressionByKnight[i].IsVehiculeFullyBuilded())
            {
                // The parameter name includes the knight type, so each built vehicle reports its
                // level under its own key.
                m_Manager.SetupParameter("Vehicle Level " + garageProgressionManager.m_VehicleProgressionByKnight[i].m_KnightType.ToString(),
                                         garageProgressionManager.m_VehicleProgressionByKnight[i].GetVehicleLevel().ToString(),
                                         amountOfVehiclesLeveled + 3,
                                         ref parameters);

                amountOfVehiclesLeveled++;
            }
        }
        m_Manager.LogEventWithParameters(AnalyticsEvent.VehicleBuiltAmount, parameters);
    }

    /// <summary>
    /// Logs the team level
    /// </summary>
    [Conditional("ENABLE_ANALYTICS")]
    void LogTeamLevel()
    {
        string[] parameters;

        // The raw team level is replaced by a grouping enum name, so the event carries a bucket
        // rather than the exact level.
        EGroupLevel levelGrouping = AnalyticsManager.ProgressionAnalytics.GroupLevelEnum(BelmeZa.MonoSingleton<ProgressionManager>.Instance.TeamLevel);
        m_Manager.CreateParameterArray(2, out parameters, true);
        m_Manager.SetupParameter("Team Level", levelGrouping.ToString(), 2, ref parameters);
        m_Manager.LogEventWithParameters(AnalyticsEvent.TeamLevel, parameters);
    }

    /// <summary>
    /// Logs total playtime
    /// </summary>
    [Conditional("ENABLE_ANALYTICS")]
    void LogTotalPlayTime()
    {
        string[] parameters;
        // Uses the same duration source and grouping as the highest-mission event, so both report
        // the same playtime bucket within a session.
        TimeSpan newTimeSpan = TimeSpan.FromSeconds(m_Manager.GetNewGameSessionTotalDuration());

        /// Take the total time played and convert into grouping
        EPlayTimeGrouping totalPlaytimeMessage = AnalyticsManager.ProgressionAnalytics.PlayTimeGrouping(newTimeSpan);
        m_Manager.CreateParameterArray(2, out parameters, true);

        /// Configure parameters
        m_Manager.SetupParameter("Total Playtime", totalPlaytimeMessage.ToString(), 2, ref parameters);
        m_Manager.LogEventWithParameters(AnalyticsEvent.TotalPlaytime, parameters);
    }

    /// <summary>
    /// Logs the content language of the configuration
    /// </summary>
    [Conditional("ENABLE_ANALYTICS")]
    void LogIsChinaConfiguration()
    {
        string[] parameters;
        // The config's content language enum is sent as its name text, despite the variable's
        // name.
        string isChinese = BelmeZa.MonoSingleton<LegoIdManager>.Instance.Config.contentlanguage.ToString();

        m_Manager.CreateParameterArray(2, out parameters, true);
        m_Manager.SetupParameter("Content language", isChinese, 2, ref parameters);
        m_Manager.LogEventWithParameters(AnalyticsEvent.IsChina, parameters);
    }

    /// <summary>
    /// Logs what was the original game version played
    /// </summary>
    [Conditional("ENABLE_ANALYTICS")]
    void LogOriginalGameVersion()
    {
        string[] parameters;
        // Stays empty unless a recorded version exists.
        string originalGameVersion = string.Empty;

        // The first entry of the played-versions list is taken as the original install version. If
        // the list is null or empty, no event is sent at all.
        if (BelmeZa.MonoSingleton<SaveManager>.Instance.m_VersionPlayed != null && BelmeZa.MonoSingleton<SaveManager>.Instance.m_VersionPlayed.Count > 0)
        {
            originalGameVersion = BelmeZa.MonoSingleton<SaveManager>.Instance.m_VersionPlayed[0].ToString();

            m_Manager.CreateParameterArray(2, out parameters, true);
            m_Manager.SetupParameter("Game original install version", originalGameVersion.ToString(), 2, ref parameters);
            m_Manager.LogEventWithParameters(AnalyticsEvent.OriginalLogVersion, parameters);
        }
    }

    /// <summary>
    /// Logs the original game version together with the time played in previous sessions
    /// </summary>
    [Conditional("ENABLE_ANALYTICS")]
    public void Log2016VersionPlayedTime()
    {
        string[] parameters;
        string originalGameVersion = string.Empty;

        // Unlike LogOriginalGameVersion, a missing version list does not stop the send. The event
        // then goes out with an empty version string.
        if (BelmeZa.MonoSingleton<SaveManager>.Instance.m_VersionPlayed != null && BelmeZa.MonoSingleton<SaveManager>.Instance.m_VersionPlayed.Count > 0)
        {
            originalGameVersion = BelmeZa.MonoSingleton<SaveManager>.Instance.m_VersionPlayed[0].ToString();
        }
        
        // Uses the time played in earlier sessions (PreviousTotalGameSessionDuration) rather than
        // the new total, then groups it the same way.
        TimeSpan timeSpan = TimeSpan.FromSeconds(m_Manager.PreviousTotalGameSessionDuration);
        EPlayTimeGrouping timePlayedGrouping = AnalyticsManager.ProgressionAnalytics.PlayTimeGrouping(timeSpan);

        m_Manager.CreateParameterArray(3, out parameters, true);
        m_Manager.SetupParameter("Game original install version", originalGameVersion.ToString(), 2, ref parameters);
        m_Manager.SetupParameter("Time played", timePlayedGrouping.ToString(), 3, ref parameters);
        m_Manager.LogEventWithParameters(AnalyticsEvent.Version2016PlayedTime, parameters);
    }

	/// <summary>
	/// Returns a bucket for how many powers are available in progression. It is not Conditional,
	/// since it returns a value, and LogPowerCollection passes its result to the screen analytics.
	/// </summary>
	public EPowerOwnCount LogPowerOwnedLevel(){
		// The starting value is replaced by whichever branch below matches, so it has no effect on
		// the result.
		EPowerOwnCount powerOwnedEnum = EPowerOwnCount.OwnsBetween1And3;

		// The all-released check is tested first, so it wins over every size range. For example,
		// if only 2 powers are released and both are available, the result is OwnsAll, not
		// OwnsBetween1And3.
		if (ProgressionManager.PowerProgressionManager.AvailablePowerProgresionByEPower.Count == PowerUtil.GetAllReleasedPower().Count)
		{
			powerOwnedEnum = EPowerOwnCount.OwnsAll;
		}
		else if (ProgressionManager.PowerProgressionManager.AvailablePowerProgresionByEPower.Count < 4)
		{
			powerOwnedEnum = EPowerOwnCount.OwnsBetween1And3;
		}
		else if (ProgressionManager.PowerProgressionManager.AvailablePowerProgresionByEPower.Count < 10)
		{
			powerOwnedEnum = EPowerOwnCount.OwnsBetween4And10;
		}
		else if (ProgressionManager.PowerProgressionManager.AvailablePowerProgresionByEPower.Count < 21)
		{
			// A count of 15 that is not every released power falls through the earlier tests and
			// is caught here, since 15 < 21.
			powerOwnedEnum = EPowerOwnCount.OwnsBetween10And20;
		}
		else if (ProgressionManager.PowerProgressionManager.AvailablePowerProgresionByEPower.Count < 51)
		{
			powerOwnedEnum = EPowerOwnCount.OwnsBetween21And50;
		}
		else if (ProgressionManager.PowerProgressionManager.AvailablePowerProgresionByEPower.Count < 101)
		{
			powerOwnedEnum = EPowerOwnCount.OwnsBetween51And100;
		}
		else if(ProgressionManager.PowerProgressionManager.AvailablePowerProgresionByEPower.Count < 151)
		{
			powerOwnedEnum = EPowerOwnCount.OwnsBetween101And150;
		}
		else if(ProgressionManager.PowerProgressionManager.AvailablePowerProgresionByEPower.Count < 201)
		{
			powerOwnedEnum = EPowerOwnCount.OwnsBetween151And200;
		}
		else if(ProgressionManager.PowerProgressionManager.AvailablePowerProgresionByEPower.Count < 251)
		{
			powerOwnedEnum = EPowerOwnCount.OwnsBetween201And250;
		}
		else
		{
			// Reached by any count of 251 or more that does not equal the released total.
			powerOwnedEnum = EPowerOwnCount.OwnsMoreThan301;
		}

		return powerOwnedEnum;
	}
}
