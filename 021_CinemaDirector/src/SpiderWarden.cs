/*
 * Spider guard whose melee hit also tints the impact effect with the warden data's colors.
 */
using UnityEngine;
using BelmeZa;

public class SpiderWarden : SpiderGuard
{
    protected override void DealDamage()
    {
        if (mVisualReference.mDamageCollisionSampler.IsCollidingWith(m_Target.gameObject))
        {
            PlayingFX m_MeleeAttackFX = FXManager.Instance.PlayFX(mData.mMeleeAttackImpact, m_Target.transform.position, Vector3.zero, 1.0f, "CombatSpecific");
            m_MeleeAttackFX.SetFxColor((mData as SpiderWardenData).m_HitFXColors);
            AudioManager.Instance.PlaySound("SpiderGuard_Hurt_SFX", transform);
        }
        else
        {
            AudioManager.Instance.PlaySound("SpiderGuard_Miss_SFX", transform);
        }
        
        // As in the guard, the hit goes through the damage sampler whether or not contact was
        // found above.
        MeleeHit(mVisualReference.mDamageCollisionSampler, Damage);
    }
}
