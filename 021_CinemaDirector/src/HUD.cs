/*
 * Quit button handler that asks the game screen manager to go back.
 */
using UnityEngine;
using BelmeZa;
public class HUD : UIScreen
{
	#region user-interface
    public void QuitButton_OnClick()
    {
        MonoSingleton<UnityScreenManagerGame>.Instance.GoBack(true);
    }
    #endregion
}
