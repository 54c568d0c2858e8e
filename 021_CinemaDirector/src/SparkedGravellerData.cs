using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

// // Data specific to Sparked Graveller...
public class SparkedGravellerData : FieryGoblinData
{
    public RData m_ExplodingFX;

    /// <summary>
    /// Colors applied to the explosion FX.
    /// </summary>
    public List<FXColor> m_HitFXColors;
}
