/*
 * Inspector settings for FistOutcome and its FistOutcomeFist: effect references and colours, the
 * seek and attack animation curves, sound names, knockback, and the timings and distances for
 * spawning, seeking, retargeting and the strike.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class FistOutcomeData : OutcomePhaseData
{
	[Header("Vfx")]
	public RData						m_CastingFx;
	public List<FXColor>				m_CastingFxColors;
	public RData						m_ActivateFx;
	public AnimationCurve				m_ActivateFxAnimationCurve;
	public AnimationCurve				m_AttackDelayAnimationCurve;
	public AnimationCurve				m_AttackAnimationCurve;
	public RData						m_ImpactFx;
	public List<FXColor>				m_ImpactFxColors;
	public RData						m_GroundImpactFx;

	/// <summary>
	/// Force passed to KnockBack along the fist's forward direction.
	/// </summary>
	public float						m_KnockBackForce	 = 2f;
	public Color						m_AttackColor		 = Color.yellow;

	[Header("Sfx")]
	public string						m_LoopSfx				= "FistOutcomeLoop";
	public float						m_LoopSfxFadeOut		= 0.5f;
	public string						m_AttackSfx				= "FistOutcomeAttack";


	/// <summary>
	/// Seconds for the wind-up, in which the fist rises and tilts.
	/// </summary>
	public float						m_ActivateAttackDelay               = 0.2f;
	public float 						m_ActivateFxFade                    = 1f;
	public float 						m_ActivateAttackDuration            = 0.1f;
	/// <summary>
	/// Degrees per step when searching for a spawn point inside the arena.
	/// </summary>
	public float						m_ActivateFxRotIncrementation       = 2f;
	public float 						m_ActivateFxSpawningDistance 		= 5f;
	/// <summary>
	/// Distance at which a seek takes the full m_ActivateFxMaxSeekDuration. Shorter distances scale
	/// the time down, to no less than 10%.
	/// </summary>
	public float 						m_ActivateFxMaxRange 				= 10f;
	public float 						m_ActivateFxMaxSeekDuration 		= 1.5f;
	/// <summary>
	/// Seconds between retargets while enemies exist.
	/// </summary>
	public float 						m_ActivateFxCooldown				= 3f;
	public float 						m_ActivateFxFakePosDistance			= 8f;
	/// <summary>
	/// Tilt for the wind-up, plus a random fraction of the offset. The defaults give -95 to -105
	/// degrees.
	/// </summary>
	public float						m_AttackBaseRotation				= -95f;
	public float 						m_AttackOffsetRotation 				= -10f;
	public float 						m_GroundImpactFxDuration			= 1.5f;
}
