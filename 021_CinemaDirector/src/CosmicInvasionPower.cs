/*
 * Sends an alien onto every living enemy and keeps a damage-over-time effect refreshed on each one
 * while the power lasts. UnleashPower builds the shared hit and DoT data, plays the casting FX and
 * starts SpawnAliens. Once a second, SpawnAliens adds aliens for new enemies and reapplies damage.
 * m_AliensFX and m_AttackedEnemies are kept in step, with index i of one belonging to index i of
 * the other. OnDeathReached removes both entries, and ManagePowerDone unsubscribes and ends the
 * effects.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class CosmicInvasionPower : Power
{
	private CosmicInvasionData m_TypedPowerData;

	private PlayingFX m_CastingFX;

	private List<PlayingFX> m_AliensFX;

	private List<CharacterController> m_AttackedEnemies;

	private DamageOverTimeData m_DotData;

	private HitData m_HitData;

	private AudioObject m_LoopSFX;

	private AudioObject m_FireLoopSFX;

	private bool m_IsFireLoopPlaying;

	private const float INTRO_DURATION = 1f;

	private const float FADE_OUT = 2f;

	public override void Cast()
	{
		m_TypedPowerData = base.mPowerData.SpecificData as CosmicInvasionData;
		base.mCaster.CastPower(base.mPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower()
	{
		m_IsFireLoopPlaying = false;
		base.UnleashPower();
		float damageDuration = GetDuration() - INTRO_DURATION;
		m_HitData = new HitData(0, base.mCaster, base.mPowerData.m_PowerElement);
		// Total attack power is spread over the damage time and the hit rate. With an 11 second
		// duration (10 after the intro), m_TotalAP 200 and 2 hits per second, each hit gets 200 /
		// 10 / 2 = 10, and 20 hits add back up to 200.
		m_HitData.AttackPowerPercent = m_TypedPowerData.m_TotalAP / damageDuration / m_TypedPowerData.m_AttackPerSec;
		m_HitData.PowerColor = base.mPowerData.PowerColor;
		m_HitData.IsCrit = true;
		m_DotData = new DamageOverTimeData
		{
			m_HitData = m_HitData,
			m_Duration = damageDuration,
			HitFrequency = 1f / m_TypedPowerData.m_AttackPerSec,
			m_Caster = base.mCaster,
			m_PowerColor = base.mPowerData.PowerColor,
			m_PowerElement = base.mPowerData.m_PowerElement,
			m_PoolName = "Power",
			m_StatusClass = typeof(DamageOverTimeEffect)
		};
		m_CastingFX = PlayPowerFX(m_TypedPowerData.m_GenericCastingFX, base.mCaster.Position, Vector3.zero, GetDuration(), GetDuration() - m_TypedPowerData.m_WaitingTimeFadeParticules);
		m_CastingFX.GetComponent<FXReference>().ChildFx.GetComponent<FXStartColor>().SetColor(m_TypedPowerData.m_Colors);
		m_CastingFX.SetParent(base.mCaster.transform);
		StartCoroutine("SpawnAliens");
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_AppearSFX);
	}

	private IEnumerator SpawnAliens()
	{
		m_AttackedEnemies = new List<CharacterController>();
		m_AliensFX = new List<PlayingFX>();
		while (true)
		{
			yield return null;
			// Enemies already in m_AttackedEnemies are excluded, so each living enemy gets only
			// one alien.
			List<CharacterController> unattackedEnemies = CombatEnemyUtil.GetEnemyAliveListExcept(m_AttackedEnemies);
			int count = unattackedEnemies.Count;
			for (int i = 0; i < count; i++)
			{
				PlayingFX playingFX = PlayPowerFX(m_TypedPowerData.m_AlienFX, unattackedEnemies[i].Position, Vector3.zero, GetDuration(), GetDuration() - m_TypedPowerData.m_WaitingTimeFadeParticules);
				playingFX.OnAddedToPool += OnAlienAddedToPool;
				playingFX.GetComponent<CosmicInvasionAlien>().Init(unattackedEnemies[i], m_TypedPowerData, INTRO_DURATION);
				m_AliensFX.Add(playingFX);
				m_AttackedEnemies.Add(unattackedEnemies[i]);
				unattackedEnemies[i].DeathReached += OnDeathReached;
			}
			yield return new WaitForSeconds(1f);
			// m_AliensFX.Count is used to index m_AttackedEnemies, which relies on the two lists
			// having equal length.
			for (int i = m_AliensFX.Count - 1; i >= 0; i--)
			{
				ApplyDamageOverTime(m_AttackedEnemies[i]);
			}
			if (!m_IsFireLoopPlaying && m_AliensFX.Count > 0)
			{
				PlayFireSFX(aToPlay: true);
				m_IsFireLoopPlaying = true;
			}
		}
	}

	private void PlayFireSFX(bool aToPlay, bool isCancelled = false)
	{
		if (aToPlay)
		{
			// Sounds start only when no fire loop is playing. The completion callbacks clear the
			// fields so a later call can start them again.
			if (m_FireLoopSFX == null)
			{
				m_FireLoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_FireSFX);
				if (m_FireLoopSFX != null)
				{
					m_FireLoopSFX.SetPlayingCompleteCallback(delegate
					{
						m_FireLoopSFX = null;
					});
				}
				if (!m_LoopSFX)
				{
					m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_LoopSFX);
					if (m_LoopSFX != null)
					{
						m_LoopSFX.SetPlayingCompleteCallback(delegate
						{
							m_LoopSFX = null;
						});
					}
				}
			}
		}
		else
		{
			if (m_FireLoopSFX != null)
			{
				m_FireLoopSFX.Stop();
				m_FireLoopSFX = null;
			}
			if ((bool)m_LoopSFX)
			{
				// A cancelled power cuts the ambient loop at once. Otherwise the loop fades over
				// FADE_OUT seconds.
				m_LoopSFX.Stop(isCancelled ? 0f : FADE_OUT);
				m_LoopSFX = null;
			}
		}
	}

	private void OnDeathReached(CharacterController aEnemy)
	{
		// The index is taken before removal so the alien at the same position can be dropped. When
		// no aliens remain, both sound loops stop.
		int alienIndex = m_AttackedEnemies.uFindIndex(aEnemy);
		aEnemy.DeathReached -= OnDeathReached;
		m_AttackedEnemies.Remove(aEnemy);
		if (alienIndex != -1)
		{
			m_AliensFX.RemoveAt(alienIndex);
			if (m_AliensFX.Count == 0)
			{
				PlayFireSFX(aToPlay: false);
				m_IsFireLoopPlaying = false;
			}
		}
	}

	private void ApplyDamageOverTime(CharacterController aEnemy)
	{
		if (aEnemy.IsTargetable())
		{
			// Any existing DoT is ended and replaced each second, so the effect restarts with the
			// full m_DotData duration instead of stacking.
			DamageOverTimeEffect statusEffect = aEnemy.GetComponent<DamageOverTimeEffect>();
			if (statusEffect != null)
			{
				statusEffect.EndEffect();
				statusEffect = null;
			}
			statusEffect = aEnemy.AddStatusEffect<DamageOverTimeEffect>(base.mPowerData.PowerColor, true);
			if (statusEffect != null)
			{
				statusEffect.Init(m_DotData);
			}
		}
	}

	private void OnAlienAddedToPool(PlayingFX aFX)
	{
		aFX.OnAddedToPool -= OnAlienAddedToPool;
		// Restores the alien's child positions so a reused effect starts from its original layout.
		aFX.GetComponent<CosmicInvasionAlien>().ResetPositions();
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		// Stopping the loop first keeps it from adding aliens or reapplying damage while the
		// effects are being ended.
		StopCoroutine("SpawnAliens");
		if (m_AttackedEnemies != null)
		{
			for (int i = 0; i < m_AttackedEnemies.Count; i++)
			{
				if (m_AttackedEnemies[i] != null)
				{
					m_AttackedEnemies[i].DeathReached -= OnDeathReached;
					DamageOverTimeEffect damageOverTimeEffect = m_AttackedEnemies[i].GetComponent<DamageOverTimeEffect>();
					if (damageOverTimeEffect != null)
					{
						damageOverTimeEffect.EndEffect();
					}
				}
			}
			m_AttackedEnemies.Clear();
		}
		PlayFireSFX(aToPlay: false, a_IsPowerCanceled);
	}
}
