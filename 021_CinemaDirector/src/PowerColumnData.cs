/*
 * Holds five power slots, a click callback and an icon list.
 */
using BelmeZa;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

#region public class PowerColumnData
public class PowerColumnData
{
    #region Variables
    private const int                   POWER_COUNT         = 5;
    public ScrollPowerData[]            m_PowerData         = new ScrollPowerData[POWER_COUNT];
    public Action<EPower>               OnClickPower        = null;
    public List<ImageIgloo>             m_PowerIconAtlas    = null;
    #endregion Variables
    /// <summary>
    /// Linear scan that skips null slots and returns the first entry whose m_PowerId equals aId, or
    /// null.
    /// </summary>
    public ScrollPowerData GetPowerData(EPower aId)
    {
        for (int iter = 0; iter < POWER_COUNT; ++iter)
        {
            if (m_PowerData[iter] != null && m_PowerData[iter].m_PowerId == aId)
            {
                return m_PowerData[iter];
            }
        }
        return null;
    }
}
#endregion
