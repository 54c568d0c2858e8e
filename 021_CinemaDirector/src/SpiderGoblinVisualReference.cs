/*
 * Exposes the mouth transform the spider goblin reads during setup.
 */
using UnityEngine;

public class SpiderGoblinVisualReference : EnemyVisualReference
{
    public Transform Mouth;
}
