/*
 * A screen tutorial step that, once its button trigger is set up, listens for knight equipment
 * upgrades and validates completion when an upgrade reaches level 5.
 */
using UnityEngine;
using BelmeZa;
using UnityEngine.UI;

public class UpgradeHelmetTutorialStep: ScreenTutorialStep
{
	protected override bool DoSetupButtonTrigger () 
	{
		bool result = base.DoSetupButtonTrigger();

		if ( result )
		{
			// Subscribed only when the base setup succeeds; Complete removes it.
			MonoSingleton<ProgressionManager>.Instance.EquipmentProgression.OnKnightEquipmentUpgradeComplete += OnKnightEquipmentUpgradeComplete;
		}

		return result;
	}

	private void OnKnightEquipmentUpgradeComplete( EBlueprintEquipmentSlotType aSlotType, EKnightType aKnightType, KnightEquipmentProgressionData aProgressionData, bool aFullEquipmentUpgrade )
	{
		// Lower upgrade levels leave the step waiting.
		if ( aProgressionData.Level == 5 )
		{
			ValidateCompletion();
		}
	}
		
	public override void OnTutorialButtonClick ()
	{
		// The click only clears the marker and dialog; completion comes from the upgrade event.
		mTutorialButton.onClick.RemoveListener ( mTutorialButtonListener );
		MonoSingleton<TutorialManager>.Instance.HideTutorialMarker();
		MonoSingleton<DialogManager>.Instance.HideDialog();		
	}

	public override void Complete ()
	{
		MonoSingleton<ProgressionManager>.Instance.EquipmentProgression.OnKnightEquipmentUpgradeComplete -= OnKnightEquipmentUpgradeComplete;
		base.Complete();
	}
}
