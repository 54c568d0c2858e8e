/*
 * Closes a popup by hiding it as a widget screen and then running, once, an optional callback
 * passed in as the screen's infos. Awake registers Hide on the back button and OnDestroy
 * unregisters it.
 */
using System;
using BelmeZa;
using UnityEngine;

public class SimpleArenaFtuePopup : UIScreen
{
    private System.Action m_Callback;

    public override void InitInfos(object aInfos)
    {
        if (aInfos != null && aInfos is System.Action)
        {
            m_Callback = aInfos as System.Action;
        }
        base.InitInfos(aInfos);
    }

	public void Awake () 
    {
        MonoSingleton<InputManager>.Instance.RegisterBackButton(Hide);
	}

    public void Hide()
    {
        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
        if (m_Callback != null)
        {
            m_Callback();
            // Cleared after running, so a second Hide does not call it again.
            m_Callback = null;
        }
    }

    private void OnDestroy()
    {
        MonoSingleton<InputManager>.Instance.UnregisterBackButton(Hide);
        base.OnDestroy();
    }
	
}
