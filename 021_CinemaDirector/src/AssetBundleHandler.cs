/// <summary>
/// Asset bundle files as ResourcesLoader keeps them on disk (under SavedAssets).
/// </summary>
public static class AssetBundleHandler
{
	public const string ASSET_BUNDLE_EXTENSION = ".unity3d";
}
