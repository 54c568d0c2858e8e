/*
 * On Awake, picks the player implementation for Android, iOS or editor play mode, falling back to
 * a null player. It registers that player, then adds a ComponentFactoryStarterBehaviour to the
 * same object.
 */
using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// Sets the unity player implementation that matches the current platform.
    /// </summary>
    public class QCARBehaviour : QCARAbstractBehaviour
    {
        protected void Awake()
        {
            // The null player stays when no branch matches. Device platforms are checked before
            // play mode, so an Android or iOS build never gets the play-mode player.
            IUnityPlayer player = new NullUnityPlayer();
            if (Application.platform == RuntimePlatform.Android)
            {
                player = new AndroidUnityPlayer();
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                player = new IOSUnityPlayer();
            }
            else if (QCARRuntimeUtilities.IsPlayMode())
            {
                player = new PlayModeUnityPlayer();
            }

            SetUnityPlayerImplementation(player);

            // Add an instance of ComponentFactoryStarterBehaviour.
            gameObject.AddComponent<ComponentFactoryStarterBehaviour>();
        }
    }
}
