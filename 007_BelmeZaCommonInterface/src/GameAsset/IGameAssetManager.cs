/*
 * Fetches an IGameAsset for an IRData, in async and direct variants.
 */
using BelmeZa.CommonInterface.RData;

namespace BelmeZa.CommonInterface.GameAsset
{
    public interface IGameAssetManager
    {
        IGameAsset GetAssetAsync(IRData aAsset);

        IGameAsset GetAsset(IRData aAsset);
    }
}
