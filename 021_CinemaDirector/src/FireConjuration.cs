/*
 * Pulls every living enemy toward a glowing point three units in front of the caster while the
 * conjuration lasts. The caster is made kinematic on start and restored when the phase ends. Each
 * CoroutineUpdate adds a magnet status effect to living enemies not yet seen, so enemies that
 * appear later are pulled too. A looping glow starts after a delay, and its transform is what the
 * done event reports.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FireConjuration : ComboPowerConjuration
{
	private FireConjurationData m_TypedData;

	private List<CharacterController> m_EnemyList;

	private PlayingFX m_ShieldGlowFX;

	private PlayingFX m_GlowFx;

	private const float LOOP_DELAY = 1.5f;

	private List<MagnetEffect> m_MagnetEffectList = new List<MagnetEffect>();

	public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);
		m_TypedData = (aPhaseData as FireConjurationData);
		// Kinematic keeps physics forces from moving the caster during the conjuration;
		// ManagePhaseDone turns it back off.
		m_Caster.transform.GetComponent<Rigidbody>().isKinematic = true;
		// This activation glow's transform is the point every MagnetEffect pulls toward.
		m_GlowFx = PlayComboFX(m_TypedData.m_ShieldActivate, m_Caster.transform.position + m_Caster.VisualReference.m_VisualParent.forward * 3f, Vector3.zero, 3f, -1f);
		StartCoroutine(DelayCallLoopingGlow());
		CombatManager.Instance.AddCameraShake(new CamShake(PowerUtil.CONJURATION_DURATION, 15f, 1f));
		GameAudioManager.Instance.Play2DSound(m_TypedData.m_EnergyAppearSfx);
		m_EnemyList = new List<CharacterController>();
	}

	protected override void CoroutineUpdate()
	{
		CharacterController[] newEnemies = CombatEnemyUtil.GetEnemyAliveListExcept(m_EnemyList).ToArray();
		for (int i = 0; i < newEnemies.Length; i++)
		{
			if (!(newEnemies[i] == null) && !newEnemies[i].IsDead())
			{
				// The enemy is recorded even if AddStatusEffect returns null, so it is not retried
				// on later ticks.
				m_EnemyList.Add(newEnemies[i]);
				MagnetEffect magnetEffect = newEnemies[i].AddStatusEffect<MagnetEffect>(EPowerColor.NONE, false);
				if (magnetEffect != null)
				{
					MagnetEffectData magnetData = new MagnetEffectData
					{
						m_Force = m_TypedData.m_MagnetForce,
						m_Magnet = m_GlowFx.transform,
						m_Duration = PowerUtil.CONJURATION_DURATION,
						m_StatusClass = typeof(MagnetEffect),
						m_PowerColor = m_PowerData.PowerColor,
						m_PowerElement = m_PowerData.m_PowerElement
					};
					magnetEffect.Init(magnetData);
					m_MagnetEffectList.Add(magnetEffect);
				}
			}
		}
	}

	private IEnumerator DelayCallLoopingGlow()
	{
		yield return new WaitForSeconds(LOOP_DELAY);
		m_ShieldGlowFX = PlayComboFX(m_TypedData.m_ShieldLoop, m_Caster.transform.position + m_Caster.VisualReference.m_VisualParent.forward * 3f, Vector3.zero, PowerUtil.CONJURATION_DURATION, PowerUtil.CONJURATION_DURATION - 1.5f);
	}

	protected override void CallConjurationDoneEvent()
	{
		ConjurationDone(m_ShieldGlowFX.gameObject.transform, this);
	}

	public override void ManagePhaseDone(bool aIsPhaseCanceled)
	{
		for (int i = 0; i < m_MagnetEffectList.Count; i++)
		{
			MagnetEffect magnetEffect = m_MagnetEffectList[i];
			if (magnetEffect != null)
			{
				magnetEffect.EndEffect();
			}
		}
		if (m_EnemyList != null)
		{
			m_EnemyList.Clear();
			m_EnemyList = null;
		}
		m_MagnetEffectList.Clear();
		m_Caster.transform.GetComponent<Rigidbody>().isKinematic = false;
	}
}
