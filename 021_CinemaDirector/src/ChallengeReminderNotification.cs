/*
 * Notification banner for the current challenge: InitInfos fills the shared reminder view and
 * shows the failed marker, the sounds play on show and hide, and the hide path also fires an
 * optional callback.
 */
using System;
using BelmeZa;
using UnityEngine;

public class ChallengeReminderNotification : UIScreen
{
	public ChallengeReminder m_ChallengeReminderCommonUI;

	public GameObject m_FailedFeedback;

	public Animator m_Animator;

	public Canvas m_Canvas;

	/// <summary>
	/// Cleared in NotificationFadedOut, so a handler added for one banner does not fire for a later
	/// one.
	/// </summary>
	public Action OnHideChallengeReminder;

	private bool m_ChallengeHasFailed;

	private const string CHALLENGE_NOTIFICATION_IN_SFX = "ChallegeBanner_Appear_SFX";

	private const string CHALLENGE_NOTIFICATION_OUT_SFX = "ChallengeBanner_Disappear_SFX";

	public void PlaySFXIn()
	{
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(CHALLENGE_NOTIFICATION_IN_SFX, 1f, 0f);
	}

	public void PlaySFXOut()
	{
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(CHALLENGE_NOTIFICATION_OUT_SFX, 1f, 0f);
		if (OnHideChallengeReminder != null)
		{
			OnHideChallengeReminder();
		}
	}

	public override void InitInfos(object aInfos)
	{
		object[] array = (object[])aInfos;
		m_ChallengeReminderCommonUI.Init();
		// Element 0 of the info array must be a bool saying whether the challenge failed.
		m_ChallengeHasFailed = (bool)array[0];
		m_FailedFeedback.SetActive(m_ChallengeHasFailed);
	}

	private void NotificationFadedOut()
	{
		OnHideChallengeReminder = null;
		ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.ChallengeReminderNotification].m_Screen);
	}

	public void HideNotification()
	{
		m_Canvas.enabled = false;
		// Speed 0 freezes the animation in place, and ShowNotification resumes it at speed 1 from
		// the same point.
		m_Animator.speed = 0f;
	}

	public void ShowNotification()
	{
		m_Canvas.enabled = true;
		m_Animator.speed = 1f;
	}
}
