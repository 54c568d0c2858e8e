/*
 * On Start, picks the shared material for this object's Renderer from the current quality level.
 * The material is taken from an RData target.
 */
using BelmeZa;
using UnityEngine;

public class OptiPlane : MonoBehaviour
{
    public RData m_LowQualityMaterial;
    public RData m_HighQualityMaterial;

    public OptiPlane()
    {
    }

    private void Start()
    {
        // Quality is read only once here, so a quality change made later does not swap the
        // material.
        EQualitySettings currentQuality = (EQualitySettings)MonoSingleton<QualityManager>.Instance.CurrentQuality;
        // Every quality other than Fastest uses the high-quality material.
        if (currentQuality == EQualitySettings.Fastest)
        {
            // sharedMaterial changes the material asset itself rather than a per-object copy.
            base.gameObject.GetComponent<Renderer>().sharedMaterial = m_LowQualityMaterial.target as Material;
        }
        else
        {
            base.gameObject.GetComponent<Renderer>().sharedMaterial = m_HighQualityMaterial.target as Material;
        }
    }
}
