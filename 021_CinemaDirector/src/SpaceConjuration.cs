/*
 * Moves itself to the world point under the screen centre, which becomes the magnet, and plays the
 * magnet FX there. After a delay it adds a looping FX. Each CoroutineUpdate gives every newly
 * found living enemy a MagnetEffect pulling toward this transform. m_EnemyList records handled
 * enemies so they are skipped later, and the created effects are kept so a canceled phase can end
 * them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpaceConjuration : ComboPowerConjuration
{
	private SpaceConjurationData m_TypedData = null;
	private List<CharacterController> m_EnemyList = null;
	private List<MagnetEffect> m_MagnetEffectList = null;
	private Coroutine m_WaitMagnetEffect = null;

	public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);
		m_TypedData = aPhaseData as SpaceConjurationData;
		m_EnemyList = new List<CharacterController>();
		m_MagnetEffectList = new List<MagnetEffect>();
		AddMagnetFx();
	}

	private void AddMagnetFx()
	{
		BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_AppearSfx);
		Vector3 lCenterPosition = CombatEnemyUtil.GetWorldPositionByRatio(BelmeZa.MonoSingleton<CombatManager>.Instance.GetCamera, new Vector2(0.5f, 0.5f), 100f);
		transform.position = lCenterPosition;
		// The offset moves only the FX; the transform stays at the centre point that the magnet
		// effects pull toward.
		lCenterPosition.y += m_TypedData.m_MagnetFxYOffset;
		PlayComboFX(m_TypedData.m_MagnetFx, lCenterPosition, Vector3.zero, m_RemainingTime, -1);
		
		// Stops any earlier wait, so only one delayed loop FX is pending at a time.
		if(m_WaitMagnetEffect != null)
		{
			StopCoroutine(m_WaitMagnetEffect);
			m_WaitMagnetEffect = null;
		}
		
		m_WaitMagnetEffect = StartCoroutine(WaitMagnetEffect());
	}
	
	private IEnumerator WaitMagnetEffect()
	{
		float lTime = 0;
		
		while(lTime < m_TypedData.m_WaitMagnetLoopFx)
		{
			lTime += Time.deltaTime;
			yield return null;
		}
		
		// The loop FX lasts for the time left when it starts, so it ends with the phase.
		PlayComboFX(m_TypedData.m_MagnetLoopFx, transform.position, Vector3.zero, m_RemainingTime, -1);
	}

	protected override void CoroutineUpdate()
	{
		// Enemies handled earlier are excluded, so each enemy receives at most one magnet effect
		// per phase.
		CharacterController[] lAliveList = CombatEnemyUtil.GetEnemyAliveListExcept(m_EnemyList).ToArray();
		Transform lMagnet = transform;
		
		for(int i = 0; i < lAliveList.Length; i++)
		{
			if(lAliveList[i] != null && !lAliveList[i].IsDead())
			{
				// The enemy is recorded before AddStatusEffect, so if that returns null the enemy
				// is not tried again.
				m_EnemyList.Add(lAliveList[i]);

				MagnetEffect lMagnetEffect = lAliveList[i].AddStatusEffect<MagnetEffect>(m_PowerData.PowerColor);

				if (lMagnetEffect != null)
				{
					MagnetEffectData lEffectData = new MagnetEffectData();
					lEffectData.m_Force = m_TypedData.m_MagnetForce;
					lEffectData.m_Magnet = lMagnet;
					lEffectData.m_Duration = m_RemainingTime;
					lEffectData.m_StatusClass = typeof(MagnetEffect);
					lEffectData.m_PowerColor = m_PowerData.PowerColor;
					lEffectData.m_PowerElement = m_PowerData.m_PowerElement;
					lMagnetEffect.Init(lEffectData);
					m_MagnetEffectList.Add(lMagnetEffect);
				}
			}
		}
	}
	
	protected override void CallConjurationDoneEvent()
	{
		// The done event passes this transform, the magnet's position, on to listeners.
		ConjurationDone(transform, this);
	}

	public override void ManagePhaseDone(bool aIsPhaseCanceled)
	{
		if(m_WaitMagnetEffect != null)
		{
			StopCoroutine(m_WaitMagnetEffect);
			m_WaitMagnetEffect = null;
		}
		
		if(m_EnemyList != null)
		{
			m_EnemyList.Clear();
			m_EnemyList = null;
		}
		
		// Magnet effects are ended only when the phase is canceled; otherwise each runs out the
		// duration it was given when added.
		if(aIsPhaseCanceled && m_MagnetEffectList != null)
		{
			int lCount = m_MagnetEffectList.Count;
			
			for (int i = 0; i < lCount; i++)
			{
				m_MagnetEffectList[i].EndEffect();
			}
			
			m_MagnetEffectList.Clear();
			m_MagnetEffectList = null;
		}
	}
}
