using BelmeZa;
using UnityEngine;

/// <summary>
/// Plays the touch point videos: one picked at random from the list each time.
/// </summary>
public class TouchPointManager : MonoSingleton<TouchPointManager>
{
    public string[] m_TouchPointVideos = new string[0];

    public void PlayRandomTouchPointVideo()
    {
        if (m_TouchPointVideos.Length > 0)
        {
            VideoPlaybackManager.Instance.PlayVideo(m_TouchPointVideos[Random.Range(0, m_TouchPointVideos.Length)]);
        }
    }
}
