/*
 * Keeps a single registry of debug display sections, created on first access. Sections are looked
 * up by their enum in a dictionary and kept in insertion order in a list, so a current section can
 * be cycled forward and back. Adding a section makes it current, and GetCurrentSectionContent
 * renders whichever section is current. Most mutators carry Conditional("ENABLE_DEBUG_UTIL"), so
 * the compiler drops their calls when that symbol is undefined.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class DebugNexDisplayManager 
{
	/// <summary>
	/// Position of m_CurrentSection in m_DisplaySectionList, kept in step by the add and cycle
	/// methods.
	/// </summary>
	private int 							m_CurrentSectionIndex;
	private DebugNexDisplaySection 			m_CurrentSection;
	/// <summary>
	/// Holds every known section, including those made by the indexer, which never enter
	/// m_DisplaySectionList.
	/// </summary>
	private Dictionary<EDebugNexDisplaySection,DebugNexDisplaySection> 	m_DisplaySectionBySection		= new Dictionary<EDebugNexDisplaySection,DebugNexDisplaySection>();
	/// <summary>
	/// Only sections added through AddSectionInternal, in the order NextSection and PreviousSection
	/// walk.
	/// </summary>
	private List<DebugNexDisplaySection> 		m_DisplaySectionList = new List<DebugNexDisplaySection>();





	private static DebugNexDisplayManager m_Instance;

	private DebugNexDisplayManager()
	{
	}

	public static DebugNexDisplayManager Instance
	{
		get
		{
			if(m_Instance == null)
			{
				m_Instance = new DebugNexDisplayManager();
			}
			return m_Instance;
		}
	}

	#region  Manipulating current data
	[System.Diagnostics.Conditional("ENABLE_DEBUG_UTIL")]
	private void NextSectionInternal()
	{
		// Wraps past the end: with three sections, index 2 becomes 3 and resets to 0. The list
		// must hold at least one section, or indexing element 0 throws.
		m_CurrentSectionIndex ++;
		if(m_CurrentSectionIndex >= m_DisplaySectionList.Count)
		{
			m_CurrentSectionIndex = 0;
		}
		
		m_CurrentSection = m_DisplaySectionList[m_CurrentSectionIndex];
	}
	
	[System.Diagnostics.Conditional("ENABLE_DEBUG_UTIL")]
	public static void NextSection()
	{
	}
	
	[System.Diagnostics.Conditional("ENABLE_DEBUG_UTIL")]
	private void PreviousSectionInternal()
	{
		// Wraps below zero to the last entry, so index 0 with three sections becomes 2.
		m_CurrentSectionIndex --;
		if(m_CurrentSectionIndex < 0 )
		{
			m_CurrentSectionIndex = m_DisplaySectionList.Count -1;
		}
		
		m_CurrentSection = m_DisplaySectionList[m_CurrentSectionIndex];
	}
	
	[System.Diagnostics.Conditional("ENABLE_DEBUG_UTIL")]
	public static void PreviousSection()
	{
	}
	
	[System.Diagnostics.Conditional("ENABLE_DEBUG_UTIL")]
	private void AddSectionInternal(EDebugNexDisplaySection aSection)
	{
		// A duplicate is ignored and leaves the current section unchanged, while a new section
		// becomes current at the end of the list. A section first created by the indexer already
		// counts as present, so it never enters the list.
		if(!(m_DisplaySectionBySection.ContainsKey(aSection)))
		{
			m_CurrentSection = new DebugNexDisplaySection(aSection);
			m_DisplaySectionBySection[aSection] = m_CurrentSection;
			m_DisplaySectionList.Add(m_CurrentSection);
			m_CurrentSectionIndex = m_DisplaySectionList.Count-1;
		}
	}
	
	[System.Diagnostics.Conditional("ENABLE_DEBUG_UTIL")]
	public static void AddSection(EDebugNexDisplaySection aSection)
	{
	}
	
	
	[System.Diagnostics.Conditional("ENABLE_DEBUG_UTIL")]
	private void RemoveSectionInternal(EDebugNexDisplaySection aSection)
	{
		if(m_DisplaySectionBySection.ContainsKey(aSection))
		{
			DebugNexDisplaySection l_SectionToRemove = m_DisplaySectionBySection[aSection];
			m_DisplaySectionBySection.Remove(aSection);
			m_DisplaySectionList.Remove(l_SectionToRemove);
			if(l_SectionToRemove == m_CurrentSection)
			{
			}
		}
	}
	
	[System.Diagnostics.Conditional("ENABLE_DEBUG_UTIL")]
	public static void RemoveSection(EDebugNexDisplaySection aSection)
	{
	}
	
	
	
	
	public DebugNexDisplaySection this[EDebugNexDisplaySection aSection]
	{
		get
		{
			// Get-or-create: an unknown section is built and stored in the dictionary only, so
			// feed code can write to it without calling AddSection first.
			DebugNexDisplaySection l_Return = null;
			if(m_DisplaySectionBySection.ContainsKey(aSection))
			{
				l_Return = m_DisplaySectionBySection[aSection];
			}
			else
			{
				l_Return = new DebugNexDisplaySection(aSection);
				m_DisplaySectionBySection[aSection] = l_Return;
			}

			return l_Return;
		}
	}
	
	
	[System.Diagnostics.Conditional("ENABLE_DEBUG_UTIL")]
	private void AddLineInternal(EDebugNexDisplaySection aSection, string aLine, float aDurationInSecond = -1 , EDebugNexDisplayColor aColor = EDebugNexDisplayColor.Default)
	{
		// Lines for an unregistered section are dropped silently; a duration of -1 keeps the line
		// until the section is cleared.
		if(m_DisplaySectionBySection.ContainsKey(aSection))
		{
			m_DisplaySectionBySection[aSection].AddLine(aLine,aDurationInSecond,aColor);
		}
	}
	
	[System.Diagnostics.Conditional("ENABLE_DEBUG_UTIL")]
	public static void AddLine(EDebugNexDisplaySection aSection, string aLine, float aDurationInSecond = -1 , EDebugNexDisplayColor aColor = EDebugNexDisplayColor.Default)
	{
	}
	
	
	[System.Diagnostics.Conditional("ENABLE_DEBUG_UTIL")]
	private void ClearSectionContentInternal(EDebugNexDisplaySection aSection)
	{
		if(m_DisplaySectionBySection.ContainsKey(aSection))
		{
			m_DisplaySectionBySection[aSection].Clear();
		}
	}
	
	[System.Diagnostics.Conditional("ENABLE_DEBUG_UTIL")]
	public static void ClearSectionContent(EDebugNexDisplaySection aSection)
	{
	}
	
	
	
	
	public string GetCurrentSectionName()
	{
		// Returns an empty string, not null, when no section is current.
		string l_Return = string.Empty; 
		if(m_CurrentSection != null)
		{
			l_Return = m_CurrentSection.Name;
		}
		return l_Return;
	}
	
	private string GetCurrentSectionContentInternal()
	{
		string l_Return = string.Empty; 
		if(m_CurrentSection != null)
		{
			l_Return = m_CurrentSection.GetAllTextContent();
		}
		return l_Return;
	}
	
	/// <summary>
	/// Not conditional, so it exists in every build; rendering also removes expired lines from the
	/// current section.
	/// </summary>
	public static string GetCurrentSectionContent()
	{
		return Instance.GetCurrentSectionContentInternal();
	}
	
	#endregion
}
