/*
 * Warden data adding the tint colors for melee impact effects.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class SpiderWardenData : SpiderGuardData
{
    public List<FXColor> m_HitFXColors;
}
