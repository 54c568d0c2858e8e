/*
 * Builds internal asset and scene objects from an IRData, each given a release callback that takes
 * a string.
 */
using System;
using BelmeZa.CommonInterface.RData;


namespace BelmeZa.CommonInterface.GameAsset
{
    public interface IGameAssetFactory
    {
        IInternalGameAsset CreateGameAsset(IRData aAsset, Action<string> aReleaseCallback);
        IInternalGameScene CreateGameScene(IRData aAsset, Action<string> aReleaseCallback);
    }
}
