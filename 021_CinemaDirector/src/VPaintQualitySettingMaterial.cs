using UnityEngine;
using BelmeZa;

/// <summary>
/// Also hands the chosen material to the VPaintObject so its instance material matches the
/// renderer.
/// </summary>
class VPaintQualitySettingMaterial : QualitySettingMaterial
{
    private VPaintObject m_VPaintObject;

    protected override void Awake()
    {
        m_VPaintObject = GetComponent<VPaintObject>();
        base.Awake();
    }

    protected override void OnQualityChanged(int aQuality, BelmeZa.QualitySettings aQualitySetting)
    {
        // Without a VPaintObject nothing is swapped at all, since the base method is only reached
        // inside this check.
        if (m_VPaintObject != null)
        {
            Material l_NewMaterial = GetMaterialFromQualitySetting((EQualitySettings)aQuality);
            Material l_MatToClear = m_Renderer.sharedMaterial;
            if (l_NewMaterial != l_MatToClear)
            {
                base.OnQualityChanged(aQuality, aQualitySetting);
                m_VPaintObject.SetInstanceMaterial(l_NewMaterial);
                // Unloads the previous material only when it was swapped out, again after the base
                // call has already unloaded it.
                Resources.UnloadAsset(l_MatToClear);
            }
        }
    }
}
