/*
 * ScriptableObject asset of designer-tuned values for debug logging, power elements, powers and
 * the tutorial, grouped by Inspector headers.
 */
using BelmeZa;
using UnityEngine;


public class DesignData : ScriptableObject
{
    [Header("Debug")]
    public bool m_ActivateDamageLogs = false;


    [Header("Power Elements")]
    public float m_ElitePowerElementWeaknessPercent = 0.50f;


    [Header("Powers")]
    public int m_MasterToStarRatio = 1;


    [Header("Tutorial")]
    public int m_MechUpgradeMemoryBitsGivenByMerlok = 300;
}
