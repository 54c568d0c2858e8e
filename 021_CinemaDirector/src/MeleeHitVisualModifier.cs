/*
 * Swaps the controller's weapon hit FX for the one in MeleeHitVisualModifierEffectData. Init saves
 * the previous FX and pool name, and EffectDone puts them back with a null color list.
 */
using UnityEngine;
using BelmeZa;

public class MeleeHitVisualModifier : StatusEffect {

    RData m_OldVisualFX;
    string m_OldPoolName;

	public override void Init(StatusEffectData aData)
	{
        base.Init( aData );

        MeleeHitVisualModifierEffectData lEffectData = aData as MeleeHitVisualModifierEffectData;

        m_OldVisualFX = m_Controller.WeaponHitPowerFX;
        m_OldPoolName = m_Controller.WeaponHitPowerFXPoolName;

        m_Controller.AddWeaponHitPowerFX( lEffectData.VisualFX, lEffectData.PoolName, lEffectData.m_FXColorList );
	}


    protected override void EffectDone()
    {
        m_Controller.AddWeaponHitPowerFX( m_OldVisualFX, m_OldPoolName, null );
        base.EffectDone();
    }
}
