/*
 * A melee spider that runs away after any attack that connects. MeleeHit records whether the swing
 * touched a collider on the opposing layer. The next entry into idle turns that flag into a flee,
 * using flee range and duration from its own data.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;
using static CharacterController;

public class SpiderFighter : SpiderFlamewalker
{
    private bool m_LastAttackHit;

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
        // Cleared on every setup so a pooled spider does not flee on its first idle.
        m_LastAttackHit = false;
        SpiderFighterData data = GetEnemyData() as SpiderFighterData;
        m_FleeRange = data.m_FleeRange;
        m_FleeMaxDuration = data.m_FleeMaxDuration;
    }

    protected override void OnEnterIdle()
    {
        if (m_LastAttackHit)
        {
            // Cleared before switching, so one connecting attack causes exactly one flee.
            m_LastAttackHit = false;
            mStateMachine.SetState(ENEMY_STATE.FLEE);
            return;
        }
        base.OnEnterIdle();
    }

    protected override void MeleeHit(CollisionSampler aCollisionSampler, int aDamage, bool aCreateByPower = false, 
        RData aFx = null, string aFxPoolName = "CombatSpecific", List<FXColor> aHitFXColors = null)
    {
        // Allies test the enemy layer and everyone else tests the knight layer; the result only
        // feeds m_LastAttackHit.
        int layer = IsAlly() ? (int)LayerMaskConstants.ENEMY : (int)LayerMaskConstants.KNIGHT;

        base.MeleeHit(aCollisionSampler, aDamage, aCreateByPower, FXToRDataMapper.GetValue(EFX.GENERIC_IMPACT), null, null);

        // Read from the same sampler after the base hit has run; any collision on that layer
        // counts as a connection.
        m_LastAttackHit = aCollisionSampler.GetCollisions(layer).Count > 0;
    }
}
