/*
 * Popup that loads the world map scene and starts its music when the back button or ClosePopup is
 * used. The back handler is removed on close and again in OnDestroy, so it is dropped however the
 * popup ends.
 */
using UnityEngine;
using BelmeZa;

public class Popup2016Transition : UIScreen
{
    void Start()
    {
        MonoSingleton<InputManager>.Instance.RegisterBackButton(ClosePopup);
    }

    public void ClosePopup()
    {
        MonoSingleton<InputManager>.Instance.UnregisterBackButton(ClosePopup);
        MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.WorldMap, true);
        MonoSingleton<GameAudioManager>.Instance.PlayMusic(EMusic.InWorldMap);
    }

    void OnDestroy()
    {
        MonoSingleton<InputManager>.Instance.UnregisterBackButton(ClosePopup);
        base.OnDestroy();
    }

}
