/*
 * Turns a serialized list of asset bundle entries into lists of regex strings by filling each
 * pattern's {0} placeholder. LANGUAGE entries get a language code, RETINA entries get "HD" or "SD"
 * from the current resolution, and NORMAL entries are used unchanged. The two language overloads
 * differ only in where the code comes from. GetAllAssetBundleRegex adds one string per list entry,
 * in list order.
 */
using UnityEngine;
using I2.Loc;
using System.Collections.Generic;
using BelmeZa;

/// <summary>
/// This class is only used by the uploader to create the DATA_LANGUAGE and DATA_RETINA assetbundles.
/// </summary>
public class AssetBundleRegex : ScriptableObject
{
    public List<AssetBundleInfo> m_AssetBundleInfoList = new List<AssetBundleInfo>();

    private const string RETINA_HD = "HD";
    private const string RETINA_SD = "SD";

    /// <summary>
    /// Uses the localization manager's current language code. Returns an empty list when no entry
    /// has the LANGUAGE type.
    /// </summary>
    public List<string> GetLanguageAssetBundleRegex()
    {
        List<string> assetBundleRegexList = new List<string>();
        string assetBundleRegex = string.Empty;

        for (int i = 0; i < m_AssetBundleInfoList.Count; i++)
        {
            if (m_AssetBundleInfoList[i].assetBundleType == EAssetBundleType.LANGUAGE)
            {
                // string.Format parses braces, so regex quantifiers such as {2} must be written
                // {{2}} in regexValue. Any placeholder index above {0} makes string.Format throw
                // FormatException. For example, a pattern "data_{0}" with code "fr" becomes
                // "data_fr".
                assetBundleRegex = string.Format(m_AssetBundleInfoList[i].regexValue, LocalizationManager.CurrentLanguageCodeVO);
                assetBundleRegexList.Add(assetBundleRegex);
            }
        }
        return assetBundleRegexList;
    }

    /// <summary>
    /// Applies the same filtering as the parameterless overload, but with the caller's language
    /// code, so a language other than the current one can be matched.
    /// </summary>
    public List<string> GetLanguageAssetBundleRegex(string aLanguageCode)
    {
        List<string> assetBundleRegexList = new List<string>();
        string assetBundleRegex = string.Empty;

        for (int i = 0; i < m_AssetBundleInfoList.Count; i++)
        {
            if (m_AssetBundleInfoList[i].assetBundleType == EAssetBundleType.LANGUAGE)
            {
                assetBundleRegex = string.Format(m_AssetBundleInfoList[i].regexValue, aLanguageCode);
                assetBundleRegexList.Add(assetBundleRegex);
            }
        }
        return assetBundleRegexList;
    }

    /// <summary>
    /// aLanguage fills the LANGUAGE patterns, CurrentRetinaValue fills the RETINA patterns, and
    /// NORMAL patterns are added as they are.
    /// </summary>
    public List<string> GetAllAssetBundleRegex(string aLanguage)
    {
        List<string> assetBundleRegexList = new List<string>();
        string assetBundleRegex = string.Empty;

        for (int i = 0; i < m_AssetBundleInfoList.Count; i++)
        {
            switch (m_AssetBundleInfoList[i].assetBundleType)
            {
                case EAssetBundleType.NORMAL:
                    assetBundleRegex = m_AssetBundleInfoList[i].regexValue;
                    break;
                case EAssetBundleType.RETINA:
                    // RETINA patterns get "HD" only at HD resolution. All other resolutions
                    // get "SD".
                    assetBundleRegex = string.Format(m_AssetBundleInfoList[i].regexValue, CurrentRetinaValue);
                    break;
                case EAssetBundleType.LANGUAGE:
                    assetBundleRegex = string.Format(m_AssetBundleInfoList[i].regexValue, aLanguage);
                    break;
            }
            assetBundleRegexList.Add(assetBundleRegex);
        }

        return assetBundleRegexList;
    }

    /// <summary>
    /// Compares the resolution index stored in the resolution config singleton with the integer
    /// value of EScreenResolution.HD.
    /// </summary>
    public string CurrentRetinaValue
    {
        get
        {
            if (ResolutionIglooConfig.Instance.m_CurrentResolution == (int)EScreenResolution.HD)
            {
                return RETINA_HD;
            }
            return RETINA_SD;
        }
    }
}
