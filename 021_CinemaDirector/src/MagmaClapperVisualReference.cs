/*
 * Spawn points: Mouth for spitting, and Chimney and ChimneyLanding paired by index for eruption
 * balls.
 */
using UnityEngine;

public class MagmaClapperVisualReference : EnemyVisualReference
{
    public Transform Mouth;
    public Transform[] Chimney;
    public Transform[] ChimneyLanding;
}
