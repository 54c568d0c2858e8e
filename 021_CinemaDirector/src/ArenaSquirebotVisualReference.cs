/*
 * An EnemyVisualReference subtype that adds no fields or behavior of its own.
 */
using UnityEngine;

public class ArenaSquirebotVisualReference : EnemyVisualReference
{
}
