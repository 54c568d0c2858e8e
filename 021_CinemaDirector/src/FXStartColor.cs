/*
 * Pushes colors into particle systems' start color and into named color properties on renderer
 * materials, choosing each target by matching its FX_COLOR_INDEX. The single-entry SetColor walks
 * every particle entry and then every mesh renderer entry. The index-based overload touches one
 * particle entry but still recolors all matching mesh renderers. The list and array overloads feed
 * each pair to the single-entry form. ActiveTrail separately switches trail objects on or off by
 * id.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FXStartColor : MonoBehaviour
{
    public List<ParticleSystemStartColor> m_FxColor;

    public List<GenericTrail> m_GenericTrail;
    public MeshRendererStartColor[] m_MeshRendererArray;

    /// <summary>
    /// Several particle entries may share the same index, and all of them get the color; entries
    /// whose particle system is null are skipped.
    /// </summary>
    public void SetColor(FX_COLOR_INDEX aIndex, Color aColor)
    {
        foreach (ParticleSystemStartColor lFX in m_FxColor)
        {
            if (lFX.m_ParticleSystem != null && lFX.m_ColorIndex == aIndex)
            {
                // main is a struct-valued module, but assigning startColor on this local copy
                // still writes through to the particle system, as Unity's module accessors do.
                var lMain = lFX.m_ParticleSystem.main;
                lMain.startColor = aColor;
            }
        }
        SetMeshRenderer(aIndex, aColor);
    }

    /// <summary>
    /// When aFxIndex is at or past Count, nothing happens, not even the mesh-renderer step.
    /// Otherwise the chosen particle entry is recolored only if its own index also equals
    /// aColorIndex.
    /// </summary>
    public void SetColor(int aFxIndex, FX_COLOR_INDEX aColorIndex, Color aColor)
    {
        if (aFxIndex < m_FxColor.Count)
        {
            ParticleSystemStartColor lFX = m_FxColor[aFxIndex];

            if (lFX.m_ParticleSystem != null && lFX.m_ColorIndex == aColorIndex)
            {
                var lMain = lFX.m_ParticleSystem.main;
                lMain.startColor = aColor;
            }

            // Runs whenever aFxIndex is in range, even if the particle entry's index did not
            // match.
            SetMeshRenderer(aColorIndex, aColor);
        }
    }

    /// <summary>
    /// Each matching entry sets every property name in its m_IdArray to the same color; for
    /// example, two names set two material properties. Renderer.material gives the renderer its own
    /// material instance, so other renderers sharing the asset are not affected.
    /// </summary>
    void SetMeshRenderer(FX_COLOR_INDEX aIndex, Color aColor)
    {
        for (int i = 0; i < m_MeshRendererArray.Length; i++)
        {
            if (m_MeshRendererArray[i].m_ColorIndex == aIndex)
            {
                for (int j = 0; j < m_MeshRendererArray[i].m_IdArray.Length; j++)
                {
                    m_MeshRendererArray[i].m_MeshRenderer.material.SetColor(m_MeshRendererArray[i].m_IdArray[j], aColor);
                }
            }
        }
    }

    public void SetColor(List<FXColor> aFXColor)
    {
        if (aFXColor != null)
        {
            int lCount = aFXColor.Count;
            for (int i = 0; i < lCount; i++)
            {
                SetColor(aFXColor[i].m_Index, aFXColor[i].m_Color);
            }
        }
    }

    public void SetColor(FXColor[] aFXColor)
    {
        if (aFXColor != null)
        {
            for (int i = 0; i < aFXColor.Length; i++)
            {
                SetColor(aFXColor[i].m_Index, aFXColor[i].m_Color);
            }
        }
    }

    /// <summary>
    /// Every non-null trail with a renderer is switched: those whose id equals aId are activated
    /// and all others are deactivated. Afterwards only matching trails stay active, and null
    /// entries are left alone.
    /// </summary>
    public void ActiveTrail(GENERIC_TRAIL_ID aId)
    {
        if (m_GenericTrail != null)
        {
            foreach (var lTrail in m_GenericTrail)
            {
                if (lTrail != null && lTrail.m_TrailRenderer != null && lTrail.m_Id == aId)
                    lTrail.m_TrailRenderer.gameObject.SetActive(true);
                else if (lTrail != null && lTrail.m_TrailRenderer != null)
                {
                    lTrail.m_TrailRenderer.gameObject.SetActive(false);
                }
            }
        }
    }
}

/// <summary>
/// Index and color pair consumed by the list and array SetColor overloads.
/// </summary>
[System.Serializable]
public class FXColor
{
    public FX_COLOR_INDEX m_Index;
    public Color m_Color;
}

[System.Serializable]
public class GenericTrail
{
    public GENERIC_TRAIL_ID m_Id;
    public TrailRenderer m_TrailRenderer;
}

[System.Serializable]
public class ParticleSystemStartColor
{
    public FX_COLOR_INDEX m_ColorIndex;
    public ParticleSystem m_ParticleSystem;
}

/// <summary>
/// m_IdArray holds the shader property names that receive the color on m_MeshRenderer's material.
/// </summary>
[System.Serializable]
public class MeshRendererStartColor
{
    public FX_COLOR_INDEX m_ColorIndex;
    public Renderer m_MeshRenderer;
    public string[] m_IdArray;
}
