/*
 * Shows a popup that keeps an optional Action from its init data and hides itself on a back press
 * or on confirm. Only the confirm path runs that Action. The back-button handler is registered in
 * Awake and removed after a back press or on destroy.
 */
using BelmeZa;
using System;
using UnityEngine;

public class TVPowerRewardPopup : UIScreen
{
    private Action m_Callback;
    
    public override void InitInfos(object aInfos)
    {
        // A null aInfos casts to null and leaves m_Callback unset; any value that is not an
        // object[] throws here.
        object[] infos = (object[])aInfos;
        
        if(infos != null && infos.Length > 0)
        {
            m_Callback = (Action)infos[0];
        }
        
        base.InitInfos(aInfos);
    }

    private void Awake()
    {
        MonoSingleton<InputManager>.Instance.RegisterBackButton(OnBackButtonPressed);
    }

    private void OnBackButtonPressed()
    {
        // Back only dismisses the popup and never runs m_Callback.
        Hide();
        MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnBackButtonPressed);
    }
    
    protected void OnDestroy()
    {
        MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnBackButtonPressed);
        base.OnDestroy();
    }

    public void OnConfirmButtonClicked()
    {
        // The popup is hidden before the callback runs; with no callback, confirm only closes it.
        Hide();
        
        if(m_Callback != null)
        {
            m_Callback();
        }
    }
    
    private void Hide()
    {
        ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.TVPowerRewardPopup].m_Screen);
    }
}
