/*
 * Knocks back and stuns each character found by an enemy-layer search around the caster. It keeps
 * that list so that, when the power ends, stuns still on targetable characters can be ended early.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class RoaringRighteousnessPower : Power {
	private RoaringRighteousnessData mTypedPowerData;
	private List<CharacterController> m_ToKnockBack;

    #region Mono
    #endregion

    #region Public
	public override void Cast() {
		mTypedPowerData = mPowerData.SpecificData as RoaringRighteousnessData;
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower() {
		base.UnleashPower();
		AudioManager.Instance.PlaySound("RoaringRighteousness_Roaring_SFX");
		PlayPowerFX(EFX.ROARING_RIGHTEOUSNESS, transform.position, Vector3.forward, 4f);

		m_ToKnockBack = CombatEnemyUtil.GetCharactersInRange(mCaster.transform.position, mTypedPowerData.m_KnockbackRadius, (int)LayerMaskConstants.ENEMY);

		for( int i = m_ToKnockBack.Count - 1; i >= 0; i-- ) {
			// The push runs from this power's transform toward the enemy, normalized so that only
			// m_KnockbackForce sets its strength.
			Vector3 dir = m_ToKnockBack[i].transform.position - this.transform.position;
			m_ToKnockBack[i].KnockBack(dir.normalized, mTypedPowerData.m_KnockbackForce);

			//Stun every enemy
			StunnedEffect effect = m_ToKnockBack[i].AddStatusEffect<StunnedEffect>(mPowerData.PowerColor);
			if( effect != null ) {
				StatusEffectData data = new StatusEffectData();
				data.m_Duration = GetEffect(mTypedPowerData.m_StunDuration);
				data.m_StatusClass = typeof(StunnedEffect);
				data.m_PowerColor = mPowerData.PowerColor;
				data.m_PowerElement = mPowerData.m_PowerElement;
				effect.Init(data);
			}
		}
	}
    #endregion

    #region Protected
    protected override void ManagePowerDone(bool a_IsPowerCanceled) {
		// The list is null before unleash and after a previous call, so in those cases this does
		// nothing.
		if(m_ToKnockBack != null) {
			for( int i = 0; i < m_ToKnockBack.Count; i++ ) {
				// Entries that are destroyed or no longer targetable are skipped; Unity's null
				// check also catches destroyed objects.
				if(m_ToKnockBack[i] != null && m_ToKnockBack[i].IsTargetable()) {
					StunnedEffect effect = m_ToKnockBack[i].GetComponent<StunnedEffect>();
					if(effect != null) {
						effect.EndEffect();
					}
				}
			}

			m_ToKnockBack.Clear();
			m_ToKnockBack = null;
		}
	}
    #endregion
}
