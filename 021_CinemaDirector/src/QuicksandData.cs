/*
 * Settings for the quicksand power. QuicksandPower uses the FX, colour and raycast distance
 * directly.
 */
using UnityEngine;
using BelmeZa;

public class QuicksandData : PowerData
{
	public	float   m_QuicksandScale = 2.0f;
	public	float   m_Slow = 0.25f;

    public float    m_FadeInDissolveTime                = 1.0f;
    public float    m_PullAcc                           = 0.1f;
	
	public RData    m_FX_Activate                       = default(RData);
	public RData    m_FX_PullEffect                     = default(RData);

	public RData    m_FX_GenericGroundStrike            = default(RData);
	public System.Collections.Generic.List<FXColor> m_Color_GenericGroundStrike = default(System.Collections.Generic.List<FXColor>);

	/// <summary>
	/// The ground ray starts 1 unit above the target. The default 2 reaches 1 unit below it.
	/// </summary>
	[HideInInspector]
	public	float   m_RaycastDistance = 2.0f;

}
