/*
 * Serializable sweep-sideways settings: damage and a wheel-cap FX reference.
 */
using BelmeZa;

[System.Serializable]
public class SweepSidewaysData
{
	public int m_Damage;
	
	public RData m_WheelCap_Fx;
}
