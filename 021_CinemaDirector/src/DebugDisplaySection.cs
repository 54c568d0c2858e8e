/*
 * Stores timed text lines for one debug display section and renders them as a single string, with
 * optional rich-text color tags. Entries that expire or are cleared go to a pool and are reused by
 * AddLine. Expiry is checked only when GetAllTextContent builds the text.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugDisplaySection {
    public struct DisplayLineEntry {
        public string m_Line;
        //if duration is set to zero, line will be displayed only one time.
        //if duration is set to -1, line will be displayed for the whole time
        //otherwise, display the line for x seconds
        public float m_DisplayDuration;
        public float m_CreationTime;
        public EDebugDisplayColor m_Color;

        public DisplayLineEntry(string aLine, float aDisplayDurationInSecond = -1f, EDebugDisplayColor aColor = EDebugDisplayColor.Default) {
            // Uses real time since startup, so expiry follows real time and ignores game time
            // scaling.
            m_CreationTime = Time.realtimeSinceStartup;

            m_Line = aLine;
            m_DisplayDuration = aDisplayDurationInSecond;
            m_Color = aColor;
        }

        /// <summary>
        /// Re-stamps the creation time and replaces every field, so a pooled entry carries nothing
        /// over from its previous line.
        /// </summary>
        public void UnPool(string aLine, float aDisplayDurationInSecond = -1f, EDebugDisplayColor aColor = EDebugDisplayColor.Default) {
            m_CreationTime = Time.realtimeSinceStartup;

            m_Line = aLine;
            m_DisplayDuration = aDisplayDurationInSecond;
            m_Color = aColor;
        }
    }

	/// <summary>
	/// The color slot takes the enum name, so EDebugDisplayColor.white renders as
	/// &lt;color=white&gt;text&lt;/color&gt;.
	/// </summary>
	public static string COLOR_LINE_FORMAT = "<color={0}>{1}</color>\n";
	public static string NORMAL_LINE_FORMAT = "{0}\n";

    private EDebugDisplaySection m_Section;
    private List<DisplayLineEntry> m_LineList = new List<DisplayLineEntry>();

    /// <summary>
    /// Holds copies of retired entries, because DisplayLineEntry is a struct.
    /// </summary>
    private List<DisplayLineEntry> m_LinePool = new List<DisplayLineEntry>();

    public DebugDisplaySection(EDebugDisplaySection aSection) {
        m_Section = aSection;
    }

    public string Name {
        get { return m_Section.ToString(); }
    }

    public void AddLine(string aLine, float aDurationInSecond = -1f, EDebugDisplayColor aColor = EDebugDisplayColor.Default) {
        if(!AppDebugIniUtility.Instance.IsDebugEnabled) {
            return;
        }
        DisplayLineEntry poolEntry;

        if(m_LinePool != null && m_LinePool.Count > 0) {
            // Takes the oldest pooled entry and reuses it with the new text.
            poolEntry = m_LinePool[0];
            m_LinePool.RemoveAt(0);

            poolEntry.UnPool(aLine, aDurationInSecond, aColor);
        }
        else {
            poolEntry = new DisplayLineEntry(aLine, aDurationInSecond, aColor);
        }

        m_LineList.Add(poolEntry);
    }

    public void AddEmptyLine() {
        AddLine(string.Empty, -1f, EDebugDisplayColor.Default);
    }

    public void AddDivider(EDebugDisplayColor aColor = EDebugDisplayColor.white) {
        AddLine("--------------------------------------------------------------------------------------------------------------------------------", -1, aColor);
    }

    public void Clear(bool aClearPool = false) {
        if(!AppDebugIniUtility.Instance.IsDebugEnabled) {
            return;
        }
        if(aClearPool) {
            m_LinePool.Clear();
        }
        else {
            // Current lines move to the pool for reuse; with aClearPool the pool is emptied and
            // the current lines are dropped instead.
            foreach(DisplayLineEntry entry in m_LineList) {
                m_LinePool.Add(entry);
            }
        }

        m_LineList.Clear();
    }

    public string GetAllTextContent() {
        string content = string.Empty;

        DisplayLineEntry lineEntry;
        float elapsedTimeSinceCreation;
        float curAppTime = Time.realtimeSinceStartup;

        for(int i = 0; i < m_LineList.Count; i++) {
            lineEntry = m_LineList[i];

            elapsedTimeSinceCreation = curAppTime - lineEntry.m_CreationTime;

            // A duration of -1 keeps the line forever; otherwise a line shows while its age is
            // below its duration. A 2 second line created at 10s shows at 11.5s and is removed at
            // 12s.
            if(lineEntry.m_DisplayDuration == -1 || elapsedTimeSinceCreation < lineEntry.m_DisplayDuration) {
				content += GetLineContent(ref lineEntry);
            }
            else {
				// A zero duration always fails the age test, so the line is shown in this one call
				// and then removed.
				if (lineEntry.m_DisplayDuration ==  0) {
					content += GetLineContent(ref lineEntry);
				}
                m_LineList.RemoveAt(i);
                m_LinePool.Add(lineEntry);

                // Steps back so the entry that shifted into slot i after removal is not skipped.
                i--;
            }
        }

        return content;
    }

	public string GetLineContent(ref DisplayLineEntry aLineEntry) {
		string content = string.Empty;

		if (aLineEntry.m_Color == EDebugDisplayColor.Default) {
			content = string.Format(NORMAL_LINE_FORMAT, aLineEntry.m_Line);
		}
		else {
			content = string.Format(COLOR_LINE_FORMAT, aLineEntry.m_Color.ToString(), aLineEntry.m_Line);
		}

		return content;
	}
}
