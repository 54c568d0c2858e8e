/*
 * Summons a hammer weapon that attacks random enemies in range and damages every enemy around each
 * impact point. UnleashPower builds the hit data once from the weapon damage and ratio, then shows
 * the activation effect parented beside the caster. GetNewTarget and OnWeaponHit are overrides the
 * base weapon class calls to choose targets and resolve impacts.
 */
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class HammerTimePower : AbstractWeaponPower
{
    private HammerTimeData mTypedPowerData;

    private HitData m_HitData;

    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as HammerTimeData;
        base.Cast();
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

		MonoSingleton<AudioManager>.Instance.PlaySound("Power_HammerTime");

        m_HitData = new HitData(mTypedPowerData.m_WeaponBaseDamage, mCaster, mPowerData.m_PowerElement);
        m_HitData.PowerColor = mPowerData.PowerColor;
        m_HitData.AttackPowerPercent = mTypedPowerData.m_WeaponDamageRatio;

        PlayingFX effect = PlayPowerFX(mTypedPowerData.m_HammerActivateFX, mCaster.transform.position, Vector3.forward, 2.0f, -1, false);
        effect.SetParent(mCaster.transform.parent);
    }

    protected override void OnWeaponHit(CharacterController aHitTarget)
    {
        // The impact point is two units ahead of the weapon, matching the hammer's attack position
        // two units short of its target, so the area lands around the target.
        Vector3 posWeapon = m_Weapon.transform.position + m_Weapon.transform.forward * 2.0f;
        bool hasHit = false;

        List<CharacterController> characterControllers =  CombatEnemyUtil.GetEnemiesInRange(posWeapon, mTypedPowerData.m_AoeOnHit);
        // Every enemy in range takes the hit. hasHit then decides between the miss sound and the
        // impact effect plus hit sound.
        for (int i = characterControllers.Count - 1; i >= 0; --i)
        {
            CharacterController aCharacter = characterControllers[i];
            if (aCharacter != null)
            {
                hasHit = true;
                aCharacter.ReceiveHit(m_HitData);
            }
        }

        if( !hasHit )
            MonoSingleton<AudioManager>.Instance.PlaySound("HammerTime_AttackMiss_SFX", m_Weapon.transform);
        else
        {
            PlayPowerFX(mTypedPowerData.m_HammerImpactFX, posWeapon, Vector3.forward, 1.0f, -1, false);
		    MonoSingleton<AudioManager>.Instance.PlaySound("HammerTime_AttackHit_SFX", m_Weapon.transform);
        }
    }

    protected override CharacterController GetNewTarget()
    {
        return CombatEnemyUtil.GetRandomEnemyInRange(mCaster.transform.position, m_WeaponData.m_AttackRange);
    }
}
