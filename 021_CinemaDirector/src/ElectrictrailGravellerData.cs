/*
 * Firechaser data plus the colours applied to the trail effect.
 */
using System.Collections.Generic;
using UnityEngine;

public class ElectrictrailGravellerData : FirechaserGloblinData
{
    public List<FXColor> m_HitFXColors;

    public ElectrictrailGravellerData()
    {
    }
}
