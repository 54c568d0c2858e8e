namespace BelmeZa.CommonInterface.GameAsset
{
    /// <summary>
    /// Handle to one asset taken from the bundle service; released through ReleaseAssetHandle.
    /// </summary>
    public interface IInternalAssetHandle : IInternalHandle
    {
    }
}
