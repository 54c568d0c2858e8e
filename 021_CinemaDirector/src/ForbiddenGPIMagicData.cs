/*
 * Effect references played when a mech leaves and arrives through a teleport.
 */
using BelmeZa;
using UnityEngine;

public class ForbiddenGPIMagicData : ForbiddenGPIData
{
	public RData m_FastTravelDown;
	public RData m_FastTravelUp;
}
