/*
 * Conjuration phase data, adding a shield colour to the shared phase fields.
 */
using UnityEngine;

public class ConjurationPhaseData : ComboPowerPhaseData
{
    public Color m_ShieldColor;
}
