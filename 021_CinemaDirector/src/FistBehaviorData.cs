/*
 * Holds the per-attack tables for FistBehavior: index i of each array describes attack i, and the
 * defaults define two attacks. The base phase's flat damage and attack percent are not read; these
 * arrays are used instead.
 */
using UnityEngine;
using BelmeZa;
public class FistBehaviorData : BehaviorPhaseData
{
    [Header("Sfx")]
    public string m_AppearSfx = "FistBehaviorAppear";

    [Header("Vfx")]
    public RData m_ActivateFx;
    
    [Header("Flat Damage & Attack Power Percent not used")]
    [Header("Use the Arrays :")]

    public float[] m_AttackDelayArray = new float[] { 0.1f, 0.8f };
    public int[] m_FlatDamageArray = new int[] { 100, 100 };
    public float[] m_AttackPercentArray = new float[] { 5.0f, 2.5f };
    public float[] m_AttackRadiusArray = new float[] { 4.0f, 8.0f };
    public Color[] m_AttackColorArray = new Color[] { Color.yellow, Color.yellow };
}
