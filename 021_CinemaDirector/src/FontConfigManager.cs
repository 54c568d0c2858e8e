using System;
using System.Collections;
using BelmeZa;
using UnityEngine;

/// <summary>
/// Fonts by language: languages outside the default font get their font group's bundle opened,
/// and text materials are swapped for the group's ones.
/// </summary>
public class FontConfigManager : MonoSingleton<FontConfigManager>
{
    [Serializable]
    public class FontGroup
    {
        public string[] m_LanguageCodes = new string[0];
        public string m_BundleName;
        /// <summary>
        /// Same order as m_DefaultMaterials.
        /// </summary>
        public Material[] m_Materials = new Material[0];
    }

    public Material[] m_DefaultMaterials = new Material[0];
    public FontGroup[] m_FontGroups = new FontGroup[0];

    public event Action OnNewFontLoadingCompleted;

    private FontGroup m_CurrentGroup;

    private FontGroup GetGroup(string aLanguageCode)
    {
        return Array.Find(m_FontGroups, g => Array.IndexOf(g.m_LanguageCodes, aLanguageCode) >= 0);
    }

    /// <summary>
    /// Opens the font bundle of aLanguageCode when its font group is not the current one, and
    /// closes the bundle of aPreviousLanguageCode's group when that group is left.
    /// </summary>
    public IEnumerator ValidateLanguageFontLoading(string aLanguageCode, string aPreviousLanguageCode = null)
    {
        FontGroup vGroup = GetGroup(aLanguageCode);
        if (vGroup != m_CurrentGroup)
        {
            FontGroup vPrevious = aPreviousLanguageCode == null ? m_CurrentGroup : GetGroup(aPreviousLanguageCode);
            if (vPrevious != null && vPrevious != vGroup)
            {
                AssetBundleManager.Instance.CloseBundle(vPrevious.m_BundleName);
            }
            if (vGroup != null)
            {
                yield return StartCoroutine(AssetBundleManager.Instance.OpenBundle(vGroup.m_BundleName));
            }
            m_CurrentGroup = vGroup;
        }
        if (OnNewFontLoadingCompleted != null)
        {
            OnNewFontLoadingCompleted();
        }
    }

    /// <summary>
    /// The current font group's version of aMaterial, or aMaterial itself.
    /// </summary>
    public Material GetLocalizedMaterial(Material aMaterial)
    {
        int vIndex = Array.IndexOf(m_DefaultMaterials, aMaterial);
        if (m_CurrentGroup == null || vIndex < 0 || vIndex >= m_CurrentGroup.m_Materials.Length)
        {
            return aMaterial;
        }
        return m_CurrentGroup.m_Materials[vIndex];
    }
}
