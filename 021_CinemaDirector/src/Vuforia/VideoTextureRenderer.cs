/*
 * Concrete video texture renderer that inherits everything from its abstract base.
 */
using UnityEngine;


namespace Vuforia
{
    public class VideoTextureRenderer : VideoTextureRendererAbstractBehaviour
    {
    }
}
