/*
 * Times a weekly boss fight. Once SetTrackingBoss is called, each unpaused frame adds elapsed
 * time, stores it on the boss controller and shows it as minutes:seconds:hundredths. The boss's
 * death stops the timer for good.
 */
using BelmeZa;
using System;
using TMPro;
using UnityEngine;

public class WeeklyBossScore : MonoBehaviour
{
	private void Update()
	{
		if (this.m_TrackingEnemyController != null)
		{
			if (!MonoSingleton<CombatManager>.Instance.IsGamePaused() && this.m_IsTimerRunning)
			{
				// Time counts only while the combat is unpaused and the boss is alive, since the
				// timer starts running and is stopped only by the boss's death.
				this.m_FightTimer += Time.deltaTime;
				this.m_TrackingEnemyController.FightTimer = TimeSpan.FromSeconds(this.m_FightTimer);
				// Milliseconds are cut to hundredths, so 75.456 seconds shows as 1:15:45. Only the
				// TimeSpan minutes component is shown, so whole hours are dropped.
				int hundredths = (int)(this.m_TrackingEnemyController.FightTimer.Milliseconds / 10f);
				this.m_TimerText.text = string.Format("{0:0}:{1:00}:{2:00}", this.m_TrackingEnemyController.FightTimer.Minutes, this.m_TrackingEnemyController.FightTimer.Seconds, hundredths);
			}
		}
	}

	public void SetTrackingBoss(EnemyController aEnemyController)
	{
		this.m_TrackingEnemyController = aEnemyController;
		this.m_TrackingEnemyController.DeathReached += new Action<CharacterController>(this.OnBossDeath);
	}

	/// <summary>
	/// Unsubscribes from the boss and freezes the timer. Nothing in this class restarts it.
	/// </summary>
	private void OnBossDeath(CharacterController aChar)
	{
		this.m_TrackingEnemyController.DeathReached -= new Action<CharacterController>(this.OnBossDeath);
		this.m_IsTimerRunning = false;
	}

	public TextMeshProUGUI m_TimerText;

	private EnemyController m_TrackingEnemyController;

	private float m_FightTimer;

	private bool m_IsTimerRunning = true;
}
