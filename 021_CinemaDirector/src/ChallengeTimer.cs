using BelmeZa;
using TMPro;
using UnityEngine;

/// <summary>
/// Combat HUD countdown of a TIMER challenge: while running it shows the whole seconds left of the
/// current challenge time (never below zero) as minutes:seconds.
/// </summary>
public class ChallengeTimer : MonoBehaviour
{
	public TextMeshProUGUI m_TimeLabel;

	private bool m_IsRunning;

	public void StartTimerVisual(bool aSuccess)
	{
		m_IsRunning = true;
		RefreshLabel();
	}

	public void StopTimerVisual(bool aSuccess)
	{
		m_IsRunning = false;
		RefreshLabel();
	}

	private void Update()
	{
		if (m_IsRunning)
		{
			RefreshLabel();
		}
	}

	private void RefreshLabel()
	{
		ChallengeManager lManager = MonoSingleton<ChallengeManager>.Instance;
		int lSecondsLeft = Mathf.Max(0, lManager.CurrentChallenge.m_Time - lManager.ElapsedTimeToInt);
		m_TimeLabel.text = string.Format("{0:00}:{1:00}", lSecondsLeft / 60, lSecondsLeft % 60);
	}
}
