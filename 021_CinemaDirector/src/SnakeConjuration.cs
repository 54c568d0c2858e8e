/*
 * Places a conjuration in front of the caster and applies its effect at once. InitialisePhase
 * positions it and builds the sleep status data. AddAOE then plays the sound and area effect,
 * knocks back enemies within m_AOEFxRange, and puts every targetable enemy to sleep, not only
 * those in range. Completion reports this transform, and ManagePhaseDone has nothing to clean up.
 */
using BelmeZa;
using UnityEngine;

public class SnakeConjuration : ComboPowerConjuration
{
	SnakeConjurationData m_TypedData;
	StatusEffectData m_SleepEffectData;

	public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);
		m_TypedData = aPhaseData as SnakeConjurationData;
		// With the default m_CasterDistance of 2, the position is two units along the caster's
		// facing, lifted by 0.2.
		Vector3 cage_position = m_Caster.Position + m_Caster.transform.forward * m_TypedData.m_CasterDistance;
		cage_position.y += 0.2f;
		transform.position = cage_position;
		CreateSleepEffectData();
		AddAOE();
	}

	void CreateSleepEffectData()
	{
		m_SleepEffectData = new StatusEffectData()
		{
			m_Caster = m_Caster,
			m_StatusClass = typeof(SleepEffect),
			m_Duration = m_TypedData.m_EffectDuration,
			m_PowerColor = m_PowerData.PowerColor,
			m_PowerElement = m_PowerData.m_PowerElement,
			m_StatusEffectFX = m_TypedData.m_EffectFx,
			m_FXColorList = m_TypedData.m_EffectFxColorArray,
			m_PoolName = "Power"
		};
	}

	void AddAOE()
	{
		GameAudioManager.Instance.Play2DSound(m_TypedData.m_AppearSfx, 1.0f, 0.0f);
		PlayComboFX(m_TypedData.m_AOEFx, transform.position, Vector3.zero, m_RemainingTime + m_TypedData.m_AOEFxFade, m_RemainingTime);

		CharacterController[] characters = CombatEnemyUtil.GetEnemiesInRange(transform.position, m_TypedData.m_AOEFxRange).ToArray();
		for (int i = 0; i < characters.Length; i++)
		{
			// The knockback direction runs from the enemy toward the conjuration's position.
			characters[i].KnockBack((transform.position - characters[i].Position).normalized, m_TypedData.m_AOEFxKnockBackForce);
		}
		characters = CombatEnemyUtil.GetTargetableEnemyList().ToArray();
		for (int i = 0; i < characters.Length; i++)
		{
			AddSleepEffect(characters[i]);
		}
	}

	void AddSleepEffect(CharacterController a_Enemy)
	{
		if (a_Enemy.GetComponent<SleepEffect>()) { return; } // Do not have effect twice
		SleepEffect sleepEffect = a_Enemy.AddStatusEffect<SleepEffect>(m_PowerData.PowerColor);
		// AddStatusEffect may return null, so Init only runs on a created effect. Every sleep
		// effect shares the same m_SleepEffectData.
		if (sleepEffect != null)
		{
			sleepEffect.Init(m_SleepEffectData);
		}
	}

	protected override void CallConjurationDoneEvent()
	{
		ConjurationDone(transform, this);
	}

	public override void ManagePhaseDone(bool aIsPhaseCanceled)
	{
	}
}
