namespace BelmeZa.CommonInterface.GameAsset
{
    /// <summary>
    /// Handle to one scene taken from the bundle service; released through ReleaseSceneHandle.
    /// </summary>
    public interface IInternalSceneHandle : IInternalHandle
    {
    }
}
