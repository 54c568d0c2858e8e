/*
 * Protector data adding an impact effect and its tint colors.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class StomperProtectorData : LavaGuardianData
{
    public RData m_ImpactFX;

    public List<FXColor> m_HitFXColors;
}
