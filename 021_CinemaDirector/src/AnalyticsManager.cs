#define ENABLE_ANALYTICS

using System;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;
using System.Diagnostics;
using LEGO;
using LEGO.Tracking; 
using LEGO.Tracking.Interfaces;

//Managing Analytics Systems
//Global might not be the best place for him.
public class AnalyticsManager : MonoSingleton<AnalyticsManager>,ISavedGameDataApplicator
{

    public bool m_ShowFlurryLogsInEditor = false;

    // Used by ...ProgressionManager.cs 
    [HideInInspector] public List<int> m_QuestSeen;


    #region Analytics Fields
    private Dictionary<string, object> m_ParametersHelper = new Dictionary<string, object>(); 
    private long m_GameSessionNumber;
    private double m_PreviousGameSessionTotalDuration;
    private Dictionary<AnalyticsEvent, float> m_TimedEvent = new Dictionary<AnalyticsEvent, float>();

    private bool m_InitializationCompleted;
    private ITracker m_trackman; 
    private bool m_ShowLogs = true;

    private EconomyAnalytics m_EconomyAnalytics;
    private OncePerSessionAnalytics m_OncePerSessionAnalytics;
    private BattleAnalytics m_BattleAnalytics;
    private ScreenAnalytics m_ScreenAnalytics;
    private ProgressionAnalytics m_ProgressionAnalytics;
    private IPHubVideoAnalytics m_IPHubVideoAnalytics;

    public static EconomyAnalytics EconomyAnalytics { get { return Instance.m_EconomyAnalytics; } }
    public static OncePerSessionAnalytics OncePerSessionAnalytics { get { return Instance.m_OncePerSessionAnalytics; } }
    public static BattleAnalytics BattleAnalytics { get { return Instance.m_BattleAnalytics; } }
    public static ScreenAnalytics ScreenAnalytics { get { return Instance.m_ScreenAnalytics; } }
    public static ProgressionAnalytics ProgressionAnalytics { get { return Instance.m_ProgressionAnalytics; } }
    public static IPHubVideoAnalytics IPHubVideoAnalytics { get { return Instance.m_IPHubVideoAnalytics; } }

    public long MiniMapOpenTotalCount { get; set; }
    public bool WeeklyBossFirstTime { get; set; }
    public bool RandomMissionPlayed { get; set; }
    public int RandomMissionPlayedSequence { get; set; }
    #endregion

    protected override void Init() 
    {
        m_EconomyAnalytics = new EconomyAnalytics(this);
        m_OncePerSessionAnalytics = new OncePerSessionAnalytics(this);
        m_BattleAnalytics = new BattleAnalytics(this);
        m_ScreenAnalytics = new ScreenAnalytics(this); 
        m_ProgressionAnalytics = new ProgressionAnalytics(this);
        m_IPHubVideoAnalytics = new IPHubVideoAnalytics(this);

        m_ShowLogs = true; 
        //We are starting a new Game Session
        m_GameSessionNumber++; 
    }
     
    /// <summary>
    /// Sets up the tracker and marks the analytics session as started.
    /// </summary>
    [Conditional("ENABLE_ANALYTICS")]
    public void CompleteInitialization() 
    {
        ApplicationConfiguration.Config Config = ApplicationManager.Instance.ApplicationConfig;
        //setup Analytics 
        //Application is starting.
        ModulesTracking.TrackMan(LEGOSDK.Modules);
        // The tracker is fetched from the SDK modules on each call; SetupLEGOID receives it before
        // it is stored here.
        TrackingLEGOID.SetupLEGOID(ModulesTracking.TrackMan(LEGOSDK.Modules)); 
        m_trackman = ModulesTracking.TrackMan(LEGOSDK.Modules);
        // Events are dropped until this flag is set; the tracker is assigned just above so it is
        // ready before the flag opens the gate.
        if (false == m_InitializationCompleted) 
        {
            //NOTE Important check 
            //A special flag is needed so no events are sent before initialization is completed 
            m_InitializationCompleted = true; 
            //session was created we can now send things online. 
            LogApplicationVersion();
        }
    }

    /// <summary>
    /// Logs a test event with a single text parameter.
    /// </summary>
    /// <param name="aParameterValue"></param>
    [Conditional("ENABLE_ANALYTICS")]
    public void LogTestEvent(string aParameterValue)
    {
        string[] lParameters;
        CreateParameterArray(2, out lParameters);
        SetupParameter("Test_Text", aParameterValue, 2, ref lParameters);
        LogEventWithParameters(AnalyticsEvent.AnalyticsTest, lParameters);
    }

    /// <summary>
    /// This method logs the EVENT only
    /// <param name="aEvent">The event, string identifying the event.</param>
    /// </summary>
    [Conditional("ENABLE_ANALYTICS")]
    public void LogEvent(AnalyticsEvent aEvent)
    { 
        // Plain events are sent as navigation states and are simply dropped before initialization.
        if (m_InitializationCompleted)
        {
            m_trackman.Navigation.TrackState(aEvent.ToString());
            if (m_ShowLogs)
            {
            }
        }
    }

    /// <summary>
    /// no Parameters
    /// </summary> 
    [Conditional("ENABLE_ANALYTICS")]
    public void LogCustomEvent(Dictionary<string, object> aDict)
    {
        if (m_InitializationCompleted)
        {
            m_trackman.TrackCustom(aDict);
            if (m_ShowLogs)
            {
            }
        }
    }
    
    /// <summary>
    /// This method logs the EVENT only with the Parameters as DATA
    /// </summary>
    /// <param name="aEvent">'LEVEL_START'{ string Identifying the event. }</param>
    /// <param name="aParameters">Key"levelType", Value"mission"{ pairs of string attributes of LogEvent with their respective values. }</param>
    [Conditional("ENABLE_ANALYTICS")]
    public void LogEventWithParameters(AnalyticsEvent aEvent, string[] aParameters)
    { 
        LogEventWithParameters(aEvent.ToString(), aParameters);
    } 
    
    /// <summary>
    /// This method is going to be called ONLY by the previous public method
    /// with a list of prepared Analytics names. 
    /// </summary>
    /// <param name="aEvent">'LEVEL_START'{ string Identifying the event. }</param>
    /// <param name="aParameters">Key"levelType", Value"mission"{ pairs of string attributes of LogEvent with their respective values. }</param>
    [Conditional("ENABLE_ANALYTICS")]
    public void LogEventWithParameters(string aEvent, string[] aParameters)
    {
		//don't send if Parameters and parameter values are wrong
        if (aParameters.Length % 2 != 0)
        {
            // An odd-length array has a name without a value, so the whole event is dropped rather
            // than sending misaligned pairs.
            return;
        }
             
        if (m_InitializationCompleted)
        { 
            // Clear previous parameters
            if (aParameters.Length > 0)
            {
                // Only cleared when new pairs arrive: an empty array leaves the previous call's
                // pairs in the shared dictionary, and they are sent again.
                m_ParametersHelper.Clear(); 
            }
            //add Parameters as a list
            for (int i = 0; i < aParameters.Length; i += 2)
            {
                //don't send if Parameters and parameter values are wrong
                if (String.IsNullOrEmpty(aParameters[i]) || String.IsNullOrEmpty(aParameters[i + 1]))
                {
                    // Pairs left null by CreateParameterArray/SetupParameter are skipped, so a
                    // fixed-size array need not be completely filled.
                    continue;
                }

                // Add throws on a duplicate name within the same array; each parameter name must
                // appear once per call.
                m_ParametersHelper.Add(aParameters[i], aParameters[i + 1]);
            }
             
            //NOTE not everything is a state see the doc
            //adding event (not optional)
            m_ParametersHelper[aEvent] = null;
            m_trackman.TrackCustom(m_ParametersHelper);
            if (m_ShowLogs)
            {
                string lDictString = string.Empty;
                foreach (KeyValuePair<string, object> lParameterPair in m_ParametersHelper)
                {
                    lDictString += lParameterPair.Key + ":" + lParameterPair.Value + ",  ";
                }

            }
        }
    }
    
    /// <summary>
    /// This method records the START of a game event
    /// </summary>
    /// <param name="aEvent">The event property, string Identifying the event.</param>
    [Conditional("ENABLE_ANALYTICS")]
    public void BeginLogEvent(AnalyticsEvent aEvent)
    { 
        //Stopwatch for analytics
        if (m_TimedEvent.ContainsKey(aEvent))
        {
            // A timed event already running is not restarted; its original start time is kept
            // until EndLogEvent or EndLogEventWithParameters removes it.
            return;
        }
         
        if (m_InitializationCompleted)
        { 
            var dict = new Dictionary<string, object>();
            
            // The event name is also passed as a key with a null value in the start data.
            dict.Add(aEvent.ToString(), null);
            m_trackman.TimedAction.Start( aEvent.ToString(), dict);
            if (m_ShowLogs)
            {
            }
        }
        //Recording Start Time of specific events!
        m_TimedEvent.Add(aEvent, Time.realtimeSinceStartup); 
    }

    public int GetEventDuration(AnalyticsEvent aEvent)
    {
        if (!m_TimedEvent.ContainsKey(aEvent))
        {
            return 0;
        }

        // Seconds rounded to the nearest whole number, e.g. started at 12.4 and read at 75.9 gives
        // 64. Uses real time, so it keeps counting while time scale is zero.
        return Mathf.RoundToInt(Time.realtimeSinceStartup - m_TimedEvent[aEvent]); 
    }


    /// <summary>
    /// This method records the END of a game event
    /// </summary>
    /// <param name="aEvent">The event property, string Identifying the event.</param> 
    [Conditional("ENABLE_ANALYTICS")]
    public void EndLogEvent(AnalyticsEvent aEvent)
    { 
        if (m_TimedEvent.ContainsKey(aEvent))
        { 
            m_TimedEvent.Remove(aEvent);
        }
        else
        {
            return;
        }

        if (m_InitializationCompleted)
        { 
            // End is sent even if the matching Start was skipped because initialization was not
            // complete at the time.
            m_trackman.TimedAction.End(aEvent.ToString() );
            if (m_ShowLogs)
            {
            }
        }
    }

    /// <summary>
    /// This method records the END of a game event with EndParameters as Data
    /// </summary>
    /// <param name="aEvent">The event property, string Identifying the event.</param>
    /// <param name="aParameters">Pairs of attributes of LogEvent with their respective values.</param>
    [Conditional("ENABLE_ANALYTICS")]
    public void EndLogEventWithParameters(AnalyticsEvent aEvent, string[] aParameters)
    {
        if (aParameters.Length % 2 != 0)
        {
            return;
        }
        if (m_TimedEvent.ContainsKey(aEvent))
        {
            m_TimedEvent.Remove(aEvent);
        }
        else
        {
            // Ending an event that was never begun sends nothing, so parameters for it are lost.
            return;
        } 
        if (m_InitializationCompleted)
        { 
            // Clear previous parameters
            if (aParameters.Length > 0)
            {
                // Same rule as LogEventWithParameters: an empty array resends the previous
                // parameters. TimedAction.End is sent after the custom data is tracked.
                m_ParametersHelper.Clear(); 
            }
            //add Parameters as a list
            for (int i = 0; i < aParameters.Length; i += 2)
            {
                //don't send if Parameters and parameter values are wrong
                if (String.IsNullOrEmpty(aParameters[i]) || String.IsNullOrEmpty(aParameters[i + 1]))
                {
                    continue;
                }

                m_ParametersHelper.Add(aParameters[i], aParameters[i + 1]);
            }
             
            //NOTE not everything is a state see the doc
            m_trackman.TrackCustom(m_ParametersHelper);
            m_trackman.TimedAction.End(aEvent.ToString());
            if (m_ShowLogs)
            {
                string lDictString = string.Empty;
                foreach (KeyValuePair<string, object> lParameterPair in m_ParametersHelper)
                {
                    lDictString += lParameterPair.Key + ":" + lParameterPair.Value + ",  ";
                } 
            }
        }    
    } 
      
    //HELPER class to create a list with +2 parameters ... so analytics calls would be easier when writting code lines. 
    public void CreateParameterArray(int aParamCount, out string[] aOutParamArray, bool aSetSessionIdAsFirstPram = true)
    {
        //better if you store the output inside other "string[] lParameters;" class instead to use this class only as a helper
        if (aParamCount <= 0 || aParamCount > 9)
        {
            // Out-of-range counts still return a usable array of 9 slots, but without the session
            // id. Valid counts give 2 slots per parameter, e.g. 3 gives 6.
            aOutParamArray = new string[9];
            return;
        }

        aOutParamArray = new string[aParamCount * 2];
        if (aSetSessionIdAsFirstPram)
        {
            // The session id takes parameter 1 (slots 0 and 1), so callers start their own
            // parameters at number 2, as LogTestEvent does.
            SetupSessionIdParameter(1, ref aOutParamArray);
        }
    }
    
    //HELPER class to setting a parameter inside a list with +2 parameters count
    public void SetupParameter(string aParamName, string aParamValue, int aParamNumber, ref string[] aParamList)
    {
        //change this if you move the start iteration
        int lIndex = (aParamNumber - 1) * 2;
        //change this if start iteration is different from 0,2,4,6...
        int lIndexPlusName = lIndex + 1;
        // Parameter numbers are 1-based: number 2 writes slots 2 and 3. A number outside the array
        // is ignored without error.
        if (lIndex < 0 || lIndex >= aParamList.Length || lIndexPlusName < 0 || lIndexPlusName >= aParamList.Length)
        {
            return;
        }

        aParamList[lIndex] = aParamName;
        aParamList[lIndexPlusName] = aParamValue;
    }
    
    //HELPER class to setting a session id as a parameter
    public void SetupSessionIdParameter(int aParamNumber, ref string[] aParamList)
    {
        //change this if you move the start iteration
        SetupParameter("Session ID", m_GameSessionNumber + "", aParamNumber, ref aParamList);
    }
    
    /// <summary>
    /// Reads the current application version.
    /// version format is MAJORNUM.MINORNUM.BUILDNUM.REVISIONNUM
    /// example: "Version": "1.4.0.pc"
    /// </summary>
    [Conditional("ENABLE_ANALYTICS")]
    public void LogApplicationVersion()
    {
        if (m_InitializationCompleted)
        { 
            String lCompleteVersion = ApplicationManager.VersionData.CompleteVersion;
        }
    }
    
    ///
    /// Was it logged
    public bool isEventLogStarted(AnalyticsEvent aEvent)
    {
        return m_TimedEvent.ContainsKey(aEvent);
    }

    #region GameSessionData

    /// <summary>
    /// Calculate accumulated game session duration over multiple sessions with cache load/save from game menu. 
    /// </summary>
    public double GetNewGameSessionTotalDuration()
    {
        // Accumulated play time across saved sessions plus the running one, e.g. 3600 saved and
        // 120 current gives 3720.
        return m_PreviousGameSessionTotalDuration + (double)TimeManager.Instance.CurrentGameSessionDuration;
    }

    #endregion


    #region GameSessionVariables

    public long GameSessionNumber
    {
        get
        {
            return m_GameSessionNumber;
        }
    }

    public double PreviousTotalGameSessionDuration
    {
        get
        {
            return m_PreviousGameSessionTotalDuration;
        }
    }

    /// <summary>
    /// BL-3140: Returns the number of built vehicle accross all knights
    /// </summary>
    public int getVehicleBuiltCount()
    {
        GarageProgressionManager lGarage = ProgressionManager.GarageProgressionManager;
        int lBuiltVehicleCount = 0;
        // Counts entries across all knights whose vehicle is fully built; partially built vehicles
        // are not counted.
        for (int i = 0; i < lGarage.m_VehicleProgressionByKnight.Count; i++)
        {
            if (lGarage.m_VehicleProgressionByKnight[i].IsVehiculeFullyBuilded())
            {
                lBuiltVehicleCount++;
            }
        }
        return lBuiltVehicleCount;
    }


    public EGemUsed GetGemUsed(Gem aGem)
    {
        //BL:500 gem count
        int lMultiplicator = 5;
        // Maps colour and tier to a flat index with 5 entries per colour, assuming colour values
        // start at 1. E.g. colour 3, tier 2 gives (3-1)*5+2 = 12.
        int lColorNumber = (int)aGem.m_Color - 1;
        lColorNumber *= lMultiplicator;
        lColorNumber += (int)aGem.m_Tier;
        return (EGemUsed)lColorNumber;
    }
    
    //!
    //! It will return a string from a value associated with a grup (which has lower limits) from an Enir
    //! 0 - 10 - OutOfRange ... >=95 - Perfect 
    //! for 55 - Ok
	//! It's assuming the enum is defined from a short an growing increments in a valide range
    public string GetGroupValue<T>(int aValue)
    {
        if (!typeof(T).IsEnum)
        {
            // A non-enum type returns an empty string instead of throwing.
            return "";
        }
        
        // Enum values are taken in their defined order; each acts as the upper bound of its group.
        T[] lEnum= (T[])Enum.GetValues(typeof(T));
        for(int i = 0; i < lEnum.Length; i++)
        {
            // Returns the first value greater than or equal to aValue, e.g. with bounds 10, 50, 95
            // a value of 55 gives the 95 entry.
            if (aValue <=Convert.ToInt32(lEnum[i]))
            {
               return lEnum[i].ToString();
            }
        }
        // Values above the highest bound fall into the last entry rather than failing.
        return lEnum[lEnum.Length-1].ToString();
    }
    #endregion




    #region ISavedGameDataApplicator
     
    public void ApplyFromSaveGameData(SaveGameData aSaveData)
    {
        AnalyticsData lData = aSaveData.m_AnalyticsData;
        //Appling a new session, only if there was a Save (eg: close/quit Event)
        m_GameSessionNumber = lData.m_LastGameSessionNumber + 1;
        // Holds the total before this session; the current session is added only when saving,
        // through GetNewGameSessionTotalDuration.
        m_PreviousGameSessionTotalDuration = lData.m_LastGameSessionTotalDuration;
        WeeklyBossFirstTime = lData.m_WeeklyBossFirst;
        MiniMapOpenTotalCount = lData.m_MiniMapOpenCount;
        RandomMissionPlayed = lData.m_RandomMissionPlayed;
        RandomMissionPlayedSequence = lData.m_RandomMissionPlayedSequence;
       
        //BL-646: LM: EOS - missing parameter 
        EconomyAnalytics.m_TotalGemCrafted = lData.m_TotalGemCrafted;
        EconomyAnalytics.m_TotalKnightBlueprintSpent = lData.m_TotalKnightBlueprintSpent;
        EconomyAnalytics.m_TotalMechBlueprintSpent = lData.m_TotalMechBlueprintSpent;
    }

    public void ApplyToSaveGameData(SaveGameData aSaveData)
    {
        AnalyticsData lData = aSaveData.m_AnalyticsData;
        lData.m_LastGameSessionNumber = m_GameSessionNumber;
        // Stores previous total plus current session length, so the next load continues from this
        // sum.
        lData.m_LastGameSessionTotalDuration = GetNewGameSessionTotalDuration();
        lData.m_WeeklyBossFirst = WeeklyBossFirstTime;
        lData.m_MiniMapOpenCount = MiniMapOpenTotalCount;
        //BL-3224: Special Mission Analytic
        lData.m_RandomMissionPlayed = RandomMissionPlayed;
        lData.m_RandomMissionPlayedSequence = RandomMissionPlayedSequence;
        //BL-646: LM: EOS - missing parameter 
        lData.m_TotalGemCrafted = EconomyAnalytics.m_TotalGemCrafted;
        lData.m_TotalKnightBlueprintSpent = EconomyAnalytics.m_TotalKnightBlueprintSpent;
        lData.m_TotalMechBlueprintSpent = EconomyAnalytics.m_TotalMechBlueprintSpent;
    }

    public void MergeSaveGameData(SaveGameData aLocalSaveData, SaveGameData aCloudSaveData, SaveGameData aMergedSaveData)
    {
        // The newest save decides which side MergeBestValues prefers when values differ.
        bool lUpdateFromLocalSaveData = aLocalSaveData.IsNewest(aCloudSaveData);
        AnalyticsData lMergedData = aMergedSaveData.m_AnalyticsData;
        lMergedData.MergeBestValues(aLocalSaveData.m_AnalyticsData, aCloudSaveData.m_AnalyticsData, lUpdateFromLocalSaveData);
    }
    #endregion
}
