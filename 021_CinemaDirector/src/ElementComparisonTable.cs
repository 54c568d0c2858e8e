/*
 * Stores a 20 by 20 grid of element matchups in one flat array, with the attacking element as the
 * row and the defending element as the column, so entry (a, d) sits at a * 20 + d.
 * SetElementComparison fills the grid and GetElementComparison reads it. Indexes past the array
 * end are ignored on write and read as 0. The two list queries scan one column or one row for a
 * given EComparisonValue.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ElementComparisonTable : ScriptableObject, ICsvImporter
{
    public enum EComparisonValue
    {
        VERY_WEAK   = -2,
        WEAK        = -1,
        NEUTRAL     = 0,
        STRONG      = 1,
        VERY_STRONG = 2
    }

    private const int ELEMENT_COUNT = 20;

    [SerializeField]
    private int[] m_ElementTable;

    /// <summary>
    /// Scans column aElement, where aElement is the defender, and keeps each attacker i whose entry
    /// equals the negated value; asking for STRONG returns the attackers rated -1 against aElement.
    /// </summary>
    public List<EElement> GetElementDefending( EElement aElement, EComparisonValue aValue )
    {
        List<EElement> result       = new List<EElement>();
        int index                   = (int)aElement;
        for (int i = 0; i < ELEMENT_COUNT; i++)
        {
            if (m_ElementTable[i * ELEMENT_COUNT + index] == -(int)aValue)
            {
                result.Add((EElement)i);
            }
        }
        return result;
    }

    /// <summary>
    /// Scans row aElement, with aElement as the attacker, and returns each defender whose entry
    /// equals aValue unchanged.
    /// </summary>
    public List<EElement> GetElementAttacking( EElement aElement, EComparisonValue aValue )
    {
        List<EElement> result       = new List<EElement>();
        int index                   = (int)aElement * ELEMENT_COUNT;
        for (int i = 0; i < ELEMENT_COUNT; i++)
        {
            if (m_ElementTable[index + i] == (int)aValue)
            {
                result.Add((EElement)i);
            }
        }
        return result;
    }

    public void SetElementComparison(int aAttackerElementIndex, int aDefenseElementIndex, int aValue)
    {
        // Attacker 3 against defender 5 lands at 3 * 20 + 5 = 65.
        int index                   = aAttackerElementIndex*ELEMENT_COUNT + aDefenseElementIndex;
        if ( index < m_ElementTable.Length ) //Index can be larger if it's the placeholder element
        {
            m_ElementTable[index]       = aValue;
        }
    }

    public int GetElementComparison(EElement aAttackerElement, EElement aDefenseElement)
    {
        return GetElementComparison((int)aAttackerElement, (int)aDefenseElement);
    }

    public int GetElementComparison(int aAttackerElementIndex, int aDefenseElementIndex)
    {
        int index = aAttackerElementIndex * ELEMENT_COUNT + aDefenseElementIndex;
        if ( index < m_ElementTable.Length ) //Index can be larger if it's the placeholder element
        {
            return m_ElementTable[aAttackerElementIndex * ELEMENT_COUNT + aDefenseElementIndex];
        }
        
        //Placeholder element, no comparison neutral
        return 0;
    }
}
