/*
 * Runs the pre-fight power loadout screen. The player picks one of the slots in SelectedPowerIcon,
 * then picks a power in m_PowerSelectorGrid. OnPowerSelected writes that power into the slot and
 * into InventoryManager at the same index. mPowerIndexToChange is the shared cursor:
 * OnSelectNewPowerIndex moves it, OnPowerSelected and OnClickOk write through it, and
 * ValidateSingleMerlokPower ignores the slot it points to. InitInfos must receive the mission data
 * before the elite weakness panel can be filled. While the PowerSelection single onboarding step
 * is open, the sub-step counter held by OnboardingManager decides which slot and power clicks are
 * accepted and which tutorial arrow is shown.
 */
using System.Collections.Generic;

using BelmeZa;

using UnityEngine;

public class PowerSelectorCollection : PowerCollection
{
	/// <summary>
	/// Loadout slots, in the same order as the InventoryManager power indices. The onboarding code
	/// addresses entries 0, 1 and 2 directly, so that path needs at least three entries.
	/// </summary>
	public List<PowerSelectorSlot> SelectedPowerIcon;

	public ButtonIgloo ConfirmButton;

	public PowerSelectorGrid m_PowerSelectorGrid;
	public ButtonIgloo m_BackButton;

	public UnityEngine.UI.GraphicRaycaster m_GraphicRaycasterScreen;
	public GameObject m_EliteElementWeaknessPanel;
	/// <summary>
	/// One UI entry per elite weakness: entry i shows the elite's weakness i. Its m_Element stays
	/// NONE while hidden, so the effectiveness check skips it.
	/// </summary>
	public List<PowerElementUIInfo> m_EliteElementWeakness;

	public GameObject m_MerlokWarningScreen;
	public Animator m_ScreenAnimator;

	public event System.Action OnSelectionFinished;
	public event System.Action OnBackRequested;

	private MissionData mFightData;
	/// <summary>
	/// Number of inventory indices that ValidatePowerSelection counts. It is a mutable static, so a
	/// change affects every instance.
	/// </summary>
	public static int MAX_SELECTED_POWER =  3;

	/// <summary>
	/// Index of the slot being edited, or -1 for none. At -1, OnPowerSelected updates the info
	/// panel but writes nothing to any slot or to the inventory.
	/// </summary>
	private int mPowerIndexToChange = -1;
	/// <summary>
	/// Smaller of the unlocked power count and the slot count. For example, 2 unlocked powers with
	/// 3 slots gives 2: slot 2 is marked unavailable, and two equipped powers are enough to enable
	/// confirm.
	/// </summary>
	private int m_ActiveSlots;

	private const string AUDIO_ITEMS_SELECTOR_WITH_NONE_POWER = "Navigate_Button";
	private bool mIsInitialized = false;

	/// <summary>
	/// Registers UI-specific effect pools with FXManager before any power is shown: three entries
	/// each for the active-power and card-bar effects, one for each of the others.
	/// </summary>
	private void Awake()
	{
		MonoSingleton<FXManager>.Instance.AddUISpecificPool(FXToRDataMapper.Value[EFX.UI_POWER_ACTIVE], 3);
		MonoSingleton<FXManager>.Instance.AddUISpecificPool(FXToRDataMapper.Value[EFX.SCAN_CELEBRATION], 1);
		MonoSingleton<FXManager>.Instance.AddUISpecificPool(FXToRDataMapper.Value[EFX.SCAN_FORBIDDEN_CELEBRATION], 1);
		MonoSingleton<FXManager>.Instance.AddUISpecificPool(FXToRDataMapper.Value[EFX.RESCAN_STAR], 1);
		MonoSingleton<FXManager>.Instance.AddUISpecificPool(FXToRDataMapper.Value[EFX.POWER_CARD_FX_BAR], 3);
	}

	/// <summary>
	/// Removes itself from the grid's event before calling OnLoadingCompleted, so one subscription
	/// leads to one run.
	/// </summary>
	public override void OnPowerGridFinishedLoading()
	{
		m_PowerSelectorGrid.OnPowerGridFinishedLoading -= OnPowerGridFinishedLoading;
		OnLoadingCompleted();
	}

	public void InitFromPreCombatSelector()
	{
		// The hardware back button is routed here only when the equipment tutorial is finished or
		// the gem tutorial is not yet finished.
		if (MonoSingleton<OnboardingManager>.Instance.IsEquipmentTutorialFinished  || !MonoSingleton<OnboardingManager>.Instance.IsGemTutorialFinish)
			MonoSingleton<InputManager>.Instance.RegisterBackButton(OnAndroidBack);
		
		// When onboarding setup runs, it already sets mPowerIndexToChange to 0, so the next call
		// returns at its first check.
		InitOnboardingSingleSubStep();

		OnSelectNewPowerIndex(0);
		// Slot 0 is the selected slot; starting at 1 clears the selection look on every other
		// slot.
		for (int i = 1; i < SelectedPowerIcon.Count; i++)
		{
			SelectedPowerIcon[i].UnSelectPower();
		}
	}

	/// <summary>
	/// Counterpart to the back-button registration made in InitFromPreCombatSelector and OnClickOk.
	/// </summary>
	public void RemoveBackListner()
	{
		MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnAndroidBack);
	}

	private void InitOnboardingSingleSubStep()
	{
		// The power-selection tutorial starts only with at least four unlocked powers, at least
		// two of them non-Merlok, and only while that step is still open.
		if (ProgressionManager.PowerProgressionManager.UnlockedPowerCount >= 4 && ProgressionManager.PowerProgressionManager.UnlockedNonMerlokPowerCount >= 2 && !MonoSingleton<OnboardingManager>.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.PowerSelection))
		{
			// Back navigation and grid paging are disabled for the tutorial; OnClickOk turns them
			// back on when it closes the step at sub-step 6.
			MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnAndroidBack);

			m_PowerGrid.PrevPageButton.interactable = false;
			m_PowerGrid.NextPageButton.interactable = false;

			m_BackButton.interactable = false;

			MonoSingleton<OnboardingManager>.Instance.CurrentSingleOnboardingSubStep = 0;
			m_PowerSelectorGrid.SetupAllPowerIconStates();
			mPowerIndexToChange = 0;
			// All three slots are emptied, only slot 0 gets the selected look, and the grid is
			// told slot 0 is being edited before it refreshes its icons.
			SelectedPowerIcon[0].SetPower(EPower.NONE, true);
			SelectedPowerIcon[1].SetPower(EPower.NONE, false);
			SelectedPowerIcon[2].SetPower(EPower.NONE, false);
			m_PowerSelectorGrid.LastPowerSlotChecked = mPowerIndexToChange;

			m_PowerSelectorGrid.UpdateAllPowerIconState();
			// Subscribing and then calling directly shows the sub-step 0 guidance now and reruns
			// this method each time a sub-step completes; OnClickOk removes the subscription when
			// the tutorial ends.
			MonoSingleton<OnboardingManager>.Instance.OnOnboardingSingleSubStepCompleted += UpdateOnboardingSingleSubStep;
			UpdateOnboardingSingleSubStep();
		}
	}

	/// <summary>
	/// Shows the guidance for the current sub-step: 0 shows the intro dialog, 2 points at
	/// Stronghold of Resolution, 3 at slot 1, 4 at a second power, 5 at slot 2, and 6 shows the
	/// Rushing Strike icon as unlocked. Sub-step 1 is handled in OnDialogComplete. The clicks for 2
	/// to 5 are checked in OnSelectNewPowerIndex and PowerSelectorGrid.OnClickPower.
	/// </summary>
	private void UpdateOnboardingSingleSubStep()
	{
		if (!MonoSingleton<OnboardingManager>.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.PowerSelection))
		{
			if (MonoSingleton<OnboardingManager>.Instance.CurrentSingleOnboardingSubStep == 0)
			{
				MonoSingleton<DialogManager>.Instance.ShowDialog(EDialog.DialogMerlokPowerSelectIntro, OnDialogComplete);
				// OnDialogComplete chains the next dialog only if the counter reads 1 when this
				// dialog closes.
				MonoSingleton<OnboardingManager>.Instance.CompleteSingleOnboardingSubStep();
			}
			else if (MonoSingleton<OnboardingManager>.Instance.CurrentSingleOnboardingSubStep == 2)
			{
				PowerIcon powerIcon = m_PowerSelectorGrid.GetPowerIconById(EPower.STRONGHOLD_OF_RESOLUTION);
				MonoSingleton<OnboardingManager>.Instance.ShowTutorialArrowAndTouchScreenMarker(powerIcon.m_Frame.transform, m_ScreenCameras[0], TutorialArrowScreen.ArrowOrientation.Down, 0.0f);
			}
			else if (MonoSingleton<OnboardingManager>.Instance.CurrentSingleOnboardingSubStep == 3)
			{
				MonoSingleton<OnboardingManager>.Instance.ShowTutorialArrowAndTouchScreenMarker(SelectedPowerIcon[1].transform, m_ScreenCameras[0], TutorialArrowScreen.ArrowOrientation.Down, 0.0f);
			}
			else if (MonoSingleton<OnboardingManager>.Instance.CurrentSingleOnboardingSubStep == 4)
			{
				// Rushing Strike is the preferred second power. If it is locked, or its icon is
				// not found after paging, the first unlocked power other than Stronghold of
				// Resolution is used, and the grid pages to it.
				EPower power = EPower.RUSHING_STRIKE;
				PowerIcon powerIcon = null;

				if (ProgressionManager.PowerProgressionManager.IsPowerUnlocked(EPower.RUSHING_STRIKE))
				{
					m_PowerSelectorGrid.SetNextPage(power, true);
					powerIcon = m_PowerSelectorGrid.GetPowerIconById(EPower.RUSHING_STRIKE);
				}

				if (powerIcon == null)
				{
					for (int i = 0; i < ProgressionManager.PowerProgressionManager.UnlockedPower.Count; ++i)
					{
						if (ProgressionManager.PowerProgressionManager.UnlockedPower[i] != EPower.STRONGHOLD_OF_RESOLUTION)
						{
							power = ProgressionManager.PowerProgressionManager.UnlockedPower[i];
							break;
						}
					}

					m_PowerSelectorGrid.SetNextPage(power, true);
					powerIcon = m_PowerSelectorGrid.GetPowerIconById(power);
				}

				// Stored on the grid so its OnClickPower accepts this exact power to complete
				// sub-step 4.
				m_PowerSelectorGrid.m_SecondPowerToClickForSingleTuto = power;

				MonoSingleton<OnboardingManager>.Instance.ShowTutorialArrowAndTouchScreenMarker(powerIcon.m_Frame.transform, m_ScreenCameras[0], TutorialArrowScreen.ArrowOrientation.Down, 0.0f);
			}
			else if (MonoSingleton<OnboardingManager>.Instance.CurrentSingleOnboardingSubStep == 5)
			{
				MonoSingleton<OnboardingManager>.Instance.ShowTutorialArrowAndTouchScreenMarker(SelectedPowerIcon[2].transform, m_ScreenCameras[0], TutorialArrowScreen.ArrowOrientation.Down, 0.0f);
			}
			else if (MonoSingleton<OnboardingManager>.Instance.CurrentSingleOnboardingSubStep == 6)
			{
				// At sub-step 6, the Rushing Strike icon gets the unlocked alpha and state,
				// provided the power is unlocked and its icon is found.
				EPower unite_power = EPower.RUSHING_STRIKE;
				if (ProgressionManager.PowerProgressionManager.IsPowerUnlocked(unite_power))
				{
					PowerIcon power_icon = m_PowerSelectorGrid.GetPowerIconById(unite_power);
					if (power_icon != null)
					{
						power_icon.SetAlphaForEverythingExceptImage(power_icon.m_UnlockedAlpha);
						power_icon.SetUnlocked();
					}
				}
			}
		}
	}

	/// <summary>
	/// Chains the click-power dialog after the intro dialog, only while the tutorial is open and
	/// the counter is 1.
	/// </summary>
	private void OnDialogComplete()
	{
		if (!MonoSingleton<OnboardingManager>.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.PowerSelection) && MonoSingleton<OnboardingManager>.Instance.CurrentSingleOnboardingSubStep == 1)
		{
			MonoSingleton<DialogManager>.Instance.ShowDialog(EDialog.DialogMerlokPowerSelectClickPower);
			MonoSingleton<OnboardingManager>.Instance.CompleteSingleOnboardingSubStep();
		}
	}

	/// <summary>
	/// Sets the flag that IsInitialized reports.
	/// </summary>
	protected override void OnLoadingCompleted()
	{
		mIsInitialized = true;
	}

	public bool IsInitialized { get { return mIsInitialized; } }

	/// <summary>
	/// After the tutorial, selects slot 0 only if the inventory holds a power at index 0. During
	/// the tutorial, slot selection stays with the onboarding path.
	/// </summary>
	public void OnUISpecificPoolLoaded()
	{
		if (MonoSingleton<OnboardingManager>.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.PowerSelection))
		{
			EPower available_power = MonoSingleton<InventoryManager>.Instance.GetPowerAtIndex(0);
			if (available_power != EPower.NONE)
				OnSelectNewPowerIndex(0);
		}
	}

	/// <summary>
	/// a_Infos must be an object array whose first element is the MissionData; the casts throw
	/// otherwise. Slot availability and slot contents are set before the base call, and the confirm
	/// state and weakness panel after it.
	/// </summary>
	public override void InitInfos(object a_Infos)
	{
		object[] infosArray = (object[])a_Infos;

		mFightData = (MissionData)infosArray[0];

		int length = SelectedPowerIcon.Count;
		m_PowerInfoPanel.gameObject.SetActive(false);

		m_ActiveSlots = Mathf.Min(ProgressionManager.PowerProgressionManager.UnlockedPowerCount, length);

		for (int i = 0; i < length; ++i)
			SelectedPowerIcon[i].SetAvailable(m_ActiveSlots > i);

		m_PowerSelectorGrid.SetPowerToChange(mSelectedPower);

		// Entering the tutorial with more than three unlocked powers clears the equipped powers,
		// so the tutorial starts from empty slots.
		if (ProgressionManager.PowerProgressionManager.UnlockedPowerCount > 3 && !MonoSingleton<OnboardingManager>.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.PowerSelection))
			MonoSingleton<InventoryManager>.Instance.ClearEquipedPower();

		// Only non-NONE inventory entries are copied into slots; a NONE entry leaves that slot as
		// it was.
		for (int i = 0; i < SelectedPowerIcon.Count; ++i)
		{
			EPower power = MonoSingleton<InventoryManager>.Instance.GetPowerAtIndex(i);
			if (power != EPower.NONE)
				SelectedPowerIcon[i].SetPower(MonoSingleton<InventoryManager>.Instance.GetPowerAtIndex(i), false);
		}

		base.InitInfos(a_Infos);


		// Confirm is both enabled and shown only when the equipped count equals m_ActiveSlots.
		ConfirmButton.interactable = ValidatePowerSelection();
		ConfirmButton.gameObject.SetActive(ValidatePowerSelection());

		// The immunity challenge loads its sound bank through a coroutine started on
		// CoroutineManager.
		if (MonoSingleton<ChallengeManager>.Instance.CurrentChallengeId == EChallenge.ENEMY_IMMUNITY)
		{
            MonoSingleton<CoroutineManager>.Instance.StartCoroutine(LoadChallenge());
		}
		DisplayEliteElementWeakness();
    }

    /// <summary>
    /// Shows the weaknesses of the mission's last elite. The panel is hidden when the elite
    /// modifier is off, when there is no elite, or when that elite lists no weaknesses. Only in the
    /// last two cases are the entries also reset to NONE.
    /// </summary>
    private void DisplayEliteElementWeakness()
    {

        if (!MonoSingleton<OnboardingManager>.Instance.IsElitePowerModifierActive)
        {
            m_EliteElementWeaknessPanel.SetActive(false);
            return;
        }
        m_EliteElementWeaknessPanel.SetActive(true);

        EnemyData eliteData = null;
        List<EEnemy> eliteEnemyList = mFightData.GetAllElite();
        if (eliteEnemyList != null && eliteEnemyList.Count > 0)
        {
            // Only the last elite in the list is used.
            eliteData = EEnemyMap.GetEnemyData(eliteEnemyList[eliteEnemyList.Count - 1]);
        }

        if (eliteData == null || eliteData.m_EliteElementalWeakness == null || eliteData.m_EliteElementalWeakness.Count == 0)
		{
			m_EliteElementWeaknessPanel.SetActive(false);
			for (int i = 0; i < m_EliteElementWeakness.Count; ++i)
			{
				m_EliteElementWeakness[i].m_Parent.SetActive(false);
				m_EliteElementWeakness[i].m_Element = EElement.NONE;
			}
			return;
		}
		for (int i = 0; i < m_EliteElementWeakness.Count; ++i)
		{
			// Entries past the elite's weakness count, or whose weakness is NONE, are hidden. For
			// example, two weaknesses and three entries show entries 0 and 1 and hide entry 2.
			if(i < eliteData.m_EliteElementalWeakness.Count && eliteData.m_EliteElementalWeakness[i] != EElement.NONE && m_EliteElementWeakness[i] != null)
			{
				m_EliteElementWeakness[i].m_Parent.SetActive(true);
				m_EliteElementWeakness[i].m_Icon.ChangeSprite(PowerUtil.GetPowerElementLinkage(eliteData.m_EliteElementalWeakness[i]));
				m_EliteElementWeakness[i].m_Element = eliteData.m_EliteElementalWeakness[i];
			}
			else
			{
                m_EliteElementWeakness[i].m_Parent.SetActive(false);
                m_EliteElementWeakness[i].m_Element = EElement.NONE;
            }
		}

		
	}

	/// <summary>
	/// Marks each weakness entry effective when the power's element list contains that entry's
	/// element. Entries with NONE are marked not effective. Nothing happens for NONE, for an
	/// unknown power, or with the elite modifier off. The m_Element values come from
	/// DisplayEliteElementWeakness, which must run first.
	/// </summary>
	private void UpdatePowerElementAgainstEliteWeakness(EPower aEPower)
	{
		if (aEPower != EPower.NONE && MonoSingleton<OnboardingManager>.Instance.IsElitePowerModifierActive)
		{
			GenericPowerData powerData = EPowerMap.GetPowerData(aEPower);

			if (powerData != null)
			{
				for (int i = 0; i < m_EliteElementWeakness.Count; ++i)
				{
					if (m_EliteElementWeakness[i].m_Element != EElement.NONE && powerData.m_PowerElement.Contains(m_EliteElementWeakness[i].m_Element))
					{
						m_EliteElementWeakness[i].m_EffectiveGO.SetActive(true);
						if (m_EliteElementWeakness[i].m_NotEffectiveGO != null)
							m_EliteElementWeakness[i].m_NotEffectiveGO.SetActive(false);
					}
					else
					{
						m_EliteElementWeakness[i].m_EffectiveGO.SetActive(false);
						if (m_EliteElementWeakness[i].m_NotEffectiveGO != null)
							m_EliteElementWeakness[i].m_NotEffectiveGO.SetActive(true);
					}
				}

				m_PowerInfoPanel.UpdatePowerElementAgainstEliteWeakness(powerData, m_EliteElementWeakness);
			}
		}
	}

    /// <summary>
    /// Yields on the load only when the challenge sound bank is not already loaded, registering it
    /// under the SFX category.
    /// </summary>
    System.Collections.IEnumerator LoadChallenge()
    {
        if (!MonoSingleton<AudioManager>.Instance.IsSoundBankLoaded(MonoSingleton<ChallengeManager>.Instance.m_ChallengeSoundBank))
        {
            yield return MonoSingleton<AudioManager>.Instance.LoadSoundBank(new SoundBankInfo(MonoSingleton<ChallengeManager>.Instance.m_ChallengeSoundBank, SoundCategory.SFX.ToString()));
        }
    }

    /// <summary>
    /// With no freshly unlocked power and a current power, opens the grid page holding that power
    /// and shows it in the info panel and weakness markers. In the tutorial with more than three
    /// unlocked powers, pages to Stronghold of Resolution, the power sub-step 2 points at.
    /// </summary>
    protected override void SetupInitialPower()
	{
		if (PowerSelectorManager.PowerUnlocked == EPower.NONE && mSelectedPower != EPower.NONE)
		{
			m_PowerSelectorGrid.OpenPageAndSelectPower(mSelectedPower);
			m_PowerInfoPanel.SetPower(mSelectedPower);
			UpdatePowerElementAgainstEliteWeakness(mSelectedPower);
			
		}

		if (ProgressionManager.PowerProgressionManager.UnlockedPowerCount > 3 && !MonoSingleton<OnboardingManager>.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.PowerSelection))
			m_PowerSelectorGrid.SetNextPage(EPower.STRONGHOLD_OF_RESOLUTION);
	}

	/// <summary>
	/// Detaches the grid and back-button handlers before base cleanup so neither calls into the
	/// destroyed screen.
	/// </summary>
	protected void OnDestroy()
	{
		m_PowerSelectorGrid.OnPowerSelected -= OnPowerSelected;
		MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnAndroidBack);
		base.OnDestroy();
	}

	/// <summary>
	/// A second Merlok power is refused with a warning tooltip, and the slots stay unchanged.
	/// Otherwise the power goes into the edited slot and the inventory at that index. If it is
	/// unlocked, it becomes the current power and the change is counted for analytics. Confirm is
	/// then re-evaluated.
	/// </summary>
	protected override void OnPowerSelected(PowerIcon aPowerIcon)
	{
		if(!ValidateSingleMerlokPower(aPowerIcon.Power))
		{
			m_MerlokWarningScreen.SetActive(true);
			m_ScreenAnimator.SetTrigger("MPToolTip_In");
			return;
		}

		if (mPowerIndexToChange > -1)
		{
			SelectedPowerIcon[mPowerIndexToChange].SetPower(aPowerIcon.Power, true);
			MonoSingleton<InventoryManager>.Instance.SetPowerAtIndex(mPowerIndexToChange, aPowerIcon.Power);
		}

		if (MonoSingleton<ProgressionManager>.Instance.PowerProgression.IsPowerUnlocked(aPowerIcon.Power))
		{
			AnalyticsManager.ProgressionAnalytics.m_NbOfTimesPlayerChangePower++;
			mSelectedPower = aPowerIcon.Power;
			m_PowerInfoPanel.SetPower(aPowerIcon.Power);
			UpdatePowerElementAgainstEliteWeakness(aPowerIcon.Power);
		}


		ConfirmButton.interactable = ValidatePowerSelection();
		ConfirmButton.gameObject.SetActive(ValidatePowerSelection());
	}

	/// <summary>
	/// Counts non-NONE inventory entries at indices 0 to MAX_SELECTED_POWER - 1 and requires the
	/// count to equal m_ActiveSlots. For example, 3 active slots with powers at 0 and 2 gives a
	/// count of 2, so confirm stays hidden.
	/// </summary>
	private bool ValidatePowerSelection()
    {
		int numOfActivePower = 0;
		for (int i = 0; i < MAX_SELECTED_POWER; ++i)
        {
			if (MonoSingleton<InventoryManager>.Instance.GetPowerAtIndex(i) != EPower.NONE)
            {
				numOfActivePower++;
            }
        }

		return numOfActivePower == m_ActiveSlots;
	}

    /// <summary>
    /// Unknown powers and non-Merlok powers always pass. A Merlok power fails when any slot other
    /// than the one being edited already holds a Merlok power, so swapping the Merlok power inside
    /// its own slot is allowed.
    /// </summary>
    private bool ValidateSingleMerlokPower(EPower aNewPower)
    {
        GenericPowerData power_data = EPowerMap.GetPowerData(aNewPower);

        if (power_data == null ||
            !power_data.m_IsMerlokPower)
        {
            return true;
        }

        for (int i = 0; i < SelectedPowerIcon.Count; ++i)
        {
            if (SelectedPowerIcon[i].IsMerlokPower &&
                mPowerIndexToChange != i)
            {
                return false;
            }
        }
        
        return true;
    }

    /// <summary>
    /// Ignores a click on the slot already being edited. During the tutorial, only slot 1 at
    /// sub-step 3 and slot 2 at sub-step 5 are accepted, each advancing the sub-step; at sub-step 6
    /// any slot is accepted, and other clicks return.
    /// </summary>
    public void OnSelectNewPowerIndex(int aIndex)
	{
		if (mPowerIndexToChange == aIndex)
			return;

		if (!MonoSingleton<OnboardingManager>.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.PowerSelection))
		{
			if (MonoSingleton<OnboardingManager>.Instance.CurrentSingleOnboardingSubStep == 3 && aIndex == 1)
			{
				MonoSingleton<OnboardingManager>.Instance.HideTutorialArrow();
				MonoSingleton<OnboardingManager>.Instance.CompleteSingleOnboardingSubStep();
			}
			else if (MonoSingleton<OnboardingManager>.Instance.CurrentSingleOnboardingSubStep == 5 && aIndex == 2)
			{
				MonoSingleton<OnboardingManager>.Instance.HideTutorialArrow();
				MonoSingleton<OnboardingManager>.Instance.CompleteSingleOnboardingSubStep();
				// Leaving sub-step 5 frees grid navigation, which SetupAllPowerIconStates locked
				// for the tutorial, and resets the color tab to NONE.
				m_PowerSelectorGrid.UnlockNavigation();
                m_PowerSelectorGrid.OnClickTabPressed(EPowerColor.NONE);
			}
			else if (MonoSingleton<OnboardingManager>.Instance.CurrentSingleOnboardingSubStep != 6)
			{
				return;
			}
		}

		if (mPowerIndexToChange > -1)
		{
			SelectedPowerIcon[mPowerIndexToChange].UnSelectPower();

			for (int i = 0; i < m_PowerInfoPanel.ArrowGuides.Count; ++i)
			{
				if (i == aIndex)
					m_PowerInfoPanel.ArrowGuides[i].SetActive(true);
				else
					m_PowerInfoPanel.ArrowGuides[i].SetActive(false);
			}
		}
		else
			m_PowerInfoPanel.ArrowGuides[aIndex].SetActive(true);

		if (aIndex > -1)
		{
			m_PowerSelectorGrid.mPowerSelectionEnabled = true;
		}

		// The new slot's power becomes current for the grid, info panel and weakness markers. The
		// grid also learns which slot is edited, so its Merlok locking exempts that slot.
		int previousIndex = mPowerIndexToChange;
		mPowerIndexToChange = aIndex;
		SelectedPowerIcon[mPowerIndexToChange].SetSelectedPower();
		m_PowerSelectorGrid.LastPowerSlotChecked = aIndex;
		m_PowerSelectorGrid.UpdateAllPowerIconState();
		mSelectedPower = MonoSingleton<InventoryManager>.Instance.GetPowerAtIndex(mPowerIndexToChange);

		// Empty slots play the navigate sound. A filled slot plays its power callout only when
		// switching from another slot, so the first selection with a power stays silent.
		if (mSelectedPower == EPower.NONE)
			MonoSingleton<GameAudioManager>.Instance.Play2DSound(AUDIO_ITEMS_SELECTOR_WITH_NONE_POWER);
		else if (previousIndex > -1)
			MonoSingleton<GameAudioManager>.Instance.PlayPowerCalloutSoundASynch(mSelectedPower);
		
		m_PowerSelectorGrid.SetPowerToChange(mSelectedPower);
		m_PowerInfoPanel.SetPower(mSelectedPower);
		UpdatePowerElementAgainstEliteWeakness(mSelectedPower);
	}

	/// <summary>
	/// While the on-screen back button is disabled, as in the tutorial, the hardware back shows a
	/// forbidden popup instead of leaving.
	/// </summary>
	private void OnAndroidBack()
	{
		if (!m_BackButton.interactable)
		{
			MonoSingleton<PopupManagerGame>.Instance.ShowForbiddenBackButton();
			return;
		}

		OnReturnToMissionBriefing();
	}

	/// <summary>
	/// An OnBackRequested subscriber takes over back navigation. Without one, the screen
	/// unregisters its back handler and returns to the world map with its music.
	/// </summary>
	public void OnReturnToMissionBriefing()
	{
		if (!m_BackButton.interactable)
			return;

		if (OnBackRequested != null)
		{
			OnBackRequested();
		}
		else
		{
			MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnAndroidBack);
			MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.WorldMap, true);
			MonoSingleton<GameAudioManager>.Instance.PlayMusic(EMusic.InWorldMap, 1f);
		}
	}

	/// <summary>
	/// Writes the current power into the edited slot. At sub-step 6 it closes the tutorial step and
	/// restores back, paging and the back button, then saves. OnSelectionFinished fires only from
	/// the save callback.
	/// </summary>
	public void OnClickOk()
	{
		if (mPowerIndexToChange > -1)
			MonoSingleton<InventoryManager>.Instance.SetPowerAtIndex(mPowerIndexToChange, mSelectedPower);

		if (!MonoSingleton<OnboardingManager>.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.PowerSelection) && MonoSingleton<OnboardingManager>.Instance.CurrentSingleOnboardingSubStep == 6)
		{
			MonoSingleton<OnboardingManager>.Instance.CompleteSingleOnboardingStep(ESingleOnboardingStep.PowerSelection);
			MonoSingleton<InputManager>.Instance.RegisterBackButton(OnAndroidBack);
			m_PowerGrid.SetPrevButtonInteractable(true);
			m_PowerGrid.SetNextButtonInteractable(true);
			m_BackButton.interactable = true;

			MonoSingleton<OnboardingManager>.Instance.OnOnboardingSingleSubStepCompleted -= UpdateOnboardingSingleSubStep;
		}

		MonoSingleton<SaveManager>.Instance.SaveGameData(OnSaveCompleted);
	}

	private void OnSaveCompleted()
	{
		if (OnSelectionFinished != null)
			OnSelectionFinished();
	}

	/// <summary>
	/// Re-evaluates confirm every frame, so inventory changes made outside this screen's handlers
	/// still show.
	/// </summary>
	private void Update()
	{
		ConfirmButton.interactable = ValidatePowerSelection();
		ConfirmButton.gameObject.SetActive(ValidatePowerSelection());
	}
}

/// <summary>
/// Inspector-assigned widgets for one elite weakness entry. m_NotEffectiveGO is optional; the code
/// null-checks it.
/// </summary>
[System.Serializable]
public class PowerElementUIInfo
{
	public GameObject m_Parent;
	public ImageIgloo m_Icon;
	public GameObject m_EffectiveGO;
	public GameObject m_NotEffectiveGO;

	/// <summary>
	/// Set at runtime by DisplayEliteElementWeakness; NONE marks an unused entry.
	/// </summary>
	[HideInInspector]
	public EElement m_Element;
}
