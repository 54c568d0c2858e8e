/*
 * Holds references to a power's charge effect objects and returns the deplete line that matches a
 * power colour.
 */
using UnityEngine;

public class PowerChargedFX : MonoBehaviour
{
	public GameObject GetDepleteLine(EPowerColor aColor)
	{
		switch (aColor)
		{
		case EPowerColor.BLUE:
			return this.m_BlueLine;
		case EPowerColor.GREEN:
			return this.m_GreenLine;
		case EPowerColor.RED:
			return this.m_RedLine;
		case EPowerColor.WHITE:
			return this.m_WhiteLine;
		// Any colour not listed above, including yellow, falls back to the yellow line.
		default:
			return this.m_YellowLine;
		}
	}

	public GameObject m_BlueLine;

	public GameObject m_GreenLine;

	public GameObject m_RedLine;

	public GameObject m_WhiteLine;

	public GameObject m_YellowLine;

	public GameObject m_TopPixels;

	public GameObject m_Outline;

	public GameObject m_ForbiddenOutline;
}
