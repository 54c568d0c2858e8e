/*
 * Adds a notification badge to the base icon refresh for collection icons. Showing an icon in its
 * currently selected frame marks its progression as seen. The badge appears only in the
 * available-selected frame, once onboarding is past the power-click step.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using BelmeZa;
using TMPro;

public class PowerIconCollection : PowerIcon
{
	public GameObject m_IconNotification;
	public PowerGrid m_Parent;

	protected override void RefreshIconState (string aCurrentFrame)
	{
		base.RefreshIconState (aCurrentFrame);

		// Without a badge or a progression there is nothing to track, so any badge is hidden and
		// the method stops.
		if (null == m_IconNotification || null == m_PowerProgression)
		{
			if (null != m_IconNotification)
			{
				m_IconNotification.SetActive(false);
			}
			return;
		}

		if (!m_PowerProgression.m_HasBeenSeen && aCurrentFrame == m_FrameCurrentlySelectedSprite)
		{
			m_PowerProgression.m_HasBeenSeen = true;
			NotifRemoved(m_PowerData.PowerColor);
		}

		bool isPowerNotSeen = (m_Parent != null)
			&& aCurrentFrame == m_FrameAvailableSelectedSprite
			&& MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep > EOnboardingStep.ClickPower
			&& m_PowerProgression.HasNotification(!m_Parent.IsPowerSelector);

		m_IconNotification.SetActive(isPowerNotSeen);
	}
}
