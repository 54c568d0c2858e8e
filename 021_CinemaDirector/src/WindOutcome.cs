/*
 * Runs the wind combo outcome. It attaches an armor FX to the caster, initialises the
 * WindOutcomeArmor inside it and grants a move speed effect for the phase duration.
 * CoroutineUpdate keeps the FX on the caster while time remains. ManagePhaseDone cleans up the
 * armor's collision handler and loop sound.
 */
using UnityEngine;
using BelmeZa;

public class
	WindOutcome : ComboPowerOutcome
{
	private WindOutcomeData			m_TypedData;
	private	PlayingFX				m_WindArmorFX;
	private	WindOutcomeArmor		m_WindArmorRef;
	private	ChangeMoveSpeedEffectData	m_MoveSpeedEffectData;
	
	const float ARMOR_FADE_TIME = 2.0f;

	public override void
		InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);

		m_TypedData = aPhaseData as WindOutcomeData;
		m_MoveSpeedEffectData = new ChangeMoveSpeedEffectData()
		{
			m_Caster = m_Caster,
			SpeedMultiplier = m_TypedData.m_MoveSpeedMultiplier,
			m_Duration = m_Duration,
			m_StatusClass = typeof(ChangeMoveSpeedEffect),
			m_PowerColor = m_PowerData.PowerColor,
			m_PowerElement = m_PowerData.m_PowerElement
		};
		
		StartWindArmorFX(m_Caster.transform);
		ActivateMoveSpeedEffect();
	}

	private void
		ActivateMoveSpeedEffect()
	{
		ChangeMoveSpeedEffect moveSpeedEffect = m_Caster.GetComponent<ChangeMoveSpeedEffect>();
		// An effect already on the caster is only reset, so the new speed data is not applied to
		// it.
		if (moveSpeedEffect != null)
		{
			moveSpeedEffect.Reset();
		}
		else
		{
			moveSpeedEffect = m_Caster.AddStatusEffect<ChangeMoveSpeedEffect>(m_PowerData.PowerColor, true);
			if (moveSpeedEffect != null)
			{
				moveSpeedEffect.Init(m_MoveSpeedEffectData);
			}
		}
	}

	protected override void
		CoroutineUpdate()
	{
		if (m_RemainingTime > 0f)
		{
			m_WindArmorFX.transform.position = m_Caster.Position;
		}
	}

	private void
		StartWindArmorFX(Transform aTransform)
	{
		// With a duration of 8, the FX gets 8 and 8 - 2 = 6 as its timing arguments.
		m_WindArmorFX =	PlayComboFX(m_TypedData.m_ArmorFX, aTransform.position, Vector3.zero,
										m_Duration, m_Duration - ARMOR_FADE_TIME);		
		m_WindArmorFX.transform.SetParent(aTransform);
		m_WindArmorRef = m_WindArmorFX.GetComponentInChildren<WindOutcomeArmor>();
		m_WindArmorRef.Init(m_TypedData);
	}

	public override void
		ActivateEffects()
	{}

	public override void
		ManagePhaseDone(bool aIsPhaseCanceled)
	{
		if (m_WindArmorRef != null)
		{
			m_WindArmorRef.CleanUp();
		}
	}
}
