/*
 * Reads server settings from a JSON node into fields, passing each field by reference to a base
 * parser under its own key.
 */
using I2.Loc.SimpleJSON;

/// <summary>
/// Server settings given by the redirect service.
/// </summary>
public class HostConfig : JSONNodeParser
{
    public string m_GameServerUrl = string.Empty;
    public string m_LegoIdServerUrl = string.Empty;
    public int m_AssetBundleVersion;
    /// <summary>
    /// Defaults are set here, before Init runs, so the parsers start from these values.
    /// </summary>
    public int m_BundleDownloadTimeout = 30;
    public int m_BundleSimultaneousDownloadNb = 1;
    public int m_DisplayedNewsItem = int.MaxValue;
    public int m_DisplayedVideoItem = int.MaxValue;
    public bool m_IsFinaNodeActive;

    public void Init(JSONNode aNode)
    {
        // Key names differ from field names: finalNodeActive fills m_IsFinaNodeActive and
        // bundleversion fills m_AssetBundleVersion. Renaming a key breaks the match with the
        // server's JSON.
        ParseStringNodeValue(aNode, "gameserverURL", ref m_GameServerUrl);
        ParseStringNodeValue(aNode, "legoidserverURL", ref m_LegoIdServerUrl);
        ParseIntNodeValue(aNode, "bundleversion", ref m_AssetBundleVersion);
        ParseIntNodeValue(aNode, "bundleDownloadTimeout", ref m_BundleDownloadTimeout);
        ParseIntNodeValue(aNode, "bundleSimultaneousDownload", ref m_BundleSimultaneousDownloadNb);
        ParseIntNodeValue(aNode, "displayedNewsItem", ref m_DisplayedNewsItem);
        ParseIntNodeValue(aNode, "displayedVideoItems", ref m_DisplayedVideoItem);
        ParseBoolNodeValue(aNode, "finalNodeActive", ref m_IsFinaNodeActive);
    }
}
