/*
 * Scene counterpart of IGameAsset: a yieldable load with state, exception and Release, but no
 * asset Object.
 */
using System;
using System.Collections;

namespace BelmeZa.CommonInterface.GameAsset
{
    public interface IGameScene : IEnumerator
    {
        bool IsLoaded { get; }
        bool IsLoading { get; }
        void Release();
        bool HasException { get; }
        Exception Exception { get; }
    }
}
