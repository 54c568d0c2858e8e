/*
 * Runs a weapon power. Once the caster unleashes it, a weapon FX is spawned and its AbstractWeapon
 * is initialised on the caster. After the fade-in, a coroutine loop keeps finding the closest
 * enemy in range, handing it to the weapon and waiting out the cooldown. Hits reported by the
 * weapon become damage on the target, and ManagePowerDone stops the loop and tells the weapon how
 * to end.
 */
using System.Collections;
using UnityEngine;
using BelmeZa;
using System.Collections.Generic;


public abstract class AbstractWeaponPower : Power
{
	protected const float FADE_TIME = 1f;

	protected AbstractWeaponData m_WeaponData;
	protected PlayingFX m_WeaponFX;
	protected AbstractWeapon m_Weapon;

	public override void Cast()
	{
		m_WeaponData = mPowerData.SpecificData as AbstractWeaponData;
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower ();

		m_WeaponFX = MonoSingleton<FXManager>.Instance.PlayFX(m_WeaponData.m_WeaponFX,
		                                                      GetDuration() + FADE_TIME,
		                                                      "Power",
		                                                      -1f, false, false);
		m_Weapon = m_WeaponFX.GetComponent<AbstractWeapon>();
		m_Weapon.OnHit += OnWeaponHit;
		m_Weapon.Init(m_WeaponData, mCaster.gameObject);

		StartCoroutine(WaitForAppearFade());
	}

	protected virtual void OnWeaponHit(CharacterController aHitTarget)
	{
		HitData damageData = new HitData(m_WeaponData.m_WeaponBaseDamage, mCaster, mPowerData.m_PowerElement);
		damageData.PowerColor = mPowerData.PowerColor;
		damageData.AttackPowerPercent = m_WeaponData.m_WeaponDamageRatio;
		aHitTarget.ReceiveHit(damageData);
	}

	protected IEnumerator WaitForAppearFade()
	{
		yield return new WaitForSeconds(FADE_TIME);
		StartCoroutine(SeekAndAttack());
	}

	protected IEnumerator SeekAndAttack()
	{
		bool isAttacking = false;
		// The search polls once per frame until an enemy is found. The cooldown then starts at
		// once, so it runs alongside the lunge rather than after it.
		while (!isAttacking)
		{
			yield return null;

			CharacterController currentTarget = GetNewTarget();
			if (currentTarget != null)
			{
				isAttacking = true;
				m_Weapon.AttackTarget(currentTarget);
			}
		}

		StartCoroutine(AttackCooldown());
	}

	protected virtual CharacterController GetNewTarget()
	{
		return CombatEnemyUtil.GetClosestEnemyInRange(mCaster.transform.position, m_WeaponData.m_AttackRange, null);
	}

	protected IEnumerator AttackCooldown()
	{
		yield return new WaitForSeconds(m_WeaponData.m_AttackCooldown);
		StartCoroutine(SeekAndAttack());
	}

	protected override void ManagePowerDone(bool aIsPowerCanceled)
	{
		StopAllCoroutines();
		if (m_Weapon != null)
        {
        	m_Weapon.OnHit -= OnWeaponHit;
        	m_Weapon.ManagePowerDone(aIsPowerCanceled);
        }

        // Only a canceled power returns the FX to the pool here; after a normal finish the weapon
        // is left to play its DISAPPEAR fade.
        if (aIsPowerCanceled && m_WeaponFX != null)
        {
        	m_WeaponFX.AddToPool();
        }
		m_Weapon = null;
		m_WeaponFX = null;
		m_WeaponData = null;
	}
}
