/*
 * Screen and flow analytics are built here on top of AnalyticsManager. Each Start method begins a
 * timed event, and the matching End method reads its duration, buckets it, fills a string
 * parameter array slot by slot and ends the event, so Start must come before End for the same
 * event. The End methods share state: m_LastScreenAnalytics passes the previous screen to later
 * events, per-session counters grow with each visit, and the upgrade dictionaries are cleared on
 * Start, filled by the On...Bought methods and read at End. Because of ConditionalAttribute, calls
 * to the marked methods are kept only where ENABLE_ANALYTICS is defined at the call site.
 */
#define ENABLE_ANALYTICS

using UnityEngine;
using BelmeZa;
using System;
using System.Collections.Generic;

public class ScreenAnalytics
{
	/// <summary>
	/// Set once by the constructor. Most methods send their events through it, while some read
	/// durations or counters through the MonoSingleton instance instead.
	/// </summary>
	private AnalyticsManager m_Manager = null;

	/// <summary>
	/// Per-session counters. This class only ever increments them and never resets them, so each
	/// value counts calls made since this object was created.
	/// </summary>
	private int m_PowerQuestScreenVisitPerSession = 0;
	private int m_DatabaseScreenVisitPerSession = 0;
	/// <summary>
	/// Incremented before it is sent in TeleportEvent, so the first teleport of a session reports
	/// 1.
	/// </summary>
	private int m_FastTravelCount = 0;
	private int m_AnyVideoPlayed = 0;
	private int m_AnyVideoPlayedAndWatched = 0;
	/// <summary>
	/// Incremented in WorldMinimapEvent before sending, next to a separate overall count kept on
	/// the manager singleton.
	/// </summary>
	private int m_MiniMapOpenCount = 0;
	/// <summary>
	/// These shop counters are incremented in EndLogShopVisitEvent, so a visit counts when it ends,
	/// not when it starts.
	/// </summary>
	private int m_KnightShopScreenVisitPerSession = 0;
	private int m_MechShopScreenVisitPerSession = 0;
	private int m_VehicleShopScreenVisitPerSession = 0;
	private int m_StudShopScreenVisitPerSession = 0;
	/// <summary>
	/// Incremented in StartLogScanScreenEvent, so the value sent at End already includes the
	/// current visit.
	/// </summary>
	private int m_ScanScreenVisitPerSession = 0;

	/// <summary>
	/// Purchase counts keyed by an int id. Each map is cleared when its upgrade screen starts,
	/// incremented by the matching On...Bought method, and read at End only for a fixed range of
	/// keys.
	/// </summary>
	public Dictionary<int, int> m_KnightUpgradeBought = new Dictionary<int, int>();
	public Dictionary<int, int> m_VehicleUpgradeBought = new Dictionary<int, int>();
	public Dictionary<int, int> m_MechUpgradeBought = new Dictionary<int, int>();

	/// <summary>
	/// Last screen whose End method ran. It starts as SplashScreen and is read as the previous
	/// screen by the main menu, leaderboard and IPHUB events. The splash, Fortrex, loading and shop
	/// End methods leave it unchanged.
	/// </summary>
	private AnalyticsEvent m_LastScreenAnalytics = AnalyticsEvent.SplashScreen;

	public ScreenAnalytics(AnalyticsManager aManager)
	{
		m_Manager = aManager;
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void StartLogResultScreenEvent()
	{
		// Starts the timer that EndLogResultScreenEvent reads back with GetEventDuration.
		m_Manager.BeginLogEvent(AnalyticsEvent.ResultScreen);
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void EndLogResultScreenEvent(string aExit)
	{
		// Integer division by 60 turns the duration into whole minutes for TimeGrouping. For
		// example, 119 gives 1, which lands in DurationBetween1And2Min.
		int _duration = MonoSingleton<AnalyticsManager>.Instance.GetEventDuration(AnalyticsEvent.ResultScreen) / 60;
		//New Event Pamareters data setup to reuduce calls and improve optimisation
		string[] _parameterPairArray;
		// Parameter slots start at index 2. In every call in this class, the count given to
		// CreateParameterArray equals the highest slot index filled, so adding a parameter means
		// raising that count as well.
		m_Manager.CreateParameterArray(3, out _parameterPairArray);
		m_Manager.SetupParameter("Duration", TimeGrouping(_duration).ToString(), 2, ref _parameterPairArray);
		m_Manager.SetupParameter("Exit condition", aExit, 3, ref _parameterPairArray);
		// Ends the timed event begun in StartLogResultScreenEvent and attaches the filled
		// parameters.
		m_Manager.EndLogEventWithParameters(AnalyticsEvent.ResultScreen, _parameterPairArray);
		// Recorded after sending, so the next screen can report ResultScreen as where the player
		// came from.
		m_LastScreenAnalytics = AnalyticsEvent.ResultScreen;
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void StartLogSplashScreenEvent()
	{
		MonoSingleton<AnalyticsManager>.Instance.BeginLogEvent(AnalyticsEvent.SplashScreen);
	}
	
	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void EndLogSplashScreenEvent()
	{
		//New Event Pamareters data setup to reuduce calls and improve optimisation
		string[] _parameterPairArray;
		// This method works only through the singleton instance, not through m_Manager.
		MonoSingleton<AnalyticsManager>.Instance.CreateParameterArray(2, out _parameterPairArray);
		// The raw duration goes undivided to GetGroupValue, which uses the splash-specific
		// ESplashScreenTimeGroup buckets instead of TimeGrouping.
		int _duration = MonoSingleton<AnalyticsManager>.Instance.GetEventDuration(AnalyticsEvent.SplashScreen);
		string _groupValue = MonoSingleton<AnalyticsManager>.Instance.GetGroupValue<ESplashScreenTimeGroup>(_duration);
		MonoSingleton<AnalyticsManager>.Instance.SetupParameter("Duration", _groupValue, 2, ref _parameterPairArray);
		MonoSingleton<AnalyticsManager>.Instance.EndLogEventWithParameters(AnalyticsEvent.SplashScreen, _parameterPairArray);
	}
	
	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void StartLogScanScreenEvent()
	{
		m_Manager.BeginLogEvent(AnalyticsEvent.ScanScreen);
        // Counting at start means the End event's visit count includes this visit.
        m_ScanScreenVisitPerSession++;
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void EndLogScanScreenEvent(string aEndCondition, EPower aPowerID, EPower aPowerID2, EPower aPowerID3, int aShareScanLevel = -1)
	{
		//New Event Pamareters data setup to reuduce calls and improve optimisation
		int _numParameters = aShareScanLevel!=-1?9:8;
		string[] _parameterPairArray;
		m_Manager.CreateParameterArray(_numParameters, out _parameterPairArray);

		// Slot 2 carries the caller's end condition string unchanged.
		m_Manager.SetupParameter("End Condition", aEndCondition, 2, ref _parameterPairArray);
		string _powerIDString = aPowerID.ToString();
		if(aPowerID == EPower.NONE)
		{
			// EPower.NONE is sent under a readable label instead of the enum name.
			_powerIDString = "NOPOWERSCANNED";	//When the quest is shown or a pure character is scanned
		}
		m_Manager.SetupParameter("Power ID", _powerIDString, 3, ref _parameterPairArray);
		// The second and third power slots use the same NOPOWERSCANNED label as the first when
		// they hold EPower.NONE.
		m_Manager.SetupParameter("Power ID 2", aPowerID2 == EPower.NONE ? "NOPOWERSCANNED" : aPowerID2.ToString(), 4, ref _parameterPairArray);
		m_Manager.SetupParameter("Power ID 3", aPowerID3 == EPower.NONE ? "NOPOWERSCANNED" : aPowerID3.ToString(), 5, ref _parameterPairArray);

		// The highest unlocked zone, as picked by LastUnlockedZone in its fixed check order.
		EZoneIndex zone = LastUnlockedZone();
		m_Manager.SetupParameter("Zone progression", zone.ToString(), 6, ref _parameterPairArray);
		// The country code is taken from the LegoIdManager config as it stands and sent unchanged.
		m_Manager.SetupParameter("CountryCode", MonoSingleton<LegoIdManager>.Instance.Config.country, 7, ref _parameterPairArray);
		m_Manager.SetupParameter("Visit per session", m_ScanScreenVisitPerSession.ToString(), 8, ref _parameterPairArray);

		// Must match the sizing above, where the array only has room for slot 9 when a level was
		// given.
		if (aShareScanLevel != -1)
		{
			m_Manager.SetupParameter("Share Scan Level", aShareScanLevel.ToString(), 9, ref _parameterPairArray);
		}

		// The scan event is closed before any per-country events are sent.
		m_Manager.EndLogEventWithParameters(AnalyticsEvent.ScanScreen, _parameterPairArray);
	
		// With an empty country code, no per-country events are sent. Otherwise one event goes out
		// for each power slot that is not NONE, so up to three.
		if (MonoSingleton<LegoIdManager>.Instance.Config.country != string.Empty)
		{
			// Each scanned power sends its own country event. Slots left as NONE are skipped.
			if (aPowerID != EPower.NONE)
				LogPowerScanCountry(aPowerID);
			if (aPowerID2 != EPower.NONE)
				LogPowerScanCountry(aPowerID2);
			if (aPowerID3 != EPower.NONE)
				LogPowerScanCountry(aPowerID3);
		}

		// Recorded only after the scan event and any country events have been sent.
		m_LastScreenAnalytics = AnalyticsEvent.ScanScreen;
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void LogPowerScan(bool aNewPowerScan)
	{
		//New Event Pamareters data setup to reuduce calls and improve optimisation
		string[] _parameterPairArray;
		m_Manager.CreateParameterArray(2, out _parameterPairArray);

		// The bool becomes Yes or No for a single untimed event.
		string _newPowerScan = aNewPowerScan?"Yes":"No";

		m_Manager.SetupParameter("Is a new power?", _newPowerScan, 2, ref _parameterPairArray);
		
		// Logged in one call, with no start or end timing.
		m_Manager.LogEventWithParameters(AnalyticsEvent.PowerScan, _parameterPairArray);	
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void LogPowerScanCountry(EPower aPowerID)
	{
		// Looks up the data that supplies the collection id used in the parameter value.
		GenericPowerData _power_data = PowerUtil.GetPowerData(aPowerID);

		int _collection_id = _power_data.CollectionID;
		// This default stays in place whenever the country code cannot be parsed.
		ECountryName _country_name = ECountryName.Country_Unkown;
		string _country_code = MonoSingleton<LegoIdManager>.Instance.Config.country;

		
		try
		{
			// The code is parsed case-insensitively as an ECountryCode name, and the result is
			// cast to ECountryName by numeric value. Any exception, such as one from an empty or
			// unknown code, is swallowed and leaves Country_Unkown.
			_country_name = (ECountryName)System.Enum.Parse(typeof(ECountryCode), _country_code, true);
		}
		catch (System.Exception)
		{
		}
		
		// The tier is the ECountryName value divided by 10 with integer division, so a value of 23
		// gives tier 2.
		int _tier_id = (int)_country_name / 10;
		
		// _country_name.ToString appens with _ the country_code (ex: FRANCE_FR)
		string _parameterName = _country_name.ToString()+"_"+_country_code;
		//Parameter value is the CollectionID linked to the scanned PowerId
		string _parameterValue = _collection_id.ToString()+"_"+aPowerID.ToString();

		// An other event is needed for country pours because the number of power exceed the maximum number of parameters
		// We want to send the country tier with 2 parameters digit in order to keep it in the right order when we sort it in the dashboard
		string _eventName = AnalyticsEvent.PowerScan_CountryTier_.ToString() + _tier_id.ToString("D2");

		//New Event Parameters data setup to reuduce calls and improve optimisation
		string[] _parameterPairArray;
		// The event name ends in the tier padded to two digits, so tier 2 gives
		// PowerScan_CountryTier_02. The parameter name joins the country name and the raw config
		// code. Its value joins the collection id and the power name, such as 4_ followed by the
		// power.
		m_Manager.CreateParameterArray(2, out _parameterPairArray);

		// A single slot carries the one country and power pair for this event.
		m_Manager.SetupParameter(_parameterName, _parameterValue, 2, ref _parameterPairArray);
		//Even Parameters has to be sent
		m_Manager.LogEventWithParameters(_eventName, _parameterPairArray);
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void StartLogSharePowerScreenEvent()
	{
		// Starts the timer read back in EndLogSharePowerScreenEvent.
		m_Manager.BeginLogEvent(AnalyticsEvent.SharePowerScreen);
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void EndLogSharePowerScreenEvent(EPower aPowerID, int aLevel)
	{
		// Whole minutes, bucketed by TimeGrouping like the other screen events.
		int _duration = MonoSingleton<AnalyticsManager>.Instance.GetEventDuration(AnalyticsEvent.SharePowerScreen) / 60;

		//New Event Parameters data setup to reduce calls and improve optimisation
		string[] _parameterPairArray;
		m_Manager.CreateParameterArray(4, out _parameterPairArray);

		m_Manager.SetupParameter("Duration", TimeGrouping(_duration).ToString(), 2, ref _parameterPairArray);
		m_Manager.SetupParameter("Power ID", aPowerID.ToString(), 3, ref _parameterPairArray);
		// Mastery is read from the power's progression and sent as the bool text True or False.
		m_Manager.SetupParameter("Is Power masterered", ProgressionManager.PowerProgressionManager.GetProgression(aPowerID).IsPowerMastered.ToString(), 4, ref _parameterPairArray);

		m_Manager.EndLogEventWithParameters(AnalyticsEvent.SharePowerScreen, _parameterPairArray);

		m_LastScreenAnalytics = AnalyticsEvent.SharePowerScreen;
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void StartLogTryItScreenEvent(bool aMech = false)
	{
		// The same aMech value must be passed to EndLogTryItScreenEvent, which reads the duration
		// of the event chosen here.
		if (aMech)
			m_Manager.BeginLogEvent(AnalyticsEvent.MechTryItScreen);
		else
			m_Manager.BeginLogEvent(AnalyticsEvent.TryItScreen);
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void EndLogTryItScreenEvent(bool aMech = false)
	{
		// The duration is not divided by 60 here, because TryItTimeGrouping buckets it in seconds.
		int _duration = MonoSingleton<AnalyticsManager>.Instance.GetEventDuration(aMech ? AnalyticsEvent.MechTryItScreen : AnalyticsEvent.TryItScreen);

		//New Event Parameters data setup to reduce calls and improve optimisation
		string[] _parameterPairArray;
		m_Manager.CreateParameterArray(2, out _parameterPairArray);

		m_Manager.SetupParameter("Duration", TryItTimeGrouping(_duration).ToString(), 2, ref _parameterPairArray);

		// Ends whichever of the two events aMech selects, matching the duration read above.
		if (aMech)
			m_Manager.EndLogEventWithParameters(AnalyticsEvent.MechTryItScreen, _parameterPairArray);
		else
			m_Manager.EndLogEventWithParameters(AnalyticsEvent.TryItScreen,_parameterPairArray);

		// Both the mech and the normal variant record TryItScreen as the last screen.
		m_LastScreenAnalytics = AnalyticsEvent.TryItScreen;
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void StartLogQuestScreenEvent()
	{
		m_Manager.BeginLogEvent(AnalyticsEvent.QuestScreen);
		// Counting the visit at start makes the End event's visit count include the current visit.
		LogPowerQuestScreenVisit();
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void EndLogQuestScreenEvent()
	{
		int _duration = MonoSingleton<AnalyticsManager>.Instance.GetEventDuration(AnalyticsEvent.QuestScreen) / 60;

		//New Event Parameters data setup to reduce calls and improve optimisation
		string[] _parameterPairArray;
		m_Manager.CreateParameterArray(3, out _parameterPairArray);

		m_Manager.SetupParameter("Duration", TimeGrouping(_duration).ToString(), 2, ref _parameterPairArray);
		// Sent as text. It holds the running total for this object, not a count for this visit
		// alone.
		m_Manager.SetupParameter("This session visits count", m_PowerQuestScreenVisitPerSession.ToString(), 3, ref _parameterPairArray);

		m_Manager.EndLogEventWithParameters(AnalyticsEvent.QuestScreen, _parameterPairArray);

		m_LastScreenAnalytics = AnalyticsEvent.QuestScreen;
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void StartLogMainMenuScreenEvent()
	{
		// Starts the timer read in EndLogMainMenuScreenEvent.
		m_Manager.BeginLogEvent(AnalyticsEvent.MainMenuScreen);
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void EndLogMainMenuScreenEvent(string aExitCondition)
	{
		int _duration = MonoSingleton<AnalyticsManager>.Instance.GetEventDuration(AnalyticsEvent.MainMenuScreen) / 60;

		//New Event Parameters data setup to reuduce calls and improve optimisation
		string[] _parameterPairArray;
		m_Manager.CreateParameterArray(4, out _parameterPairArray);

		m_Manager.SetupParameter("Duration", TimeGrouping(_duration).ToString(), 2, ref _parameterPairArray);
		m_Manager.SetupParameter("Exit Condition", aExitCondition, 3, ref _parameterPairArray);
		// Read before the assignment below, so it names the screen that closed before this menu.
		m_Manager.SetupParameter("Previous Screen", m_LastScreenAnalytics.ToString(), 4, ref _parameterPairArray);

		m_Manager.EndLogEventWithParameters(AnalyticsEvent.MainMenuScreen, _parameterPairArray);

		// The main menu becomes the previous screen for whatever comes next.
		m_LastScreenAnalytics = AnalyticsEvent.MainMenuScreen;
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void StartLogMissionBriefScreenEvent()
	{
		m_Manager.BeginLogEvent(AnalyticsEvent.MissionBriefScreen);
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void EndLogMissionBriefScreenEvent(string aExitCondition)
	{
		int _duration = MonoSingleton<AnalyticsManager>.Instance.GetEventDuration(AnalyticsEvent.MissionBriefScreen) / 60;

		string[] _parameterPairArray;
		m_Manager.CreateParameterArray(3, out _parameterPairArray);

		m_Manager.SetupParameter("Duration", TimeGrouping(_duration).ToString(), 2, ref _parameterPairArray);
		m_Manager.SetupParameter("Exit Condition", aExitCondition, 3, ref _parameterPairArray);

		m_Manager.EndLogEventWithParameters(AnalyticsEvent.MissionBriefScreen, _parameterPairArray);

		m_LastScreenAnalytics = AnalyticsEvent.MissionBriefScreen;
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void StartLeaderboardScreenEvent()
	{
		// Starts the timer read in EndLeaderboardScreenEvent.
		m_Manager.BeginLogEvent(AnalyticsEvent.LeaderboardScreen);
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void EndLeaderboardScreenEvent()
	{
		int _duration = MonoSingleton<AnalyticsManager>.Instance.GetEventDuration(AnalyticsEvent.LeaderboardScreen) / 60;

		string[] _parameterPairArray;
		m_Manager.CreateParameterArray(3, out _parameterPairArray);

		m_Manager.SetupParameter("Duration", TimeGrouping(_duration).ToString(), 2, ref _parameterPairArray);
		// The previous screen is read before this event overwrites it.
		m_Manager.SetupParameter("Previous Screen", m_LastScreenAnalytics.ToString(), 3, ref _parameterPairArray);
		m_Manager.EndLogEventWithParameters(AnalyticsEvent.LeaderboardScreen, _parameterPairArray);

		m_LastScreenAnalytics = AnalyticsEvent.LeaderboardScreen;
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void StartLogIPHUBScreenEvent()
	{
		m_Manager.BeginLogEvent(AnalyticsEvent.IPHUBScreenAccess);
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void EndLogIPHUBScreenEvent()
	{
		int _duration = MonoSingleton<AnalyticsManager>.Instance.GetEventDuration(AnalyticsEvent.IPHUBScreenAccess) / 60;
		//New Event Parameters data setup to reuduce calls and improve optimisation
		string[] _parameterPairArray;
		m_Manager.CreateParameterArray(3, out _parameterPairArray);
			
		// From carries the last recorded screen before IPHUB replaces it.
		m_Manager.SetupParameter("From", m_LastScreenAnalytics.ToString(), 2, ref _parameterPairArray);
		m_Manager.SetupParameter("Duration", TimeGrouping(_duration).ToString(), 3, ref _parameterPairArray);
		m_Manager.EndLogEventWithParameters(AnalyticsEvent.IPHUBScreenAccess, _parameterPairArray);
		m_LastScreenAnalytics = AnalyticsEvent.IPHUBScreenAccess;
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void StartLogFortrexMenuScreenEvent()
	{
		// Starts the timer read in EndLogFortrexMenuScreenEvent.
		m_Manager.BeginLogEvent(AnalyticsEvent.FortrexMenuEvent);
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void EndLogFortrexMenuScreenEvent(string aExitCondition)
	{
		int _duration = MonoSingleton<AnalyticsManager>.Instance.GetEventDuration(AnalyticsEvent.FortrexMenuEvent) / 60;

		//New Event Parameters data setup to reuduce calls and improve optimisation
		string[] _parameterPairArray;
		m_Manager.CreateParameterArray(3, out _parameterPairArray);
		
		m_Manager.SetupParameter("Duration", TimeGrouping(_duration).ToString(), 2, ref _parameterPairArray);
		m_Manager.SetupParameter("Exit Condition", aExitCondition, 3, ref _parameterPairArray);

		// Unlike most End methods, this one leaves m_LastScreenAnalytics unchanged.
		m_Manager.EndLogEventWithParameters(AnalyticsEvent.FortrexMenuEvent, _parameterPairArray);
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void StartLogKnightUpgradeScreenEvent()
	{
		// Clearing at start limits the reported counts to this single visit to the screen.
		m_KnightUpgradeBought.Clear();
		m_Manager.BeginLogEvent(AnalyticsEvent.KnightUpgradeScreen);
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void OnKnightUpgradeBought(int aKnight)
	{
		// A first purchase adds the key at 0, and the increment below then makes it 1.
		if (!m_KnightUpgradeBought.ContainsKey(aKnight))
		{
			m_KnightUpgradeBought.Add(aKnight, 0);
		}

		m_KnightUpgradeBought[aKnight]++;
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void EndLogKnightUpgradeScreenEvent()
	{
		int _numParameters = 2;
		int _duration = MonoSingleton<AnalyticsManager>.Instance.GetEventDuration(AnalyticsEvent.KnightUpgradeScreen) / 60;

		int _numParameterWithValue = 0;
		// This first pass counts the reported keys 0 to 4 so the array is sized exactly. Keys
		// outside that range are still counted by OnKnightUpgradeBought but are never sent.
		for (int i = 0; i < 5; ++i)
		{
			if (m_KnightUpgradeBought.ContainsKey(i))
				_numParameterWithValue++;
		}

		//New Event Parameters data setup to reduce calls and improve optimisation
		string[] _parameterPairArray;
		// The size is 2 plus one per knight with purchases. For example, purchases for knights 0
		// and 3 give 4: Duration goes in slot 2 and the two knights in slots 3 and 4.
		m_Manager.CreateParameterArray(_numParameters + _numParameterWithValue, out _parameterPairArray);
		// The post-increment fills slot 2 and moves the next free slot to 3.
		m_Manager.SetupParameter("Duration", TimeGrouping(_duration).ToString(), _numParameters++, ref _parameterPairArray);

		for (int i = 0; i < 5; ++i)
		{
			// The second pass visits the same keys in the same order as the counting pass, so each
			// key gets the next free slot.
			if (m_KnightUpgradeBought.ContainsKey(i))
				m_Manager.SetupParameter("Equipment Upgrade Bought for " + ((EKnightType)i).ToString(), m_KnightUpgradeBought[i].ToString(), _numParameters++, ref _parameterPairArray);
		}

		m_Manager.EndLogEventWithParameters(AnalyticsEvent.KnightUpgradeScreen, _parameterPairArray);

		m_LastScreenAnalytics = AnalyticsEvent.KnightUpgradeScreen;
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void StartLogMechUpgradeScreenEvent()
	{
		// Cleared at start so only this visit's purchases are reported.
		m_MechUpgradeBought.Clear();
		m_Manager.BeginLogEvent(AnalyticsEvent.MechUpgradeScreen);
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void OnMechUpgradeBought(int aKnightId)
	{
		// A first purchase for an id creates the entry at 0, and the line below then counts it.
		if (!m_MechUpgradeBought.ContainsKey(aKnightId)) 
		{
			m_MechUpgradeBought.Add(aKnightId, 0);
		}

		m_MechUpgradeBought[aKnightId]++;
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void EndLogMechUpgradeScreenEvent()
	{
		int _numParameters = 2;
		int _duration = MonoSingleton<AnalyticsManager>.Instance.GetEventDuration(AnalyticsEvent.MechUpgradeScreen) / 60;

		int _numParameterWithValue = 0;
		// Only ids 6 to 10 are reported, and each is named by casting the id to EKnightType.
		for (int i = 6; i < 11; ++i)
		{
			if (m_MechUpgradeBought.ContainsKey(i))
				_numParameterWithValue++;
		}

		//New Event Parameters data setup to reduce calls and improve optimisation
		string[] _parameterPairArray;		
		// Sized the same way as the knight screen: 2 plus one per reported id.
		m_Manager.CreateParameterArray(_numParameters + _numParameterWithValue, out _parameterPairArray);
		m_Manager.SetupParameter("Duration", TimeGrouping(_duration).ToString(), _numParameters++, ref _parameterPairArray);

		for (int i = 6; i < 11; ++i)
		{
			if (m_MechUpgradeBought.ContainsKey(i))
				m_Manager.SetupParameter("Equipment Upgrade Bought for " + ((EKnightType)i).ToString(), m_MechUpgradeBought[i].ToString(), _numParameters++, ref _parameterPairArray);
		}

		m_Manager.EndLogEventWithParameters(AnalyticsEvent.MechUpgradeScreen, _parameterPairArray);

		m_LastScreenAnalytics = AnalyticsEvent.MechUpgradeScreen;
	}
	
	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void StartLogVehicleUpgradeScreenEvent()
	{
		// Cleared at start so the End event covers only this visit.
		m_VehicleUpgradeBought.Clear();
		m_Manager.BeginLogEvent(AnalyticsEvent.VehicleUpgradeScreen);
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void OnVehicleUpgradeBought(int aKnight)
	{
		if (!m_VehicleUpgradeBought.ContainsKey(aKnight))
		{
			m_VehicleUpgradeBought.Add(aKnight, 0);
		}

		m_VehicleUpgradeBought[aKnight]++;
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void EndLogVehicleUpgradeScreenEvent()
	{
		int _numParameters = 2;
		int _duration = MonoSingleton<AnalyticsManager>.Instance.GetEventDuration(AnalyticsEvent.VehicleUpgradeScreen) / 60;

		int _numParameterWithValue = 0;
		// Keys 0 to 4 are reported. They are named through EKnightType but labelled as vehicle
		// upgrades.
		for (int i = 0; i < 5; ++i)
		{
			if (m_VehicleUpgradeBought.ContainsKey(i))
				_numParameterWithValue++;
		}

		//New Event Parameters data setup to reduce calls and improve optimisation
		string[] _parameterPairArray;
		// 2 plus one slot for each vehicle key that had purchases.
		m_Manager.CreateParameterArray(_numParameters + _numParameterWithValue, out _parameterPairArray);
		m_Manager.SetupParameter("Duration", TimeGrouping(_duration).ToString(), _numParameters++, ref _parameterPairArray);

		for (int i = 0; i < 5; ++i)
		{
			if (m_VehicleUpgradeBought.ContainsKey(i))
				m_Manager.SetupParameter("Vehicle Upgrade Bought for " + ((EKnightType)i).ToString(), m_VehicleUpgradeBought[i].ToString(), _numParameters++, ref _parameterPairArray);
		}

		m_Manager.EndLogEventWithParameters(AnalyticsEvent.VehicleUpgradeScreen, _parameterPairArray);

		m_LastScreenAnalytics = AnalyticsEvent.VehicleUpgradeScreen;
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void StartLogLoadingScreenEvent()
	{
		// Starts the timer whose seconds value EndLogLoadingScreenEvent sends.
		m_Manager.BeginLogEvent(AnalyticsEvent.LoadingScreen);
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void EndLogLoadingScreenEvent()
	{
		// Loading time stays in seconds, unlike the minute-based screens, and is reported as
		// seconds, not put in the minute buckets.
		int _duration = MonoSingleton<AnalyticsManager>.Instance.GetEventDuration(AnalyticsEvent.LoadingScreen);

		//New Event Parameters data setup to reuduce calls and improve optimisation
		string[] _parameterPairArray;
		m_Manager.CreateParameterArray(2, out _parameterPairArray);

		m_Manager.SetupParameter("Duration (sec)", _duration.ToString(), 2, ref _parameterPairArray);
		m_Manager.EndLogEventWithParameters(AnalyticsEvent.LoadingScreen, _parameterPairArray);
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void LogPowerOwnLevelChanged(EPowerOwnCount aPowerOwnLevel)
	{
		//New Event Parameters data setup to reduce calls and improve optimisation
		string[] _parameterPairArray;
		// Sent once and untimed, through the singleton instance.
		MonoSingleton<AnalyticsManager>.Instance.CreateParameterArray(2, out _parameterPairArray);

		MonoSingleton<AnalyticsManager>.Instance.SetupParameter("Powers owned level", aPowerOwnLevel.ToString(), 2, ref _parameterPairArray);
		MonoSingleton<AnalyticsManager>.Instance.LogEventWithParameters(AnalyticsEvent.PowerCollectionCount, _parameterPairArray);
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void GenericShieldEvent()
	{
		//New Event Parameters data setup to reuduce calls and improve optimisation
		string[] _parameterPairArray;

		// The total game session duration is turned into a TimeSpan from seconds and then bucketed
		// by ProgressionAnalytics.PlayTimeGrouping.
		TimeSpan _session_duration_spand = TimeSpan.FromSeconds(m_Manager.GetNewGameSessionTotalDuration());
		var _playTimeGrouping = AnalyticsManager.ProgressionAnalytics.PlayTimeGrouping(_session_duration_spand);

		m_Manager.CreateParameterArray(2, out _parameterPairArray);
		
		m_Manager.SetupParameter("Playtime", _playTimeGrouping.ToString(), 2, ref _parameterPairArray);

		m_Manager.LogEventWithParameters(AnalyticsEvent.GenericShieldScan, _parameterPairArray);
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void TeleportEvent(EZone aZone)
	{
		//New Event Parameters data setup to reuduce calls and improve optimisation
		string[] _parameterPairArray;

		TimeSpan _session_duration_spand = TimeSpan.FromSeconds(m_Manager.GetNewGameSessionTotalDuration());
		var _playTimeGrouping = AnalyticsManager.ProgressionAnalytics.PlayTimeGrouping(_session_duration_spand);

		// Incremented first, so the first teleport reports 1.
		m_FastTravelCount++;

		m_Manager.CreateParameterArray(4, out _parameterPairArray);
		
		m_Manager.SetupParameter("Teleport to", aZone.ToString(), 2, ref _parameterPairArray);
		m_Manager.SetupParameter("Teleport Count this session", m_FastTravelCount.ToString(), 3, ref _parameterPairArray);
		m_Manager.SetupParameter("Playtime", _playTimeGrouping.ToString(), 4, ref _parameterPairArray);

		m_Manager.LogEventWithParameters(AnalyticsEvent.FastTravelEvent, _parameterPairArray);
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void WorldMinimapEvent(string aOpenedFrom)
	{
		// The local counter covers this object's lifetime. MiniMapOpenTotalCount lives on the
		// manager singleton and is sent as the overall count.
		m_MiniMapOpenCount++;
		MonoSingleton<AnalyticsManager>.Instance.MiniMapOpenTotalCount++;

		//New Event Parameters data setup to reuduce calls and improve optimisation
		string[] _parameterPairArray;

		m_Manager.CreateParameterArray(5, out _parameterPairArray);

		m_Manager.SetupParameter("Opened From", aOpenedFrom, 2, ref _parameterPairArray);
		m_Manager.SetupParameter("Opened count this session", m_MiniMapOpenCount.ToString(), 3, ref _parameterPairArray);
		m_Manager.SetupParameter("Opened count overall", MonoSingleton<AnalyticsManager>.Instance.MiniMapOpenTotalCount.ToString(), 4, ref _parameterPairArray);
		// Zone progression is computed fresh on each open.
		m_Manager.SetupParameter("Last zone unlocked", LastUnlockedZone().ToString(), 5, ref _parameterPairArray);

		m_Manager.LogEventWithParameters(AnalyticsEvent.WorldMiniMapOpen, _parameterPairArray);
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void StartLogShopVisitEvent(EShopType aShopType)
	{
		// Start and End must receive the same shop type so that both map to the same timed event.
		AnalyticsEvent _eShopEvent = GetVisitShopEvent(aShopType);
		m_Manager.BeginLogEvent(_eShopEvent);
	}

	/// <summary>
	/// Maps a shop type to its visit event. Both Start and End use it, which keeps the two in step.
	/// </summary>
	private AnalyticsEvent GetVisitShopEvent(EShopType aShopType)
	{
		// Any shop type not handled by the switch falls back to ShopVisitKnight.
		AnalyticsEvent _eShopEvent = AnalyticsEvent.ShopVisitKnight;
		switch (aShopType)
		{
		case EShopType.KnightBlueprintShop:
			_eShopEvent = AnalyticsEvent.ShopVisitKnight;
			break;
		case EShopType.MechBlueprintShop:
			_eShopEvent = AnalyticsEvent.ShopVisitMech;
			break;
		case EShopType.VehicleBlueprintShop:
			_eShopEvent = AnalyticsEvent.ShopVisitVehicle;
			break;
		case EShopType.StudShop:
			_eShopEvent = AnalyticsEvent.ShopVisitStuds;
			break;
		}
		return _eShopEvent;
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void EndLogShopVisitEvent(EShopType aShopType)
	{
		AnalyticsEvent _eShopEvent = GetVisitShopEvent (aShopType);

		// Whole minutes of the visit, read from the event chosen above.
		int _duration = MonoSingleton<AnalyticsManager>.Instance.GetEventDuration(_eShopEvent) / 60;
		int _visit_per_session_count = 0;
		
		//New Event Parameters data setup to reuduce calls and improve optimisation
		string[] _parameterPairArray;
		m_Manager.CreateParameterArray(4, out _parameterPairArray);

		m_Manager.SetupParameter("Duration", TimeGrouping(_duration).ToString(), 2, ref _parameterPairArray);

		// ShopManager reports the total items bought in this shop type, not just during this
		// visit.
		int _number_item_bought_in_shop_count = MonoSingleton<ShopManager>.Instance.GetShopItemBought(aShopType);

		m_Manager.SetupParameter("Total Nb of items bought in this specific shop type", _number_item_bought_in_shop_count.ToString(), 3, ref _parameterPairArray);

		// Counters are incremented here, at the end of the visit. A shop type that is not listed
		// leaves the sent count at 0.
		switch(aShopType)
		{
		case EShopType.KnightBlueprintShop:
			{
				m_KnightShopScreenVisitPerSession++;
				_visit_per_session_count = m_KnightShopScreenVisitPerSession;
			}
			break;
		case EShopType.MechBlueprintShop:
			{
				m_MechShopScreenVisitPerSession++;
				_visit_per_session_count = m_MechShopScreenVisitPerSession;
			}
			break;
		case EShopType.VehicleBlueprintShop:
			{
				m_VehicleShopScreenVisitPerSession++;
				_visit_per_session_count = m_VehicleShopScreenVisitPerSession;
			}
			break;
		case EShopType.StudShop:
			{
				m_StudShopScreenVisitPerSession++;
				_visit_per_session_count = m_StudShopScreenVisitPerSession;
			}
			break;
		}

		// Slot 4 is filled after the switch so it carries the updated count.
		m_Manager.SetupParameter("Current session visit for this shop type", _visit_per_session_count.ToString(), 4, ref _parameterPairArray);

		m_Manager.EndLogEventWithParameters(_eShopEvent, _parameterPairArray);
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void LogPowerQuestScreenVisit()
	{
		m_PowerQuestScreenVisitPerSession++;
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void LogDatabaseScreenVisit()
	{
		m_DatabaseScreenVisitPerSession++;
	}
	
	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void LogVideoPlayedVisit()
	{
		m_AnyVideoPlayed++;
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void LogVideoPlayedAndWatchedVisit()
	{
		m_AnyVideoPlayedAndWatched++;
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void LogComboScanEvent(bool aContainNewPowers)
	{
		//New Event Parameters data setup to reuduce calls and improve optimisation
		string[] _parameterPairArray;
		m_Manager.CreateParameterArray(2, out _parameterPairArray);
		
		// An untimed event that sends the flag as YES or NO.
		m_Manager.SetupParameter("ContainsNewPowers", aContainNewPowers?"YES":"NO", 2, ref _parameterPairArray);
		
		m_Manager.LogEventWithParameters(AnalyticsEvent.ComboScan, _parameterPairArray);
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void LogForbiddenPowerMissionFlowEvent(bool aEnteredCombat, EComboPowerStrength aStrength)
	{
		//New Event Parameters data setup to reuduce calls and improve optimisation
		string[] _parameterPairArray;
		m_Manager.CreateParameterArray(3, out _parameterPairArray);
		
		// Combat entry is sent as YES or NO, and the combo strength as its enum name.
		m_Manager.SetupParameter("Entered combat", aEnteredCombat?"YES":"NO", 2, ref _parameterPairArray);
		m_Manager.SetupParameter("ComboStrength", aStrength.ToString(), 3, ref _parameterPairArray);
		
		m_Manager.LogEventWithParameters(AnalyticsEvent.ForbiddenPowerMissionFlow, _parameterPairArray);
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void LogMechMissionFlowEvent(bool aEnteredCombat)
	{
		//New Event Parameters data setup to reuduce calls and improve optimisation
		string[] _parameterPairArray;
		m_Manager.CreateParameterArray(2, out _parameterPairArray);
		
		m_Manager.SetupParameter("Entered combat", aEnteredCombat?"YES":"NO", 2, ref _parameterPairArray);
		
		m_Manager.LogEventWithParameters(AnalyticsEvent.MechMissionFlow, _parameterPairArray);
	}

	[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
	public void LogFirstDashCompleted(bool aSucess)
	{
		//New Event Parameters data setup to reduce calls and improve optimisation
		string[] _parameterPairArray;
		m_Manager.CreateParameterArray(2, out _parameterPairArray);
		
		m_Manager.SetupParameter("Completed", aSucess?"YES":"NO", 2, ref _parameterPairArray);
		
		m_Manager.LogEventWithParameters(AnalyticsEvent.FirstDashTutorialCompleted, _parameterPairArray);
	}

	/// <summary>
	/// Zones are checked in the order Rockland, Wasteland, Aurumville, Lavaland, Knightonia, and
	/// the first unlocked one wins. With none unlocked, the result is ON_BOARDING.
	/// </summary>
	public EZoneIndex LastUnlockedZone()
	{
		if(MonoSingleton<ProgressionManager>.Instance.ZoneProgression.IsZoneUnlocked(EZone.Rockland))
			return EZoneIndex.ROCKLAND;
		else if(MonoSingleton<ProgressionManager>.Instance.ZoneProgression.IsZoneUnlocked(EZone.Wasteland))
			return EZoneIndex.WASTELAND;
		else if(MonoSingleton<ProgressionManager>.Instance.ZoneProgression.IsZoneUnlocked(EZone.Aurumville))
			return EZoneIndex.AURUMVILLE;
		else if(MonoSingleton<ProgressionManager>.Instance.ZoneProgression.IsZoneUnlocked(EZone.Lavaland))
			return EZoneIndex.LAVALAND;
		else if(MonoSingleton<ProgressionManager>.Instance.ZoneProgression.IsZoneUnlocked(EZone.Knightonia))
			return EZoneIndex.KNIGHTONIA;
		else
			return EZoneIndex.ON_BOARDING;
	}

	/// <summary>
	/// Buckets sent by enum name through ToString in EndLogTryItScreenEvent.
	/// </summary>
	public enum ETryItTimeGrouping
	{
		TryItDurationLessThan3Seconds = 0,			// <3sec
		TryItDurationBetwee3And5Seconds,			// 3-5sec
		TryItDurationBetwee5And10Seconds,			// 5-10sec
		TryItDurationBetwee10And20Seconds,			// 10-20sec
		TryItDurationMoreThan21Seconds				// >21sec
	}
	/// <summary>
	/// The thresholds trace as follows: 3 or less gives the first bucket, 4 the second, 5 to 9 the
	/// third, 10 to 19 the fourth, and 20 or more the last. Negative input lands in the first
	/// bucket.
	/// </summary>
	public ETryItTimeGrouping TryItTimeGrouping(int aTime)
	{
		ETryItTimeGrouping _value;
		if (aTime <= 3)
			_value = ETryItTimeGrouping.TryItDurationLessThan3Seconds;
		else if (aTime < 5)
			_value = ETryItTimeGrouping.TryItDurationBetwee3And5Seconds;
		else if (aTime < 10)
			_value = ETryItTimeGrouping.TryItDurationBetwee5And10Seconds;
		else if (aTime < 20)
			_value = ETryItTimeGrouping.TryItDurationBetwee10And20Seconds;
		else
			_value = ETryItTimeGrouping.TryItDurationMoreThan21Seconds;
		return _value;
	}


	/// <summary>
	/// Minute buckets sent by enum name in every timed screen End method that calls TimeGrouping.
	/// </summary>
	public enum ETimeGrouping
	{
		DurationLessThan1Min = 0,					// <1min
		DurationBetween1And2Min,					// 1-2min
		DurationBetwee2And3Min,						// 2-3min
		DurationBetween3And5Min,					// 3-5min
		DurationBetween5And8Min,					// 5-8min
		DurationBetween8And12Min,					// 8-12min
		DurationBetween12And20Min,					// 12-20min
		DurationMoreThan20Min						// >20min
	}

	/// <summary>
	/// Input is whole minutes: 0 or less gives DurationLessThan1Min, 4 gives
	/// DurationBetween3And5Min, 12 gives DurationBetween12And20Min, and 20 or more gives
	/// DurationMoreThan20Min.
	/// </summary>
	public ETimeGrouping TimeGrouping(int aTime)
	{
		ETimeGrouping _value;
		if (aTime < 1)
			_value = ETimeGrouping.DurationLessThan1Min;
		else if (aTime < 2)
			_value = ETimeGrouping.DurationBetween1And2Min;
		else if (aTime < 3)
			_value = ETimeGrouping.DurationBetwee2And3Min;
		else if (aTime < 5)
			_value = ETimeGrouping.DurationBetween3And5Min;
		else if (aTime < 8)
			_value = ETimeGrouping.DurationBetween5And8Min;
		else if (aTime < 12)
			_value = ETimeGrouping.DurationBetween8And12Min;
		else if (aTime < 20)
			_value = ETimeGrouping.DurationBetween12And20Min;
		else
			_value = ETimeGrouping.DurationMoreThan20Min;
		return _value;
	}

}
