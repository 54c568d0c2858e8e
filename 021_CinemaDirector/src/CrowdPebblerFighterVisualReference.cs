/*
 * Visual reference type for crowd pebbler fighters; adds nothing to its base.
 */
using UnityEngine;

public class CrowdPebblerFighterVisualReference : PebblerFighterVisualReference
{
    public CrowdPebblerFighterVisualReference()
    {
    }
}
