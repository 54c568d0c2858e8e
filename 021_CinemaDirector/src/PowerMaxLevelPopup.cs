/*
 * Popup closed by the back button or BackButtonClick. Closing runs the callback given at init and
 * then hides the widget screen.
 */
using BelmeZa;
using System;
using UnityEngine;

public class PowerMaxLevelPopup : UIScreen 
{
    private Action m_Callback;

    public override void InitInfos(object a_Infos)
    {
        // Expects an object array whose first element is the Action to run on close; null is
        // allowed.
        object[] param = (object[])a_Infos;
        m_Callback = (Action)param[0];
    }

    void Start()
    {
        MonoSingleton<InputManager>.Instance.RegisterBackButton(BackButtonClick);
    }

    public void BackButtonClick()
    {
        MonoSingleton<InputManager>.Instance.UnregisterBackButton(BackButtonClick);
        if (m_Callback != null)
        {
            m_Callback();
        }
        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
    }

    void OnDestroy()
    {
        MonoSingleton<InputManager>.Instance.UnregisterBackButton(BackButtonClick);
        base.OnDestroy();
    }
}
