/*
 * Adds explicit sync and async load triggers to IGameAsset.
 */
namespace BelmeZa.CommonInterface.GameAsset
{
    public interface IInternalGameAsset : IGameAsset
    {
        void Load();
        void LoadAsync();
    }
}
