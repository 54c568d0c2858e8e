/*
 * Request whose result is identified by a scene name string.
 */
namespace BelmeZa.CommonInterface.GameAsset
{
    public interface IGetSceneRequest : IRequest
    {
        string SceneName { get; }
    }
}
