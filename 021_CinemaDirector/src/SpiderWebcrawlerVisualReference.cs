/*
 * Exposes the mouth transform where acid and web projectiles spawn.
 */
using UnityEngine;

public class SpiderWebcrawlerVisualReference : EnemyVisualReference
{
    public Transform Mouth;
}
