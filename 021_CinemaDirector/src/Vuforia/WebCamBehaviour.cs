/*
 * Concrete webcam behaviour that inherits everything from WebCamAbstractBehaviour and adds
 * nothing.
 */
using UnityEngine;


namespace Vuforia
{
    public class WebCamBehaviour : WebCamAbstractBehaviour
    {

    }
}
