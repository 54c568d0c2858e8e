/*
 * Target platforms for asset bundles, the values that AssetBundlePlatformConverter maps Unity
 * runtime platforms to.
 */
namespace BelmeZa.CommonInterface.AssetBundleService
{
    public enum AssetBundlePlatform
    {
        iOS,
        Android,
        StandaloneWindows,
        WebPlayer,
        PS4,
        XboxOne,
        WebGL,
        StandaloneOSXUniversal
    }
}
