/*
 * Concrete marker behaviour that inherits everything from MarkerAbstractBehaviour and adds
 * nothing.
 */
using UnityEngine;


namespace Vuforia
{
    public class MarkerBehaviour : MarkerAbstractBehaviour
    {

    }
}
