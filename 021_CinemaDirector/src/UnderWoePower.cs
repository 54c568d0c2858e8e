/*
 * Casts a power that drops underwear effects around the caster. UnleashPower resets both lists and
 * starts a loop that, while enough time remains, plays a fall sound, picks a random point within
 * m_RainRange, spawns the FX there and initializes its UnderWoeUnderwear with this power. Every
 * drop is kept, so ManagePowerDone can pass the done or canceled state on to each one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class UnderWoePower : Power
{
	private const float		FALL_DELAY = 3.6f;

    //----------------------------------------------------------------------------------
    // PRIVATE VARIABLES
    //----------------------------------------------------------------------------------
    private UnderWoeData					m_TypedPowerData;
	private List<UnderWoeUnderwear>			m_Underwears;
	public List<CharacterController>		AffectedEnemies{get; set;}

	//----------------------------------------------------------------------------------
	// CASTING
	//----------------------------------------------------------------------------------
	public override void Cast()
	{
		m_TypedPowerData = mPowerData.SpecificData as UnderWoeData;
        mCaster.CastPower(mPowerData.PowerID, () => UnleashPower(), null);
		// Stored on the shared data after CastPower has been called.
		m_TypedPowerData.m_Caster = mCaster;
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
		
		m_Underwears 		= new List<UnderWoeUnderwear>();
		AffectedEnemies     = new List<CharacterController>();
		// Started by name, so it can be found again as a string-named coroutine.
		StartCoroutine("DropUnderwearEachCooldownTime");
	}

	//----------------------------------------------------------------------------------
	// COROUTINES
	//----------------------------------------------------------------------------------
	private IEnumerator DropUnderwearEachCooldownTime()
	{
		// Drops stop once m_FallCooldown plus FALL_DELAY seconds or less remain. With the defaults
		// that is 4.6 s.
		while(RemainingTime>(m_TypedPowerData.m_FallCooldown+FALL_DELAY))
	    {
			MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent( this.m_TypedPowerData.m_FallSoundName, this.mCaster.transform );
			Vector3 target												= CombatEnemyUtil.GetRandomZoneTarget(mCaster, m_TypedPowerData.m_RainRange);
			// The FX lives 4 s plus the fade wait and starts fading at 4 s.
			PlayingFX underwareFX 										= PlayPowerFX(m_TypedPowerData.m_UnderwareFX, target, Vector3.zero, 4f+m_TypedPowerData.m_WaitingTimeFadeParticules, 4f);
			UnderWoeUnderwear underwear 								= underwareFX.GetComponent<UnderWoeUnderwear>();
			underwear.Init(m_TypedPowerData, target, this);
            m_Underwears.Add(underwear);
			// The wait uses GetEffect on the cooldown, while the loop bound above uses the raw
			// value.
			yield return new WaitForSeconds( GetEffect( m_TypedPowerData.m_FallCooldown ) );
	    }
	}

	/// <summary>
	/// Ends whichever of the shrink, move speed and damage dealt effects the enemy has.
	/// </summary>
	private void ClearEffects(CharacterController aEnemy)
	{
		var lShrinkEffect = aEnemy.GetComponent<ShrinkEffect>();
		var lChangeMoveSpeedEffect = aEnemy.GetComponent<ChangeMoveSpeedEffect>();
		var lDamageDealtModifier = aEnemy.GetComponent<DamageDealtModifier>();
		if(lShrinkEffect != null)
			lShrinkEffect.EndEffect();
		if(lChangeMoveSpeedEffect != null)
			lChangeMoveSpeedEffect.EndEffect();
		if(lDamageDealtModifier != null)
			lDamageDealtModifier.EndEffect();
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		StopAllCoroutines();
		if(AffectedEnemies != null) AffectedEnemies.Clear();
		if(m_Underwears != null)
		{
			// Each underwear gets the canceled flag and handles its own ending.
			for (int i = 0; i < m_Underwears.Count; ++i)
			{
			    m_Underwears[i].ManagePowerDone(a_IsPowerCanceled);
			}
		}
		StopAllCoroutines();
	}
}
