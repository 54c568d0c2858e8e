/*
 * Loads one Unity Object from a bundle, sync or async, with Complete and UpdateAsync for tracking
 * the async path.
 */
using UnityEngine;

namespace BelmeZa.CommonInterface.AssetBundleService
{
    public interface IUnityAssetBundleAsset
    {
        bool Complete { get; }
        Object Asset { get; }

        bool UpdateAsync();

        void Destroy();

        void LoadSync();

        void LoadAsync();
    }
}
