/*
 * Shows Error and Fatal log entries one at a time in a popup panel that is kept across scene
 * loads. Init subscribes to ConsolePlusMsgListener and replays its history, and OnNewLoggingEvent
 * turns each qualifying event into text stored in mLogs. Update moves to the next unseen entry
 * whenever the display window has run out. OnGUI draws the current entry with a counter, a Close
 * button, and a countdown button that pins the popup; once pinned, that button becomes one that
 * opens ConsolePlusScreen. ActivateAlertError creates or destroys the single instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

namespace BelmeZa
{
    public class ConsolePlusAlert : MonoSingleton<ConsolePlusAlert>
    {
        #region Variables

        private const float TIME_DISPLAY = 10.0f;

        private float m_TimeRef;

        /// <summary>
        /// Index into mLogs of the entry on screen; -1 means none yet, so the first advance in
        /// Update lands on 0.
        /// </summary>
        private int m_CurrentLogDisplay = -1;

        private float m_CurrentTime = TIME_DISPLAY;

        /// <summary>
        /// These sizes are read from the screen once, when the component is created; on a
        /// 1080-pixel-high screen the buttons are 108 pixels square and the panel 324 high.
        /// </summary>
        private readonly float m_SizeButton = Screen.height * 0.1f;

        private readonly float m_SizePanelLogHeight = Screen.height * 0.3f;

        private readonly float m_SizePanelLogWidth = Screen.width;

        private bool m_KeepDisplay;

        private List<string> mLogs = new List<string>(256);

        private Vector2 mScrollPos = Vector2.one;

        /// <summary>
        /// Static, so a colour set through ColorAlertText before the popup exists still applies;
        /// the style is rebuilt in every OnGUI, so a change shows on the next frame.
        /// </summary>
        private static Color m_ColorText = Color.red;

        public static Color ColorAlertText { set { m_ColorText = value; } }

        #endregion

        #region Unity

        protected override void Init()
        {
            // Subscribing and then replaying the history queues errors logged before this popup
            // existed; replayed events pass a null sender.
            ConsolePlusMsgListener.SubscribeToLoggingEvents(OnNewLoggingEvent);
            foreach(ConsolePlusEvent evt in ConsolePlusMsgListener.GetHistory())
            {
                OnNewLoggingEvent(null, evt);
            }

            if(Application.isPlaying)
            {
                DontDestroyOnLoad(gameObject);
            }
        }

        protected void OnDestroy()
        {
            ConsolePlusMsgListener.UnsubscribeFromLoggingEvents(OnNewLoggingEvent);
            mLogs.Clear();
            mLogs = null;
            base.OnDestroy();
        }

        private void Update()
        {
            // When the current entry's time is up and it is not pinned, show the next unseen entry
            // and restart the clock; with 3 entries the index goes -1, 0, 1, 2, then stays until a
            // new entry arrives.
            if(m_CurrentTime >= TIME_DISPLAY && !m_KeepDisplay)
            {
                if(m_CurrentLogDisplay < mLogs.Count - 1)
                {
                    m_CurrentTime = 0.0f;
                    m_TimeRef = Time.realtimeSinceStartup;
                    m_CurrentLogDisplay++;
                }
            }
        }

        private void OnGUI()
        {
            if(m_CurrentTime < TIME_DISPLAY || m_KeepDisplay)
            {
                // While ConsolePlusScreen exists nothing is drawn and the timer is not refreshed,
                // but m_TimeRef is kept, so the hidden time counts once the screen is gone.
                if(!MonoSingleton<ConsolePlusScreen>.IsInstantiated)
                {
                    // Update the current time
                    m_CurrentTime = Time.realtimeSinceStartup - m_TimeRef;

                    GUILayout.BeginHorizontal(GUI.skin.box, GUILayout.Height(m_SizePanelLogHeight), GUILayout.Width(m_SizePanelLogWidth));

                    var theLabelLogCounterStyle = new GUIStyle
                    {
                        fontStyle = FontStyle.Bold,
                        fontSize = 18,
                        normal = { textColor = m_ColorText },
                    };

                    GUILayout.BeginVertical();
                    // Current log out of the number of log
                    GUILayout.Label(new GUIContent(m_CurrentLogDisplay+1 + " / " + mLogs.Count), theLabelLogCounterStyle);

                    GUILayout.FlexibleSpace();

                    // Destroy the current popup
                    if(GUILayout.Button("Close", GUILayout.Width(m_SizeButton), GUILayout.Height(m_SizeButton)))
                    {
                        // Marking the time as spent hands control back to Update, which shows the
                        // next entry or leaves the popup hidden.
                        m_CurrentTime = TIME_DISPLAY;
                        m_KeepDisplay = false;
                    }

                    // Keep the popup
                    if(!m_KeepDisplay)
                    {
                        // The label is the seconds left, e.g. 10 - 3.46 gives "6.5"; clicking pins
                        // the popup so Update stops advancing.
                        if(GUILayout.Button((TIME_DISPLAY - m_CurrentTime).ToString("0.0"), GUILayout.Width(m_SizeButton), GUILayout.Height(m_SizeButton)))
                        {
                            m_KeepDisplay = true;
                        }
                    }

                    // Open Debugging Screen
                    else
                    {
                        if(GUILayout.Button("Console", GUILayout.Width(m_SizeButton), GUILayout.Height(m_SizeButton)))
                        {
                            ConsolePlusScreen.ActivateDebuggerDevice(true, true);
                        }
                    }
                    GUILayout.EndVertical();

                    // Display the error

                    theLabelLogCounterStyle.fontSize = 15;

                    // The same bold, coloured style is reused at size 15 for the entry text, and
                    // one scroll position is shared by all entries.
                    mScrollPos = GUILayout.BeginScrollView(mScrollPos);
                   
                    foreach (var theLogLine in LogMessageUtils.Crop( mLogs[m_CurrentLogDisplay]))
                    {
                        GUILayout.Label(theLogLine, theLabelLogCounterStyle);
                    }

                    GUILayout.EndScrollView();

                    GUILayout.EndHorizontal();
                }
            }
        }

        #endregion Unity

        #region public method

        public static void ActivateAlertError(bool aActivate, bool aEvenIfInEditor = false)
        {
            // Creates the popup only if none exists, and in the editor only when aEvenIfInEditor
            // is true.
            if(!MonoSingleton<ConsolePlusAlert>.IsInstantiated & aActivate)
            {
                if(aEvenIfInEditor || !Application.isEditor)
                {
                    var theConsoleGo = new GameObject("_AlertPopup");
                    theConsoleGo.AddComponent<ConsolePlusAlert>();
                }
            }

            if(!aActivate && MonoSingleton<ConsolePlusAlert>.IsInstantiated)
            {
                DestroyImmediate(MonoSingleton<ConsolePlusAlert>.Instance.gameObject);
            }
        }

        /**
         *  OnNewLoggingEvent
         *  
         *   Called when a logger logs something.
         *   The function receives all loggers log messages
         *   but just keeps the Error and Fatal messages.
         */
        public void OnNewLoggingEvent(object aSender, ConsolePlusEvent aLogEvt)
        {
            // The stored text is the laid-out message followed, when location information is
            // present, by one tab-indented line per stack frame.
            switch(aLogEvt.LevelIndex)
            {
                case LevelIndices.Error:
                case LevelIndices.Fatal:
                    var theLogOutput = new StringBuilder();                    
                    ConsolePlusRendering.RenderLaidOutMessage(theLogOutput, aLogEvt);

                    if(aLogEvt.LocationInformation != null)
                    {
                        ConsolePlusRendering.RenderStackFrames(theLogOutput, aLogEvt);
                    }

                    mLogs.Add(theLogOutput.ToString());
                    break;
            }
        }
        #endregion
    }
}
