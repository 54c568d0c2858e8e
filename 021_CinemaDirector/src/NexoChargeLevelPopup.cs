/*
 * Popup that keeps a callback from its init data and, on the back button, runs that callback
 * before hiding itself.
 */
using System;
using BelmeZa;
using UnityEngine;

public class NexoChargeLevelPopup : UIScreen
{
    private Action                          m_Callback = null;

    #region Implementation of IMenu
    /// <summary>
    /// Initializes the infos.
    /// </summary>
    /// <param name="a_Infos">A_ infos.</param>
    public override void InitInfos(object a_Infos)
    {
        // The init data must be an object array whose first element is the Action to run on back.
        object[] lArray = (object[])a_Infos;
        m_Callback = (Action)lArray[0];
    }
    #endregion

    #region Implementation of IMenuBehaviour

    /// <summary>
    /// UI Callback - BackButton
    /// </summary>
    public void BackButtonClick()
    {
        if (m_Callback != null)
        {
            m_Callback();
        }
        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
    }
    #endregion
}
