/*
 * Holds the hourglass effect and the recharge multiplier that EndOfTimePower reads.
 */
using UnityEngine;
using BelmeZa;

public class EndOfTimeData : PowerData
{
    public RData m_HourGlassFX;
    public int m_RechargeMultiplier = 3;
}
