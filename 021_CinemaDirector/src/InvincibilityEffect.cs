/*
 * Makes the controller invincible and immune to status effects and crowd control for the effect's
 * duration, then sets all three flags back to false in EffectDone before the base cleanup.
 */
using UnityEngine;

//---------------------------------------------------------------------------------------------
// InvincibilityEffect
//---------------------------------------------------------------------------------------------
public class InvincibilityEffect : StatusEffect 
{
	//------------------------------------------------------
	public override void Init(StatusEffectData aData)
    {
        base.Init(aData);	
		
		// we set immunity flags to prevent any kind of afflictions, while invincible.
		m_Controller.IsInvincible = true;
		m_Controller.IsImmuneToStatusEffect = true;
        m_Controller.IsImmuneToCrowdControl = true;
    }

	//------------------------------------------------------
	protected override void EffectDone()
	{
		// reset immunity flags
		m_Controller.IsInvincible = false;
		// The flags are set to false outright rather than restored to their earlier values.
		m_Controller.IsImmuneToStatusEffect = false;
        m_Controller.IsImmuneToCrowdControl = false;

		base.EffectDone();
	}
}
