/*
 * Screen contract built on a Unity behaviour: coroutine Show and Hide, instant hide, parameter
 * setup via InitInfos, an int-returning depth update from a base depth, and its default layer and
 * input state.
 */
using System.Collections;
using BelmeZa.CommonInterface.Unity;

namespace BelmeZa.CommonInterface.ScreenService
{
    public interface IScreen : IBaseUnityBehaviour, IInputEnabledNotifier
    {
        IEnumerator Show();

        IEnumerator Hide();

        void HideInstant();

        void InitInfos(object aScreenParameters);

        int UpdateDepth(int aBaseDepth);

        void OnDestroy();

        ILayerInfos DefaultLayer { get; }
        bool IsInputEnabled { get; }
    }
}
