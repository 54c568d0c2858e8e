/*
 * Popup whose OK button runs the callback given in InitInfos, then passes itself to mOnOkClicked
 * and hides. Its help button plays a fixed video.
 */
using UnityEngine;
using System;
using BelmeZa;

public class PlainShieldScanPopup : UIScreen
{
    private const string VIDEO_NAME = "Touchpoint_6"; 
    public Action<PlainShieldScanPopup> mOnOkClicked;
    private Action mCallback;

    public override void InitInfos(object a_Infos)
    {
        object[] infos = (object[])a_Infos;

        // Only the first element of the array is read.
        mCallback = (System.Action)infos[0];
    }

    public void OKButtonClick()
    {
        if(mCallback != null)
            mCallback();

        if(mOnOkClicked != null)
            mOnOkClicked( this );

        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
    }

    public void HelpButtonClick()
    {
        MonoSingleton<VideoPlaybackManager>.Instance.PlayVideo(VIDEO_NAME, false);
    }
}
