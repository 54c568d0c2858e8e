/*
 * Shows an in-game log console drawn with Unity's immediate-mode GUI and fed by events from
 * ConsolePlusMsgListener. Every incoming event goes into a bounded raw queue. Events whose level
 * passes the per-level filter also go into a filtered queue and are turned into display strings,
 * held in a third queue that OnGUI draws as rows of alternating shade. Changing the level filters
 * rebuilds both derived queues from the raw one, while changing display options only re-renders
 * strings from the filtered events. Init subscribes and replays the listener's history, OnDestroy
 * unsubscribes, and GUI styles are built lazily on the first OnGUI call because they copy from
 * GUI.skin.
 */
using UnityEngine;
using System.Collections;
using System;
using BelmeZa;
using System.Collections.Generic;
using System.Text;
using BelmeZa.Extension.Unity;

namespace BelmeZa
{

    /// <summary>
    /// Singleton component holding the log queues, display options and GUI state; several options
    /// are static, so they outlive a destroyed instance and carry over to the next one.
    /// </summary>
    public class ConsolePlusScreen : MonoSingleton<ConsolePlusScreen>
    {
        private const float DPI_REF = 96;
        /// <summary>
        /// Upper bound for each of the three log queues; once a queue holds this many, its oldest
        /// entry is dropped before a new one is added.
        /// </summary>
        private const int LOG_CAPACITY = 1024;
        /// <summary>
        /// Tab button sizes are multiplied by Screen.dpi at draw time, so at 96 dpi a tab button is
        /// 35 pixels wide and 25 high.
        /// </summary>
        private const float TABS_BUTTON_WIDTH = 0.36458334f;
        private const float TABS_BUTTON_HEIGHT = 0.26041666f;
        /// <summary>
        /// Option buttons are squares with a side of 96 pixels, not scaled by the screen's dpi.
        /// </summary>
        private const float BUTTON_WIDTH = 1f * DPI_REF;
        /// <summary>
        /// NB_COLORS and NB_COLORS_F must match the seven entries of m_LogTextColors and
        /// m_ColorStrings, since the color grid uses them as its column count and for its width.
        /// </summary>
        private const int NB_COLORS = 7;
        private const int BUTTON_MARGIN = 4;
        private const float NB_COLORS_F = 7f;
        private const float BUTTON_MARGIN_F = 4f;
        
        /// <summary>
        /// Indexed by m_CurrentLogTextColorIndex; slot 0 is the custom color that the LogTextColor
        /// setter overwrites, since readonly protects the array reference but not its elements.
        /// </summary>
        private static readonly Color[] m_LogTextColors = new Color[] {
            Color.gray,
            Color.red,
            Color.green,
            Color.blue,
            Color.yellow,
            Color.black,
            Color.white
        };
        
        /// <summary>
        /// Captions for the color grid, each wrapped in a color tag built from the matching entry
        /// of m_LogTextColors; they are built once at class load, so a later custom color does not
        /// change the first caption.
        /// </summary>
        private static readonly string[] m_ColorStrings = new string[] {
            "<color=" + m_LogTextColors[0].ToColorTag() + ">Custom</color>",
            "<color=" + m_LogTextColors[1].ToColorTag() + ">Red</color>",
            "<color=" + m_LogTextColors[2].ToColorTag() + ">Green</color>",
            "<color=" + m_LogTextColors[3].ToColorTag() + ">Blue</color>",
            "<color=" + m_LogTextColors[4].ToColorTag() + ">Yellow</color>",
            "<color=" + m_LogTextColors[5].ToColorTag() + ">Black</color>",
            "<color=" + m_LogTextColors[6].ToColorTag() + ">White</color>"
        };
        
        /// <summary>
        /// Rich-text prefixes indexed by the integer value of LevelIndices, so their order must
        /// follow Debug, Info, Warn, Error, Fatal.
        /// </summary>
        private static readonly string[] m_PictoByLevelMap = new string[] {
            "<color=blue>(!}</color>",      
            "<color=green>(i)</color>",     
            "<color=orange>/!\\</color>",   
            "<color=red>[x]</color>",       
            "<color=purple>[X]</color>"     
        };
        
        /// <summary>
        /// Labels for the level filter toggles, in the same index order as m_PictoByLevelMap and
        /// m_LogLevelFilter.
        /// </summary>
        private static readonly string[] m_LevelLabels = new string[] {
            "DEBUG\n<b>" + m_PictoByLevelMap[0] + "</b>",      
            "INFO\n<b>" + m_PictoByLevelMap[1] + "</b>",       
            "WARN\n<b>" + m_PictoByLevelMap[2] + "</b>",       
            "ERROR\n<b>" + m_PictoByLevelMap[3] + "</b>",      
            "FATAL\n<b>" + m_PictoByLevelMap[4] + "</b>",     
        };
        
        private Vector2 m_ConsoleOptionsScrollPos = Vector2.one;
        private Vector2 m_ConsoleScrollPos = Vector2.one;
        /// <summary>
        /// Sized from the screen when the component is created, leaving a 5% margin on each side;
        /// ModalWindow writes back the position after a drag.
        /// </summary>
        private Rect m_OptionsWindowRect = new Rect(Screen.width * 0.05f, Screen.height * 0.05f, Screen.width * 0.9f, Screen.height * 0.9f);
        private Vector2 m_ProfilerScrollPos = Vector2.one;
        
        private static bool m_ShowConsole = true;
        private static bool m_FocusNewLine = true;
        private static bool m_NewLine = false;
        
        private bool m_GuiIsInitialized = false;
        /// <summary>
        /// The console and profiler scroll views use this width and height, 90% by 85% of the
        /// screen at creation time.
        /// </summary>
        private Rect m_ClientAreaRect = new Rect(0, 0, Screen.width * 0.9f, Screen.height * 0.85f);
        
        /// <summary>
        /// m_RawLogs holds every received event, m_FilteredLogs only those passing the level
        /// filter, and m_Logs the rendered strings that OnGUI draws, one label per string.
        /// </summary>
        private readonly Queue<ConsolePlusEvent> m_FilteredLogs = new Queue<ConsolePlusEvent>(LOG_CAPACITY);
        private readonly Queue<string> m_Logs = new Queue<string>(LOG_CAPACITY); 
        private readonly Queue<ConsolePlusEvent> m_RawLogs = new Queue<ConsolePlusEvent>(LOG_CAPACITY); 
        
        
        /// <summary>
        /// One flag per LevelIndices value; static, so filter choices persist across instances.
        /// </summary>
        private static readonly bool[] m_LogLevelFilter = new bool[] { true, true, true, true, true};  
        
        /// <summary>
        /// Counts accepted entries since the last clear and is used only to compute the scroll
        /// offset that jumps to the newest line.
        /// </summary>
        private int m_ScrollPosition = 0;  
        
        private bool m_ShowCallStack = false;     
        /// <summary>
        /// Left at the enum default, Debug, so once call stacks are enabled they appear for every
        /// level.
        /// </summary>
        private LevelIndices m_ShowCallStackThreshold; 
        private bool m_ShowClassAndMethodNames = false;
        private bool m_ShowFileNameAndLineNumber = false;
        /// <summary>
        /// Entries at or above this level get location info; at Debug that means every entry.
        /// </summary>
        private LevelIndices m_ShowLocInfoThreshold = LevelIndices.Debug;
        private bool m_ShowOptionsWindow = false;
        /// <summary>
        /// Index 2 selects green by default.
        /// </summary>
        private static int m_CurrentLogTextColorIndex = 2;
        private int m_Tab = 0;
        private Texture2D[] m_LabelBackgrounds;
        
        private GUIStyle m_LogEntryLabelStyle;
        
        private GUIStyle m_OptionButtonStyle;
       
        private GUIStyle m_OptionButtonStyleBigText;

        
        private GUIStyle m_OptionsHeaderStyle;

        
        private GUIStyle m_OptionsWindowStyle;
        
        private GUIStyle m_ToolbarButtonStyle;

        
        /// <summary>
        /// Static, so visibility persists across instances and can be set before one exists.
        /// </summary>
        public static bool ShowConsole
        {
            get
            {
                return m_ShowConsole;
            }
            set
            {
                m_ShowConsole = value;
            }
        }
        
        /// <summary>
        /// When true, each accepted entry makes the console tab scroll toward its end on the next
        /// draw.
        /// </summary>
        public static bool FocusLastEntry
        {
            get
            {
                return m_FocusNewLine;
            }
            set
            {
                m_FocusNewLine = value;
            }
        }
        
        public static Color LogTextColor
        {
            get
            {
                return m_LogTextColors[m_CurrentLogTextColorIndex];
            }
            set
            {
                // Stores the color in the custom slot 0 and selects it; the label style takes it
                // only when InitGuiStyles first runs or while the options window is being drawn.
                m_CurrentLogTextColorIndex = 0;
                m_LogTextColors[m_CurrentLogTextColorIndex] = value;
            }
        }
        
        /// <summary>
        /// Changing these through the properties does not re-render existing lines; only entries
        /// rendered afterwards, or a rebuild triggered from the options window, reflect the new
        /// values.
        /// </summary>
        public bool ShowCallStack
        {
            get
            {
                return m_ShowCallStack;
            }
            set
            {
                m_ShowCallStack = value;
            }
        }
        
        public LevelIndices ShowCallStackThreshold
        {
            get
            {
                return m_ShowCallStackThreshold;
            }
            set
            {
                m_ShowCallStackThreshold = value;
            }
        }
        
        public bool ShowClassAndMethodNames
        {
            get
            {
                return m_ShowClassAndMethodNames;
            }
            set
            {
                m_ShowClassAndMethodNames = value;
            }
        }
        
        public bool ShowFileNameAndLineNumber
        {
            get
            {
                return m_ShowFileNameAndLineNumber;
            }
            set
            {
                m_ShowFileNameAndLineNumber = value;
            }
        }
        
        public LevelIndices ShowLocInfoThreshold
        {
            get
            {
                return m_ShowLocInfoThreshold;
            }
            set
            {
                m_ShowLocInfoThreshold = value;
            }
        }


        /// <summary>
        /// Creates or destroys the Debugging helpers.
        /// </summary>
		/// <param name="aActivate">If set to <c>true</c> create the Debugging helpers if it is not yet existing, otherwise destroy them</param>
		/// <param name="aEvenIfInEditor">If set to <c>true</c> create the Debugging helpers even when running in the Unity editor</param>
        public static void ActivateDebuggerDevice(bool aActivate, bool aEvenIfInEditor = false)
        {
            // Creation requires both no existing instance and activation; outside the editor it
            // always creates the helper, inside the editor only when aEvenIfInEditor is true.
            if (!MonoSingleton<ConsolePlusScreen>.IsInstantiated && aActivate)
            {
                if (aEvenIfInEditor || !Application.isEditor)
                {
                    GameObject go = new GameObject("_DebugScreen");
                    go.AddComponent<ConsolePlusScreen>();
                }
            }

            // Deactivation destroys the whole GameObject at once, which runs OnDestroy and its
            // unsubscribe.
            if (!aActivate && MonoSingleton<ConsolePlusScreen>.IsInstantiated)
            {
                DestroyImmediate(MonoSingleton<ConsolePlusScreen>.Instance.gameObject);
            }
        }
      
        /// <summary>
        /// Builds the textures and styles once; it runs from OnGUI because the styles copy
        /// GUI.skin, which is only usable during GUI calls.
        /// </summary>
        private void InitGuiStyles()
        {
            if (m_GuiIsInitialized)
            {
                return;
            }
            
            // Two 1x1 textures, near-transparent black and white at 5% alpha, are alternated as
            // row backgrounds so adjacent lines can be told apart; Apply uploads each pixel
            // change.
            m_LabelBackgrounds = new Texture2D[2];
            m_LabelBackgrounds[0] = new Texture2D(1, 1);
            m_LabelBackgrounds[1] = new Texture2D(1, 1);
            m_LabelBackgrounds[0].SetPixel(0, 0, new Color(0f, 0f, 0f, 0.05f));
            m_LabelBackgrounds[0].Apply();
            m_LabelBackgrounds[1].SetPixel(0, 0, new Color(1f, 1f, 1f, 0.05f));
            m_LabelBackgrounds[1].Apply();
            
            m_ToolbarButtonStyle = new GUIStyle(GUI.skin.button);
            m_ToolbarButtonStyle.fontSize = 16;
            m_ToolbarButtonStyle.fontStyle = FontStyle.Bold;
            m_ToolbarButtonStyle.wordWrap = false;
            
            m_LogEntryLabelStyle = new GUIStyle(GUI.skin.label);
            m_LogEntryLabelStyle.fontStyle = FontStyle.Bold;
            m_LogEntryLabelStyle.fontSize = 14;
            m_LogEntryLabelStyle.wordWrap = false;
            // Takes the color selected when the styles are first built; the options window updates
            // it afterwards.
            m_LogEntryLabelStyle.normal.textColor = LogTextColor;
            m_LogEntryLabelStyle.padding.top = 4;
            m_LogEntryLabelStyle.padding.bottom = 4;
            // Rich text lets the color tags in the level pictograms render instead of showing as
            // raw markup.
            m_LogEntryLabelStyle.richText = true;

            m_OptionButtonStyle = new GUIStyle(GUI.skin.button);
            m_OptionButtonStyle.fontSize = 16;
            m_OptionButtonStyle.richText = true;
            m_OptionButtonStyle.wordWrap = true;
            
            // Copy of the option style with double-size text, used for the A+ and A- buttons.
            m_OptionButtonStyleBigText = new GUIStyle(m_OptionButtonStyle);
            m_OptionButtonStyleBigText.fontSize = 32;
            
            m_OptionsHeaderStyle = new GUIStyle(GUI.skin.label);
            m_OptionsHeaderStyle.fontSize = 18;
            
            m_OptionsWindowStyle = new GUIStyle(GUI.skin.window);
            m_OptionsWindowStyle.fontStyle = FontStyle.Bold;
            
            
            m_GuiIsInitialized = true;
        }

        /////////////////////////////////////////////////////////////////////////////////////
		/// Réception d'un nouvel evenement de log
		/////////////////////////////////////////////////////////////////////////////////////
        public void OnNewLoggingEvent(object aSender, ConsolePlusEvent aLogEvt)
        {
            // Capacity is full, we remove the first element
            if (m_RawLogs.Count >= LOG_CAPACITY)
            {
                m_RawLogs.Dequeue();
            }
            // Every event is kept raw even when it is filtered out, so ReFilterLogs can bring it
            // back after its level is re-enabled.
            m_RawLogs.Enqueue(aLogEvt);
            if (FilterLog(aLogEvt))
            {
                // Capacity is full, we remove the first element
                if (m_FilteredLogs.Count >= LOG_CAPACITY)
                {
                    m_FilteredLogs.Dequeue();
                }
                m_FilteredLogs.Enqueue(aLogEvt);

                // Capacity is full, we remove the first element
                if(m_Logs.Count >= LOG_CAPACITY)
                {
                    m_Logs.Dequeue();
                }
                // Rendering uses the display options in force now, and a long message yields
                // several strings, each drawn as its own row.
                var strings = RenderLogEntry(aLogEvt);
                foreach (var str in strings)
                {
                    m_Logs.Enqueue(str);
                }

                // Asks the console tab to jump toward the bottom on its next draw if
                // FocusLastEntry is on; the counter makes the target offset grow with the log.
                m_NewLine = true;
                m_ScrollPosition++;
            }
        }

		/// <summary>
		/// Reads the static per-level flag; the level's integer value must be between 0 and 4 to
		/// index the five-entry array.
		/// </summary>
		static private bool FilterLog(ConsolePlusEvent aLogEvt)
        {
            return m_LogLevelFilter[(int)aLogEvt.LevelIndex];
        }

		/// <summary>
		/// Rebuilds both derived queues from the raw events using the current filter and display
		/// options; the filtered queue cannot outgrow the raw queue's cap.
		/// </summary>
		private void ReFilterLogs()
        {
            m_FilteredLogs.Clear();
            m_Logs.Clear();

            foreach (var l in m_RawLogs)
            {
                if(FilterLog(l))
                {
                    m_FilteredLogs.Enqueue(l);
                    var strings = RenderLogEntry(l);
                    foreach (var str in strings)
                    {
                        m_Logs.Enqueue(str);
                    }
                }
            }
        }

        /// <summary>
        /// Re-renders only and keeps the filtered set, for when display options change but filters
        /// do not.
        /// </summary>
        private void ReRenderLogs()
        {
            m_Logs.Clear();
            foreach(var l in m_FilteredLogs)
            {
                var strings = RenderLogEntry(l);
                foreach (var str in strings)
                {
                    m_Logs.Enqueue(str);
                } 
            }
        }
        
        /// <summary>
        /// Joins the pieces in a fixed order: pictogram, timestamp, thread name, level, logger
        /// name, optional location info, message, then optional stack frames.
        /// </summary>
        private List<string> RenderLogEntry(ConsolePlusEvent aLogEvt)
        {
            StringBuilder sb = new StringBuilder();
            RenderPicto(sb, aLogEvt);
            ConsolePlusRendering.RenderTimeStamp_ms(sb, aLogEvt);
            ConsolePlusRendering.RenderThreadName(sb, aLogEvt);
            ConsolePlusRendering.RenderLevel(sb, aLogEvt);
            ConsolePlusRendering.RenderLoggerName(sb, aLogEvt);

            // Compares the levels as integers: with the default Debug threshold every entry gets
            // location info, and with Warn only Warn, Error and Fatal entries do.
            if ((int)aLogEvt.LevelIndex >= (int)m_ShowLocInfoThreshold)
            {
                ConsolePlusRendering.RenderLocationInfo(sb, aLogEvt, m_ShowClassAndMethodNames, m_ShowFileNameAndLineNumber);
            }
            ConsolePlusRendering.RenderMessage(sb, aLogEvt);
            
            // Stack frames need the option on, at least one of the two detail flags set, and a
            // level at or above the call stack threshold.
            if (m_ShowCallStack && (m_ShowClassAndMethodNames || m_ShowFileNameAndLineNumber) &&
                (int)aLogEvt.LevelIndex >= (int)m_ShowCallStackThreshold)
            {
                ConsolePlusRendering.RenderStackFrames(sb, aLogEvt, m_ShowClassAndMethodNames, m_ShowFileNameAndLineNumber);
            }

            List<string> ret = new List<string>();
            // Crop returns the text whole up to 12,288 characters; a 20,000-character entry
            // becomes two strings, each ending with a note about the cropped range.
            ret.AddRange(LogMessageUtils.Crop(sb.ToString()));

            return ret;
        }

        private static void RenderPicto(StringBuilder aOutput, ConsolePlusEvent aLogEvt)
        {
            // The pictogram and a space start each rendered line.
            aOutput.Append(m_PictoByLevelMap[(int)aLogEvt.LevelIndex]).Append(" ");
        }

        /// <summary>
        /// Also resets the scroll counter, so the next focus jump starts from a small offset.
        /// </summary>
        private void ClearLog()
        {
            m_Logs.Clear();
            m_FilteredLogs.Clear();
            m_RawLogs.Clear();
            m_ScrollPosition = 0;
        }
        protected override void Init()
        {
            // Subscribes first, then replaces the raw queue with the listener's history and
            // derives the filtered and rendered queues from it.
            ConsolePlusMsgListener.SubscribeToLoggingEvents(OnNewLoggingEvent);

            // History
            m_RawLogs.Clear();
            foreach (var l in ConsolePlusMsgListener.GetHistory())
            {
                m_RawLogs.Enqueue(l);
            }

            ReFilterLogs();

            // DontDestroyOnLoad applies only while playing, hence the check; the console then
            // survives scene loads.
            if (Application.isPlaying)
            {
                // keep the console on a separate gameobject during a game
                DontDestroyOnLoad(gameObject);
            }
        }

        /// <summary>
        /// Unsubscribing stops the listener from calling into a destroyed component; the textures
        /// are only dropped as references before the base class teardown runs.
        /// </summary>
        protected void OnDestroy()
        {
            ConsolePlusMsgListener.UnsubscribeFromLoggingEvents(OnNewLoggingEvent);
            m_Logs.Clear();
            m_FilteredLogs.Clear();
            m_RawLogs.Clear();
            if (m_LabelBackgrounds != null)
            {
                for (var i = 0; i < m_LabelBackgrounds.Length; i++)
                {
                    m_LabelBackgrounds[i] = null;
                }
            }
            m_LabelBackgrounds = null;

            base.OnDestroy();
        }
        

        /// <summary>
        /// Unity calls this for each GUI event, possibly several times per frame, so it redraws
        /// everything from the current state on every call.
        /// </summary>
        public void OnGUI()
        {
            // Returns at once after the first call because of the m_GuiIsInitialized guard.
            InitGuiStyles();
            
            using(VerticalSection vertSection = AllalorGUILayout.Vertical())
            {
                using(HorizontalSection horSec = AllalorGUILayout.Horizontal())
                {
                    // Hide / Show
                    using(AllalorGUILayout.BackgroundColor(Color.blue))
                    {
                        // Hiding leaves only this toggle visible, collapsing the tab bar and the
                        // log area until the console is shown again.
                        if (GUILayout.Button(m_ShowConsole ? "Hide" : "Show", m_ToolbarButtonStyle, GUILayout.Width(TABS_BUTTON_WIDTH * Screen.dpi), GUILayout.Height(TABS_BUTTON_HEIGHT * Screen.dpi)))
                        {
                            m_ShowConsole = !m_ShowConsole;
                        }
                    }
                    
                    if (m_ShowConsole)
                    {
                        GUILayout.Space(16f);
    
                        // A two-tab selection grid, two tab buttons wide plus 4 pixels, so 74
                        // pixels at 96 dpi.
                        m_Tab = GUILayout.SelectionGrid(m_Tab, new[] { "Console", "Profiler" }, 2, m_ToolbarButtonStyle, GUILayout.Width(2f * (TABS_BUTTON_WIDTH * Screen.dpi) + 4f), GUILayout.Height(TABS_BUTTON_HEIGHT * Screen.dpi));
                        GUILayout.FlexibleSpace();
                        
                        using(AllalorGUILayout.BackgroundColor(Color.blue))
                        {
                            // Options
                            if (GUILayout.Button("Options", m_ToolbarButtonStyle, GUILayout.Width(TABS_BUTTON_WIDTH * Screen.dpi), GUILayout.Height(TABS_BUTTON_HEIGHT * Screen.dpi)))
                            {
                                m_ShowOptionsWindow = !m_ShowOptionsWindow;
                            }
                        }
                        
                        // Close
                        using(AllalorGUILayout.BackgroundColor(Color.red))
                        {
                            // Closing destroys the whole GameObject, and returning at once stops
                            // further drawing for this instance, while the using blocks still
                            // dispose their sections as they unwind.
                            if (GUILayout.Button("X", m_ToolbarButtonStyle, GUILayout.Width(TABS_BUTTON_HEIGHT * Screen.dpi), GUILayout.Height(TABS_BUTTON_HEIGHT * Screen.dpi)))
                            {
                                DestroyImmediate(gameObject);
                                return;
                            }
                        }
                    }
                }
               
                if (m_ShowConsole)
                {
                    GUIStyle boxStyle = GUI.skin.box;
                    switch (m_Tab)
                    {
                        // Console Tab
                        case 0:
                            // The offset grows by 5000 per accepted entry, pushing the view toward
                            // its last rows; clearing m_NewLine makes this happen once per batch
                            // of new entries, so the user can scroll freely in between.
                            if (m_FocusNewLine && m_NewLine)
                            {
                                m_ConsoleScrollPos = new Vector2(0, m_ScrollPosition * 5000f); 
                                m_NewLine = false;
                            }

                            using (ScrollViewSection vertSec = AllalorGUILayout.ScrollView(ref m_ConsoleScrollPos, boxStyle, GUILayout.Width(m_ClientAreaRect.width), GUILayout.Height(m_ClientAreaRect.height)))
                            {
                                int bgIndexMod = -1;
                                foreach (var l in m_Logs)
                                {
                                    // Starting at -1 and pre-incrementing gives indices 0, 1, 0,
                                    // 1, so rows alternate between the dark and light backgrounds.
                                    m_LogEntryLabelStyle.normal.background = m_LabelBackgrounds[++bgIndexMod % 2];

                                    GUILayout.Label(l, m_LogEntryLabelStyle);
                                }
                            }
                            break;

                        // Profiler Tab
                        case 1:
                            using (ScrollViewSection vertSec = AllalorGUILayout.ScrollView(ref m_ProfilerScrollPos, boxStyle, GUILayout.Width(m_ClientAreaRect.width), GUILayout.Height(m_ClientAreaRect.height)))
                            {

                            }
                            break;
                    }
                }
            }
            
            // Only the console tab has an options window; with the profiler tab selected the flag
            // stays set but nothing is shown.
            if (m_ShowOptionsWindow)
            {
                switch (m_Tab)
                {
                    // Console Tab
                    case 0:
                        // Assigning the returned rect keeps the window where the user dragged it.
                        m_OptionsWindowRect = GUI.ModalWindow(0, m_OptionsWindowRect, DoConsoleOptionsWindow, "Console Options", m_OptionsWindowStyle);
                        break;
                }
            }
        }
        
        /// <summary>
        /// Each toggle here is compared with the current value and flipped by hand, so the matching
        /// rebuild runs only on a real change.
        /// </summary>
        private void DoConsoleOptionsWindow(int aWindowId)
        {
            // Only the top 20-pixel strip acts as a drag handle, so the controls below still
            // receive clicks.
            GUI.DragWindow(new Rect(0, 0, m_OptionsWindowRect.width, 20f));
            
            
            using(HorizontalSection horSec = AllalorGUILayout.Horizontal())
            {
                using (AllalorGUILayout.BackgroundColor(Color.blue))
                {
                    m_FocusNewLine = GUILayout.Toggle(m_FocusNewLine, "Focus on Last Entry", m_ToolbarButtonStyle, GUILayout.Height(TABS_BUTTON_HEIGHT * Screen.dpi));
                    // Clearing empties all three queues, so cleared entries cannot return through
                    // a later filter change.
                    if (GUILayout.Button("Clear Console", m_ToolbarButtonStyle, GUILayout.Height(TABS_BUTTON_HEIGHT * Screen.dpi)))
                    {
                        ClearLog();
                    }
                }
                
                GUILayout.FlexibleSpace();
                
                using (AllalorGUILayout.BackgroundColor(Color.red))
                {
                    if (GUILayout.Button("X", m_ToolbarButtonStyle, GUILayout.Width(TABS_BUTTON_HEIGHT * Screen.dpi), GUILayout.Height(TABS_BUTTON_HEIGHT * Screen.dpi)))
                    {
                        m_ShowOptionsWindow = false;
                    }
                }
            }
            
            using(VerticalSection vertSec = AllalorGUILayout.Vertical())
            {
                using(ScrollViewSection scrlSec = AllalorGUILayout.ScrollView(ref m_ConsoleOptionsScrollPos))
                {
                    using(VerticalSection subVertSec = AllalorGUILayout.Vertical())
                    {
                        GUILayout.Label("Display Options", m_OptionsHeaderStyle);
                        
                        using(HorizontalSection horSec = AllalorGUILayout.Horizontal())
                        {
                            // The location and call stack flags are baked into the rendered
                            // strings, so changing one re-renders every filtered entry.
                            if (m_ShowClassAndMethodNames != GUILayout.Toggle(m_ShowClassAndMethodNames, "Show Class & Method", m_OptionButtonStyle, GUILayout.Width(BUTTON_WIDTH), GUILayout.Height(BUTTON_WIDTH)))
                            {
                                m_ShowClassAndMethodNames = !m_ShowClassAndMethodNames;
                                ReRenderLogs();
                            }
                            if (m_ShowFileNameAndLineNumber != GUILayout.Toggle(m_ShowFileNameAndLineNumber, "Show File & Line", m_OptionButtonStyle, GUILayout.Width(BUTTON_WIDTH), GUILayout.Height(BUTTON_WIDTH)))
                            {
                                m_ShowFileNameAndLineNumber = !m_ShowFileNameAndLineNumber;
                                ReRenderLogs();
                            }
                            if (m_ShowCallStack != GUILayout.Toggle(m_ShowCallStack, "Show Call Stack", m_OptionButtonStyle, GUILayout.Width(BUTTON_WIDTH), GUILayout.Height(BUTTON_WIDTH)))
                            {
                                m_ShowCallStack = !m_ShowCallStack;
                                ReRenderLogs();
                            }
                            // Font size and word wrap live on the label style and take effect on
                            // the next draw without re-rendering.
                            if (GUILayout.Button("A+", m_OptionButtonStyleBigText, GUILayout.Width(BUTTON_WIDTH), GUILayout.Height(BUTTON_WIDTH)))
                            {
                                m_LogEntryLabelStyle.fontSize += 1;
                            }
                            if (GUILayout.Button("A-", m_OptionButtonStyleBigText, GUILayout.Width(BUTTON_WIDTH), GUILayout.Height(BUTTON_WIDTH)))
                            {
                                m_LogEntryLabelStyle.fontSize -= 1;
                            }
                            m_LogEntryLabelStyle.wordWrap = GUILayout.Toggle(m_LogEntryLabelStyle.wordWrap, "Word Wrap", m_OptionButtonStyle, GUILayout.Width(BUTTON_WIDTH), GUILayout.Height(BUTTON_WIDTH));
                        }
                        
                        GUILayout.Label("Text Color", m_OptionsHeaderStyle);
                        using(HorizontalSection horSec = AllalorGUILayout.Horizontal())
                        {
                            // Grid width is seven 96-pixel buttons plus six 4-pixel gaps, 696
                            // pixels; the chosen color is written into the label style on every
                            // draw.
                            m_CurrentLogTextColorIndex = GUILayout.SelectionGrid(m_CurrentLogTextColorIndex, m_ColorStrings, NB_COLORS, m_OptionButtonStyle, GUILayout.Width(BUTTON_WIDTH * NB_COLORS_F + (NB_COLORS_F - 1f) * BUTTON_MARGIN_F), GUILayout.Height(BUTTON_WIDTH));
                            m_LogEntryLabelStyle.normal.textColor = m_LogTextColors[m_CurrentLogTextColorIndex];
                        }
                        
                        GUILayout.Label("Log Level Filters", m_OptionsHeaderStyle);
                        using(HorizontalSection horSec = AllalorGUILayout.Horizontal())
                        {
                            bool hasChanged = false;
                            var style = GUI.skin.button;
                            style.richText = true;
    
                            for(int i = 0; i < m_LevelLabels.Length; ++i)
                            {
                                // Changes to the five level toggles are collected, and
                                // ReFilterLogs runs once after the loop rather than once per
                                // toggle.
                                if (m_LogLevelFilter[i] != GUILayout.Toggle(m_LogLevelFilter[i], m_LevelLabels[i], m_OptionButtonStyle, GUILayout.Width(BUTTON_WIDTH), GUILayout.Height(BUTTON_WIDTH)))
                                {
                                    m_LogLevelFilter[i] = !m_LogLevelFilter[i];
                                    hasChanged = true;
                                }
                            }
    
                            if (hasChanged)
                            {
                                ReFilterLogs();
                            }
                        }
                    }
                }
            }
        }
        
    }



}
