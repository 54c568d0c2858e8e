/*
 * After a short delay, puts a received-damage modifier on every targetable enemy. UnleashPower
 * fills one shared effect data from the typed data and the power's remaining time, then restarts
 * ActivatePower. That coroutine plays the FX and sound, waits m_ActivateWaitingTime, and adds and
 * initialises the effect on each enemy. ManagePowerDone only stops the coroutine; effects already
 * applied are not removed here.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class GauntletOfTruthPower : Power
{
	#region Attributes

	private GauntletOfTruthData						mTypedPowerData;
    private ReceivedDamageModifierEffectData        m_EffectData;

    #endregion

    public override void		Cast()
	{
		mTypedPowerData								= mPowerData.SpecificData as GauntletOfTruthData;

		mCaster.CastPower( mPowerData.PowerID,
						   UnleashPower );
	}

	public override void		UnleashPower()
	{
		base.UnleashPower			();

         m_EffectData               = new ReceivedDamageModifierEffectData();
        // The effect's duration is the power's remaining time when UnleashPower runs, not when the
        // effect is applied after the wait.
        m_EffectData.m_Duration     = MonoSingleton<PowerActivationManager>.Instance.RemainingTime;
        m_EffectData.mFlatDamage    = mTypedPowerData.m_BaseDamage;
        // The damage multiplier is passed through GetEffect before becoming the reduction value.
        m_EffectData.DamageReduction = GetEffect(mTypedPowerData.m_DamageMultiplier);
        m_EffectData.m_Color        = Color.yellow;

        m_EffectData.m_PowerColor       = mPowerData.PowerColor;
        m_EffectData.m_PowerElement     = mPowerData.m_PowerElement;


        StopCoroutine					( ActivatePower() );
		StartCoroutine					( ActivatePower() );

	}


	private IEnumerator		ActivatePower()
	{
		//Play power particule
        PlayPowerFX                     (	mTypedPowerData.m_ActivateFX,
                                            mCaster.transform.position,
                                            Vector3.up,
                                            2.0F,
                                            -1.0F,
                                            false);

		MonoSingleton<AudioManager>.Instance.PlaySound( "Power_GauntletOfTruth", 1.0F, 0.0F, 0.0F);
		yield return	                new WaitForSeconds( mTypedPowerData.m_ActivateWaitingTime );        

		// Add bonus on all enemies
		List<CharacterController>	tempEnemies		= CombatEnemyUtil.GetTargetableEnemyList();

		for( int i = 0; i < tempEnemies.Count; i++ )
        {
			CharacterController		tempCurrentEnemy			= tempEnemies[i];
            ReceivedDamageModifierEffect    tempEffect              = tempCurrentEnemy.AddStatusEffect<ReceivedDamageModifierEffect>(mPowerData.PowerColor, false);

            // AddStatusEffect can return null, in which case that enemy is skipped.
            if( tempEffect != null )
            {
                tempEffect.Init         ( m_EffectData );
            }
        }
    }

	protected override void ManagePowerDone( bool a_IsPowerCanceled )
	{
		StopAllCoroutines	();
	}
}
