/*
 * Scene loading by IRData, single or additive and sync or async, plus preload, unload and release.
 * Only LoadSceneAsync and PreloadScene return IEnumerators that a coroutine can wait on.
 */
using System.Collections;
using BelmeZa.CommonInterface.RData;


namespace BelmeZa.CommonInterface.GameAsset
{
    public interface IGameSceneManager
    {
        void LoadScene(IRData aRData);
        void LoadSceneAdditive(IRData aRData);
        IEnumerator LoadSceneAsync(IRData aRData);
        void LoadSceneAsyncAdditive(IRData aRData);
        void Unload(IRData aRData);
        void Unload(IRData aRData, bool aReleaseResource);
        void Release(IRData aRData);
        IEnumerator PreloadScene(IRData aRData);
    }
}
