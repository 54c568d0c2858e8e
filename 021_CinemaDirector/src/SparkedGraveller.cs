using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class SparkedGraveller : FieryGoblin
{
    protected override void Explode()
    {
        MonoSingleton<AudioManager>.Instance.StopSound("FieryGloblin_Fuse_SFX");
        MonoSingleton<AudioManager>.Instance.PlaySound("FieryGloblin_Explode_SFX");

        HitData deathHitData = new HitData(m_ExplosionDamage, this);
        deathHitData.HitStrength = EHitStrength.STRONG;

        // Find all characters in range...
        LayerMaskConstants enemyMask;
        {
            // Allies damage the layer of their side's opponents instead of players.
            enemyMask = (IsAlly()) ? LayerMaskConstants.ENEMY : LayerMaskConstants.KNIGHT;
        }

        List<CharacterController> targets = CombatEnemyUtil.GetCharactersInRange(transform.position, m_ExplosionRadius, (int)enemyMask);

        // Fire HitData for all entities in range of the explosion...
        foreach (CharacterController thisTarget in targets)
        {
            if (thisTarget != null)
            {
                // Every character in the radius takes the same strong hit.
                thisTarget.ReceiveHit(deathHitData);
            }
        }

        // Play the explode animation...
        SparkedGravellerData thisData = GetEnemyData() as SparkedGravellerData;
        // Assumes the data is SparkedGravellerData; otherwise the cast gives null and this line
        // throws.
        PlayingFX thisNex17HitFX = PlayEnemyFX(thisData.m_ExplodingFX, transform.position, Vector3.zero, 2, -1, "CombatSpecific", false);
        thisNex17HitFX.SetFxColor(thisData.m_HitFXColors);

        // prevent the fence from blinking once we explode, because blink color is set to white if we are being crowd controlled...
        if (m_InstancedSelfDestructMat != null)
        {
            Color thisBlinkColor = m_InstancedSelfDestructMat.GetColor("_BlinkColor");
            thisBlinkColor.a = 0.0f;
            m_InstancedSelfDestructMat.SetColor("_BlinkColor", thisBlinkColor);
        }

        // The graveller goes back to the pool right after exploding.
        ReturnToPool( true );
    }
}
