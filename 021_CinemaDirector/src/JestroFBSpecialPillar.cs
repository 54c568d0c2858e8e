/*
 * Pillar whose listed renderers fade through a _Dissolve shader value. Callers step a 0-to-1
 * factor that moves each entry between its own empty and full settings.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class JestroFBSpecialPillar : JestroFBPillar
{
    public List<ExposureMaterial> m_ExposureMaterial;
    [System.Serializable]
    public struct ExposureMaterial
    {
        public Renderer m_DissolveRenderer;
        public float m_FullDissolve;
        public float m_EmptyDissolve;
    }

    public void SetDissolveToFull(float aTime)
    {
        for (int i = 0; i < m_ExposureMaterial.Count; i++)
        {
            for (int j = 0; j < m_ExposureMaterial[i].m_DissolveRenderer.materials.Length; j++)
            {
                if (m_ExposureMaterial[i].m_DissolveRenderer.materials[j].HasProperty("_Dissolve"))
                {
                    // Mathf.Lerp clamps aTime to 0..1, so with empty 0, full 1 and aTime 0.25 the
                    // value is 0.25. Materials without _Dissolve are skipped, and
                    // Renderer.materials gives this renderer its own material copies.
                    m_ExposureMaterial[i].m_DissolveRenderer.materials[j].SetFloat("_Dissolve", Mathf.Lerp(m_ExposureMaterial[i].m_EmptyDissolve, m_ExposureMaterial[i].m_FullDissolve, aTime));
                }
            }
        }    
    }

    public void SetDissolveToEmpty(float aTime)
    {
        for (int i = 0; i < m_ExposureMaterial.Count; i++)
        {
            for (int j = 0; j < m_ExposureMaterial[i].m_DissolveRenderer.materials.Length; j++)
            {
                if (m_ExposureMaterial[i].m_DissolveRenderer.materials[j].HasProperty("_Dissolve"))
                {
                    // Same interpolation with the ends swapped, so aTime 0 sets the full value and
                    // 1 sets the empty one.
                    m_ExposureMaterial[i].m_DissolveRenderer.materials[j].SetFloat("_Dissolve", Mathf.Lerp(m_ExposureMaterial[i].m_FullDissolve, m_ExposureMaterial[i].m_EmptyDissolve, aTime));
                }
            }
        }        
    }
}
