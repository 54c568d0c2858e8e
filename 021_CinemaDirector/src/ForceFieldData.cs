/*
 * Force field tuning: its effect and how many attacks it blocks, three by default.
 */
using BelmeZa;
using UnityEngine;

public class ForceFieldData : PowerData
{
	public RData m_FX_ForceField;
	public int m_AmountOfAttackToBlock = 3;
}
