/*
 * Replaces the inherited explosion. One strong hit goes to each character within m_ExplosionRadius
 * on the layer opposing this enemy's side. A colored explosion effect then plays, the blink color
 * on the self-destruct material is made transparent, and the object returns to its pool.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

public class HomingGraveller : KamikazeGoblin
{
    protected override void Explode()
    {
        MonoSingleton<AudioManager>.Instance.StopSound("FieryGloblin_Fuse_SFX");
        MonoSingleton<AudioManager>.Instance.PlaySound("FieryGloblin_Explode_SFX");

        HitData explosionHit = new HitData(m_ExplosionDamage, this);
        explosionHit.HitStrength = EHitStrength.STRONG;
        // Allied gravellers hit enemies, and all others hit knights.
        int boxCastLayer = (int)(IsAlly() ? LayerMaskConstants.ENEMY : LayerMaskConstants.KNIGHT);
        List<CharacterController> hitArea = CombatEnemyUtil.GetCharactersInRange(transform.position, m_ExplosionRadius, boxCastLayer);
        for (int i = 0; i < hitArea.Count; i++)
        {
            if (hitArea[i] != null)
            {
                hitArea[i].ReceiveHit(explosionHit);
            }
        }

        HomingGravellerData data = GetEnemyData() as HomingGravellerData;
        PlayingFX boomFX = PlayEnemyFX(data.m_ExplodingFX, transform.position, Vector3.zero, 2f);
        boomFX.SetFxColor(data.m_HitFXColors);

        if (m_InstancedSelfDestructMat != null)
        {
            Color blinkColor = m_InstancedSelfDestructMat.GetColor("_BlinkColor");
            // Only the alpha is cleared, which hides the blink while keeping its color.
            blinkColor.a = 0.0f;
            m_InstancedSelfDestructMat.SetColor("_BlinkColor", blinkColor);
        }

        ReturnToPool(true);
    }
}
