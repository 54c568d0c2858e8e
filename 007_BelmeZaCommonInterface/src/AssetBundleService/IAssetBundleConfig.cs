/*
 * Read-only settings passed to IAssetBundleService.Init or AsyncLoad: storage path, download URL,
 * manifest name, unload policy and cleanup or update switches.
 */
namespace BelmeZa.CommonInterface.AssetBundleService
{
    public interface IAssetBundleConfig
    {
        string StoragePath { get; }
        string DownloadUrl { get; }
        string ManifestName { get; }
        EBundleUnloadPolicy UnloadPolicy { get; }
        bool DeleteUnusedBundles { get; }
        bool DeleteOldManifests { get; }
        bool UpdateManifests { get; }

        void Destroy();
    }
}
