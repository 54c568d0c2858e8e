using I2.Loc.SimpleJSON;

/// <summary>
/// The redirect service's answer: where the assets are served and the servers' settings
/// ({"assetsEndPointUrl": "...", "config": {...}}).
/// </summary>
public class HostInfo : JSONNodeParser
{
    public string m_AssetsEndPointUrl = string.Empty;
    public HostConfig m_Config = new HostConfig();

    public void Init(JSONNode aNode)
    {
        ParseStringNodeValue(aNode, "assetsEndPointUrl", ref m_AssetsEndPointUrl);
        m_Config.Init(aNode["config"]);
    }
}
