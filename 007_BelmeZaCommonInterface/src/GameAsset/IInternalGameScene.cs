/*
 * IGameScene with load triggers, async-load cancellation and a Name method.
 */
namespace BelmeZa.CommonInterface.GameAsset
{
    public interface IInternalGameScene : IGameScene
    {
        void LoadAsync();
        void Load();
        void CancelAsyncLoad();
        string Name();
    }
}
