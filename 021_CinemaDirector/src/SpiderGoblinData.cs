/*
 * Spider goblin tuning that adds min and max attack cooldown bounds.
 */
using UnityEngine;

public class SpiderGoblinData : AcidSpiderGoblinData
{
    public float MinAttackCooldown;
    public float MaxAttackCooldown;
}
