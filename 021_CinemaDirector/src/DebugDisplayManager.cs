/*
 * Holds debug text sections for an on-screen display. Sections are kept by key in a dictionary
 * and, when added, also in an ordered list that NextSection and PreviousSection cycle through. The
 * static entry points go through a lazily created single instance, and those that add, remove or
 * write do nothing when debug is disabled. The display reads the current section's name and text
 * through GetCurrentSectionName and GetCurrentSectionContent.
 */
using System.Collections.Generic;

public class DebugDisplayManager {
    private static DebugDisplayManager m_Instance;

    /// <summary>
    /// The dictionary may hold sections that are not in the list, because the indexer creates
    /// entries without listing them.
    /// </summary>
    private Dictionary<EDebugDisplaySection, DebugDisplaySection> m_DisplaySectionBySection = new Dictionary<EDebugDisplaySection, DebugDisplaySection>();
    private List<DebugDisplaySection> m_DisplaySectionList = new List<DebugDisplaySection>();

    /// <summary>
    /// Index of m_CurrentSection in m_DisplaySectionList; the two are updated together.
    /// </summary>
    private int m_CurrentSectionIndex;
    private DebugDisplaySection m_CurrentSection;

    private DebugDisplayManager() {

    }

    public static DebugDisplayManager Instance {
        get {
            if(m_Instance == null) {
                m_Instance = new DebugDisplayManager();
            }
            return m_Instance;
        }
    }

	public void GoToSection(EDebugDisplaySection aSection) {
		int index = GetSectionIndex(aSection);
		// Sections that are unknown, or are only in the dictionary, give -1 and leave the current
		// section unchanged.
		if (index != -1) {
			m_CurrentSectionIndex = index;
			m_CurrentSection = m_DisplaySectionList[m_CurrentSectionIndex];
		}
	}

	private int GetSectionIndex(EDebugDisplaySection aSection) {
		// Stays -1 unless the section is both in the dictionary and in the list.
		int index = -1;

		DebugDisplaySection displaySection;
		if (m_DisplaySectionBySection.TryGetValue(aSection, out displaySection)) {
			// List.IndexOf() doesn't work to look for the index of the display section with same debug section.
			for (int i = 0 ; i < m_DisplaySectionList.Count ; ++i) {
				if (displaySection == m_DisplaySectionList[i]) {
					index = i;
					break;
				}
			}
		}

		return index;
	}
	

    private void NextSectionInternal() {
        if(m_DisplaySectionList.Count == 0) {
            m_CurrentSectionIndex = 0;
            m_CurrentSection = null;
            return;
        }

        // Wraps around: with three sections, index 2 moves to 0.
        m_CurrentSectionIndex++;

        if(m_CurrentSectionIndex >= m_DisplaySectionList.Count) {
            m_CurrentSectionIndex = 0;
        }

        m_CurrentSection = m_DisplaySectionList[m_CurrentSectionIndex];
    }

    public static void NextSection() {
        Instance.NextSectionInternal();
    }

	private void PreviousSectionInternal() {
		if (m_DisplaySectionList.Count == 0) {
			m_CurrentSectionIndex = 0;
			m_CurrentSection = null;
			return;
		}

		m_CurrentSectionIndex--;
		
		if (m_CurrentSectionIndex < 0) {
			// Wraps around: with three sections, index 0 moves to 2.
			m_CurrentSectionIndex = m_DisplaySectionList.Count - 1;
		}
		
		m_CurrentSection = m_DisplaySectionList[m_CurrentSectionIndex];
	}
	
	public static void PreviousSection() {
		Instance.PreviousSectionInternal();
	}

    private void AddSectionInternal(EDebugDisplaySection aSection) {
        // A key already in the dictionary is ignored, so no section is listed twice.
        if(!m_DisplaySectionBySection.ContainsKey(aSection)) {
            DebugDisplaySection displaySection = new DebugDisplaySection(aSection);

            m_DisplaySectionBySection[aSection] = displaySection;
            m_DisplaySectionList.Add(displaySection);

            // Set initial section
            if(m_CurrentSection == null) {
                // When no section is current, the new one becomes current at its list position,
                // which is the end.
                m_CurrentSection = displaySection;
                m_CurrentSectionIndex = m_DisplaySectionList.Count - 1;
            }
        }
    }

    public static void AddSection(EDebugDisplaySection aSection) {
        if(!AppDebugIniUtility.Instance.IsDebugEnabled) {
            return;
        }
        Instance.AddSectionInternal(aSection);
    }

    private void RemoveSectionInternal(EDebugDisplaySection aSection) {
        if(m_DisplaySectionBySection.ContainsKey(aSection)) {
            DebugDisplaySection displaySection = m_DisplaySectionBySection[aSection];

            m_DisplaySectionBySection.Remove(aSection);
            m_DisplaySectionList.Remove(displaySection);

            // Moving on from a removed current section uses the old index. With A, B, C and B
            // current at index 1, removing B leaves A, C; NextSection then goes to index 2, which
            // wraps to 0, so A becomes current. If the list becomes empty, the current section
            // becomes null.
            if(displaySection == m_CurrentSection) {
                NextSection();
            }
        }
    }

    public static void RemoveSection(EDebugDisplaySection aSection) {
        if(!AppDebugIniUtility.Instance.IsDebugEnabled) {
            return;
        }
        Instance.RemoveSectionInternal(aSection);
    }

    public DebugDisplaySection this[EDebugDisplaySection aSection] {
        get {
            // Returns the existing section, or creates one and registers it in the dictionary
            // only, so lines can be written to it without it appearing in the cycle.
            DebugDisplaySection displaySection = null;

            if(m_DisplaySectionBySection.ContainsKey(aSection)) {
                displaySection = m_DisplaySectionBySection[aSection];
            }
            else {
                displaySection = new DebugDisplaySection(aSection);

                m_DisplaySectionBySection[aSection] = displaySection;
                //Do not add the section to the list of diplayable section if you just accessed this section but didn't use it
            }

            return displaySection;
        }
    }

    private void AddLineInternal(EDebugDisplaySection aSection, string aLine, float aDurationInSecond = -1f, EDebugDisplayColor aColor = EDebugDisplayColor.Default) {
        // Lines for keys not in the dictionary are dropped.
        if(m_DisplaySectionBySection.ContainsKey(aSection)) {
            m_DisplaySectionBySection[aSection].AddLine(aLine, aDurationInSecond, aColor);
        }
    }

    public static void AddLine(EDebugDisplaySection aSection, string aLine, float aDurationInSecond = -1f, EDebugDisplayColor aColor = EDebugDisplayColor.Default) {
        if(!AppDebugIniUtility.Instance.IsDebugEnabled) {
            return;
        }
        Instance.AddLineInternal(aSection, aLine, aDurationInSecond, aColor);
    }

    private void ClearSectionContentInternal(EDebugDisplaySection aSection) {
        if(m_DisplaySectionBySection.ContainsKey(aSection)) {
            m_DisplaySectionBySection[aSection].Clear();
        }
    }

    public static void ClearSectionContent(EDebugDisplaySection aSection) {
        if(!AppDebugIniUtility.Instance.IsDebugEnabled) {
            return;
        }
        Instance.ClearSectionContentInternal(aSection);
    }

    public string GetCurrentSectionName() {
        // Empty when no section is current.
        string sectionName = string.Empty;
        if(m_CurrentSection != null) {
            sectionName = m_CurrentSection.Name;
        }
        return sectionName;
    }

    private string GetCurrentSectionContentInternal() {
        string textContent = string.Empty;
        if(m_CurrentSection != null) {
            textContent = m_CurrentSection.GetAllTextContent();
        }
        return textContent;
    }

    /// <summary>
    /// Not gated on debug being enabled; with no current section it returns an empty string.
    /// </summary>
    public static string GetCurrentSectionContent() {
        return Instance.GetCurrentSectionContentInternal();
    }
}
