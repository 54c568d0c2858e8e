/*
 * Visual reference type for the fog clone, adding nothing new.
 */
using UnityEngine;

public class Monstrox_FogCloneVisualReference : EnemyVisualReference
{
}
