/*
 * Asset type that stores a list of PredefinedCombo entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class PredefinedComboNames : ScriptableObject
{
    public List<PredefinedCombo> m_Combos;
}
