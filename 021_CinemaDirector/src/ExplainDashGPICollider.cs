/*
 * When the player knight enters this trigger during the ExplainDashGPI onboarding step, the
 * trigger disables itself and opens the charge attack tutorial popup. At any other step, any
 * entering collider just disables it.
 */
using BelmeZa;
using UnityEngine;

public class ExplainDashGPICollider : MonoBehaviour
{
	#region Unity Methods
	#endregion

	#region Triggers & Colliders
	private void OnTriggerEnter(Collider other)
	{
		if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.ExplainDashGPI)
		{
			if (other.GetComponent<PlayerKnightController>() != null)
			{
				gameObject.GetComponent<Collider>().enabled = false;
				MonoSingleton<PopupManagerGame>.Instance.ShowChargeAttackTutorialPopup(null, TutorialPowerChargePopup.ETutorialAttackType.None);
			}
		}
		else
		{
			gameObject.GetComponent<Collider>().enabled = false;
		}
	}
	#endregion
}
