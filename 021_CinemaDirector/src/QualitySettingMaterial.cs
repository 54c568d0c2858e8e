/*
 * Swaps a renderer's shared material to match the current quality level, one material per level.
 * Awake fills a three-slot table from the low, mid and high fields, subscribes to quality changes
 * and applies the current level at once. Each change then replaces the material only when it
 * differs and unloads the one it replaced. Subclasses can override all three steps.
 */
using UnityEngine;
using BelmeZa;

public class QualitySettingMaterial : MonoBehaviour
{
    public RData m_LowQualityMaterial;
    public RData m_MidQualityMaterial;
    public RData m_HighQualityMaterial;

    protected Renderer m_Renderer;
    /// <summary>
    /// Indexed by the quality level's integer value, so that value must lie in 0..2 and the level
    /// order must match low, mid, high.
    /// </summary>
    protected RData[] m_MaterialByQuality = new RData[3];

    protected virtual void Awake()
    {
        m_Renderer = GetComponent<Renderer>();
        m_MaterialByQuality[0] = m_LowQualityMaterial;
        m_MaterialByQuality[1] = m_MidQualityMaterial;
        m_MaterialByQuality[2] = m_HighQualityMaterial;

        if (MonoSingleton<QualityManager>.Instance != null)
        {
            QualityManager.OnQualityChange += OnQualityChanged;
        }

        OnQualityChanged(MonoSingleton<QualityManager>.Instance.CurrentQuality, null);
    }

    protected virtual void OnDestroy()
    {
        if (MonoSingleton<QualityManager>.Instance != null)
        {
            QualityManager.OnQualityChange -= OnQualityChanged;
        }
    }

    protected virtual void OnQualityChanged(int aQuality, BelmeZa.QualitySettings aQualitySetting)
    {
        if (m_Renderer != null)
        {
            Material l_NewMaterial = GetMaterialFromQualitySetting((EQualitySettings)aQuality);
            Material l_MatToClear = m_Renderer.sharedMaterial;
            if(l_MatToClear != l_NewMaterial)
            {
                m_Renderer.sharedMaterial = GetMaterialFromQualitySetting((EQualitySettings)aQuality);
                m_Renderer.material = m_Renderer.sharedMaterial;
                // The previous shared material is unloaded only once it is swapped out.
                Resources.UnloadAsset(l_MatToClear);
            }
        }
    }

    protected virtual Material GetMaterialFromQualitySetting(EQualitySettings aQuality)
    {
        int l_Quality = (int)aQuality;
        // A slot whose target is not a Material yields null.
        return m_MaterialByQuality[l_Quality].target as Material;
    }
}
