/*
 * Source kinds for IRData; the default value is Undefined, the first member.
 */
namespace BelmeZa.CommonInterface.RData
{
    public enum RDataValueType
    {
        Undefined,
        Resources,
        Scene,
        AssetBundle,
        AssetBundleScene,
    }
}
