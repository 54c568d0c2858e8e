/*
 * Marks the visual component that Roog fetches and uses as the parent of its swim wake.
 */
using UnityEngine;

public class RoogVisualReference : ForbiddenEnemyVisualReference
{
}
