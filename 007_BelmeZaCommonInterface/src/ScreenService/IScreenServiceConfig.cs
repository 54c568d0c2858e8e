/*
 * Screen service settings: the layer list and a base depth.
 */
using System.Collections.Generic;

namespace BelmeZa.CommonInterface.ScreenService
{
    public interface IScreenServiceConfig
    {
        List<ILayerInfos> Layers { set; get; }
        int BaseDepth { get; }
    }
}
