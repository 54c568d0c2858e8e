/*
 * Contract for the asset bundle system. It is set up with an IAssetBundleConfig, downloads bundles
 * and removes them from disk by name, and reports required space. It also hands out internal asset
 * and scene handles looked up by name or GUID, each kind with a matching release call, and can
 * surface errors through the Exception event.
 */
using System;
using System.Collections.Generic;

namespace BelmeZa.CommonInterface.AssetBundleService
{

    public interface IAssetBundleService
    {
        bool IsReady { get; }
        IAssetBundleMetrics Metrics { get; }

        event Action<Exception> Exception;

        /// <summary>
        /// Both overloads return an IAssetBundleSystemInit, which can be yielded as an IEnumerator
        /// and reports progress through OnProgress.
        /// </summary>
        IAssetBundleSystemInit AsyncLoad(IAssetBundleConfig aConfig);

        IAssetBundleSystemInit AsyncLoad();

        void Destroy();

        IAsyncOperation DownloadBundles(IList<string> aBundlesName);

        IList<string> GetAllBundlesName();

        IList<string> GetAllDownloadedBundleNames();

        /// <summary>
        /// Asset handles obtained here, singly or as lists, are given back with ReleaseAssetHandle
        /// or ReleaseAssetHandleList.
        /// </summary>
        GameAsset.IInternalAssetHandle GetAssetHandle(string aAssetName);

        GameAsset.IInternalAssetHandle GetAssetHandleFromGuid(string aAssetGuid);

        IList<GameAsset.IInternalAssetHandle> GetAssetHandleList(IList<string> aAssetNames);

        IList<GameAsset.IInternalAssetHandle> GetAssetHandleListFromGuid(IList<string> aAssetGuids);

        /// <summary>
        /// Scene handles from either lookup are given back with ReleaseSceneHandle.
        /// </summary>
        GameAsset.IInternalSceneHandle GetSceneHandle(string aSceneName);

        GameAsset.IInternalSceneHandle GetSceneHandleFromGuid(string aSceneGuid);

        void Init(IAssetBundleConfig aConfig);

        bool IsAssetInBundle(string aAssetName);

        bool IsAssetInBundleFromGuid(string aGuid);

        bool LocalManifestsExists();

        void ReleaseAssetHandle(GameAsset.IInternalAssetHandle aHandle);

        void ReleaseAssetHandleList(IEnumerable<GameAsset.IInternalAssetHandle> aHandles);

        void ReleaseSceneHandle(GameAsset.IInternalSceneHandle aHandle);

        void UnloadBundlesFromDisk(IEnumerable<string> aBundleNames);

        long GetRequiredSpace(IEnumerable<string> aBundleNames);

        long GetRequiredSpaceForUpdate();
    }
}
