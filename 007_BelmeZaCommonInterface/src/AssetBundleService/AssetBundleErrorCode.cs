/*
 * Numbered asset bundle error codes; zero matches no named member.
 */
namespace BelmeZa.CommonInterface.AssetBundleService
{
    public enum AssetBundleErrorCode
    {
        Unhandled = 1,
        Generic = 2,
        KeyNotFound = 3,
        /// <summary>
        /// Codes 4 through 9 are unused, so the file, manifest and bundle errors start at 10.
        /// </summary>
        DownloadFile = 10,
        ManifestDeserialization = 11,
        UnexpectedAssetStringFormating = 12,
        LoadBundleInfo = 13,
        LoadingBundleTwice = 14,
        DestroyingBundleInUse = 15,
        AssetGuidNotInBundle = 16,
        ConfigNotLoaded = 17,
        ArgumentError = 18
    }
}
