/*
 * Melee hit that turns off the attack glow, plays a tinted impact effect when the sampler touches
 * the target, and then applies MeleeHit.
 */
using UnityEngine;

public class PebblerFighter : ScurrierWarrior
{
	protected override void DealDamage()
	{
		mVisualReference.m_AttackGlow.SetActive(false);
		
		if(mVisualReference.mMeleeAttackCollisionSampler.IsCollidingWith(m_Target.gameObject))
		{
			PlayingFX meleeImpactFX = PlayEnemyFX(mData.mMeleeAttackImpact, m_Target.transform.position, Vector3.zero, 1, -1, GameConstants.COMBAT_SFX_POOL, false);
			
			if(meleeImpactFX)
			{
				meleeImpactFX.SetFxColor((mData as PebblerFighterData).m_HitFXColors);
			}
		}
		
		// Runs whether or not the target was touched, so damage is decided by MeleeHit and not by
		// the check above.
		MeleeHit(mVisualReference.mMeleeAttackCollisionSampler, Damage);
	}
}
