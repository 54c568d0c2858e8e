/*
 * Asset describing one combo category: its name, enum value, the three phase resources and a
 * recharge rate (5 by default).
 */
using UnityEngine;
using BelmeZa;

public class ComboCategoryData : ScriptableObject
{
    public string m_CategoryName;
    public EComboCategory m_Category;
    public RData m_ConjuringPhase;
    public RData m_BehaviorPhase;
    public RData m_OutcomePhase;
    public float m_RechargeRate = 5f;
}
