/*
 * Specializes the power grid for loadout editing. Equipped powers show as selected, the power of
 * the slot being edited shows as currently selected, and Merlok powers lock while another slot
 * holds one. PowerSelectorCollection drives it through LastPowerSlotChecked, SetPowerToChange,
 * mPowerSelectionEnabled and m_SecondPowerToClickForSingleTuto. While the power-selection tutorial
 * is open, navigation is locked, and clicks pass only when they match the current sub-step.
 */
using BelmeZa;

public class PowerSelectorGrid : PowerGrid
{
	public bool mPowerSelectionEnabled = true;
	/// <summary>
	/// Slot being edited, -1 for none. UpdatePowerIconState uses it to keep the edited slot's own
	/// Merlok power unlocked.
	/// </summary>
	private int mLastPowerSlotChecked = -1;
	private static string BUTTON_ERROR_CLICK_SFX = "NegationButtonClick";

	public int LastPowerSlotChecked
	{
		get { return mLastPowerSlotChecked; }
		set { mLastPowerSlotChecked = value; }
	}

	[UnityEngine.HideInInspector]
	public EPower m_SecondPowerToClickForSingleTuto;

	public override void InitialSetup()
	{
		// Fixes the starting color tab and wanted color before base setup runs.
		m_ColorSelected = EPowerColor.YELLOW;
		m_WantedColor = EPowerColor.NONE;
		base.InitialSetup();
	}

	/// <summary>
	/// Returns the previous current icon to the plain selected look without its effect, then
	/// highlights the icon for aPowerToChange. A NONE or unfound power leaves nothing highlighted.
	/// </summary>
	public void SetPowerToChange(EPower aPowerToChange)
	{
		if (mPowerSelected != EPower.NONE)
		{
			PowerIcon old_power = GetPowerIconById(mPowerSelected);
			if (old_power != null)
			{
				old_power.SetIsSelected();
				old_power.DisableSelectedFX();
			}
		}

		mPowerSelected = aPowerToChange;
		PowerIcon new_power = GetPowerIconById(mPowerSelected);
		if (new_power != null)
			new_power.SetIsCurrentlySelected();
	}

	public override void SetupAllPowerIconStates()
	{
		bool is_in_single_tuto = !MonoSingleton<OnboardingManager>.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.PowerSelection);

		if (is_in_single_tuto)
		{
			LockNavigation();
		}

		base.SetupAllPowerIconStates();
	}

	/// <summary>
	/// Marks a default power only when it is equipped, and also as current when it matches
	/// mPowerSelected.
	/// </summary>
	protected override void SelectDefaultPower(EPower aPower)
	{
		if (MonoSingleton<InventoryManager>.Instance.IsPowerEquipped(aPower))
		{
			PowerIcon powerIcon = GetPowerIconById(aPower);
			if (powerIcon != null)
			{
				powerIcon.SetIsSelected();
				if (mPowerSelected == aPower)
				{
					powerIcon.SetIsCurrentlySelected();
				}
			}
		}
	}

	/// <summary>
	/// Equipped beats Merlok locking. A Merlok power locks only when a Merlok power sits in a slot
	/// other than the edited one; for example, Merlok in slot 1 while editing slot 0 locks it, but
	/// editing slot 1 does not.
	/// </summary>
	protected override void UpdatePowerIconState(PowerIcon aPowerIcon)
	{
		if (MonoSingleton<InventoryManager>.Instance.IsPowerEquipped(aPowerIcon.Power))
		{
			aPowerIcon.SetIsSelected();
		}
		else if (aPowerIcon.PowerData != null && aPowerIcon.PowerData.m_IsMerlokPower && 
			MonoSingleton<InventoryManager>.Instance.GetMerlokPowerEquippedSlot() != mLastPowerSlotChecked && 
			MonoSingleton<InventoryManager>.Instance.GetMerlokPowerEquippedSlot() != -1)
		{
			aPowerIcon.SetIsLocked();
		}
		else
		{
			base.UpdatePowerIconState(aPowerIcon);
		}
	}

	/// <summary>
	/// Tutorial gating: sub-step 2 accepts only Stronghold of Resolution, 4 only the stored second
	/// power, and 6 any icon; other clicks return. A locked icon still fires the selection event,
	/// leaving the decision to the listener, and plays an error sound.
	/// </summary>
	public override void OnClickPower(PowerIcon aPowerIconClicked)
	{
		if (!MonoSingleton<OnboardingManager>.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.PowerSelection))
		{
			if (MonoSingleton<OnboardingManager>.Instance.CurrentSingleOnboardingSubStep == 2 && aPowerIconClicked.Power == EPower.STRONGHOLD_OF_RESOLUTION)
			{
				MonoSingleton<OnboardingManager>.Instance.HideTutorialArrow();
				MonoSingleton<OnboardingManager>.Instance.CompleteSingleOnboardingSubStep();
			}
			else if (MonoSingleton<OnboardingManager>.Instance.CurrentSingleOnboardingSubStep == 4 && aPowerIconClicked.Power == m_SecondPowerToClickForSingleTuto)
			{
				MonoSingleton<OnboardingManager>.Instance.HideTutorialArrow();
				MonoSingleton<OnboardingManager>.Instance.CompleteSingleOnboardingSubStep();
			}
			else if (MonoSingleton<OnboardingManager>.Instance.CurrentSingleOnboardingSubStep != 6)
			{
				return;
			}
		}

		if (aPowerIconClicked.m_CurrentState == PowerIcon.EPowerIconState.LOCKED)
		{
			FireSelectedPowerEvent(aPowerIconClicked);
			MonoSingleton<GameAudioManager>.Instance.Play2DSound(BUTTON_ERROR_CLICK_SFX);
		}
		else
		{
			// After the base click, the old icon drops to available, then regains the selected
			// look if it is still equipped.
			EPower previousPower = mPowerSelected;

			base.OnClickPower(aPowerIconClicked);

			if (previousPower != EPower.NONE)
			{
				PowerIcon previousPowerIcon = GetPowerIconById(previousPower);
				if (previousPowerIcon != null)
					previousPowerIcon.SetIsAvailable();
			}

			if (aPowerIconClicked != null)
				aPowerIconClicked.SetIsCurrentlySelected();

			if (previousPower != EPower.NONE && MonoSingleton<InventoryManager>.Instance.IsPowerEquipped(previousPower))
			{
				PowerIcon previousPwrIcon = GetPowerIconById(previousPower);
				if (previousPwrIcon != null)
				{
					previousPwrIcon.SetIsSelected();
					if (mPowerSelected == previousPower)
					{
						previousPwrIcon.SetIsCurrentlySelected();
					}
				}
			}
		}
	}

	/// <summary>
	/// Skips locked powers and forbidden powers whose timer has not completed; all other powers
	/// fall to the base rule.
	/// </summary>
	protected override bool NeedToSkipPower(GenericPowerData aPowerData)
	{
		PowerProgressionManager powerProtectionManager = ProgressionManager.PowerProgressionManager;
		if (!powerProtectionManager.IsPowerUnlocked(aPowerData.PowerID))
		{
			return true;
		}

		if (aPowerData.m_IsForbiddenPower)
		{
			return !powerProtectionManager.IsForbiddenTimerCompleted(aPowerData.PowerID);
		}

		return base.NeedToSkipPower(aPowerData);
	}
}
