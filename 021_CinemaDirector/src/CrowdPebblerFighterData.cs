/*
 * Pebbler fighter data plus the crowd materials picked from at setup.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrowdPebblerFighterData : PebblerFighterData
{
    public List<Material> m_CrowdColor;
    public CrowdPebblerFighterData()
    {
    }
}
