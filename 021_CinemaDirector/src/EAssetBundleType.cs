/// <summary>
/// Kind of an AssetBundleRegex entry: a plain pattern, one filled with the resolution, or one
/// filled with the language code.
/// </summary>
public enum EAssetBundleType
{
	NORMAL,
	RETINA,
	LANGUAGE
}
