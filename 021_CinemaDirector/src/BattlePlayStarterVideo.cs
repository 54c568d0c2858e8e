/*
 * Plays a cached tutorial video as one battle tutorial sub-step and completes the step when
 * playback ends or fails. When PercentVideoStop is positive, it also listens for that playback
 * position and loads the power-scan screen at the same time. When the position is reached, the
 * video pauses and the screen is shown once it has loaded. A button click then hides the screen
 * and resumes the video.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class BattlePlayStarterVideo : BattleTutorialSubStep
{
    public string m_VideoPath;

    private VideoPowerScanScreen mPowerScaneButtonScreen;

    /// <summary>
    /// Only values above zero turn on the pause; both zero and the default -1 skip it.
    /// </summary>
    public int PercentVideoStop = -1; //If the value is initialized, then show scanner screen

    protected override void DoBegin()
    {
        base.DoBegin();

        MonoSingleton<CoroutineManager>.Instance.StartCoroutine(StartVideo());
    }

    private IEnumerator GetScanButtonScreen()
    {
        Coroutine<UIScreen> screenLoader = ScreenManager.Instance.ShowAndGetScreen(EScreenMap.Value[EScreen.VideoPowerScanScreen].m_Screen);
        yield return screenLoader.coroutine;

        mPowerScaneButtonScreen = screenLoader.Value as VideoPowerScanScreen;
    }

    private IEnumerator StartVideo()
    {
        //Wait until battle loading animation finish
        yield return new WaitForEndOfFrame();

        VideoPlaybackManager videoPlayer = MonoSingleton<VideoPlaybackManager>.Instance;
        videoPlayer.OnVideoPlaybackCompleted += OnVideoCompleted;
        // Both events go to OnVideoCompleted, so a playback error also ends the step instead of
        // leaving it waiting.
        videoPlayer.OnVideoPlaybackError += OnVideoCompleted;

        videoPlayer.PlayVideoFromDeviceCache(m_VideoPath, false, false);

        //If there is a time value, then subscribed to show the scanner screen
        if(PercentVideoStop > 0)//initialized to -1
        {
            // The screen load starts right after this and runs alongside playback, so the screen
            // may not be ready when the pause position is reached.
            videoPlayer.AddPlaybackSeekPositionListener(PercentVideoStop, OnVideoSeekPositionReached);

            //Here I get the scanner screen
            MonoSingleton<CoroutineManager>.Instance.StartCoroutine(GetScanButtonScreen());
        }
    }

    private void OnVideoCompleted(string aVideoPath)
    {
        VideoPlaybackManager videoPlayer = MonoSingleton<VideoPlaybackManager>.Instance;
        // Handlers come off before Complete so that a later event from the shared player cannot
        // complete this step again.
        videoPlayer.OnVideoPlaybackCompleted -= OnVideoCompleted;
        videoPlayer.OnVideoPlaybackError -= OnVideoCompleted;

        //Complete current video playback
        Complete();
    }

    private void OnVideoCompleted(string aVideoPath, int aStopPercent)
    {
        OnVideoCompleted(aVideoPath);
    }

    private void OnVideoSeekPositionReached(int aPercentValue)
    {
        //Pause and show button
        MonoSingleton<VideoPlaybackManager>.Instance.PauseVideo();

        MonoSingleton<CoroutineManager>.Instance.StartCoroutine(ShowPowerScanButtonUI());
    }

    private IEnumerator ShowPowerScanButtonUI()
    {
        // Polls every frame until the screen load from StartVideo has set the field.
        while (mPowerScaneButtonScreen == null)
        {
            yield return new WaitForEndOfFrame();
        }

        mPowerScaneButtonScreen.OnButtonClick += OnPowerScanButtonClick;
        mPowerScaneButtonScreen.Show();
    }

    private void OnPowerScanButtonClick()
    {
        mPowerScaneButtonScreen.OnButtonClick -= OnPowerScanButtonClick;

        ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.VideoPowerScanScreen].m_Screen);
        mPowerScaneButtonScreen = null;

        //Resume video playback
        MonoSingleton<VideoPlaybackManager>.Instance.ResumeVideo();
    }
}
