/*
 * Named handle with sync or async load and Destroy.
 */
namespace BelmeZa.CommonInterface.GameAsset
{
    public interface IInternalHandle
    {
        string AssetName { get; }

        void Destroy();
        void LoadSync();
        void LoadAsync();
    }
}
