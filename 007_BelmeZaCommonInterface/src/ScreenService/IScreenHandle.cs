/*
 * Handle for one screen: show it with optional parameters, optionally inactive, wait for load, and
 * hide it by coroutine or instantly, with or without destroying it. It exposes the asset, the
 * IScreen, the EScreenState flags and an Exception event.
 */
using System;
using System.Collections;
using BelmeZa.CommonInterface.GameAsset;

namespace BelmeZa.CommonInterface.ScreenService
{
    public interface IScreenHandle
    {
        event Action<Exception> Exception;


        IEnumerator Show();
        IEnumerator Show(object aScreenParameters);
        IEnumerator ShowInactive();
        IEnumerator ShowInactive(object aScreenParameters);
        IEnumerator WaitForLoad();
        IEnumerator Hide();

        IEnumerator HideAndDestroy();


        void HideInstant();


        void HideInstantAndDestroy();
        
        void Destroy();

        IGameAsset ScreenAsset { get; }
        IScreen Screen { get; }

        EScreenState State { get; }
    }
}
