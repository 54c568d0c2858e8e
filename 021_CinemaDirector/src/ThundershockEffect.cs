/*
 * Charges a KnightController's weapon for the effect's lifetime. Init attaches a weapon FX and,
 * unless the knight's power color is in the challenge immunity list, adds a damage multiplier,
 * flat damage, a power element and a hit FX. EffectDone removes both FX and subtracts only the
 * bonuses that mBonusesApplied records as added.
 */
using BelmeZa;
using UnityEngine;

public class ThundershockEffect : StatusEffect
	{
		private KnightController mKnight;

		private ThundershockEffectData mTypedData;

		private bool mBonusesApplied;

		public ThundershockEffect()
		{
		}

		public override void Init(StatusEffectData aData)
		{
			mTypedData = aData as ThundershockEffectData;
			mKnight = mTypedData.m_Target;

			// Uses the data's own FX when given, otherwise the generic thundershock trail, played
			// without a pool group name.
			if(mTypedData.m_StatusEffectFX != null)
			{
				PlayingFX weaponFx = MonoSingleton<FXManager>.Instance.PlayFX(mTypedData.m_StatusEffectFX, Vector3.zero, Vector3.up, 0.0f, "Power");
				mKnight.AddWeaponFX(weaponFx);
			}
			else
			{
				PlayingFX trailFX = MonoSingleton<FXManager>.Instance.PlayFX(EFX.THUNDERSHOCK_WEAPON_TRAIL, Vector3.zero, Vector3.up, 0.0f);
				mKnight.AddWeaponFX(trailFX);	
			}

			// With an immune power color the knight only gets the visuals, and EffectDone has no
			// bonuses to subtract.
			if (mKnight != null && !MonoSingleton<ChallengeManager>.Instance.IsColorInImmunityList(mKnight.CurrentPower.PowerColor))
			{
				mKnight.AddDealtDamageMultiplier(mTypedData.m_WeaponDamageModifier);
				mKnight.AddFlatDamage(mTypedData.m_BaseFlatDamage);
				mBonusesApplied = true;

				mKnight.m_PowerElement = mTypedData.m_PowerElement;

				mKnight.AddWeaponHitPowerFX(FXToRDataMapper.Value[EFX.THUNDERSHOCK_WEAPON_HIT], FXManager.COMBAT_GENERIC_POOL_GROUP_NAME);
			}
			
			// Base Init runs after the knight setup.
			base.Init(aData);
		}

		protected override void EffectDone()
		{
			mKnight.RemoveWeaponFX();
			mKnight.RemoveWeaponHitPowerFX();

			if (mBonusesApplied)
			{
				// The negated values undo the additions from Init, so these data fields must not
				// change between the two calls.
				mKnight.AddDealtDamageMultiplier(-mTypedData.m_WeaponDamageModifier);
				mKnight.AddFlatDamage(-mTypedData.m_BaseFlatDamage);
				mBonusesApplied = false;
				mKnight.m_PowerElement = null;
			}

			base.EffectDone();
		}
	}
