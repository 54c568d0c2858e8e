/*
 * Scene anchors for the sorcerer's effect root and dust-storm pull point.
 */
using UnityEngine;


public class StoneSorcererVisualReference : EnemyVisualReference
{
	// Visual behaviors
	public GameObject m_Root;

	// dust storm
	public GameObject m_DustStormMagnetPos;

    public StoneSorcererVisualReference() : base()
	{
	}
}
