/*
 * Tuning for the kamikaze goblin's explosion delay, radius and trigger distance.
 */
using BelmeZa;
using UnityEngine;

public class KamikazeGoblinData : EnemyData
{
    public float ExplosionDelay = 1f;
    public float ExplosionRadius = 3.5f;
    public float ExplosionTriggerDist = 2.5f;
}
