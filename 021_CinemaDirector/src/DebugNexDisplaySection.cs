/*
 * Holds the timed text lines of one debug display section and renders them as Unity rich text.
 * AddLine reuses entries from a pool when it can. GetAllTextContent renders live lines and moves
 * expired ones back to the pool. Clear either moves the lines into the pool or discards both the
 * lines and the pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugNexDisplaySection
{
	public struct DisplayLineEntry
	{
		public string 						m_Line;
		public float 						m_DisplayDuration;// -1 for permanent duration
		public float 						m_CreationTime;
		public EDebugNexDisplayColor 		m_Color;
		public DisplayLineEntry(string aLine , float aDisplayDurationInSecond = -1 , EDebugNexDisplayColor aColor=  EDebugNexDisplayColor.Default )
		{
			// Real time since startup is used, so expiry ignores Time.timeScale.
			m_CreationTime =Time.realtimeSinceStartup;
			m_Line = aLine;	
			m_DisplayDuration = aDisplayDurationInSecond;
			m_Color = aColor;
		}
		/// <summary>
		/// Overwrites every field, so a pooled entry reads like a freshly constructed one.
		/// </summary>
		public void UnPool(string aLine , float aDisplayDurationInSecond = -1 , EDebugNexDisplayColor aColor=  EDebugNexDisplayColor.Default)
		{
			m_CreationTime =Time.realtimeSinceStartup;
			m_Line = aLine;	
			m_DisplayDuration = aDisplayDurationInSecond;
			m_Color = aColor;

		}
	}

	private EDebugNexDisplaySection m_Section;



	private List<DisplayLineEntry> m_LineList 	= new List<DisplayLineEntry>();
	private List<DisplayLineEntry> m_LinePool 	= new List<DisplayLineEntry>();

	public DebugNexDisplaySection(EDebugNexDisplaySection aSection)
	{
		m_Section = aSection;
	}




	public static string COLOR_LINE_FORMAT ="<color={0}>{1}</color>\n";
	
	public static string NORMAL_LINE_FORMAT ="{0}\n";


	
	public string Name
	{
		get
		{
			return m_Section.ToString();
		}
	}
	
	
	
	public void AddLine(string aLine , float aDurationInSecond = -1 , EDebugNexDisplayColor aColor = EDebugNexDisplayColor.Default )
	{
		
		DisplayLineEntry l_DisplayLineEntry;
		if(m_LinePool!= null && m_LinePool.Count > 0)
		{
			// Entries are structs, so the pooled value comes out as a copy, is refreshed by UnPool
			// and then stored in m_LineList.
			l_DisplayLineEntry = m_LinePool[0];
			m_LinePool.RemoveAt(0);
			l_DisplayLineEntry.UnPool(aLine, aDurationInSecond, aColor);

		}
		else
		{
			l_DisplayLineEntry = new DisplayLineEntry(aLine,aDurationInSecond,aColor);
		}
		m_LineList.Add(l_DisplayLineEntry);
	}
	
	public void AddEmptyLine()
	{
		AddLine(string.Empty);
	}
	
	public void AddDivider(EDebugNexDisplayColor aColor = EDebugNexDisplayColor.white)
	{
		AddLine("--------------------------------------------------------------------------------------------------------------------------------",-1f,aColor);
	}
	
	
	/// <summary>
	/// With aClearPool true, the pool is emptied and the current lines are discarded; otherwise the
	/// lines move into the pool for reuse.
	/// </summary>
	public void Clear(bool aClearPool = false)
	{
		if(aClearPool)
		{
			m_LinePool.Clear();
		}
		else
		{
			foreach(DisplayLineEntry l_DisplayLineEntry in m_LineList)
			{
				m_LinePool.Add(l_DisplayLineEntry);
			}
		}
		m_LineList.Clear();
	}
	
	public string GetAllTextContent()
	{
		string l_Result = string.Empty;
		
		DisplayLineEntry l_DisplayLineEntry;
		float l_CurrentTime;
		float l_TimeElapsedSinceCreation;

		
		// Mega Iteration and  condition
		l_CurrentTime = Time.realtimeSinceStartup;
		for(int l_DisplayLineIndex = 0 ; l_DisplayLineIndex < m_LineList.Count; l_DisplayLineIndex ++)
		{
			l_DisplayLineEntry = m_LineList[l_DisplayLineIndex];
			l_TimeElapsedSinceCreation = l_CurrentTime - l_DisplayLineEntry.m_CreationTime;
			
			// A line shows while its duration is -1 or not yet elapsed. For example, a line with a
			// duration of 2 created at 10.0 renders at 11.5 and is removed at 12.0.
			if(l_DisplayLineEntry.m_DisplayDuration == -1 ||l_TimeElapsedSinceCreation < l_DisplayLineEntry.m_DisplayDuration)
			{
				l_Result+=GetLineContent(ref l_DisplayLineEntry);
			}
			else
			{
				// A zero duration always lands here, so that line is rendered in exactly one call
				// and then recycled; any other expired line is dropped unrendered.
				if( l_DisplayLineEntry.m_DisplayDuration == 0)
				{
					l_Result+=GetLineContent(ref l_DisplayLineEntry);
				}
				m_LineList.RemoveAt(l_DisplayLineIndex);
				m_LinePool.Add(l_DisplayLineEntry);
				// Stepping back keeps the entry that slid into the removed slot from being
				// skipped.
				l_DisplayLineIndex --;
			}
		}
		
		return l_Result;
	}

	public string GetLineContent(ref DisplayLineEntry aLineEntry)
	{
		string l_Result = string.Empty;
		// Default gets no tag; other colors use the enum name, so red yields
		// <color=red>text</color> plus a newline.
		if(aLineEntry.m_Color == EDebugNexDisplayColor.Default)
		{
			l_Result = string.Format(NORMAL_LINE_FORMAT,aLineEntry.m_Line );
		}
		else
		{
			l_Result = string.Format(COLOR_LINE_FORMAT,aLineEntry.m_Color.ToString(),aLineEntry.m_Line);
		}
		return l_Result;
	}
	
	
	
	
	
	
	
	
}
