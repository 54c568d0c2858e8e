using UnityEngine;
using System;

public class ElementModifierTable : ScriptableObject
{
   [Serializable]
   public struct ElementalModifier
   {
      /// <summary>
      /// Expected range is -2 to 2.
      /// </summary>
      public int m_ComparisonValue;//Technically one of the values in our ElementComparisonTable enum
      public LocalizationID m_DisplayText;
      public float m_PlayerStatsModifier;
   }

   public ElementalModifier[] m_ElementalModifier;
   public int m_DoubleComboValue = 1;//Matches the value of ElementComparisonTable.EComparisonValue.STRONG
   public int m_TripleComboValue = 2;//Matches the value of ElementComparisonTable.EComparisonValue.VERY_STRONG
}
