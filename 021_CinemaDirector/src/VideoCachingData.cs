/*
 * Serializable settings: video cache path and whether cached videos are localized.
 */
using UnityEngine;

[System.Serializable]
public class VideoCachingData {
    public string m_CachingPath;
    public bool m_IsLocalized;
}
