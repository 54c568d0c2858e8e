/*
 * Shows the "what's new" popup. It disables dialog skipping while open and, on close, re-enables
 * it, clears the progression flag, hides itself, runs the caller's callback and saves the game.
 */
using UnityEngine;
using BelmeZa;
using System;

public class WhatsNewPopup : UIScreen
{
    #region private
    private Action<UIScreen> m_callback;
    #endregion

    private void Awake()
    {
        // Skipping stays off until CloseButtonClick turns it back on.
        DialogManager.Instance.CanSkipDialog(false, 0);
    }

    public override void InitInfos(object aInfos)
    {
        // The info passed in must be an Action<UIScreen> or null; any other type makes this cast
        // throw.
        m_callback = (Action<UIScreen>)aInfos;
        base.InitInfos(aInfos);
    }

    public void CloseButtonClick()
    {
        DialogManager.Instance.CanSkipDialog(true, 1);
        ProgressionManager.Instance.m_NeedsToSeeWhatsNewPopup = false;
        PopupManagerGame.Instance.HidePopup(EScreen.WhatsNew, this);

        if (m_callback != null)
        {
            m_callback(this);
        }

        // Saving comes last so that the cleared m_NeedsToSeeWhatsNewPopup flag is written with the
        // game data.
        SaveManager.Instance.SaveGameData();
    }
}
