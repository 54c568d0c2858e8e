/*
 * Serializable data holding one gem color.
 */
using UnityEngine;

[System.Serializable]
public class GemColor {
	public EPowerColor m_Color;
}
