/*
 * Places a cauldron at this object's position that explodes after a set delay. InitialisePhase
 * builds a hit marked as critical, plays the cauldron effect and its appear sound, and starts
 * MakeExplosion. When the delay ends, MakeExplosion plays the burst effects and sound, hits every
 * enemy within range of the cauldron, and knocks each one away from it. ActivateEffects does
 * nothing. ManagePhaseDone cancels the explosion if it is still pending.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class FoodBehavior : ComboPowerBehavior
{
	private FoodBehaviorData mData;
	private PlayingFX mCauldronFX;
	private Vector3 mCauldronPosition;
	private HitData mHitData;

	public FoodBehavior()
	{
	}

	public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);

		mData = aPhaseData as FoodBehaviorData;

		// IsCrit is always set, so every explosion hit counts as critical.
		mHitData = new HitData(mData.m_FlatDamage, m_Caster, aPowerData.m_PowerElement)
		{
			AttackPowerPercent = mData.m_AttackPowerPercent,
			PowerColor = aPowerData.PowerColor,
			IsCrit = true
		};

		// The cauldron fx lives exactly until the explosion delay ends, so its position is stored
		// for use after that point.
		mCauldronPosition = transform.position;
		mCauldronFX = BelmeZa.MonoSingleton<FXManager>.Instance.PlayFX(mData.m_CauldronFX, transform.position, Vector3.zero, mData.m_CauldronExplosionDelay, "Power", -1f, true, false);

		BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play2DSound(mData.m_AppearSFX);

		StartCoroutine("MakeExplosion");
	}

	private IEnumerator MakeExplosion()
	{
		yield return new WaitForSeconds(mData.m_CauldronExplosionDelay);

		BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play2DSound(mData.m_CauldronBurstSFX);

		// The first burst is rotated 90 degrees about Y. The second is spawned unrotated at the
		// same spot, which gives a crossed pair.
		PlayingFX effect = PlayComboFX(mData.m_BurstFX, mCauldronPosition, Vector3.zero, m_Duration, m_Duration - 1f );
		effect.transform.Rotate( 0, 90, 0 );
		PlayComboFX(mData.m_BurstFX, effect.transform.position, Vector3.zero, m_Duration, m_Duration - 1f);

		PlayComboFX(mData.m_GreenGenBurstFX, mCauldronPosition, Vector3.zero, m_Duration, m_Duration - 1f);

		// Only objects on the enemy layer within m_ExplosionRange of the stored cauldron position
		// are hit.
		List<CharacterController> enemies = CombatEnemyUtil.GetEnemiesInRange(mCauldronPosition, mData.m_ExplosionRange, null, (int)LayerMaskConstants.ENEMY);

		for (int i = 0; i < enemies.Count; i++)
		{
			enemies[i].ReceiveHit(mHitData);
			// The push points away from the cauldron. An enemy exactly at the centre gets a zero
			// direction, so it is not pushed.
			Vector3 knockbackDir = enemies[i].Position - mCauldronPosition;
			enemies[i].KnockBack(knockbackDir.normalized, mData.m_KnockbackStrength);
		}
	}

	public override void ActivateEffects()
	{
	}

	public override void ManagePhaseDone(bool aIsPhaseCanceled)
	{
		// Has an effect only if the phase ends before the explosion delay has elapsed.
		StopCoroutine("MakeExplosion");
	}
}
