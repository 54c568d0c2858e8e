/*
 * A popup that keeps the callback passed to InitInfos and runs it each time Hide is called,
 * whether Hide comes from a click or from the back button registered in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using BelmeZa;
using System;

public class BlueprintMissingPopup : UIScreen
{
    private Action m_Callback;

    #region UIScreen
    public override void InitInfos(object aInfos)
    {
        // A null argument leaves no callback, and any argument that is not an Action throws here.
        m_Callback = (Action)aInfos;
        base.InitInfos(aInfos);
    }
   
    public void Awake()
    {
        InputManager.Instance.RegisterBackButton(Hide);
    }

    public void Hide()
    {
        InputManager.Instance.UnregisterBackButton(Hide);
        UnityScreenManagerGame.Instance.HideWidgetScreen(this);

        if (m_Callback != null)
            m_Callback();
    }

    private void OnDestroy()
    {
        InputManager.Instance.UnregisterBackButton(Hide);

        base.OnDestroy();
    }
    #endregion
}
