/*
 * Settings for the bubble gum power, including the slow ratio passed to PowerUtil.GetEffect.
 */
using BelmeZa;
using System.Collections.Generic;

public class BubbleGumMisfireData : PowerData
{
    public RData m_BubbleGum_FX;

    public RData m_GenericCasting_FX;

    public List<FXColor> m_GenericCasting_Color;

    public float m_SlowMoveRatio = -0.2f;
}
