/*
 * Concrete smart terrain tracker behaviour that inherits everything from its abstract base.
 */
using UnityEngine;


namespace Vuforia
{
    public class SmartTerrainTrackerBehaviour : SmartTerrainTrackerAbstractBehaviour
    {
    }
}
