/*
 * Serializable hub entry holding title, text, image source or texture, and video URLs.
 */
using UnityEngine;

[System.Serializable]
public class HubItemData
{
    public string m_Title;
    public string m_Text;
    public string m_ImageUrl;
    public Texture m_ImageTexture;
	public string m_VideoUrl;
	public string m_VideoFallbackUrl;
}
