/*
 * Layer description: name, id, and whether the layer blocks inputs or accepts them only on top.
 */
namespace BelmeZa.CommonInterface.ScreenService
{
    public interface ILayerInfos
    {
        string Name { get; set; }
        int LayerId { get; }
        bool BlocksInputs { set; get; }
        bool InputOnTopOnly { set; get; }
    }
}
