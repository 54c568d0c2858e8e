/*
 * Loadable Unity asset that can be waited on as an IEnumerator, exposing load state, any
 * exception, the loaded Object and Release.
 */
using System.Collections;
using UnityEngine;

namespace BelmeZa.CommonInterface.GameAsset
{
    public interface IGameAsset : IEnumerator
    {
        bool IsLoaded { get; }
        bool IsLoading { get; }
        bool HasException { get; }
        System.Exception Exception { get; }
        Object Asset { get; }
        void Release();
    }
}
