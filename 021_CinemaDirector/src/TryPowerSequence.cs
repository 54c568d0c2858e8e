/*
 * Intro sequence for the try-it screen: it waits for knight selection, then enables the knight's
 * input, reports completion, and starts combat at the first CombatZone found, with the knight at
 * its center.
 */
using UnityEngine;

public class TryPowerSequence : AbstractIntroSequence
{
	public override void Play()
	{
		base.Play();
		// Subscribed before KnightSelectionFinish, so StartCombat is already hooked if that call
		// raises OnKnightSelected.
		CombatManager.Instance.OnKnightSelected += StartCombat;
		CombatManager.Instance.KnightSelectionFinish();

		AnalyticsManager.ScreenAnalytics.StartLogTryItScreenEvent();
	}

	void OnDestroy()
	{
		if(AnalyticsManager.IsInstantiated)
		{
			AnalyticsManager.ScreenAnalytics.EndLogTryItScreenEvent();
		}
	}

	private void StartCombat()
	{
		// Unsubscribes itself first, so a later selection does not restart combat.
		CombatManager.Instance.OnKnightSelected -= StartCombat;
		CombatManager.Instance.GetControlledKnight().IsListeningInput = true;
		NotifyOnSequenceCompleted();

		CombatZone lZone = FindObjectOfType<CombatZone>();
		lZone.StartCombat(true);
		CombatManager.Instance.GetControlledKnight().transform.position = lZone.m_Center.position;
	}
}
