/*
 * Visual reference for electric scorpions; adds nothing to its base.
 */
using UnityEngine;

public class ElectricScorpionVisualReference: FireScorpionVisualReference
{
    public ElectricScorpionVisualReference()
    {
    }
}
