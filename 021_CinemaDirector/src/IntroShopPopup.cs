/*
 * A popup whose init argument is either a callback or a sprite name. A callback runs once when the
 * popup hides, and a sprite name is shown in m_Image. The back button hides it for as long as the
 * object exists.
 */
using UnityEngine;
using UnityEngine.UI;
using BelmeZa;
using System;

public class IntroShopPopup : UIScreen
{
    public ImageIgloo m_Image;

    private Action m_Callback;

    #region UIScreen

    public override void InitInfos(object aInfos)
    {
        if (aInfos != null && aInfos is Action)
        {
            m_Callback = aInfos as Action;
        }

        // A string argument is taken as a sprite name, and no callback is set.
        if (m_Image != null && aInfos is string)
            m_Image.ChangeSprite(aInfos.ToString());

        base.InitInfos(aInfos);
    }

    public void Awake()
    {
        InputManager.Instance.RegisterBackButton(Hide);
    }

    public void Hide()
    {
        UnityScreenManagerGame.Instance.HideWidgetScreen(this);

        if (m_Callback != null)
        {    
            m_Callback();
            // Clearing the callback means a second Hide, from the back button or a click, hides
            // the popup again without running the callback twice.
            m_Callback = null;
        }
    }

    private void OnDestroy()
    {
        InputManager.Instance.UnregisterBackButton(Hide);
        base.OnDestroy();
    }
    #endregion
}
