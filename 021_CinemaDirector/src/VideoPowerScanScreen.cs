/*
 * Relays the scan button's click through the OnButtonClick event. At Start, it puts the screen's
 * first camera one depth above the video camera so it draws over the video.
 */
using UnityEngine;
using BelmeZa;
using UnityEngine.Events;

public class VideoPowerScanScreen : UIScreen
{
    public ButtonIgloo ScanButton;
    public event System.Action OnButtonClick;


    private void Start()
    {
        m_ScreenCameras[0].depth = MonoSingleton<VideoPlaybackManager>.Instance.VideoCameraDepth + 1;
    }

    public void ButtonClick()
    {
        if (OnButtonClick != null)
            OnButtonClick();
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

}
