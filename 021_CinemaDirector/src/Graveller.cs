/*
 * Makes a Goblin variant whose melee hit plays the FX and colours from its GravellerData in the
 * combat-specific pool.
 */
using BelmeZa;
using System.Collections.Generic;

public class Graveller : Goblin
{
    protected override void OnMeleeHit()
    {
        MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_Attack_SFX", transform);

        CollisionSampler collision = (VisualReference as GoblinVisualReference).CollisionSampler;
        // Both casts assume the data object is GravellerData.
        MeleeHit(collision, Damage, m_isCreatedByPower, (m_HitableObjectData as GravellerData).m_MeleeAttackFX, FXManager.COMBAT_SPECIFIC_POOL_GROUP_NAME, (m_HitableObjectData as GravellerData).m_HitFXColors);
    }
}

public class GravellerData : EnemyData
{
    public RData m_MeleeAttackFX = null;
    public List<FXColor> m_HitFXColors = null;
}

public class GravellerVisualReference : GoblinVisualReference { }
