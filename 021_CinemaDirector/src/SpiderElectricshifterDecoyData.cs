/*
 * Data asset for the electric decoy, adding an effect color list.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class SpiderElectricshifterDecoyData : SpiderFireshifterDecoyData
{
    public List<FXColor>    m_HitFXColors;
}
