/*
 * Switches a set of particle systems between a normal look and a Merlok-scan look. Init walks
 * every ColorModification entry and sets that entry's particle system. In Merlok mode, flagged
 * systems stop emitting and the others take the modified start color. Otherwise every system emits
 * again with its base color.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ComboMerlokScanModifier : MonoBehaviour
{
	public List<ColorModification> m_ScanDetectedSystemsList;
	public Color m_MerlokColor;

	public void Init(bool aIsMerlokScan)
	{
		foreach (ColorModification lColorModi in m_ScanDetectedSystemsList)
		{
			ParticleSystem.MainModule lMain = lColorModi.m_Particles.main;

			// The continue skips the start color and the lifetime gradient for these systems. A
			// later non-Merlok call turns their emission back on at the next step.
			if (aIsMerlokScan && lColorModi.m_RendererNeedsDisabled)
			{
				ParticleSystem.EmissionModule lM = lColorModi.m_Particles.emission;
				lM.enabled = false;
				continue;
			}

			ParticleSystem.EmissionModule lEmission = lColorModi.m_Particles.emission;
			lEmission.enabled = true;
			if (aIsMerlokScan)
			{
				lMain.startColor = lColorModi.m_ModifiedColor;
			}
			else
			{
				lMain.startColor = lColorModi.m_BaseColor;
			}

			// The gradient uses the shared m_MerlokColor, not the per-entry colors. It is applied
			// in both modes and fades alpha from 1 to 0 over each particle's life.
			if (lColorModi.m_ModifyColorOverLifetime)
			{
				ParticleSystem.ColorOverLifetimeModule lColorOverLifetime = lColorModi.m_Particles.colorOverLifetime;
				lColorOverLifetime.color = new Gradient
				{
					colorKeys = new GradientColorKey[]
					{
						new GradientColorKey(m_MerlokColor, 0f),
						new GradientColorKey(m_MerlokColor, 1f)
					},
					alphaKeys = new GradientAlphaKey[]
					{
						new GradientAlphaKey(1f, 0f),
						new GradientAlphaKey(0f, 1f)
					}
				};
			}
		}
	}
}

[Serializable]
public class ColorModification
{
	public ParticleSystem m_Particles;
	public Color m_BaseColor;
	public Color m_ModifiedColor;
	public bool m_RendererNeedsDisabled;
	public bool m_ModifyColorOverLifetime;
}
