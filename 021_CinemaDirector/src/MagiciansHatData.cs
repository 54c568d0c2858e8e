/*
 * Holds a stop delay, the m_FourthPower power data and a slot machine shield FX.
 */
using UnityEngine;
#pragma warning disable 0414
public class MagiciansHatData : PowerData
{
	public float m_DelayBeforeStop;
    public GenericPowerData m_FourthPower;
    public BelmeZa.RData m_SlotMachineShield;
}
#pragma warning restore 0414
