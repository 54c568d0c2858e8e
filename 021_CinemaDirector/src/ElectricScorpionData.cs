/*
 * Fire scorpion data plus the colours applied to the claw impact effect.
 */
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class ElectricScorpionData : FireScorpionData
{
    public List<FXColor> m_HitFXColors;

    public ElectricScorpionData()
    {
    }
}
