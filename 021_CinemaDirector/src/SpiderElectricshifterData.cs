/*
 * Data asset for the electric spider, adding one effect color list.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class SpiderElectricshifterData : SpiderFireshifterData
{
    public List<FXColor>    m_HitFXColors;
}
