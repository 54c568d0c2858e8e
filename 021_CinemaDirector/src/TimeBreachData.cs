/*
 * Time breach settings: FX assets, seconds before paralysis, and the appear sound name.
 */
using UnityEngine;
using BelmeZa;

public class TimeBreachData : PowerData
{
    public RData m_TimeFX = null;
    public RData m_SlowFX = null;

    public float m_DelayBeforeStop = 3.0f;

    public string m_AppearSfxLinkage = "Clock_Appears";
}
