/*
 * When the panel is shown, a coroutine downloads a JSON list of video formats. It fills
 * m_VideoTestData in button order and writes each entry's quality and format into its button's
 * first two child Text components. Buttons beyond the returned list are hidden. If the request
 * fails, the buttons keep their old state, but the data list has already been reset to empty. A
 * launcher button plays the URL stored at its index, or stops playback if a video is already
 * playing.
 */
using BelmeZa;
using I2.Loc;
using I2.Loc.SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VideoTesterCheatPanel : CheatSectionPanel
{
    public List<GameObject> m_Buttons;

    /// <summary>
    /// Holds one video entry's URL, quality and format as read from the JSON.
    /// </summary>
    private struct VideoTestData
    {
        public string m_URL;
        public string m_Quality;
        public string m_Format;
    }

    private List<VideoTestData> m_VideoTestData;

    // Endpoint that can be used to pull a fresh set of urls.
    private const string ENDPOINT_URL = "http://media.example/en-US/mediaplayer/api/video.json/00000000-0000-0000-0000-000000000000";

    public override void Show()
    {
        base.Show();
        StartCoroutine(LoadVideoData());
    }

    /// <summary>
    /// Tries to load new video URLS from the video API. If that fails, the buttons are left unchanged.
    /// </summary>
    private IEnumerator LoadVideoData()
    {
        // The list is replaced before each request, so entries from a previous Show never linger,
        // and entry i always belongs to button i.
        m_VideoTestData = new List<VideoTestData>();

        // Get a new set of URLS.
        WWW www = new WWW(ENDPOINT_URL);
        // Yielding the WWW object suspends the coroutine until the download finishes.
        yield return www;

        // Only parse the result if there was no error.
        if (string.IsNullOrEmpty(www.error) && www.isDone)
        {
            JSONNode rootNode = JSON.Parse(www.text);
            // Example: three entries under "VideoFormats" with five buttons activates and labels
            // buttons 0 to 2 and hides buttons 3 and 4.
            JSONNode ListOfVideos = rootNode["VideoFormats"];

            for (int i = 0; i < m_Buttons.Count; i++)
            {
                if (i < ListOfVideos.Count)
                {
                    m_Buttons[i].SetActive(true);

                    var VideoInfo = ListOfVideos[i];
                    var NewVideoTestData = new VideoTestData();

                    NewVideoTestData.m_URL = VideoInfo["Url"];
                    NewVideoTestData.m_Quality = VideoInfo["Quality"];
                    NewVideoTestData.m_Format = VideoInfo["Format"];

                    m_VideoTestData.Add(NewVideoTestData);

                    // The labels depend on child order: child 0 shows quality and child 1 shows
                    // format.
                    m_Buttons[i].transform.GetChild(0).GetComponent<Text>().text = NewVideoTestData.m_Quality;
                    m_Buttons[i].transform.GetChild(1).GetComponent<Text>().text = NewVideoTestData.m_Format;
                }
                else
                {
                    m_Buttons[i].SetActive(false);
                }

            }
        }

    }

    public void OnVideoLauncherBtnClick(int aID)
    {
        // The same button acts as a toggle: a click while anything is playing stops playback and
        // ignores aID.
        if (VideoPlaybackManager.Instance.IsPlaying)
        {
            OnVideoStopBtnClick();
        }
        else
        {
            PlayVideo(m_VideoTestData[aID].m_URL);
        }
    }

    private void PlayVideo(string aURL)
    {
        VideoPlaybackManager.Instance.PlayVideo(aURL, true, 0, false, string.Empty, null);
    }

    public void OnVideoStopBtnClick()
    {
        if (VideoPlaybackManager.Instance.IsPlaying)
        {
            VideoPlaybackManager.Instance.StopVideo();
        }

    }
}
