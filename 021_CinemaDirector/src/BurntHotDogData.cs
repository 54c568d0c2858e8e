/*
 * Holds the tuning values for the burnt hot dog power and defines the pickup that power drops.
 * BurntHotDogLootable is placed with SpawnAt in Init, remembers a heal amount, and heals whoever
 * loots it before the base looting runs.
 */
using UnityEngine;
using BelmeZa;


public class BurntHotDogData : PowerData
{
    public RData m_BBQFX                     = null;
    public RData m_FireFX                    = null;
    public RData m_HotDogFX                  = null;
    public RData m_BurnFX                    = null;
    public int m_FlatDamage                  = 50;
    public float m_AttackPower               = 1.5f;
    public float m_TickFrequency             = 1f;
    public float m_HotDogExplodeForce        = 10f;
    /// <summary>
    /// BurntHotDogPower passes this value unchanged as the lootable's heal amount.
    /// </summary>
    public float m_HealPercent               = 0.08f;
    public float m_HotDogDuration            = 5f;
}


public class BurntHotDogLootable : LootableObject
{
    private float m_HealAmout                = 0f;

    public void Init(Vector3 aSpawnPos, bool aExplode, float aExplosionForce, float aHealAmount)
    {
        SpawnAt(aSpawnPos, aExplode, aExplosionForce);
        // Stored after SpawnAt and later handed to DirectHeal as it is.
        m_HealAmout = aHealAmount;
    }

    protected override void OnLooted(CharacterController aLootedBy, ESFX aLootSound)
    {
        // The heal is applied before the base OnLooted handling.
        aLootedBy.DirectHeal(m_HealAmout);
        base.OnLooted(aLootedBy, aLootSound);
    }
}
