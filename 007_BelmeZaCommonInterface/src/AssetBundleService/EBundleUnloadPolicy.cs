/*
 * The two unload choices, used as the type of IAssetBundleConfig.UnloadPolicy.
 */
namespace BelmeZa.CommonInterface.AssetBundleService
{
    public enum EBundleUnloadPolicy
    {
        KeepReferences,
        DestroyReferences
    }
}
